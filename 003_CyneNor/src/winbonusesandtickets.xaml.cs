/*
 * Window that lists, for one currency, the player's rakeback gifts, deposit and signup bonuses,
 * and tickets, along with a points balance that the bonuses use. The constructor loads balances,
 * gifts, tickets and tab visibility, and subscribes to four OBROZO.Current events that later
 * rebuild just the affected data; OnClosed removes those handlers. RefreshBonusPresentation pushes
 * the current balance into every bonus and re-raises notifications for the computed Trb and
 * visibility properties, which have no backing fields. A one-minute DispatcherTimer repeats that
 * refresh so bindings re-read those values even without server messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;

namespace CyneNor
{
    public partial class WinBonusesAndTickets : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed for the window's lifetime; the gift, ticket and balance filters and the
        /// MoneyConverter all use it.
        /// </summary>
        private Server.Currency _currency;

        private bool _showPoints;

        private long _playerBalance;

        /// <summary>
        /// Formatted text of PlayerBalance, rebuilt by RefreshPlayerBalances.
        /// </summary>
        private string _pointsAvailable;

        private DateTime? _trbNextUnlock;

        /// <summary>
        /// All gifts for _currency; RBBonuses and Bonuses are both filtered from this snapshot, and
        /// gifts of other types stay only here.
        /// </summary>
        private ObservableCollection<CyneNor.Server.Gift> _gifts;

        private ObservableCollection<CyneNor.Models.DepositBonus> _bonuses;

        private ObservableCollection<CyneNor.Server.Gift> _rbbonuses;

        private ObservableCollection<CyneNor.Server.Models.TicketInfo> _ticketsForCurrency;

        /// <summary>
        /// Ticks on the UI thread, so its handler can touch bindings and controls directly; it is
        /// stopped and unhooked in OnClosed.
        /// </summary>
        private readonly DispatcherTimer _bonusTimer;

        public WinBonusesAndTickets(Server.Currency currency)
        {
            _currency = currency;
            // Must run first, because Translate, the MoneyConverter lookup in Resources and
            // SetBonusesVisibility all use controls and resources it creates.
            InitializeComponent();
            Translate();
            DataContext = this;

            ((CyneNor.Converters.MoneyConverter)Resources["MoneyConverter"]).Currency = _currency;

            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            OBROZO.Current.OnGiftsChanged += Current_OnGiftsChanged;
            OBROZO.Current.OnTicketsChanged += Current_OnTicketsChanged;
            OBROZO.Current.OnSettingChanged += Current_OnSettingChanged;

            // Runs before SetGiftsAndBonuses so each DepositBonus is built with the loaded
            // PlayerBalance rather than zero.
            RefreshPlayerBalances();
            SetGiftsAndBonuses();
            SetTickets();
            SetBonusesVisibility();

            _bonusTimer = new DispatcherTimer();
            _bonusTimer.Interval = TimeSpan.FromMinutes(1.0);
            _bonusTimer.Tick += BonusTimer_Tick;
            _bonusTimer.Start();
        }

        /// <summary>
        /// The setter reapplies divPoint visibility even when the value is unchanged;
        /// RefreshBonusPresentation depends on this when it assigns the field back to itself after
        /// the Trb setting may have changed.
        /// </summary>
        public bool ShowPoints
        {
            get => _showPoints;
            set
            {
                _showPoints = value;
                // divPoint is visible only when points are wanted and the Trb unlock mode is off.
                Util.SetVisible(divPoint, _showPoints && !SettingsLocal.Current.FirstDepositBonusUnlockWithTrb);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed from settings with no backing field, so bindings see a change only when
        /// RefreshBonusPresentation raises this name.
        /// </summary>
        public Visibility BonusPointsVisibility =>
            SettingsLocal.Current.FirstDepositBonusUnlockWithTrb
                ? Visibility.Collapsed
                : Visibility.Visible;

        public Visibility TrbVisibility =>
            SettingsLocal.Current.FirstDepositBonusUnlockWithTrb
                ? Visibility.Visible
                : Visibility.Collapsed;

        /// <summary>
        /// Splits the localized text at the first "{0}%" into the text before and after it, so the
        /// view can place the percentage between them. Example: "Unlock {0}% per hand" gives
        /// ["Unlock ", " per hand"]. Text without the placeholder gives [whole text, ""], so
        /// callers always get two parts.
        /// </summary>
        public string[] TrbUnlockRateParts
        {
            get
            {
                string[] parts = Dic.Get("BonusTrbUnlockRate").Split(new string[] { "{0}%" }, 2, StringSplitOptions.None);

                return parts.Length == 2
                    ? parts
                    : new string[] { parts[0], string.Empty };
            }
        }

        /// <summary>
        /// The setting is a fraction shown as a percent: 0.05 becomes 5.00.
        /// </summary>
        public decimal TrbUnlockRatePercentage => SettingsLocal.Current.FirstDepositBonusTrbPercentage * 100m;

        /// <summary>
        /// Non-empty only when at least one bonus exists and every bonus has StillLocked equal to
        /// zero; a null or empty list gives empty text.
        /// </summary>
        public string TrbPayoutStatus =>
            Bonuses != null && Bonuses.Count > 0 && Bonuses.All(x => x.StillLocked == 0)
                ? Dic.Get("BonusFullyUnlocked")
                : string.Empty;

        public DateTime? TrbNextUnlock
        {
            get => _trbNextUnlock;
            set
            {
                // Assigning the same value raises nothing; a real change also re-notifies
                // TrbNextUnlockVisibility, which depends on it.
                if (_trbNextUnlock == value)
                    return;

                _trbNextUnlock = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TrbNextUnlockVisibility));
            }
        }

        /// <summary>
        /// Hidden once TrbPayoutStatus reports that everything is unlocked, even when a next-unlock
        /// time is set.
        /// </summary>
        public Visibility TrbNextUnlockVisibility =>
            TrbNextUnlock.HasValue && string.IsNullOrEmpty(TrbPayoutStatus)
                ? Visibility.Visible
                : Visibility.Collapsed;

        private void Translate()
        {
            Title = Dic.Get("GlobalBonusesAndTickets");
            lblRakeback.Text = Dic.Get("GlobalRakeback");
            lblBonuses.Text = Dic.Get("GlobalBonuses");
            // Only this lookup falls back to empty text when Dic.Get returns null.
            lblTickets.Text = Dic.Get("LobbyTickets") ?? "";

            txtPointsAvailable.Text = Dic.Get("GlobalPoints");
            txtPointsRequired.Text = Dic.Get("GlobalPointsRequired");

            // The chained assignment fills both name headers from the same key.
            txtBonusName.Text = txtRBBonusName.Text = Dic.Get("LobbyName");
            txtRBBonusValue.Text = Dic.Get("LobbyValue");
            txtBonusValue.Text = Dic.Get("BonusTotal");
            txtBonusClaimed.Text = Dic.Get("BonusClaimed");
            txtBonusLocked.Text = Dic.Get("BonusStillLocked");

            txtTicketName.Text = Dic.Get("LobbyName");
            txtTicketValue.Text = Dic.Get("LobbyValue");
            txtTicketQuantity.Text = Dic.Get("LobbyQuantity");
        }

        public long PlayerBalance
        {
            get => _playerBalance;
            set
            {
                if (_playerBalance == value)
                    return;

                _playerBalance = value;
                OnPropertyChanged();
            }
        }

        public string PointsAvailable
        {
            get => _pointsAvailable;
            set
            {
                if (_pointsAvailable == value)
                    return;

                _pointsAvailable = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<CyneNor.Server.Gift> RBBonuses
        {
            get => _rbbonuses;
            set
            {
                // Equality here is by reference, so every freshly built collection from
                // SetGiftsAndBonuses raises a notification.
                if (_rbbonuses == value)
                    return;

                _rbbonuses = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<CyneNor.Models.DepositBonus> Bonuses
        {
            get => _bonuses;
            set
            {
                if (_bonuses == value)
                    return;

                _bonuses = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<CyneNor.Server.Models.TicketInfo> TicketsForCurrency
        {
            get => _ticketsForCurrency;
            set
            {
                if (_ticketsForCurrency == value)
                    return;

                _ticketsForCurrency = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilds both lists from a new snapshot on every call instead of editing them in place,
        /// so the view rebinds to new collections.
        /// </summary>
        private void SetGiftsAndBonuses()
        {
            _gifts = new ObservableCollection<Server.Gift>(OBROZO.Current.Gifts
                .Where(g => g.Currency == _currency));

            RBBonuses = new ObservableCollection<Server.Gift>(_gifts.Where(x => x.Type == Server.GiftType.RakeBack));

            // Each bonus wraps a deposit or signup gift and receives the current PlayerBalance,
            // which is why balances are loaded before this runs.
            Bonuses = new ObservableCollection<CyneNor.Models.DepositBonus>(
                _gifts
                    .Where(x => x.Type == Server.GiftType.DepositBonus || x.Type == Server.GiftType.SignupBonus)
                    .Select(x => new CyneNor.Models.DepositBonus(x, PlayerBalance)));

            RefreshBonusPresentation();
        }

        /// <summary>
        /// Needed because the computed properties read settings and bonus state that change without
        /// going through any setter.
        /// </summary>
        private void RefreshBonusPresentation()
        {
            if (Bonuses != null)
                foreach (CyneNor.Models.DepositBonus bonus in Bonuses)
                    bonus.Refresh(PlayerBalance);

            // Self-assignment re-runs the ShowPoints setter, re-evaluating divPoint against the
            // current Trb setting.
            ShowPoints = _showPoints;
            OnPropertyChanged(nameof(BonusPointsVisibility));
            OnPropertyChanged(nameof(TrbVisibility));
            OnPropertyChanged(nameof(TrbUnlockRateParts));
            OnPropertyChanged(nameof(TrbUnlockRatePercentage));
            OnPropertyChanged(nameof(TrbPayoutStatus));
            OnPropertyChanged(nameof(TrbNextUnlockVisibility));
        }

        private void BonusTimer_Tick(object sender, EventArgs e)
        {
            RefreshBonusPresentation();
        }

        /// <summary>
        /// Without these removals, the long-lived OBROZO.Current would keep referencing this window
        /// and calling its handlers after it closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _bonusTimer.Stop();
            _bonusTimer.Tick -= BonusTimer_Tick;
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
            OBROZO.Current.OnGiftsChanged -= Current_OnGiftsChanged;
            OBROZO.Current.OnTicketsChanged -= Current_OnTicketsChanged;
            OBROZO.Current.OnSettingChanged -= Current_OnSettingChanged;
            base.OnClosed(e);
        }

        private void SetTickets()
        {
            TicketsForCurrency = new ObservableCollection<CyneNor.Server.Models.TicketInfo>(OBROZO.Current.Tickets.Where(x => x.Currency == _currency));
        }

        private void RefreshPlayerBalances()
        {
            // Balance of the PointsToUnlock account for this currency; the same value is handed to
            // every DepositBonus.
            PlayerBalance = OBROZO.Current.GetMoneyBalance(_currency, AccountType.PointsToUnlock);
            // Formatted with the Points unit, whatever _currency is.
            PointsAvailable = Formatting.FormatNumberWithUnit(PlayerBalance, Currency.Points, FormatingMode.DisplayZero);
            RefreshBonusPresentation();
        }

        /// <summary>
        /// Only PlayerBalance messages trigger work here; every other type is ignored.
        /// </summary>
        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            if (msg.Type == ServerMsgType.PlayerBalance)
                RefreshPlayerBalances();
        }

        /// <summary>
        /// The list argument is ignored; SetGiftsAndBonuses re-reads OBROZO.Current.Gifts and
        /// filters it by currency.
        /// </summary>
        private void Current_OnGiftsChanged(List<Gift> gifts)
        {
            SetGiftsAndBonuses();
        }

        /// <summary>
        /// The list argument is ignored; tickets are re-read from OBROZO.Current and filtered.
        /// </summary>
        private void Current_OnTicketsChanged(List<TicketInfo> tickets)
        {
            SetTickets();
        }

        /// <summary>
        /// A settings change can alter both the tab set and the Trb mode, so both are reapplied.
        /// </summary>
        private void Current_OnSettingChanged()
        {
            SetBonusesVisibility();
            RefreshBonusPresentation();
        }

        /// <summary>
        /// Tabs are removed, never added back, so a tab removed after a settings change stays gone
        /// for this window.
        /// </summary>
        private void SetBonusesVisibility()
        {
            if (SettingsLocal.Current.UseTrueRakeback || !OBROZO.Current.SkinSettings.shouldHaveGiftsRakeBackTab)
                tabControl.Items.Remove(tabRakeback);

            // Removes the Bonuses tab only when an entry for this currency exists and is
            // explicitly disabled; a null list, no matching entry, or Enabled being anything but
            // false keeps the tab.
            if (SettingsLocal.Current.FDBEnabled?.FirstOrDefault(x => x.Currency == _currency)?.Enabled == false)
                tabControl.Items.Remove(tabBonuses);

            if (!OBROZO.Current.SkinSettings.shouldHaveGiftsTicketsTab)
                tabControl.Items.Remove(tabTickets);
        }

        private void btnUnlockBonus_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag carries the gift id and must hold a boxed int for this cast
            // to succeed.
            int giftId = (int)(sender as Button).Tag;
            OBROZO.Current.Send(new ClientMsg()
            {
                Type = Server.ClientMsgType.GiftUnlock,
                Value = giftId
            });

            MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Matches tabs by their Name strings, so these comparisons depend on the XAML names
        /// tabRakeback and tabBonuses.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabControl.SelectedItem == null)
                return;

            if ((tabControl.SelectedItem as FrameworkElement).Name == "tabRakeback")
            {
                // The null-conditional call tolerates a missing explainer control; the reopen
                // button is shown according to the static GetIsVisible check for the same
                // location.
                ucBannerExplainerGifts?.ShowExplainer(FeatureBannerLocation.RakebackInfo, false);
                Util.SetVisible(btnShowRkbBannerExplainer, uc.ucBannerExplainer.GetIsVisible(FeatureBannerLocation.RakebackInfo));
            }
            else if ((tabControl.SelectedItem as FrameworkElement).Name == "tabBonuses")
            {
                ucBannerExplainerGifts?.ShowExplainer(FeatureBannerLocation.FirstDepositBonusInfo, false);
                Util.SetVisible(btnShowFdbBannerExplainer, uc.ucBannerExplainer.GetIsVisible(FeatureBannerLocation.FirstDepositBonusInfo));
            }
        }

        private void btnShowRkbBannerExplainer_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the tab-change path, this passes no second argument and does not null-check
            // ucBannerExplainerGifts.
            ucBannerExplainerGifts.ShowExplainer(FeatureBannerLocation.RakebackInfo);
        }

        private void btnShowFdbBannerExplainer_Click(object sender, RoutedEventArgs e)
        {
            ucBannerExplainerGifts.ShowExplainer(FeatureBannerLocation.FirstDepositBonusInfo);
        }
    }
}
