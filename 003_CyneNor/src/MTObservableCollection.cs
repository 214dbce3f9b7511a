using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace CyneNor
{
    //Links used for reference
    // http://msdn.microsoft.com/en-us/magazine/dn605875.aspx
    // http://www.informit.com/articles/article.aspx?p=171412&seqNum=4

    //We need an ObservableCollection which allow dynamic binding and have multithread calls
    //(when we work from another thread than the main thread).
    //Also ObservableCollection.AddRange or ObservableCollection.ReplaceRange
    //would not trigger a CollectionChange of type Reset
    public class MTObservableCollection<T> : ObservableCollection<T>
    {
        // This is set due to the OnCollectionChanged added code in this class.
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        // This also needed to be dispatched
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler collectionChanged = CollectionChanged;

            if (collectionChanged == null)
                return;

            // Walk through invocation list.
            Delegate[] del_array = collectionChanged.GetInvocationList();
            for (int ind = 0; ind < del_array.Length; ind++)
            {
                // Convert handler to correct type.
                NotifyCollectionChangedEventHandler nh
                    = (NotifyCollectionChangedEventHandler)del_array[ind];

                // Get the Dispatcher for this DispatcherObject
                Dispatcher dispatcher = (nh.Target as DispatcherObject)?.Dispatcher;

                // If the handler is a request for a marshalled call,
                // then use the Invoke method to execute.
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(
                        new Action(
                            delegate
                            {
                                nh(this, e);
                            }));
                }
                else
                {
                    // Execute handler as is because either we were on the correct
                    // thread in the first case, or the Dispatcher could not be found.
                    nh(this, e);
                }
            }
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            Items.Clear();

            foreach (T element in collection)
            {
                Items.Add(element);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            // Calling this Event Reset will force the Listview that handle our ObservableCollection 
            // to redraw all elements 
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void NotifyItemUpdate()
        {
            // Calling this Event Reset will force the Listview that handle our ObservableCollection 
            // to redraw all elements 
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
