/*
 * Shows a waiting list one name at a time, with left and right commands to step through it. The
 * control is its own DataContext, so the XAML binds straight to PlayerName and the two commands.
 * The current index is stored in pointer. Setting WaitingList resets the index to the first entry.
 * Moving left or right updates PlayerName as a 1-based position plus the name.
 */
using CyneNor.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneNor.uc
{
    public partial class ucWaitingList : UserControl, INotifyPropertyChanged
    {
        List<string> _waitingList;
        string _playerName;

        public ucWaitingList()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public List<string> WaitingList
        {
            get
            {
                return _waitingList;
            }
            set
            {
                // Only assigning a different list reference resets the view. Changing the same
                // list in place does not.
                if (_waitingList != value)
                {
                    _waitingList = value;
                    // Starting again at the first entry keeps pointer inside the bounds of the new
                    // list.
                    pointer = 0;
                    OnPropertyChanged("WaitingList");
                    // Asks WPF to re-check the commands' CanExecute, so the arrow buttons update
                    // for the new list.
                    CommandManager.InvalidateRequerySuggested();

                    // A null or empty list shows an empty name.
                    if (_waitingList != null && _waitingList.Count > 0)
                        PlayerName = "1. " + _waitingList[0];
                    else
                        PlayerName = string.Empty;
                }
            }
        }

        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                if (_playerName != value)
                {
                    _playerName = value;
                    OnPropertyChanged("PlayerName");
                }
            }
        }

        RelayCommand goLeftCommand;
        public ICommand GoLeftCommand
        {
            get
            {
                // Each command is created on first access and then reused, so bindings always get
                // the same instance.
                return goLeftCommand ?? (goLeftCommand = new RelayCommand(param => this.GoLeftCommandExecute(),
                                                    param => this.CanGoLeftCommandExecute()));
            }
        }

        RelayCommand goRightCommand;
        public ICommand GoRightCommand
        {
            get
            {
                return goRightCommand ?? (goRightCommand = new RelayCommand(param => this.GoRightCommandExecute(),
                                                    param => this.CanGoRightCommandExecute()));
            }
        }

        int pointer;

        private void GoLeftCommandExecute()
        {
            pointer--;
            // The position shown is pointer + 1, so index 0 appears as "1. name".
            PlayerName = (pointer + 1).ToString() + ". " + WaitingList[pointer];
        }

        private bool CanGoLeftCommandExecute()
        {
            // Left is allowed only with at least two entries and when the current entry is not the
            // first.
            if (WaitingList != null && WaitingList.Count > 1 && pointer > 0)
                return true;

            return false;
        }

        private void GoRightCommandExecute()
        {
            pointer++;

            PlayerName = (pointer + 1).ToString() + ". " + WaitingList[pointer];
        }

        private bool CanGoRightCommandExecute()
        {
            // Right is allowed only before the last index. For example, with 3 entries it stops at
            // pointer 2, which shows "3. name".
            if (WaitingList != null && WaitingList.Count > 1 && pointer < WaitingList.Count - 1)
                return true;

            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
