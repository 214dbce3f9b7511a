/*
 * Drives a tournament rebuy / re-entry dialog. ShowRebuy or ShowReEntry stores the table and picks
 * a deadline. It then queues Display, which fills the fee labels and makes the control visible. A
 * one-second DispatcherTimer counts down to the deadline, and once the deadline passes SetTimeOver
 * disables all buttons. Each button handler hides the dialog, stops the timer and sends a request
 * through OBROZO. _table, _untilLocal, _timerOver and _isPlayerOutOfMoney are shared between the
 * Show call and the later clicks and ticks, so a Show call must come first.
 */
using CyneNor.Server;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CyneNor.uc
{
    public partial class ucRebuy : UserControl
    {

        /// <summary>
        /// Created fresh on each Show call with a deadline. That DispatcherTimer constructor starts
        /// the timer at once, so there is no separate Start call.
        /// </summary>
        DispatcherTimer _timer;
        /// <summary>
        /// DateTime.MinValue means no deadline, and then no countdown is run.
        /// </summary>
        DateTime _untilLocal;
        /// <summary>
        /// Reset to false only when a deadline exists. With DateTime.MinValue it keeps its value
        /// from the previous Show call.
        /// </summary>
        bool _timerOver;
        Table _table;
        /// <summary>
        /// True when ShowRebuy received an untilGmt value. It decides the deadline source, the
        /// auto-rebuy and whether Cancel sends a decline.
        /// </summary>
        bool _isPlayerOutOfMoney;

        public ucRebuy()
        {
            InitializeComponent();
            // Skipped in the designer because Dic.Get is a runtime lookup.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }

        private void Translate()
        {
            lblTextAvailableMoney.Content = Dic.Get("GlobalAvailable");
            lblOtherTableText.Content = Dic.Get("ReloadOnOtherTables");
            lblHouseFeeText.Content = Dic.Get("TournamentHouseFee");
            lblTotalText.Content = Dic.Get("GlobalTotal");

            cmdCancel.Content = Dic.Get("GlobalCancel");
            cmdRebuy.Content = Dic.Get("GlobalRebuy");
            cmdRebuy2X.Content = Dic.Get("GlobalRebuy2X");
            cmdReEntry.Content = Dic.Get("GlobalReEntry");
        }

        int IdTable => _table.Id;
        int IdTournament => _table.Tour.Id;
        /// <summary>
        /// _table and _isPlayerOutOfMoney are set before the null check on Me, so an early return
        /// still changes what later clicks use.
        /// </summary>
        public void ShowRebuy(Table table, DateTime? untilGmt = null)
        {
            _isPlayerOutOfMoney = untilGmt != null;
            _table = table;
            var me = table.Me;
            if (me == null)
                return;
            if (_isPlayerOutOfMoney)
                _untilLocal = untilGmt.Value.ToLocalTime();
            else if (!_isPlayerOutOfMoney)
                _untilLocal = _table.Tour.Summary.DateRebuyUntil;
            cmdReEntry.Visibility = Visibility.Hidden;
            cmdRebuy.Visibility = Visibility.Visible;
            Display(ActionType.Rebuy);
            lblNbRebuyUsed.Content = me.NbRebuy;
            var summary = table.Tour.Summary;
            // When ok is false the used count turns red and both rebuy buttons are disabled.
            bool ok = me.NbRebuy < summary.ReBuyNbLimit;

            lblNbRebuyUsed.Foreground = ok ? Brushes.White : Brushes.Red;
            // Stops any earlier countdown before a new timer may replace it, so two timers never
            // update the same label.
            _timer?.Stop();
            if (_untilLocal != DateTime.MinValue)
            {
                _timerOver = false;
                if (_untilLocal < DateTime.Now)
                    SetTimeOver();
                else
                    _timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Render, (o, args) => { Timer_Tick(); }, Dispatcher);
            }
            lblTimeRemaining.Foreground = _timerOver ? Brushes.Red : Brushes.Lime;
            long moneyAvailable = OBROZO.Current.GetMoneyBalance(table.Currency, AccountType.CashOnTable);
            // The on-table balance is reduced by one EntryFeeWithHouseFee per entry, rebuy and
            // add-on already taken. With a fee of 110, one rebuy, no add-on and 500 on tables, 500
            // − 110 × 2 = 280, so divOnTables is shown.
            moneyAvailable -= (summary.EntryFeeWithHouseFee * (1 + me.NbRebuy + me.NbAddOn));
            lblOtherTableValue.Content = Formatting.FormatNumberWithUnit(moneyAvailable, table.Currency, FormatingMode.DisplayZero);
            Util.SetVisible(divOnTables, moneyAvailable > 0);

            // With ReBuyThreshold 1000 and TournamentStartupChips 1500, a single rebuy in
            // double-rebuy mode is allowed up to 2500 chips. The 2X button still needs Money ≤
            // 1000.
            int maxBuyIn = summary.ReBuyThreshold + summary.TournamentStartupChips;
            var mygGlobalAvailableMoney = OBROZO.Current.GetMoneyBalance(table.Currency, AccountType.CashAvailable);

            var isOkToRebuy = me.Money <= summary.ReBuyThreshold;
            var isOkToRebuyLower = me.Money <= maxBuyIn;

            if (summary.DoubleRebuy)
                cmdRebuy.IsEnabled = mygGlobalAvailableMoney >= summary.EntryFeeWithHouseFee && !_timerOver && ok && isOkToRebuyLower;
            else
                cmdRebuy.IsEnabled = mygGlobalAvailableMoney >= summary.EntryFeeWithHouseFee && !_timerOver && ok && isOkToRebuy;
            Util.SetVisible(cmdRebuy2X, summary.DoubleRebuy);
            cmdRebuy2X.IsEnabled = mygGlobalAvailableMoney >= summary.EntryFeeWithHouseFee * 2 && !_timerOver && ok && isOkToRebuy;

            lblThreshold.Visibility = Visibility.Hidden;
            if (_isPlayerOutOfMoney)
            {
                // Queued with BeginInvoke at the same priority as Display's update, which was
                // queued first. Display therefore shows the dialog before the handler hides it
                // again. The handler is called directly, so the button's IsEnabled state is not
                // checked.
                if (SettingsUser.Current.AutoRebuy2XTournament)
                    Dispatcher.BeginInvoke(new Action(() => cmdRebuy2X_Click(null, null)));
                else if (SettingsUser.Current.AutoRebuyTournament)
                    Dispatcher.BeginInvoke(new Action(() => cmdRebuy_Click(null, null)));
            }

            // Only the first matching message is shown. An expired rebuy period takes precedence
            // over the chip-limit messages.
            if (!_isPlayerOutOfMoney && summary.ReBuyPeriod < summary.BlindLevel)
            {
                lblThreshold.Visibility = Visibility.Visible;
                lblThreshold.Text = "The period of time to Rebuy has expired.";
            }
            else if (summary.DoubleRebuy && !isOkToRebuyLower)
            {
                lblThreshold.Visibility = Visibility.Visible;
                lblThreshold.Text = $"Rebuy are allowed for player with less than {maxBuyIn} chips. You currently have {me.Money} chips";
            }
            else if (!summary.DoubleRebuy && !isOkToRebuy)
            {
                lblThreshold.Visibility = Visibility.Visible;
                lblThreshold.Text = $"Rebuy are allowed for player with less than {summary.ReBuyThreshold} chips. You currently have {me.Money} chips";
            }
        }

        /// <summary>
        /// Has no check on table.Me. The deadline is the registration end, and only the re-entry
        /// button stays visible.
        /// </summary>
        public void ShowReEntry(Table table, int nbReEntryAlreadyUsed)
        {
            _table = table;
            cmdRebuy.Visibility = Visibility.Hidden;
            cmdRebuy2X.Visibility = Visibility.Hidden;
            cmdReEntry.Visibility = Visibility.Visible;
            Display(ActionType.ReEntry);
            lblNbRebuyUsed.Content = nbReEntryAlreadyUsed;
            lblThreshold.Visibility = Visibility.Hidden;
            _untilLocal = _table.Tour.Summary.DateRegisterUntil;
            _timer?.Stop();
            if (_untilLocal != DateTime.MinValue)
            {
                _timerOver = false;
                if (_untilLocal < DateTime.Now)
                    SetTimeOver();
                else
                    _timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Render, (o, args) => { Timer_Tick(); }, Dispatcher);
            }
            // Read after the timer setup, so a deadline that has already passed leaves the button
            // disabled.
            cmdReEntry.IsEnabled = !_timerOver;
            lblTimeRemaining.Foreground = _timerOver ? Brushes.Red : Brushes.White;
        }

        /// <summary>
        /// The work runs later on the dispatcher and reads _table at that time, not at the time of
        /// the call. The last statement makes the control visible.
        /// </summary>
        private void Display(ActionType actionType)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TournamentSummary tournamentSummary = _table.Tour.Summary;
                string actionLabel = null;
                switch (actionType)
                {
                    case ActionType.Rebuy:
                        actionLabel = Dic.Get("GlobalRebuy");
                        break;
                    case ActionType.ReEntry:
                        actionLabel = Dic.Get("GlobalReEntry");
                        break;
                }

                lblNbRebuyAllowed.Content = tournamentSummary.ReBuyNbLimit;
                lblTitle.Text = actionLabel;
                lblFeeText.Content = actionLabel;
                lblNbRebuyAllowedText.Content = "Nb " + actionLabel + " allowed";
                lblNbRebuyUsedText.Content = "Nb " + actionLabel + " used";
                lblEntryFee.Content = Formatting.FormatNumberWithUnit(tournamentSummary.EntryFee, _table.Currency, FormatingMode.None);
                // Shows a zero house fee when OptionNoFeesOnRebuyAndAddOn is set, whatever
                // HouseFee holds.
                lblHouseFee.Content = Formatting.FormatNumberWithUnit(tournamentSummary.OptionNoFeesOnRebuyAndAddOn ? 0 : tournamentSummary.HouseFee, _table.Currency, FormatingMode.DisplayZero);
                lblTotal.Content = Formatting.FormatNumberWithUnit(tournamentSummary.RebuyFeeWithHouseFee, _table.Currency, FormatingMode.None);
                long moneyAvailable = OBROZO.Current.GetMoneyBalance(_table.Currency, AccountType.CashAvailable);
                lblAvailable.Content = Formatting.FormatNumberWithUnit(moneyAvailable, _table.Currency, FormatingMode.DisplayZero);
                // Turns red when the available cash is below one EntryFeeWithHouseFee.
                lblAvailable.Foreground = (moneyAvailable >= tournamentSummary.EntryFeeWithHouseFee) ? Brushes.White : Brushes.Red;
                Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Once the deadline has passed, the tick marks time over and stops the timer. Otherwise it
        /// shows the remaining time.
        /// </summary>
        private void Timer_Tick()
        {
            if (_untilLocal < DateTime.Now)
            {
                SetTimeOver();
                StopTimer();
            }
            else
                lblTimeRemaining.Text = Util.TimeSpanToString(_untilLocal.Subtract(DateTime.Now));
        }

        /// <summary>
        /// Disables all three action buttons whichever mode is shown. Nothing re-enables them until
        /// the next Show call.
        /// </summary>
        private void SetTimeOver()
        {
            lblTimeRemaining.Text = Dic.Get("TournamentLobbyTimeOver");
            lblTimeRemaining.Foreground = Brushes.Red;
            _timerOver = true;
            cmdRebuy.IsEnabled = false;
            cmdRebuy2X.IsEnabled = false;
            cmdReEntry.IsEnabled = false;
        }

        public void StopTimer()
        {
            if (_timer != null && _timer.IsEnabled)
                _timer.Stop();
        }

        private void cmdRebuy_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            StopTimer();
            OBROZO.Current.Send(ClientMsg.BuyChips(IdTable, 1, IdTournament));
        }

        private void cmdReEntry_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            StopTimer();
            OBROZO.TournamentRegister(IdTournament, true);
        }

        private void cmdRebuy2X_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            StopTimer();
            OBROZO.Current.Send(ClientMsg.BuyChips(IdTable, 2, IdTournament));
        }

        /// <summary>
        /// The decline, a count of −1, is sent only in the out-of-money case. Cancelling a
        /// voluntary rebuy just hides the dialog.
        /// </summary>
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            StopTimer();
            if (_isPlayerOutOfMoney)
                OBROZO.Current.Send(ClientMsg.BuyChips(IdTable, -1, IdTournament));
        }

        private void Overlay_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only clicks on the overlay itself count, so clicks on the dialog's own controls
            // inside it do not cancel.
            if (e.OriginalSource != Overlay) return;
            cmdCancel_Click(sender, e);
        }

        /// <summary>
        /// Selects which localized word Display uses for the title and count labels.
        /// </summary>
        private enum ActionType
        {
            Rebuy,
            ReEntry
        }
    }
}
