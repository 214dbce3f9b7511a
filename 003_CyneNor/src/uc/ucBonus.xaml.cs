/*
 * Holds two lobby menus. ucBonus shows the player's points and the gifts they can unlock; clicking
 * a gift's button closes the menu and sends an unlock message carrying the gift id. ucTickets
 * keeps the full ticket list pushed by ticket-change events and shows only the tickets in the
 * currently chosen currency. After each filtering pass it hides itself when nothing matches, or
 * else shows a count in its header. Both translate their labels once, at construction.
 */
using CyneNor.Converters;
using CyneNor.Server;
using CyneNor.Server.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Logique d'interaction pour ucBonus.xaml
    /// </summary>
    public partial class ucBonus : UserControl, INotifyPropertyChanged
    {
        private long _playerBalance;
        private ObservableCollection<Gift> _gifts;
        public ucBonus()
        {
            InitializeComponent();
            DataContext = this;

            // Called after InitializeComponent, because the named text elements only exist once
            // the XAML is loaded.
            Translate();
            // The as cast leaves this null if the resource is missing or of another type.
            MoneyConverter = Resources["MoneyConverter"] as MoneyConverter;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Public properties

        public MoneyConverter MoneyConverter { get; }

        public long PlayerBalance
        {
            get => _playerBalance;
            set
            {
                // Equal values return early, so bindings are not notified when the balance has not
                // changed.
                if (_playerBalance == value) return;
                _playerBalance = value;
                OnPropertyChanged(nameof(PlayerBalance));
            }
        }

        public ObservableCollection<Gift> Gifts
        {
            get => _gifts;
            set
            {
                // Compared by reference: assigning a new collection rebinds the list, while adding
                // to the current one is reported by the collection itself.
                if (_gifts == value) return;
                _gifts = value;
                OnPropertyChanged(nameof(Gifts));
            }
        }

        #endregion Public properties

        private void Translate()
        {
            txtPointsAvailable.Text = Dic.Get("GlobalPoints");
            txtPointsRequired.Text = Dic.Get("GlobalPointsRequired");
            ToolTip = Dic.Get("LobbyBonusTT");
            lblBonus.Text = Dic.Get("LobbyBonus");
            txtName.Text = Dic.Get("LobbyName");
            txtValue.Text = Dic.Get("LobbyValue");
        }

        private void btnUnlockBonus_Click(object sender, RoutedEventArgs e)
        {
            // Closes the bonus menu before sending so it does not stay open after the choice.
            menuBonuses.IsSubmenuOpen = false;
            var button = sender as Button;

            // The button's Tag must hold a boxed int gift id; any other value makes this cast
            // throw.
            int giftId = (int)button.Tag;
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.GiftUnlock,
                Value = giftId
            });
             
            // Moves keyboard focus away from the clicked button, toward the last element in the
            // navigation order.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
        }
    }

    /// <summary>
    /// Logique d'interaction pour ucTickets.xaml
    /// </summary>
    public partial class ucTickets : UserControl, INotifyPropertyChanged
    {
        private ObservableCollection<TicketInfo> _ticketsForCurrency;
        private Currency _currency;
        private MoneyConverter _moneyConverter;
        public ucTickets()
        {
            InitializeComponent();
            DataContext = this;

            Translate();
            
            _moneyConverter = Resources[ "MoneyConverter"] as MoneyConverter;
            // Ticket updates arrive through this event for the lifetime of the control, each one
            // refiltering with the last chosen currency.
            OBROZO.Current.OnTicketsChanged += Current_OnTicketsChanged; ;
        }

        private void Translate()
        {
            
            txtName.Text = Dic.Get("LobbyName");
            txtValue.Text = Dic.Get("LobbyValue");
            txtQuantity.Text = Dic.Get("LobbyQuantity");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Public properties

        /// <summary>
        /// All tickets
        /// </summary>
        public List<TicketInfo> Tickets { get; set; }
        
        /// <summary>
        /// Tickets witch match selected lobby currency 
        /// </summary>
        public ObservableCollection<TicketInfo> TicketsForCurrency
        {
            get => _ticketsForCurrency;
            set
            {
                if (_ticketsForCurrency == value) return;
                _ticketsForCurrency = value;
                OnPropertyChanged(nameof(TicketsForCurrency));
            }
        }
        #endregion Public properties

        /// <summary>
        /// Filter all tickets for a given lobby currency
        /// </summary>
        /// <param name="currency"></param>
        public void SetTicketsForCurrency(Currency currency)
        {
            
            // Stored even when no tickets have arrived yet, so the next ticket event filters with
            // this currency; the converter also formats amounts in it.
            _moneyConverter.Currency = _currency = currency;

            if (Tickets == null) return;

            // A fresh collection is built each time, so the binding sees one property change
            // rather than many item changes.
            TicketsForCurrency = new ObservableCollection<TicketInfo>();

            foreach (var t in Tickets)
            {
                if (t.Currency == currency)
                {
                    TicketsForCurrency.Add(t);
                }
            }
            // Deferred at Render priority, so visibility and the header are updated after the
            // current work; with three matching tickets the header reads the translated label
            // followed by [3].
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                if (_ticketsForCurrency.Count == 0)
                {
                    Visibility = Visibility.Collapsed;
                }
                else
                {
                    Visibility = Visibility.Visible;
                    txtTickets.Text = $"{Dic.Get("LobbyTickets")} [{_ticketsForCurrency.Count}]";
                }
            }));
        }
      
        private void Current_OnTicketsChanged(List<TicketInfo> tickets)
        {
            Tickets = tickets;
            // Before SetTicketsForCurrency is first called, this filters by the default Currency
            // value.
            SetTicketsForCurrency(_currency);
        }
    }
}
