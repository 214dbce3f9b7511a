/*
 * Shows the transaction history for the locally configured real-money currency, as fetched from
 * the server. The constructor binds the window to itself, gives the MoneyConverter resource that
 * currency, subscribes to OBROZO custom messages and only then sends the request. A
 * TransactionsHistory reply replaces the whole collection, which raises PropertyChanged so
 * bindings refresh. The cancel command only sends a request, and the subscription is dropped when
 * the window closes.
 */
using CyneNorServer;
using CyneNorServer.Models;
using CyneNor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace CyneNor
{
    public partial class WinCashierHistory : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Read once when the window is created, so the request, the converter and every cancel use
        /// this currency even if the setting changes while the window is open.
        /// </summary>
        private Currency _currency = SettingsLocal.Current.RealMoney;

        public WinCashierHistory()
        {
            InitializeComponent();

            this.DataContext = this;

            Transactions = new ObservableCollection<TransactionsHistory>();
            (this.FindResource("MoneyConverter") as MoneyConvertor).Currency = _currency;

            // Attached before the request is sent so that a quick reply already finds the handler
            // in place.
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            // Without this, the event on OBROZO.Current keeps a reference to the closed window and
            // keeps calling its handler.
            this.Closed += (s, e) => OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;

            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.TransactionsHistory, Currency = _currency });
        }

        private ObservableCollection<TransactionsHistory> transactions;
        public ObservableCollection<TransactionsHistory> Transactions
        {
            get
            {
                return transactions;
            }
            set
            {
                // A reference check: assigning a new collection always notifies, while assigning
                // the same instance does nothing.
                if (transactions != value)
                {
                    transactions = value;
                    this.OnPropertyChanged("Transactions");
                }
            }
        }

        private RelayCommand cancelTransactionCommand;
        public ICommand CancelTransactionCommand
        {
            get
            {
                // The command is created on first access and reused after that.
                return cancelTransactionCommand ?? (cancelTransactionCommand = new RelayCommand(CancelTransactionCommandExecute));
            }
        }

        private void CancelTransactionCommandExecute(object param)
        {
            // The request carries only the currency, and the local list is left unchanged here.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.CancelTransaction, Currency = _currency });
        }

        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if (type == CustomMessageType.TransactionsHistory)
            {
                // If msg is not a List<TransactionsHistory>, the as cast gives null and this
                // constructor throws ArgumentNullException.
                Transactions = new ObservableCollection<TransactionsHistory>(msg as List<TransactionsHistory>);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check makes raising it a no-op.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
