/*
 * Provides the WPF MVVM plumbing: a base class that raises PropertyChanged, plus synchronous and
 * asynchronous ICommand implementations. The non-generic command classes only fix the parameter
 * type to object and pass everything on to the generic ones. Both generic commands forward
 * CanExecuteChanged subscriptions to CommandManager.RequerySuggested, so WPF decides when to
 * re-query CanExecute. The async command also refuses to run again while its task is in flight,
 * and it forces a requery when the task starts and when it ends.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyneNor.Common
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call
        /// OnPropertyChanged() with no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


    }
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute) : base(execute)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute)
        {
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private Action<T> execute;
        private Predicate<T> canExecute;

        public RelayCommand(Action<T> execute) : this(execute, null) { }
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException("execute");
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers are forwarded only when a predicate exists; without one CanExecute is
                // always true, so a requery could never change the answer.
                if (this.canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (this.canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            // The cast to T throws if the binding passes a parameter of another type, or null when
            // T is a value type.
            return this.canExecute == null || this.canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            this.execute((T)parameter);
        }
    }

    public class AsyncRelayCommand : AsyncRelayCommand<object>
    {
        public AsyncRelayCommand(Func<object, Task> execute) : base(execute)
        {
        }

        public AsyncRelayCommand(Func<object, Task> execute, Predicate<object> canExecute) : base(execute, canExecute)
        {
        }
    }

    public class AsyncRelayCommand<T> : ICommand
    {
        private readonly Func<T, Task> execute;
        private readonly Predicate<T> canExecute;
        /// <summary>
        /// True for the whole time the awaited task runs, so CanExecute returns false and a second
        /// invocation is ignored until the task finishes.
        /// </summary>
        private bool isExecuting;
        public AsyncRelayCommand(Func<T, Task> execute) : this(execute, null) { }
        public AsyncRelayCommand(Func<T, Task> execute, Predicate<T> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException("execute");
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (this.canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (this.canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return !isExecuting && (canExecute == null || canExecute((T)parameter));
        }

        /// <summary>
        /// ICommand.Execute returns void, hence async void. Exceptions from the awaited task are
        /// caught and traced rather than escaping to the dispatcher.
        /// </summary>
        public async void Execute(object parameter)
        {
            if (CanExecute(parameter) == false)
                return;

            isExecuting = true;
            // Requerying before the await lets bound controls disable themselves at once instead
            // of waiting for WPF's next requery.
            RaiseCanExecuteChanged();

            try
            {
                await execute((T)parameter);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
            finally
            {
                // Resetting in finally keeps a faulted task from leaving the command disabled for
                // good.
                isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            // This raises RequerySuggested for every command in the application, not just this
            // one.
            CommandManager.InvalidateRequerySuggested();
        }


        }
}
