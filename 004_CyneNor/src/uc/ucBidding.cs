/*
 * Shows the betting controls for the local player at a poker table and turns clicks, slider moves
 * and typed amounts into bids. Refresh is the entry point for each server message: it hides the
 * panel at pot, showdown and game over, shows the live action buttons when it is this player's
 * turn, shows pre-action checkboxes when another player is to act, and hides everything otherwise.
 * Pre-action checkboxes ticked during other players' turns are carried out automatically in
 * CurrentPlayerTurn, guarded by PrePlayAmount so that a stale check or call is dropped once the
 * amount to match changes. Every action goes through Bid, which hides the panel and marks
 * HasBetThisRound. Amounts come from the table's Info (MinimunBid, MinimunRaise, MaximumBid,
 * HighestBet), so Context must be assigned before Refresh or any handler runs.
 */
namespace CyneNor.uc
{
    using CyneNorServer;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class ucBidding : UserControl
    {
        private const int MaxTextLenghtForCheckBox = 80;
        private Table _context;

        public ucBidding()
        {
            InitializeComponent();
            // Labels are localized through Dic only at run time, never in the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }

        private void Translate()
        {
            cmdBidFullPot.Content = Dic.Get("GlobalPot");
            lblCheck.Text = Dic.Get("BiddingCheck");
            chkCheck.Content = Dic.Get("BiddingCheck");
            lblFold.Text = Dic.Get("BiddingFold");
            cmdCallLabelTop.Text = Dic.Get("BiddingCall");
            chkCall.Content = Dic.Get("BiddingCall");
            chkCallAny.Content = Dic.Get("BiddingCallAny");
            chkAllIn.Content = Dic.Get("BiddingAllIn");
        }

        public Table Context
        {
            private get { return this._context; }
            // Setting the table also queues the slider step setup on the UI thread through
            // BeginInvoke, so the setter can be called from any thread and returns before the
            // slider is updated.
            set
            {
                this._context = value;
                Dispatcher.BeginInvoke(new Action(this.SetSliderTickDistance));
            }
        }

        /// <summary>
        /// Only Bid sets this, to true; OtherPlayerTurn reads it to hide the check pre-action once
        /// this player has bet. Nothing in this class sets it back to false, so callers reset it
        /// through the public setter.
        /// </summary>
        public bool HasBetThisRound { get; set; }

        /// <summary>
        /// Each slider tick and small step is one BlindCurrent, and a large step is two; with
        /// BlindCurrent 10 the ticks are at 10, 20, 30 and PageUp/PageDown moves by 20.
        /// </summary>
        private void SetSliderTickDistance()
        {
            this.sliderBid.TickFrequency = Context.BlindCurrent;
            this.sliderBid.LargeChange = Context.BlindCurrent * 2;
            this.sliderBid.SmallChange = Context.BlindCurrent;
        }

        private long MinimumBid { get { return this.Context.Info.MinimunBid; } }
        private long MinimumRaise { get { return this.Context.Info.MinimunRaise; } }
        private long MaximumBid { get { return this.Context.Info.MaximumBid; } }
        private long HighestBet { get { return this.Context.Info.HighestBet; } }
        /// <summary>
        /// Holds the MinimunBid value seen when the check or call pre-action was ticked. Refresh,
        /// OtherPlayerTurn and CurrentPlayerTurn compare it with the current MinimumBid so a
        /// pre-action runs only if the amount to match has not changed since it was ticked.
        /// </summary>
        private long PrePlayAmount { get; set; }

        public void Refresh(ServerMsg msg, Player me)
        {
            // Replays never show betting controls.
            if (this.Context.IsReplay)
            {
                return;
            }
            // Invoke runs the update synchronously on the UI thread, so the caller waits until the
            // visibility and checkboxes are settled.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (msg.Type == ServerMsgType.Action_pot || msg.Type == ServerMsgType.Showdown || msg.Type == ServerMsgType.Gameover)
                {
                    this.ClearPrePlay();
                    this.Visibility = Visibility.Collapsed;
                    return;
                }
                this.Visibility = Visibility.Visible;
                // A pre-selected check is dropped as soon as the minimum bid moves away from the
                // amount recorded when it was ticked; for example, ticked at 0, then someone bets
                // 40, so MinimumBid 40 differs from PrePlayAmount 0 and the check is cleared.
                if (PrePlayAmount != MinimumBid)
                {
                    if (chkCheck.IsChecked == true)
                    {
                        chkCheck.IsChecked = false;
                    }
                }

                if (Context.MyId == this.Context.Info.CurrentPlayerTurn)
                {
                    CurrentPlayerTurn(me);
                }
                else if (me != null && this.Context.Info.CurrentPlayerTurn != 0 && !me.HasFold && me.Money != 0 && me.Status != PlayerStatus.AllIn && me.Status != PlayerStatus.SitOut &&
                     me.Status != PlayerStatus.Fold && me.Cards != null && me.Cards.Count != 0)
                {
                    OtherPlayerTurn(me);
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                    chkFold.IsChecked = false;
                    chkCheck.IsChecked = false;
                    chkCall.IsChecked = false;
                    chkCallAny.IsChecked = false;
                    chkAllIn.IsChecked = false;
                    return;
                }
                this.Visibility = Visibility.Visible;
            }));
        }

        private void CurrentPlayerTurn(Player me)
        {
            // Every control is first put in a known state, then only the ones that apply to this
            // turn are shown again.
            this.SetSliderTickDistance();
            chkFoldContainer.Visibility = Visibility.Collapsed;
            chkCheckContainer.Visibility = Visibility.Collapsed;
            chkCallContainer.Visibility = Visibility.Collapsed;
            chkCallAnyContainer.Visibility = Visibility.Collapsed;
            chkAllInContainer.Visibility = Visibility.Collapsed;
            cmdFold.Visibility = Visibility.Visible;
            cmdCheck.Visibility = Visibility.Collapsed;
            cmdCall.Visibility = Visibility.Collapsed;
            cmdRaise.Visibility = Visibility.Collapsed;
            divSmallButtons.Visibility = Visibility.Collapsed;
            divSlider.Visibility = Visibility.Collapsed;
            Util.SetVisible(cmdAllIn, this.MaximumBid != 0);
            // A negative MinimumBid shows neither check nor call, leaving fold and the all-in
            // button, and plays the forced all-in sound.
            if (this.MinimumBid < 0)
            {
                cmdCall.Visibility = Visibility.Collapsed;
                SoundPlay.Play(SoundName.AllInForce, this);
            }
            else if (this.MinimumBid == me.MoneyBid)
            {
                cmdCheck.Visibility = Visibility.Visible;
            }
            else
            {
                this.cmdCall.Visibility = Visibility.Visible;
                // The call label shows only the extra chips needed: MinimumBid 100 with 40 already
                // bid reads "Call 60".
                this.cmdCallLabelTop.Text = Dic.Get("BiddingCall") + " " + (this.MinimumBid - me.MoneyBid).FormatNumber(this.Context.CurrencyPlay, true);
            }

            this.sliderBid.Maximum = this.MaximumBid;
            // The slider starts at the minimum raise, but never above the maximum, so a stack
            // smaller than the minimum raise leaves a slider fixed at the maximum bid.
            this.sliderBid.Minimum = Math.Min(this.MinimumRaise, this.MaximumBid);
            this.sliderBid.Value = this.sliderBid.Minimum;
            // Called directly because setting Value to the same number it already had raises no
            // ValueChanged, and the raise label and text box must still reflect the new turn.
            UpdateBettinButtons();
            // The all-in button reads as all in with the extra chips needed when the maximum bid
            // equals the whole stack plus what is already bid; otherwise it is hidden in no-limit
            // games and labelled as a pot bet of MaximumBid in other limits.
            if (this.MaximumBid == me.Money + me.MoneyBid)
            {
                this.cmdAllInLabelTop.Text = Dic.Get("BiddingAllIn") + " " + (this.MaximumBid - me.MoneyBid).FormatNumber(this.Context.CurrencyPlay, true);
            }
            else if (Context.Limit == LimitType.NoLimit)
            {
                cmdAllIn.Visibility = Visibility.Collapsed;
            }
            else
            {
                cmdAllInLabelTop.Text = Dic.Get("GlobalPot") + " " + this.MaximumBid.FormatNumber(this.Context.CurrencyPlay, true);
            }

            var minRaise = this.MinimumRaise > 0;
            if (minRaise)
            {
                cmdRaise.Visibility = Visibility.Visible;
                divSmallButtons.Visibility = Visibility.Visible;
                divSlider.Visibility = Visibility.Visible;
            }

            // The 3x/4x/5x shortcuts are offered only while the game is ongoing, a raise is
            // allowed and MinimunBid is below four BlindCurrent; with BlindCurrent 10 they appear
            // while MinimunBid is under 40.
            var showRaiseButton = minRaise && this.Context.Info.Status == GameStatus.OnGoing && this.Context.Info.MinimunBid < this.Context.BlindCurrent * 4;

            var amount3BB = AmountIfRaiseTo(3);
            // Each shortcut is shown only if its amount lies between MinimumRaise and MaximumBid;
            // with BlindCurrent 10 the 3x amount is 60, hidden if MinimumRaise is 80 or the
            // maximum is 50.
            Util.SetVisible(cmd3bb, showRaiseButton && MinimumRaise <= amount3BB && !(MaximumBid < amount3BB));

            var amount4BB = AmountIfRaiseTo(4);
            Util.SetVisible(cmd4bb, showRaiseButton && MinimumRaise <= amount4BB && !(MaximumBid < amount4BB));

            var amount5BB = AmountIfRaiseTo(5);
            Util.SetVisible(cmd5bb, showRaiseButton && MinimumRaise <= amount5BB && !(MaximumBid < amount5BB));

            // Pot-fraction buttons replace the blind-multiple buttons and are shown only when none
            // of the 3x, 4x or 5x buttons is visible.
            var areVisible = cmd3bb.Visibility == Visibility.Visible || cmd4bb.Visibility == Visibility.Visible || cmd5bb.Visibility == Visibility.Visible;
            var potBet = this._context.PotBet;
            // Fractions round up to a whole chip: PotBet 250 gives quarter 63, half 125 and three
            // quarters 188, the same values the click handlers put on the slider.
            var quarterPot = (long)Math.Ceiling(potBet / 4.0);
            Util.SetVisible(cmdBidQuarterPot, !areVisible && minRaise && (MinimumRaise <= quarterPot) && !(MaximumBid < quarterPot));
            cmdBidQuarterPot.ToolTip = Dic.Get("BiddingRaiseQuarterPot") + ": " + Formatting.FormatNumberWithUnit(quarterPot, this.Context.CurrencyPlay, FormatingMode.Simple);

            var halfPot = (long)Math.Ceiling(potBet / 2.0);
            Util.SetVisible(cmdBidHalfPot, !areVisible && minRaise && (MinimumRaise <= halfPot) && !(MaximumBid < halfPot));
            cmdBidHalfPot.ToolTip = Dic.Get("BiddingRaiseHalfPot") + ": " + Formatting.FormatNumberWithUnit(halfPot, this.Context.CurrencyPlay, FormatingMode.Simple);

            var threeQuarterPot = (long)Math.Ceiling(potBet * 3.0 / 4.0);
            Util.SetVisible(cmdBidThreeQuarterPot, !areVisible && minRaise && (MinimumRaise <= threeQuarterPot) && !(MaximumBid < threeQuarterPot));
            cmdBidThreeQuarterPot.ToolTip = Dic.Get("BiddingRaiseThreeQuarterPot") + ": " + Formatting.FormatNumberWithUnit(threeQuarterPot, this.Context.CurrencyPlay, FormatingMode.Simple);

            // The full-pot button depends only on the maximum bid exceeding the pot, not on
            // minRaise or the shortcut buttons.
            Util.SetVisible(cmdBidFullPot, MaximumBid > potBet);
            cmdBidFullPot.ToolTip = Dic.Get("BiddingRaiseFullPot") + ": " + Formatting.FormatNumberWithUnit(potBet, this.Context.CurrencyPlay, FormatingMode.Simple);

            // Pre-actions are carried out in priority order: fold, then check, then call or call
            // any, then all in; only the first ticked one runs, and its checkbox is cleared first
            // so it fires once.
            if (chkFold.IsChecked == true)
            {
                chkFold.IsChecked = false;
                // A ticked fold checks instead when checking is free, matching the "Check/Fold"
                // label OtherPlayerTurn gives the box; otherwise -1 is submitted as the fold
                // amount.
                if (cmdCheck.Visibility == Visibility.Visible && MinimumBid == this.Context.Me.MoneyBid)
                {
                    Bid(MinimumBid);
                }
                else
                {
                    Bid(-1);
                }
            }
            else if (PrePlayAmount == MinimumBid && chkCheck.IsChecked == true)
            {
                chkCheck.IsChecked = false;
                if (cmdCheck.Visibility == Visibility.Visible)
                {
                    cmdCheck_Click(null, null);
                }
            }
            else if ((PrePlayAmount == MinimumBid && chkCall.IsChecked == true) || chkCallAny.IsChecked == true)
            {
                chkCall.IsChecked = false;
                chkCallAny.IsChecked = false;
                this.cmdCall_Click(null, null);
            }
            else if (chkAllIn.IsChecked == true)
            {
                chkAllIn.IsChecked = false;
                cmdAllIn_Click(null, null);
            }
            else
            {
                // With no pre-action selected the player must act by hand: the turn alert plays
                // when the table window is not focused and the user has not muted it, and an
                // active player's window is brought forward.
                WinTableUI wintable = Window.GetWindow(this) as WinTableUI;
                if (!wintable.IsFocused && !SettingsUser.Current.MuteYourTurnAlert)
                {
                    SoundPlay.Play(SoundName.YourTurn, playInGameOnly: true, control: this);
                }
                if (me.Status == PlayerStatus.Active)
                {
                    Util.ActivateWindow(wintable);
                }
            }
        }

        /// <summary>
        /// Returns nbBB times twice BlindCurrent; with BlindCurrent 10, nbBB 4 gives 80.
        /// </summary>
        private long AmountIfRaiseTo(int nbBB)
        {
            return (this.Context.BlindCurrent * 2) * nbBB;
        }

        /// <summary>
        /// Shows the pre-action checkboxes used while another player acts and hides the live action
        /// buttons.
        /// </summary>
        private void OtherPlayerTurn(Player me)
        {
            //disable all buttons
            cmdFold.Visibility = Visibility.Collapsed;

            cmdCheck.Visibility = Visibility.Collapsed;
            cmdCall.Visibility = Visibility.Collapsed;
            cmdRaise.Visibility = Visibility.Collapsed;
            cmdAllIn.Visibility = Visibility.Collapsed;
            divSmallButtons.Visibility = Visibility.Collapsed;
            divSlider.Visibility = Visibility.Collapsed;

            //enable check boxes buttons
            chkFoldContainer.Visibility = Visibility.Visible;
            chkCallAnyContainer.Visibility = Visibility.Visible;

            // With nothing to call, the fold box becomes "Check/Fold" and the check box is offered
            // unless this player has already bet this round.
            if (MinimumBid == me.MoneyBid)
            {
                chkFold.Content = string.Format("{0}/{1}", Dic.Get("BiddingCheck"), Dic.Get("BiddingFold"));
                Util.SetVisible(chkCheckContainer, !HasBetThisRound);
                chkCallContainer.Visibility = Visibility.Collapsed;
            }
            else
            {
                chkFold.Content = Dic.Get("BiddingFold");
                var callLabel = new TextBlock();
                // The call label uses HighestBet minus this player's bid; with HighestBet 120 and
                // 40 already bid it reads "Call 80".
                callLabel.Text = Dic.Get("BiddingCall") + " " + (this.HighestBet - me.MoneyBid).FormatNumber(this.Context.CurrencyPlay, false);
                chkCall.Content = callLabel;
                if (chkCall.IsChecked == true)
                {
                    // A ticked call is dropped when the minimum bid differs from the amount
                    // recorded at tick time, so a raise in between does not trigger an automatic
                    // call.
                    if (MinimumBid != PrePlayAmount)
                    {
                        chkCall.IsChecked = false;
                    }
                }
                chkCheckContainer.Visibility = Visibility.Collapsed;
                chkCallContainer.Visibility = Visibility.Visible;
                // The call pre-action is hidden when the highest bet exceeds this player's whole
                // stack plus current bid.
                if (HighestBet > me.Money + me.MoneyBid)
                {
                    chkCallContainer.Visibility = Visibility.Collapsed;
                }
            }

            // In fixed limit the all-in box is relabelled as a pot bet, and in fixed limit Texas
            // it is hidden; other limits keep the label set by Translate.
            if (Context.Limit == LimitType.FixedLimit)
            {
                chkAllIn.Content = Dic.Get("GlobalPot");
            }

            if (Context.Limit == LimitType.FixedLimitTexas)
            {
                chkAllInContainer.Visibility = Visibility.Collapsed;
            }
        }

        private void ClearPrePlay()
        {
            this.chkAllIn.IsChecked = false;
            this.chkCallAny.IsChecked = false;
            this.chkCall.IsChecked = false;
            this.chkFold.IsChecked = false;
            this.chkCheck.IsChecked = false;
        }

        private void cmdFold_Click(object sender, RoutedEventArgs e)
        {
            // When checking costs nothing, folding asks first: Yes folds, No checks through
            // cmdCheck_Click, and Cancel or closing the box does nothing.
            if (MinimumBid == this.Context.Me.MoneyBid)
            {
                var answer = WPFMessageBox.Show(Window.GetWindow(this), Dic.Get("BiddingFreeCheck"), Dic.Get("BiddingFold"), new string[] { Dic.Get("BiddingFold"), Dic.Get("BiddingCheck") }, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    Bid(-1);
                }
                else if (answer == MessageBoxResult.No)
                {
                    cmdCheck_Click(sender, e);
                }
            }
            else
            {
                Bid((-1));
            }
        }

        private void cmdCheck_Click(object sender, RoutedEventArgs e)
        {
            // A minimum bid of -1 submits nothing.
            if (MinimumBid == -1)
            {
                return;
            }

            Bid((int)MinimumBid);

        }

        private void cmdCall_Click(object sender, RoutedEventArgs e)
        {
            if (MinimumBid == -1)
            {
                return;
            }

            Bid((int)MinimumBid);
        }

        /// <summary>
        /// Raises to the slider amount, which the slider keeps within its own Minimum and Maximum.
        /// </summary>
        private void cmdRaise_Click(object sender, RoutedEventArgs e)
        {
            var bidValue = (long)this.sliderBid.Value;
            if (SettingsUser.Current.AskConfirmationBeforeAllIn.GetValueOrDefault(false))
            {
                // The all-in confirmation appears only when the setting is on and the amount
                // equals the whole stack plus the current bid; any answer but Yes cancels the bid.
                if (bidValue == _context.Me.Money + _context.Me.MoneyBid)
                {
                    var messageBoxResult = WPFMessageBox.Show(Window.GetWindow(this), Dic.Get("BiddingAllIn") + "?", Dic.Get("OptionAllInConfirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (messageBoxResult != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
            }
            Bid(bidValue);
        }

        private void cmdAllIn_Click(object sender, RoutedEventArgs e)
        {
            if (SettingsUser.Current.AskConfirmationBeforeAllIn.GetValueOrDefault(false))
            {
                // Same confirmation rule as cmdRaise_Click, checked against MaximumBid instead of
                // the slider value.
                if (MaximumBid == _context.Me.Money + _context.Me.MoneyBid)
                {
                    var messageBoxResult = WPFMessageBox.Show(Window.GetWindow(this), Dic.Get("BiddingAllIn") + "?", Dic.Get("OptionAllInConfirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (messageBoxResult != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
            }
            Bid(this.MaximumBid);
        }

        /// <summary>
        /// The panel is hidden before the bid is passed to OBROZO.Current.Bid with the table id and
        /// hand number, and HasBetThisRound is set even for a fold of -1.
        /// </summary>
        private void Bid(long amount)
        {
            Util.SetVisibleDispatch(this, false);
            OBROZO.Current.Bid(this.Context.Info.Id, this.Context.Info.HandNumber, amount);
            this.HasBetThisRound = true;
        }

        private void chkFoldContainer_Click(object sender, RoutedEventArgs e)
        {
            //if it was a click inside the checkbox, let the event propagate
            if (e.OriginalSource == sender)
            {
                //toggle chk
                this.chkFold.IsChecked = !this.chkFold.IsChecked;
            }
        }

        private void chkFold_Checked(object sender, RoutedEventArgs e)
        {
            // Each pre-action checkbox clears the other four when it becomes checked, so at most
            // one pre-action is selected at a time.
            if (this.chkFold.IsChecked == true)
            {
                this.chkCheck.IsChecked = false;
                this.chkCall.IsChecked = false;
                this.chkCallAny.IsChecked = false;
                this.chkAllIn.IsChecked = false;
            }
        }

        private void chkCheckContainer_Click(object sender, RoutedEventArgs e)
        {
            //if it was a click inside the checkbox, let the event propagate
            if (e.OriginalSource == sender)
            {
                //toggle chk
                this.chkCheck.IsChecked = !this.chkCheck.IsChecked;
            }
        }

        private void chkCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (this.chkCheck.IsChecked == true)
            {
                this.chkFold.IsChecked = false;
                this.chkCall.IsChecked = false;
                this.chkCallAny.IsChecked = false;
                this.chkAllIn.IsChecked = false;
                // Records the amount to match when check is chosen, for the PrePlayAmount
                // comparisons made on later refreshes.
                this.PrePlayAmount = this.Context.Info.MinimunBid;
            }
        }

        private void chkCallContainer_Click(object sender, RoutedEventArgs e)
        {
            //if it was a click inside the checkbox, let the event propagate
            if (e.OriginalSource == sender)
            {
                //toggle chk
                this.chkCall.IsChecked = !this.chkCall.IsChecked;
            }
        }

        private void chkCall_Checked(object sender, RoutedEventArgs e)
        {
            if (this.chkCall.IsChecked == true)
            {
                this.chkCheck.IsChecked = false;
                this.chkFold.IsChecked = false;
                this.chkCallAny.IsChecked = false;
                this.chkAllIn.IsChecked = false;
                // Records the amount to match when call is chosen, so the automatic call is
                // dropped if someone raises before this player's turn.
                this.PrePlayAmount = this.Context.Info.MinimunBid;
            }
        }

        private void chkCallAnyContainer_Click(object sender, RoutedEventArgs e)
        {
            //if it was a click inside the checkbox, let the event propagate
            if (e.OriginalSource == sender)
            {
                //toggle chk
                this.chkCallAny.IsChecked = !this.chkCallAny.IsChecked;
            }
        }

        private void chkCallAny_Checked(object sender, RoutedEventArgs e)
        {
            if (this.chkCallAny.IsChecked == true)
            {
                this.chkFold.IsChecked = false;
                this.chkCheck.IsChecked = false;
                this.chkCall.IsChecked = false;
                this.chkAllIn.IsChecked = false;
            }
        }

        private void chkAllInContainer_Click(object sender, RoutedEventArgs e)
        {
            //if it was a click inside the checkbox, let the event propagate
            if (e.OriginalSource == sender)
            {
                //toggle chk
                this.chkAllIn.IsChecked = !this.chkAllIn.IsChecked;
            }
        }

        private void chkAllIn_Checked(object sender, RoutedEventArgs e)
        {
            if (this.chkAllIn.IsChecked == true)
            {
                this.chkFold.IsChecked = false;
                this.chkCheck.IsChecked = false;
                this.chkCall.IsChecked = false;
                this.chkCallAny.IsChecked = false;
            }
        }

        private void sliderBid_MouseWheel(object sender, MouseWheelEventArgs e)
        {

            // Each wheel notch moves the slider up or down by twice BlindCurrent, and
            // Util.RoundBid is given the slider's minimum, maximum and that step for the new
            // value.
            var bet = Context.BlindCurrent * 2;
            var value = e.Delta > 0 ? this.sliderBid.Value + bet : this.sliderBid.Value - bet;
            this.sliderBid.Value = Util.RoundBid((long)value, (long)sliderBid.Minimum, (long)sliderBid.Maximum, bet);
        }

        private void sliderBid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //if focus is in the text box, move it focus away (because slider has to be used only with the pointer)
            this.txtBidValue.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void sliderBid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A middle-button press on the slider raises at once with the current slider value.
            if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
            {
                this.cmdRaise_Click(sender, e);
            }
        }

        private void txtBidValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            double value;
            // double.TryParse only decides whether the text is numeric; the amount itself comes
            // from ParseNumber with the table currency.
            if (double.TryParse(this.txtBidValue.Text, out value))
            {
                value = this.txtBidValue.Text.ParseNumber(this.Context.CurrencyPlay);
                // Amounts above the maximum are clamped and the text rewritten; the rewrite raises
                // TextChanged again, but the maximum is not greater than itself, so the second
                // pass ends in the plain branch.
                if (value > MaximumBid)
                {
                    sliderBid.Value = MaximumBid;
                    this.txtBidValue.Text = MaximumBid.FormatNumber(this.Context.CurrencyPlay, isInputting: false);
                    this.txtBidValue.CaretIndex = this.txtBidValue.Text.Length;
                }
                else if (value < MinimumBid)
                {
                    // Below the minimum only the slider is moved; the typed text stays as entered
                    // so the user can keep typing.
                    sliderBid.Value = MinimumBid;
                    this.txtBidValue.CaretIndex = this.txtBidValue.Text.Length;
                }
                else
                {
                    // Setting the slider raises ValueChanged and UpdateBettinButtons, which leaves
                    // the text alone while the box has keyboard focus, so the typed text is kept.
                    sliderBid.Value = value;
                    this.txtBidValue.CaretIndex = this.txtBidValue.Text.Length;
                }
            }
        }

        private void txtBidValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                decimal value;
                // Enter bids only when the text parses as a number; the slider is set first so its
                // Minimum and Maximum limit the parsed amount before it is submitted.
                if (decimal.TryParse(this.txtBidValue.Text, out value))
                {
                    this.sliderBid.Value = (double)this.txtBidValue.Text.ParseNumber(this.Context.CurrencyPlay);
                    Bid((int)this.sliderBid.Value);
                }
            }
        }

        private void sliderBid_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateBettinButtons();
        }

        /// <summary>
        /// Relabels the raise button for the slider amount and mirrors it into the text box.
        /// </summary>
        private void UpdateBettinButtons()
        {
            var me = this.Context.Me;
            if (me == null)
            {
                return;
            }
            var amountBid = (long)this.sliderBid.Value;
            // With MinimumBid 0 nothing has been bet yet, so the label reads "Bet X"; an amount
            // equal to the whole stack plus current bid reads "All in"; anything else reads "Raise
            // to X".
            if (MinimumBid == 0)
            {
                this.cmdRaiseLabelTop.Text = Dic.Get("BiddingBet") + " " + amountBid.FormatNumber(this.Context.CurrencyPlay, true);
            }
            else if (amountBid == me.Money + me.MoneyBid)
            {
                this.cmdRaiseLabelTop.Text = Dic.Get("BiddingAllIn");
            }
            else
            {
                this.cmdRaiseLabelTop.Text = Dic.Get("BiddingRaiseTo") + " " + amountBid.FormatNumber(this.Context.CurrencyPlay, true);
            }

            // The text box is written only when it lacks keyboard focus, so slider updates caused
            // by typing never overwrite what is being typed.
            if (!this.txtBidValue.IsKeyboardFocused)
            {
                this.txtBidValue.Text = amountBid.FormatNumber(this.Context.CurrencyPlay, isInputting: false);
            }
        }

        private void cmd3bb_Click(object sender, RoutedEventArgs e)
        {
            this.sliderBid.Value = this.AmountIfRaiseTo(3);
        }

        private void cmd4bb_Click(object sender, RoutedEventArgs e)
        {
            this.sliderBid.Value = this.AmountIfRaiseTo(4);
        }

        private void cmd5bb_Click(object sender, RoutedEventArgs e)
        {
            this.sliderBid.Value = this.AmountIfRaiseTo(5);
        }

        private void cmdBidQuarterPot_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same round-up as the tooltip, so PotBet 250 puts 63 on the slider; the
            // rounding to two decimals leaves that whole number unchanged.
            this.sliderBid.Value = Math.Round(Math.Ceiling(_context.PotBet / 4.0), 2, MidpointRounding.AwayFromZero);
        }

        private void cmdBidHalfPot_Click(object sender, RoutedEventArgs e)
        {
            this.sliderBid.Value = Math.Round(Math.Ceiling(_context.PotBet / 2.0), 2, MidpointRounding.AwayFromZero);
        }

        private void cmdBidTreeQuarterPot_Click(object sender, RoutedEventArgs e)
        {
            this.sliderBid.Value = Math.Round(Math.Ceiling(_context.PotBet * 3.0 / 4.0), 2, MidpointRounding.AwayFromZero);
        }

        private void cmdBidFullPot_Click(object sender, RoutedEventArgs e)
        {
            // The full-pot button sets the slider to the pot itself, with no rounding.
            this.sliderBid.Value = _context.PotBet;
        }

        public long BetIncreaseOrDecrease
        {
            get
            {
                // The step is roughly 15% of the amount still to call, rounded up to a whole
                // BlindCurrent and then doubled, using at least one BlindCurrent as the base. With
                // BlindCurrent 10, MinimumBid 200 and 40 already bid: 160 * 0.15 = 24, /10 = 2.4,
                // up to 3, so 30, doubled to 60.
                return 2 * (this.Context.BlindCurrent * (long)Math.Ceiling(Math.Max(this.MinimumBid - this.Context.Me.MoneyBid, this.Context.BlindCurrent) * .15 / this.Context.BlindCurrent));
            }
        }

        private void cmdMin_Click(object sender, RoutedEventArgs e)
        {
            // The slider keeps the value within its Minimum and Maximum, so a MinimumBid below the
            // slider's minimum lands on that minimum.
            this.sliderBid.Value = this.MinimumBid;
        }

        private void cmdMinus_Click(object sender, RoutedEventArgs e)
        {
            // Steps can go below the slider's minimum or above its maximum; the slider holds the
            // value at its bounds.
            this.sliderBid.Value -= this.BetIncreaseOrDecrease;
        }

        private void cmdMax_Click(object sender, RoutedEventArgs e)
        {
            this.sliderBid.Value = this.MaximumBid;
        }

        private void cmdPlus_Click(object sender, RoutedEventArgs e)
        {
            this.sliderBid.Value += this.BetIncreaseOrDecrease;
        }
    }
}
