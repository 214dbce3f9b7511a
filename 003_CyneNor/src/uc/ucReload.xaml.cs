/*
 * Shows a dialog for adding chips to the table in `Context` and sends the purchase. `Show` builds
 * the table limits from the ring summary, caps them by the player's cash and the chips already
 * seated, and prefills an amount. It can also start a one-second countdown that hides the dialog
 * when it runs out. `UpdateOkButtonStatus` runs on each edit of the amount box. It checks the
 * entry against cash and limits, colours the labels and enables OK. OK sends `BuyChips` and Cancel
 * may send `LeaveSeat`, so `Context` must be assigned before `Show` or any handler runs.
 */
#pragma warning disable CS0067, CS8618, CS0618, CA1416, CS1591
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CyneNor.Common;
using CyneNor.Server;

namespace CyneNor.uc;

public partial class ucReload
{
    /// <summary>
    /// `_tableMin` and `_tableMax` are the table's limits as total chips (big blind times seat
    /// multiples). The `_buyIn` fields below are amounts still to add, after subtracting the
    /// player's chips and capping by cash.
    /// </summary>
    private long _tableMin;
    private long _buyInMin;
    private long _tableMax;
    private long _buyInMax;
    private long _buyInDefault;

    /// <summary>
    /// Casting with `as` leaves this null if the resource is not a `Storyboard`, which is why every
    /// use goes through `?.`.
    /// </summary>
    private readonly Storyboard blinkAnimation = Application.Current.Resources["BlinkAnimationShort"] as Storyboard;
    private DispatcherTimer _timer;
    private int _remainingSeconds;
    /// <summary>
    /// Only `cmdCancel_Click` reads this, and it resets it to true, so setting it false affects
    /// just the next cancel.
    /// </summary>
    public bool SitoutOnCancel { get; set; } = true;
    
    public ucReload()
    {
        InitializeComponent();
    }

    private void Translate()
    {
        lblTitle.Text = Dic.Get("ReloadGetChips");
        lblTextAvailableMoney.Content = Dic.Get("GlobalAvailable");
        lblCurrentChipsText.Content = Dic.Get("ReloadCurrentChips");
        lblOtherTableText.Content = Dic.Get("ReloadOnOtherTables");
        lblTextEnterCredit.Content = Dic.Get("ReloadEnterCredit");
        lblTotalText.Content = Dic.Get("GlobalTotal");
        cmdCancel.Content = Dic.Get("GlobalCancel");
        cmdOk.Content = Dic.Get("GlobalOk");
        cmdOpenCashier.Content = Dic.Get("ReloadOpenCashier") + @"...";
        
        runAdd.Text = Dic.Get("GlobalAdd");
        runToThisTable.Text = Dic.Get("GlobalToThisTable") + "?";
    }

    public Table Context { private get; set; } = null!;

    /// <summary>
    /// `amountProposed` is a target total: 0 means the table default and -1 means the table
    /// maximum. `remainingSeconds` above zero shows a countdown. The body runs synchronously on the
    /// UI thread through `Dispatcher.Invoke`.
    /// </summary>
    public void Show(long amountProposed, int remainingSeconds)
    {
        Dispatcher.Invoke(() => {
            if (SettingsProgram.DisableCashier) {
                cmdOpenCashier.Visibility = Visibility.Collapsed;
            }

            Translate();

            // A tournament that is not running hides the dialog before any limits are computed.
            if (Context.IsTournament && !Context.Tour.Summary.IsRunning()) {
                Visibility = Visibility.Collapsed;
                return;
            }

            long chipsAvailable = DisplayAvailableMoney();

            long playerMoney = 0;

            var me = Context.Me;
            if (me != null) {
                playerMoney = me.Money;
            }

            // When `SummaryRing` is null, the limit fields keep whatever the previous `Show` left
            // in them, zero the first time.
            var ss = Context.SummaryRing;
            if (ss != null) {
                _buyInMin = _tableMin = ss.BB * ss.TakeSeatMin;
                _buyInMax = _tableMax = ss.BB * ss.TakeSeatMax;
                _buyInDefault = ss.BB * ss.TakeSeatDefault;
            }

            // Example: BB 10, seat min 20, max 100 gives limits 200 and 1000. With 150 chips
            // seated and 300 cash, the max becomes 450, then after subtracting 150 the Min button
            // adds 50 and Max adds 300. If cash cannot reach the minimum at all, the min drops to
            // 0.
            if (_buyInMin - playerMoney > chipsAvailable) {
                _buyInMin = 0;
            }

            if (_buyInMax - playerMoney > chipsAvailable) {
                _buyInMax = chipsAvailable + playerMoney;
            }

            if (_buyInMin > playerMoney) {
                _buyInMin -= playerMoney;
            } else {
                _buyInMin = 0;
            }

            if (_buyInMax > playerMoney) {
                _buyInMax -= playerMoney;
            } else {
                _buyInMax = 0;
            }

            // A zero amount disables its button, so clicking can never set 0.
            btnMin.IsEnabled = _buyInMin != 0;
            btnMax.IsEnabled = _buyInMax != 0;

            btnMin.Content = $"{Dic.Get("GlobalMin")}: {Formatting.FormatNumberWithUnit(_buyInMin, Context.Currency, FormatingMode.SkipDecimalIfZero)}";
            btnMax.Content = $"{Dic.Get("GlobalMax")}: {Formatting.FormatNumberWithUnit(_buyInMax, Context.Currency, FormatingMode.SkipDecimalIfZero)}";

            // The proposal is still a total here; it becomes an amount to add only after the cash
            // cap and the subtraction of seated chips below.
            if (amountProposed == 0) {
                // Nothing proposed. Use default.
                amountProposed = _buyInDefault;
            } else if (amountProposed == -1){
                // Tutorial sets it to -1 when it wants whole amount.
                amountProposed = _tableMax;
            }

            // Cannot exceed available chips
            amountProposed = Math.Min(chipsAvailable + playerMoney, amountProposed);

            // Any earlier countdown is stopped even when no new one is requested, so an old timer
            // cannot hide a reopened dialog.
            _timer?.Stop();
            _remainingSeconds = remainingSeconds;
            // If given, set timer
            if (remainingSeconds > 0) {
                _timer?.Stop();
                _timer = new DispatcherTimer {
                    Interval = TimeSpan.FromSeconds(1)
                };
                _timer.Tick += Timer_Tick;
                _timer.Start();

                gridTimer.Visibility = Visibility.Visible;
                lblTimeRemaining.Text = _remainingSeconds.ToString();
            } else {
                gridTimer.Visibility = Visibility.Collapsed;
            }


            // If player does not already own money do not display current and total
            Util.SetVisible(divCurrentChips, playerMoney > 0);
            Util.SetVisible(divTotal, playerMoney > 0);

            // Continuing the example: a default of 1000 is capped to 450 by cash, and minus 150
            // seated leaves 300 to add.
            if (playerMoney > 0) {
                // Subtract amount in possession from the amount to buy.
                // This makes sure the total amount does not exceed maximum.
                amountProposed -= playerMoney;
                if (amountProposed < 0) {
                    amountProposed = 0;
                }

                lblCurrentChips.Content = Formatting.FormatNumber(playerMoney, Context.Currency, FormatingMode.SkipDecimalIfZero);
            }

            // Specify a multipe of the big blind
            if(Context.Blind != 0 && amountProposed % Context.Blind != 0) {
                // Rounds down to a multiple of the blind, e.g. 305 with blind 10 becomes 300.
                amountProposed -= amountProposed % Context.Blind;
            }

            // When cash plus seated chips can't reach the table minimum but some cash exists, all
            // cash is prefilled. This matches the add-all mode in `UpdateOkButtonStatus`.
            if (chipsAvailable + playerMoney < _tableMin && chipsAvailable > 0) {
                // skip total if not enough cash is available
                SetAmount(chipsAvailable);
            } else {
                SetAmount(amountProposed);
            }
            
            // Called explicitly so the validation reflects the freshly computed limits even if the
            // prefilled text did not change.
            UpdateOkButtonStatus();

            Visibility = Visibility.Visible;
        });
    }
    

    /// <summary>
    /// Shows the cash balance and the money held on other tables, which is the total on tables
    /// minus this table's seat. It returns only the cash balance, which `Show` uses as
    /// `chipsAvailable`.
    /// </summary>
    public long DisplayAvailableMoney()
    {
        long availableMoney = OBROZO.Current!.GetMoneyBalance(Context.Currency, AccountType.CashAvailable);
        
        lblAvailable.Content = (availableMoney == 0) ? "0" : Formatting.FormatNumberWithUnit(availableMoney, Context.Currency, FormatingMode.SkipDecimalIfZero);

        // Display other tables, if available
        long onOtherTables = OBROZO.Current!.GetMoneyBalance(Context.Currency, AccountType.CashOnTable);

        if (Context.Me != null) {
            // Subtract own money on this table
            onOtherTables -= Context.Me.Money;
        }

        lblOtherTableValue.Content = Formatting.FormatNumberWithUnit(onOtherTables, Context.Currency, FormatingMode.SkipDecimalIfZero);
        Util.SetVisible(divOnTables, onOtherTables > 0);

        return availableMoney;

    }

    /// <summary>
    /// When the count reaches zero the dialog is only hidden; no purchase or seat change is sent.
    /// </summary>
    private void Timer_Tick(object? sender, EventArgs e)
    {
        _remainingSeconds--;
        if (_remainingSeconds <= 0) {
            _timer!.Stop();
            SetTimeOver();
            return;
        }

        lblTimeRemaining.Text = _remainingSeconds.ToString();
    }

    private void SetTimeOver()
    {
        gridTimer.Visibility = Visibility.Collapsed;
        Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Stops the countdown without hiding the dialog or the timer display.
    /// </summary>
    public void StopTimer()
    {
        if (_timer != null && _timer.IsEnabled) {
            _timer.Stop();
        }
    }

    private void txtAmount_TextChanged(object sender, TextChangedEventArgs e)
    {
        UpdateOkButtonStatus();
    }

    private long ParseEnteredNumber()
    {
        return Formatting.ParseNumber(txtAmount.Text, Context.Currency);
    }

    /// <summary>
    /// Stopping the blink first means only the label flagged by this pass keeps blinking.
    /// </summary>
    private void UpdateOkButtonStatus()
    {
        blinkAnimation?.Stop();

        long playerMoney = 0;

        var me = Context.Me;
        if (me != null) {
            playerMoney = me.Money;
        }
        
        // Context.Me can become null, after player has been "signed out" by server. Just hide dialog if this happens.
        if (me == null && Context.Type == TableType.Ring) {
            // Tournaments are allowed, though.
            Visibility = Visibility.Collapsed;
            return;
        }

        long enteredNumber = ParseEnteredNumber();
        lblTotal.Content = Formatting.FormatNumberWithUnit(playerMoney + enteredNumber, Context.Currency, FormatingMode.SkipDecimalIfZero);

        // The balance is read again on every call rather than reused from `Show`, so a cashier
        // deposit is picked up on the next edit.
        long chipsAvailable = OBROZO.Current!.GetMoneyBalance(Context.Currency, AccountType.CashAvailable);

        if (chipsAvailable < enteredNumber) {
            lblAvailable.Foreground = Brushes.Red;
            blinkAnimation?.Begin(lblAvailable);
        } else {
            lblAvailable.Foreground = Application.Current.Resources["GreenRealMoney"] as Brush;
        }

        // OK needs a positive entry covered by cash, with seated chips plus entry inside the table
        // limits. `exceedsMin` means the total reaches the minimum and `exceedsMax` means it stays
        // within the maximum. Example: limits 200–1000, 150 seated, entry 30 gives total 180, so
        // OK is disabled and the range warning shows.
        if (Context.Type == TableType.Ring) {
            bool exceedsMin = (enteredNumber + playerMoney) >= _tableMin;
            bool exceedsMax = (enteredNumber + playerMoney) <= _tableMax;

            bool isDestinationAmountWrong = enteredNumber > 0 && (!exceedsMin || !exceedsMax);
            bool isBalanceNull = chipsAvailable == 0;
            bool hasNotEnoughCreditForTable = chipsAvailable + playerMoney < _tableMin && chipsAvailable > 0;

            cmdOk.IsEnabled = ((chipsAvailable >= enteredNumber) && enteredNumber > 0) && exceedsMin && exceedsMax;
            divEnterCredit.Visibility = Visibility.Visible;
            divAddAll.Visibility = Visibility.Collapsed;

            lblTotal.Foreground = Application.Current.Resources["GreenRealMoney"] as Brush;
            lblWarning.Visibility = Visibility.Collapsed;
            cmdOpenCashier.Visibility = Visibility.Collapsed;

            // Branch order sets priority: add-all mode first, then the out-of-range warning, then
            // the zero-balance warning. Add-all enables OK whatever amount is typed.
            if (hasNotEnoughCreditForTable) {
                lblTotal.Foreground = Application.Current.Resources["GreenRealMoney"] as Brush;
                lblWarning.Visibility = Visibility.Collapsed;
                cmdOpenCashier.Visibility = Visibility.Collapsed;
                divEnterCredit.Visibility = Visibility.Collapsed;
                divAddAll.Visibility = Visibility.Visible;

                runAvailable.Text = Formatting.FormatNumberWithUnit(chipsAvailable, Context.Currency, FormatingMode.SkipDecimalIfZero);

                cmdOk.IsEnabled = true;
            } else if (isDestinationAmountWrong) {
                lblTotal.Foreground = Brushes.Red;
                blinkAnimation?.Begin(lblTotal);
                lblWarning.Visibility = Visibility.Visible;
                lblWarning.Text = Dic.Get("ReloadTotalExceeded") + " [" + Formatting.FormatNumberWithUnit(_tableMin, Context.Currency, FormatingMode.SkipDecimalIfZero) + ", " + Formatting.FormatNumberWithUnit(_tableMax, Context.Currency, FormatingMode.SkipDecimalIfZero) + "]";
            } else if (isBalanceNull) {
                lblAvailable.Foreground = Brushes.Red;
                blinkAnimation?.Begin(lblAvailable);
                lblWarning.Visibility = Visibility.Visible;
                lblWarning.Text = Dic.Get("ReloadNotEnoughCredit");
                if (!SettingsProgram.DisableCashier) {
                    cmdOpenCashier.Visibility = Visibility.Visible;
                }
            }
        } else {
            // In a tournament the entry must equal the entry fee including the house fee exactly
            // and be covered by cash.
            cmdOk.IsEnabled = ((chipsAvailable >= enteredNumber) && (enteredNumber == Context.Tour!.Summary.EntryFeeWithHouseFee));
        }
    }

    private void cmdOk_Click(object sender, RoutedEventArgs e)
    {
        // If context.me is null, we've been signed out by the server. No use to do anything.
        if (Context.Me == null && Context.Type == TableType.Ring) {
            return;
        }

        // The dialog hides before the request is sent, and the amount is re-parsed from the text
        // box rather than taken from a validated value.
        Visibility = Visibility.Collapsed;
        long enteredNumber = ParseEnteredNumber();

        OBROZO.Current!.BuyChips(Context.Id, enteredNumber);
    }

    private void cmdCancel_Click(object sender, RoutedEventArgs e)
    {
        // `LeaveSeat` is sent only when the player is seated with zero chips and `SitoutOnCancel`
        // is set.
        if (SitoutOnCancel && Context.Me != null && Context.Me.Money == 0) {
            // Player has been invited to the table. We've announced, and now invitation has expired.
            // Just force then sit-out, meaning that the auto-invitation will not be send out.
            OBROZO.Current!.ChangeStatus(Context.Id, PlayerStatus.LeaveSeat);
        }
        SitoutOnCancel = true;
        Visibility = Visibility.Collapsed;
    }

    private void cmdOpenCashier_Click(object sender, RoutedEventArgs e)
    {
        (Application.Current.MainWindow as IWinLobby)?.ShowCashier(Context.Currency, true);
    }

    /// <summary>
    /// Uses the Min/Max amounts computed in the last `Show`; these are amounts to add, not totals.
    /// </summary>
    private void btnMin_Click(object sender, RoutedEventArgs e)
    {
        SetAmount(_buyInMin);
    }

    private void btnMax_Click(object sender, RoutedEventArgs e)
    {
        SetAmount(_buyInMax);
    }

    /// <summary>
    /// Writes the amount in the currency's format so `ParseEnteredNumber` can read it back with the
    /// same currency.
    /// </summary>
    private void SetAmount(long amt)
    {
        txtAmount.Text = Formatting.FormatNumber(amt, Context.Currency, FormatingMode.SkipDecimalIfZero);
    }
}
