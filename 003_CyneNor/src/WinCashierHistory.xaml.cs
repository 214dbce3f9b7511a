/*
 * Shows the player's cashier transactions for one currency and lets the player ask to cancel a
 * withdrawal. The constructor picks the currency, localizes the headers, sets up the money
 * converter, hides columns based on settings, and then subscribes to the server's custom messages.
 * Once the window has loaded, it asks the server for the history. The reply comes back through the
 * custom-message handler, which swaps in a new collection that the grid picks up through the
 * property-change notification. Each row's cancel button binds through the window's DataContext to
 * one shared command, which sends the cancel message for the same currency.
 */
using CyneNor.Converters;
using CyneNor.Server;
using CyneNor.Server.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using CyneNor.Common;
using System.Windows.Input;

namespace CyneNor
{
    public partial class WinCashierHistory : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to the real-money currency from local settings, and the constructor replaces it
        /// when a currency is passed in.
        /// </summary>
        private readonly Currency _currency = SettingsLocal.Current.RealMoney;
        private ObservableCollection<TransactionsHistory> transactions;
        private RelayCommand cancelTransactionCommand;

        public WinCashierHistory(Currency? currency = null)
        {
            // Must run first, so that the named columns, the label and the MoneyConverter resource
            // exist before the later steps use them.
            InitializeComponent();

            // Both the grid's ItemsSource binding to Transactions and the row buttons' lookup of
            // CancelTransactionCommand go through the DataContext, so the window itself has to be
            // the context.
            DataContext = this;

            Loaded += WinCashierHistory_Loaded;

            if (currency != null)
                _currency = currency.Value;

            Translate();
            Transactions = new ObservableCollection<TransactionsHistory>();

            (FindResource("MoneyConverter") as MoneyConverter).Currency = _currency;

            if (Formatting.NoCurrencySymbol)
                colCurrency.Visibility = Visibility.Collapsed;

            if (SettingsProgram.DisableCancelWithdrawalAction)
                colAction.Visibility = Visibility.Collapsed;

            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            Closed += (s, e) => OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
        }

        private void WinCashierHistory_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);
            // The request carries the chosen currency, and the answer arrives later in
            // Current_OnCustomMessage rather than as a return value here.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.RequestTransactionHistory, Currency = _currency });
        }

        private void Translate()
        {
            Title = Dic.Get("CashierHistory");
            lblPreviousTransactions.Text = Dic.Get("CashierPreviousTransactions");
            colDate.Header = Dic.Get("GlobalDate");
            colType.Header = Dic.Get("GlobalType");
            colAmount.Header = Dic.Get("GlobalAmount");
            colCurrency.Header = Dic.Get("GlobalCurrency");
            colAction.Header = Dic.Get("GlobalAction");
        }

        public ObservableCollection<TransactionsHistory> Transactions
        {
            get { return transactions; }
            set
            {
                // Raises the notification only when a different collection instance is assigned,
                // so assigning the same instance again does nothing.
                if (transactions != value)
                {
                    transactions = value;
                    OnPropertyChanged("Transactions");
                }
            }
        }

        public ICommand CancelTransactionCommand
        {
            // Created on first access and then reused, so every row button shares one command
            // instance.
            get { return cancelTransactionCommand ?? (cancelTransactionCommand = new RelayCommand(CancelTransactionCommandExecute)); }
        }

        private void CancelTransactionCommandExecute(object param)
        {
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.WithdrawalCancel, Currency = _currency });
        }

        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            // Other message types are ignored. The whole list is replaced rather than merged, so
            // each reply shows exactly what the server sent.
            if (type == CustomMessageType.TransactionsHistory)
                Transactions = new ObservableCollection<TransactionsHistory>(msg as List<TransactionsHistory>);
        }

        // Create the OnPropertyChanged method to raise the event
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
