/*
 * Runs a buy-in dialog for one table: from the table's stake limits and the account balances it
 * works out the smallest and largest chip purchase, then keeps a slider and a text box in step on
 * the chosen amount. Show fills the limits and proposes an amount, SetAmount and the two change
 * handlers copy the amount between slider and text under the _isUpdatingAmount guard, and
 * UpdateOkButtonStatus re-checks the amount after each change to enable Buy In and pick a warning.
 * Context must be set before Show or any handler runs. An optional countdown hides the dialog when
 * it runs out, and Cancel can make a chipless player leave the seat.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CyneNor.Common;
using CyneNor.Server;

namespace CyneNor.uc
{
    public partial class ucBuyIn : UserControl
    {
        /// <summary>
        /// Table stake limits in chips (big blind times the seat multipliers); set only when
        /// Context.SummaryRing exists, so otherwise they keep their earlier values, which start at
        /// zero.
        /// </summary>
        private long _tableMin;
        /// <summary>
        /// Purchase bounds worked out in Show: chips to add, not total stack. Show keeps _buyInMin
        /// &lt;= _buyInMax, and both stay within the available balance.
        /// </summary>
        private long _buyInMin;
        private long _tableMax;
        private long _buyInMax;
        private long _buyInDefault;
        private DispatcherTimer _timer;
        private int _remainingSeconds;
        /// <summary>
        /// Looked up once at construction; the cast gives null if the resource is missing or of
        /// another type, so every use goes through ?.
        /// </summary>
        private readonly Storyboard blinkAnimation = Application.Current.Resources["BlinkAnimationShort"] as Storyboard;
        /// <summary>
        /// Re-entrancy guard: while true, the slider and text box handlers return at once, so one
        /// control's update doesn't bounce back through the other.
        /// </summary>
        private bool _isUpdatingAmount;


        // Determines whether canceling the buy-in dialog should sit out the player
        public bool SitoutOnCancel { get; set; } = true;

        /// <summary>
        /// Updated by DisplayAvailableMoney on each Show; UpdateOkButtonStatus reads balances into
        /// its own locals.
        /// </summary>
        long _cashAvailable = 0;
        long _cashDollarAvailable = 0;
          public ucBuyIn()
        {
            InitializeComponent();
            txtAmount.TextChanged += txtAmount_TextChanged;
        }

        /// <summary>
        /// Fills all captions from the Dic lookup; Show runs it every time, so a language change
        /// shows up the next time the dialog opens.
        /// </summary>
        private void Translate()
        {
            lblTitle.Text = Dic.Get("GlobalBuyIn");
            lblBalanceLabel.Content = Dic.Get("Balance");
            // The cash-dollar label puts "C" and the currency symbol in front of the translated
            // "Balance" word, matching the value prefix built in FormatCashDollarWithPrefix.
            lblCashDollarBalanceLabel.Content = $"C{Server.CurrencyInfo.GetCurrencyInfo(Context.Currency).Symbol} {Dic.Get("Balance")}";
            lblCurrentChipsText.Content = Dic.Get("ReloadCurrentChips");
            lblOtherTableText.Content = Dic.Get("ReloadOnOtherTables");
            lblTotalText.Content = Dic.Get("GlobalTotal");
            cmdMin.Content = Dic.Get("GlobalMin");
            cmdMax.Content = Dic.Get("GlobalMax");
            cmdCancel.Content = Dic.Get("GlobalCancel");
            cmdBuyIn.Content = Dic.Get("GlobalBuyIn");
            cmdOpenCashier.Content = $"{Dic.Get("ReloadOpenCashier")}...";
            runAdd.Text = $"{Dic.Get("GlobalAdd")}";
            runToThisTable.Text = $"{Dic.Get("GlobalToThisTable")}?";
            txtYouAlreadyHaveMaximumChips.Text = $"{Dic.Get("YouAlreadyHaveMaximumChips")}";
        }

        /// <summary>
        /// Must be set before Show; most members dereference it without a null check.
        /// </summary>
        public Table Context { private get; set; }

        /// <summary>
        /// amountProposed is a target total stack (0 asks for the table default, -1 for the table
        /// maximum), while the dialog works with chips to add. remainingSeconds &gt; 0 starts a
        /// countdown. The body runs through the Dispatcher, so callers on other threads can use it.
        /// </summary>
        public void Show(long amountProposed, int remainingSeconds)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (SettingsProgram.DisableCashier)
                {
                    cmdOpenCashier.Visibility = Visibility.Collapsed;
                }
                Translate();

                // A tournament that isn't running gets no dialog, and the limits are not computed.
                if (Context.IsTournament && !Context.Tour.Summary.IsRunning())
                {
                    this.Visibility = Visibility.Hidden;
                    return;
                }

                long avail = DisplayAvailableMoney();
                long me = 0;
                var player = Context.Me;
                if (player != null)
                {
                    me = player.Money;
                }

                if (Context.SummaryRing != null)
                {
                    lblBlindsValue.Content = Context.BlindStr;
                    // Example: BB 10, TakeSeatMin 40, TakeSeatMax 100, TakeSeatDefault 50 give
                    // _tableMin 400, _tableMax 1000 and _buyInDefault 500.
                    _tableMin = Context.SummaryRing.BB * Context.SummaryRing.TakeSeatMin;
                    _tableMax = Context.SummaryRing.BB * Context.SummaryRing.TakeSeatMax;
                    _buyInDefault = Context.SummaryRing.BB * Context.SummaryRing.TakeSeatDefault;
                }

                // With the example limits, a stack of 300 and a balance of 5000 give _buyInMax =
                // min(1000 - 300, 5000) = 700; a stack already at or above 1000 gives 0.
                if (me >= _tableMax)
                {
                    _buyInMax = 0;
                }
                else
                {
                    _buyInMax = Math.Min(_tableMax - me, avail);
                }
                // Once the stack reaches the table minimum, any top-up from one blind up is
                // allowed (stack 500, blind 10 gives 10). Below the minimum, the purchase must
                // close the gap (stack 300 gives 100).
                if (me >= _tableMin)
                {
                    long blind = Context.Blind > 0 ? Context.Blind : 1;
                    _buyInMin = Math.Min(blind, _buyInMax);
                }
                else
                {
                    _buyInMin = _tableMin - me;
                }
                // Clamping to the balance and then to _buyInMax keeps min <= max. Example: stack
                // 0, minimum 400, balance 250 gives _buyInMax 250 and _buyInMin 250.
                if (_buyInMin > avail)
                {
                    _buyInMin = avail;
                }
                if (_buyInMin > _buyInMax)
                {
                    _buyInMin = _buyInMax;
                }

                // Min and Max are only useful when there is something to buy and the two bounds
                // differ.
                cmdMin.IsEnabled = _buyInMax > 0 && _buyInMin != _buyInMax;
                cmdMax.IsEnabled = _buyInMax > 0 && _buyInMin != _buyInMax;



                txtMin.Text = Server.Formatting.FormatNumberWithUnit(_buyInMin, Context.Currency, FormatingMode.SkipDecimalIfZero);
                txtMax.Text = Server.Formatting.FormatNumberWithUnit(_buyInMax, Context.Currency, FormatingMode.SkipDecimalIfZero);

                if (sliderAmount != null)
                {
                    long sliderMin = Math.Min(_buyInMin, _buyInMax);
                    long sliderMax = Math.Max(_buyInMin, _buyInMax);
                    sliderAmount.Minimum = sliderMin;
                    sliderAmount.Maximum = sliderMax;

                    // The blind is the step for the arrow keys and ticks; a missing or
                    // non-positive blind falls back to 1.
                    long step = (Context?.Blind ?? 0) > 0 ? Context.Blind : 1;
                    if (step <= 0) { step = 1; }
                    sliderAmount.SmallChange = step;
                    sliderAmount.LargeChange = step * 5;
                    sliderAmount.TickFrequency = step;
                    // The slider moves freely; ParseSliderValue and SetAmount do the rounding to
                    // blind multiples.
                    sliderAmount.IsSnapToTickEnabled = false;
                }

                // Both special values are still totals here, which is why the cap below adds the
                // current stack to the balance.
                if (amountProposed == 0)
                {
                    amountProposed = _buyInDefault;
                }
                else if (amountProposed == -1)
                {
                    amountProposed = _tableMax;
                }

                // On ne dépasse pas nos moyens.
                amountProposed = Math.Min(avail + me, amountProposed);

                // Chrono du rebuy
                _remainingSeconds = remainingSeconds;
                if (remainingSeconds > 0)
                {
                    // Any running countdown is stopped before a new one is made, so a repeated
                    // Show never leaves two timers ticking.
                    _timer?.Stop();
                    _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                    _timer.Tick += Timer_Tick;
                    _timer.Start();
                    gridTimer.Visibility = Visibility.Visible;
                    lblTimeRemaining.Text = _remainingSeconds.ToString();
                }
                else
                {
                    _timer?.Stop();
                    gridTimer.Visibility = Visibility.Hidden;
                }

                // Si nous avons déjà des jetons, on ne les montre pas,
                // mais on les soustrait de notre montant proposé.
                // Ex : j'ai déjà 800, mais je propose d'en acheter pour 2000 en plus
                // -> je montre 2000 comme montant/total, mais j'indique quand même que j'ai déjà un stack de 800 et je n'ai alors besoin que d'en acheter 1200
                // Le serveur n'en prend que 1200
                if (me > 0)
                {
                    // Dans le cas d'un proposition auto à la fin du main tour,
                    // on propose de re-remplir toute la table, mais le nombre de jetons doit l'indiquer
                    amountProposed -= me;
                    // Example: a target of 500 with a stack of 300 proposes 200; a target below
                    // the stack proposes 0, which the clamp to _buyInMin then raises.
                    if (amountProposed < 0)
                    {
                        amountProposed = 0;
                    }
                    // The current-chips label is only updated when the stack is positive, so with
                    // no chips it keeps whatever it showed before.
                    lblCurrentChips.Content = Server.Formatting.FormatNumber(me, Context.Currency, FormatingMode.SkipDecimalIfZero);
                }

                // Rounds down to a blind multiple: 215 with blind 10 becomes 210. The clamps below
                // can still give a bound that is not a multiple.
                if (Context.Blind != 0 && amountProposed % Context.Blind != 0)
                {
                    amountProposed -= amountProposed % Context.Blind;
                }

                if (amountProposed < _buyInMin)
                {
                    amountProposed = _buyInMin;
                }

                if (amountProposed > _buyInMax)
                {
                    amountProposed = _buyInMax;
                }

                // SetAmount fills both controls and runs UpdateOkButtonStatus; these calls must
                // come after the limits and slider range above are set.
                SetAmount(amountProposed);
                UpdateOkButtonStatus();
                UpdateIncrementButtons();
                // On montre la fenêtre
                if (player != null || Context.Type != TableType.Ring)
                {
                    this.Visibility = Visibility.Visible;
                }
            });
        }

        /// <summary>
        /// Reads the two spendable balances from OBROZO.Current and shows them. The "other tables"
        /// figure is the CashOnTable balance minus this table's stack. Returns the sum of the cash
        /// and cash-dollar balances, which Show uses as the purchase ceiling.
        /// </summary>
        public long DisplayAvailableMoney()
        {
            _cashAvailable = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.CashAvailable);
            _cashDollarAvailable = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.CashDollarAvailable);
            long avail = _cashAvailable + _cashDollarAvailable;

            lblBalanceValue.Content = _cashAvailable == 0 ? "0" : Server.Formatting.FormatNumberWithUnit(_cashAvailable, Context.Currency, FormatingMode.SkipDecimalIfZero);
            lblCashDollarBalanceValue.Content = FormatCashDollarWithPrefix(Context.Currency, _cashDollarAvailable);
            // The cash-dollar row only shows when that balance is positive.
            Util.SetVisible(divCashDollarBalance, _cashDollarAvailable > 0);
            long onOtherTables = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.CashOnTable);
            if (Context.Me != null)
            {
                onOtherTables -= Context.Me.Money;
            }
            lblOtherTableValue.Content = Server.Formatting.FormatNumberWithUnit(onOtherTables, Context.Currency, FormatingMode.SkipDecimalIfZero);
            return avail;
        }

        private static string FormatCashDollarWithPrefix(Currency currency, long amount)
        {
            // If no currency info is found, the prefix is just "C" with no symbol.
            string symbol = CurrencyInfo.GetCurrencyInfo(currency)?.Symbol ?? string.Empty;
            string formattedAmount = Server.Formatting.FormatNumber(amount, currency, FormatingMode.SkipDecimalIfZero);
            return $"C{symbol}{formattedAmount}";
        }

        /// <summary>
        /// Ticks once a second on the UI thread. At zero the dialog is only hidden: the cancel path
        /// is not run, so no seat change is sent.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            _remainingSeconds--;
            if (_remainingSeconds <= 0)
            {
                _timer.Stop();
                SetTimeOver();
            }
            else
            {
                lblTimeRemaining.Text = _remainingSeconds.ToString();
            }
        }

        private void SetTimeOver()
        {
            gridTimer.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Lets the owner stop the countdown without hiding the dialog.
        /// </summary>
        public void StopTimer()
        {
            if (_timer != null && _timer.IsEnabled)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// The cast cuts off the slider's fraction. Values strictly between 0 and _buyInMax are
        /// rounded down to a blind multiple, so the maximum itself stays reachable even when it is
        /// not a multiple (max 705, blind 10: 705 stays, 704 becomes 700).
        /// </summary>
        private long ParseSliderValue()
        {
            if (sliderAmount == null)
            {
                return 0;
            }

            long value = (long)sliderAmount.Value;
            if (Context != null && Context.Blind != 0 && value > 0 && value < _buyInMax)
            {
                value -= value % Context.Blind;
            }
            return value;
        }

        /// <summary>
        /// Accepts user input with dot or comma in either role: it guesses which mark is the
        /// decimal, strips grouping marks, rewrites the decimal to the current culture's, then
        /// parses with the current culture and falls back to the invariant one. Empty or blank text
        /// fails.
        /// </summary>
        private bool TryParseAmountText(string text, out decimal parsed)
        {
            parsed = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            string raw = text.Trim();
            var numFmt = CultureInfo.CurrentCulture.NumberFormat;
            string groupSep = numFmt.NumberGroupSeparator;
            string decimalSep = numFmt.NumberDecimalSeparator;

            // Always get rid of spaces (some users type thousands with regular spaces)
            string spacesRemoved = raw.Replace(" ", string.Empty);

            // Regular spaces are already gone here; the culture's own group separator is removed
            // further down.
            bool hasDot = spacesRemoved.IndexOf('.') >= 0;
            bool hasComma = spacesRemoved.IndexOf(',') >= 0;

            // Work with dot as internal decimal separator to make parse deterministic
            string work = spacesRemoved;

            // Both marks present: the later one is the decimal. "1.234,5" keeps the comma as
            // decimal, drops the dot, and becomes "1234.5" under a dot-decimal culture.
            if (hasDot && hasComma)
            {
                // Mixed separators: decide which one is the decimal by looking at the last occurrence
                int lastDot = work.LastIndexOf('.');
                int lastComma = work.LastIndexOf(',');
                char decimalCandidate = lastDot > lastComma ? '.' : ',';
                char groupCandidate = decimalCandidate == '.' ? ',' : '.';

                // Remove group separators
                work = work.Replace(groupCandidate.ToString(), string.Empty);

                // Normalize decimal separator to current culture decimal if needed
                if (decimalSep.Length == 1 && decimalCandidate.ToString() != decimalSep)
                {
                    work = work.Replace(decimalCandidate.ToString(), decimalSep);
                }
            }
            else
            {
                // Only one type (or none) of separator present
                char single = hasDot ? '.' : (hasComma ? ',' : '\0');
                // One mark only: exactly three digits after its last place, with something before
                // it, is read as grouping ("1,234" becomes 1234). Anything else is read as a
                // decimal, so "12,5" is 12.5 and ",500" (mark first) is 0.5.
                if (single != '\0')
                {
                    int last = work.LastIndexOf(single);
                    int digitsAfter = work.Length - last - 1;
                    bool looksLikeThousands = (digitsAfter == 3) && last > 0;

                    if (looksLikeThousands)
                    {
                        // Treat as thousands separator -> remove it
                        work = work.Replace(single.ToString(), string.Empty);
                    }
                    else if (decimalSep.Length == 1 && single.ToString() != decimalSep)
                    {
                        // Treat as decimal separator but culture expects another -> normalize
                        work = work.Replace(single.ToString(), decimalSep);
                    }
                }
            }

            // Finally, ensure any remaining group separator from culture is removed
            if (!string.IsNullOrEmpty(groupSep) && groupSep != decimalSep)
            {
                // Only removed when it differs from the decimal separator, so the decimal set
                // above survives.
                work = work.Replace(groupSep, string.Empty);
            }

            // Parse using current culture first, then invariant as fallback
            if (decimal.TryParse(work, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed))
            {
                return true;
            }

            return decimal.TryParse(work, NumberStyles.Number, CultureInfo.InvariantCulture, out parsed);
        }

        /// <summary>
        /// Turns the parsed decimal into the long unit used everywhere else through
        /// Server.Formatting.DoubleToNumber for the table currency. Empty or unparsable text gives
        /// 0. A leading minus sign is accepted by NumberStyles.Number, so the result can be
        /// negative.
        /// </summary>
        private long ParseTextBoxValue()
        {
            if (txtAmount == null || string.IsNullOrWhiteSpace(txtAmount.Text))
            {
                return 0;
            }

            if (TryParseAmountText(txtAmount.Text, out decimal parsed))
            {
                return Server.Formatting.DoubleToNumber(parsed, Context.Currency);
            }
            return 0;
        }

        /// <summary>
        /// Tells an unparsable entry apart from a real zero, which ParseTextBoxValue cannot do, so
        /// the invalid-format warning can be shown.
        /// </summary>
        private bool IsTextBoxValueValid()
        {
            if (txtAmount == null || string.IsNullOrWhiteSpace(txtAmount.Text))
            {
                return false;
            }
            return TryParseAmountText(txtAmount.Text, out _);
        }

        private long GetCurrentAmount()
        {
            return ParseTextBoxValue();
        }
        /// <summary>
        /// Runs after every amount change. It shows the total stack, colours the balances red if
        /// the amount is more than they cover, and on ring tables sets Buy In and picks a single
        /// warning through the else-if chain. An unseated player on a ring table gets the dialog
        /// hidden instead.
        /// </summary>
        private void UpdateOkButtonStatus()
        {
            if (Context == null) { return; }
            blinkAnimation?.Stop();

            long me = 0;
            var player = Context.Me;
            if (player != null)
            {
                me = player.Money;
            }
            // Player isn't seated (he just reloads to play later if he wants)
            if (player == null)
            {
                if (Context.Type == TableType.Ring)
                {
                    this.Visibility = Visibility.Hidden;
                    return;
                }
            }

            long amount = GetCurrentAmount();

            // Afficher le nouveau total affiché
            lblTotal.Content = Server.Formatting.FormatNumberWithUnit(me + amount, Context.Currency, FormatingMode.SkipDecimalIfZero);

            // Déterminer si on a assez d'argent
            long _cashAvailable = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.CashAvailable);
            long _cashDollarAvailable = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.CashDollarAvailable);
            long avail = _cashAvailable + _cashDollarAvailable;
            if (avail < amount)
            {
                // Afficher le compte en glignotant en rouge
                lblBalanceValue.Foreground = Brushes.Red;
                blinkAnimation?.Begin(lblBalanceValue);
                lblCashDollarBalanceValue.Foreground = Brushes.Red;
                // Both balance values turn red, but the cash-dollar one only blinks when it is
                // shown.
                if (_cashDollarAvailable > 0)
                {
                    blinkAnimation?.Begin(lblCashDollarBalanceValue);
                }
            }
            else
            {
                lblBalanceValue.Foreground = Application.Current.Resources["TextBrush"] as Brush;
                lblCashDollarBalanceValue.Foreground = Application.Current.Resources["TextBrush"] as Brush;
            }

            // Si possible, changer le message d'avertissement
            if (Context.Type == TableType.Ring)
            {
                bool isValid = IsTextBoxValueValid();
                // belowMin holds when the resulting stack reaches _tableMin, and overMax when it
                // stays within _tableMax; Buy In needs both. exceedsMax means a positive amount
                // whose total falls outside that range.
                bool belowMin = amount + me >= _tableMin;
                bool overMax = amount + me <= _tableMax;
                bool alreadyAtMax = me >= _tableMax;
                bool exceedsMax = amount > 0 && (!belowMin || !overMax);
                bool notEnoughCredit = avail == 0;
                // True when even spending the whole balance can't reach the table minimum, but
                // there is some balance. Example: minimum 400, stack 0, balance 250.
                bool noMoneyLeftToTouFromTable = avail + me < _tableMin && avail > 0;
                cmdBuyIn.IsEnabled = isValid && avail >= amount && amount > 0 && belowMin && overMax;
                Util.SetVisible(txtYouAlreadyHaveMaximumChips, alreadyAtMax);
                txtAmount.IsEnabled = !alreadyAtMax;

                divEnterCredit.Visibility = Visibility.Visible;
                divAddAll.Visibility = Visibility.Collapsed;

                lblTotal.Foreground = Application.Current.Resources["TextBrush"] as Brush;
                lblWarning.Visibility = Visibility.Collapsed;
                cmdOpenCashier.Visibility = Visibility.Collapsed;

                // The order sets which message wins: already at max, then bad format, then the
                // add-all offer, then out of range, then no credit.
                if (alreadyAtMax)
                {
                    lblWarning.Visibility = Visibility.Collapsed;
                }
                else if (!isValid)
                {
                    lblWarning.Visibility = Visibility.Visible;
                    lblWarning.Text = Dic.Get("InvalidAmountFormat");
                }
                else if (noMoneyLeftToTouFromTable)
                {
                    lblTotal.Foreground = Application.Current.Resources["TextBrush"] as Brush;
                    lblWarning.Visibility = Visibility.Collapsed;
                    cmdOpenCashier.Visibility = Visibility.Collapsed;
                    divEnterCredit.Visibility = Visibility.Collapsed;
                    divAddAll.Visibility = Visibility.Visible;
                    runAvailable.Text = Server.Formatting.FormatNumberWithUnit(avail, Context.Currency, FormatingMode.SkipDecimalIfZero);
                    // In the add-all case Buy In is enabled without the range check, because Show
                    // already set both bounds to the whole balance.
                    cmdBuyIn.IsEnabled = true;
                }
                else if (exceedsMax)
                {
                    lblTotal.Foreground = Brushes.Red;
                    blinkAnimation?.Begin(lblTotal);
                    lblWarning.Visibility = Visibility.Visible;
                    lblWarning.Text = Dic.Get("ReloadTotalExceeded") + " [" + Server.Formatting.FormatNumberWithUnit(_tableMin, Context.Currency, FormatingMode.SkipDecimalIfZero) + ", " + Server.Formatting.FormatNumberWithUnit(_tableMax, Context.Currency, FormatingMode.SkipDecimalIfZero) + "]";
                }
                else if (notEnoughCredit)
                {
                    lblBalanceValue.Foreground = Brushes.Red;
                    blinkAnimation?.Begin(lblBalanceValue);
                    lblWarning.Visibility = Visibility.Visible;
                    lblWarning.Text = Dic.Get("ReloadNotEnoughCredit");
                    if (!SettingsProgram.DisableCashier)
                    {
                        cmdOpenCashier.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                // Tournament entry needs the exact fee with house fee and enough balance; no range
                // check applies.
                cmdBuyIn.IsEnabled = avail >= amount && amount == Context.Tour.Summary.EntryFeeWithHouseFee;
            }
        }

        /// <summary>
        /// Sends the amount to add, not the new total, for this table through
        /// OBROZO.Current.BuyChips. An unseated player on a ring table gets nothing sent and the
        /// dialog stays open.
        /// </summary>
        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            // Player isn't seated (he just reloads to play later if he wants)
            if (Context.Me is null && Context.Type == TableType.Ring)
            {
                return;
            }

            this.Visibility = Visibility.Hidden;
            long amount = GetCurrentAmount();
            OBROZO.Current.BuyChips(Context.Id, amount);
        }


        /// <summary>
        /// SitoutOnCancel is reset to true after each cancel, so setting it to false only affects
        /// the next cancel.
        /// </summary>
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // If the player has no chips left, cancelling the dialog makes him leave the seat
            if (SitoutOnCancel && Context.Me != null && Context.Me.Money == 0)
            {
                OBROZO.Current.ChangeStatus(Context.Id, PlayerStatus.LeaveSeat);
            }
            SitoutOnCancel = true;
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only a release on the overlay itself counts as cancel; releases from controls inside it
        /// arrive with a different OriginalSource and are ignored.
        /// </summary>
        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource != Overlay)
            {
                return;
            }
            cmdCancel_Click(sender, e);
        }

        private void cmdOpenCashier_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as IWinLobby)?.ShowCashier(Context.Currency, true);
        }

        private void cmdMin_Click(object sender, RoutedEventArgs e)
        {
            SetAmount(_buyInMin);
            UpdateIncrementButtons();
        }

        private void cmdMax_Click(object sender, RoutedEventArgs e)
        {
            SetAmount(_buyInMax);
            UpdateIncrementButtons();
        }

        /// <summary>
        /// Rounds to a blind multiple the same way as ParseSliderValue, clamps to the slider range,
        /// then writes slider and text under the guard so neither change handler reacts.
        /// UpdateOkButtonStatus runs after the guard is cleared.
        /// </summary>
        private void SetAmount(long amt)
        {
            _isUpdatingAmount = true;
            try
            {
                if (Context != null && Context.Blind != 0 && amt > 0 && amt < _buyInMax)
                {
                    amt -= amt % Context.Blind;
                }

                if (sliderAmount != null)
                {
                    if (amt < (long)sliderAmount.Minimum) { amt = (long)sliderAmount.Minimum; }
                    if (amt > (long)sliderAmount.Maximum) { amt = (long)sliderAmount.Maximum; }
                    // The slider is only set on a real change, to avoid an extra ValueChanged
                    // event.
                    if ((long)sliderAmount.Value != amt)
                    {
                        sliderAmount.Value = amt;
                    }
                }

                if (txtAmount != null)
                {
                    txtAmount.Text = Server.Formatting.FormatNumber(amt, Context.Currency, FormatingMode.SkipDecimalIfZero);
                }

                UpdateIncrementButtons();
            }
            finally
            {
                _isUpdatingAmount = false;
            }
            UpdateOkButtonStatus();
        }

        /// <summary>
        /// Same step rule as Show: the blind, or 1 when there is none.
        /// </summary>
        private long GetStep()
        {
            long step = Context?.Blind ?? 0;
            return step <= 0 ? 1 : step;
        }

        private void UpdateIncrementButtons()
        {
            if (sliderAmount == null || btnDecrease == null || btnIncrease == null)
            {
                return;
            }

            btnDecrease.IsEnabled = sliderAmount.Value > sliderAmount.Minimum;
            btnIncrease.IsEnabled = sliderAmount.Value < sliderAmount.Maximum;
        }

        /// <summary>
        /// User moves the slider: the rounded value is written into the text box, and the guard
        /// stops TextChanged from writing back to the slider.
        /// </summary>
        private void sliderAmount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Context == null || _isUpdatingAmount) { return; }
            _isUpdatingAmount = true;
            try
            {
                long value = ParseSliderValue();
                if (txtAmount != null)
                {
                    txtAmount.Text = Server.Formatting.FormatNumber(value, Context.Currency, FormatingMode.SkipDecimalIfZero);
                }
                UpdateOkButtonStatus();
                UpdateIncrementButtons();
            }
            finally
            {
                _isUpdatingAmount = false;
            }
        }

        /// <summary>
        /// User types: the parsed value is clamped into the slider range and put on the slider, but
        /// the text is left as typed, so an out-of-range entry stays visible and gets the warning.
        /// A negative entry leaves the slider where it is.
        /// </summary>
        private void txtAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Context == null || _isUpdatingAmount) { return; }
            _isUpdatingAmount = true;
            try
            {
                long value = ParseTextBoxValue();
                if (sliderAmount != null && value >= 0)
                {
                    long sliderValue = value;
                    if (sliderValue < (long)sliderAmount.Minimum) { sliderValue = (long)sliderAmount.Minimum; }
                    if (sliderValue > (long)sliderAmount.Maximum) { sliderValue = (long)sliderAmount.Maximum; }
                    sliderAmount.Value = sliderValue;
                }
                UpdateOkButtonStatus();
                UpdateIncrementButtons();
            }
            finally
            {
                _isUpdatingAmount = false;
            }
        }

        /// <summary>
        /// Moves one step down from the slider value, not capped below the slider minimum;
        /// SetAmount then rounds it to a blind multiple. Example: 230 with blind 10 goes to 220.
        /// </summary>
        private void btnDecrease_Click(object sender, RoutedEventArgs e)
        {
            if (sliderAmount == null) { return; }
            long step = GetStep();
            long value = (long)sliderAmount.Value - step;
            if (value < (long)sliderAmount.Minimum) { value = (long)sliderAmount.Minimum; }
            SetAmount(value);
        }

        /// <summary>
        /// One step up, capped at the slider maximum, so a maximum that is not a blind multiple is
        /// reached exactly and not rounded down.
        /// </summary>
        private void btnIncrease_Click(object sender, RoutedEventArgs e)
        {
            if (sliderAmount == null) { return; }
            long step = GetStep();
            long value = (long)sliderAmount.Value + step;
            if (value > (long)sliderAmount.Maximum) { value = (long)sliderAmount.Maximum; }
            SetAmount(value);
        }
    }
}
