/*
 * Drives a poker table's betting panel. Refresh receives each server message with the local
 * player, decides whether the panel is shown, and then builds either the live action buttons
 * (CurrentPlayerTurn) or the pre-play checkboxes for choosing an action ahead of turn
 * (OtherPlayerTurn). All amounts come from the Table assigned to Context, whose Info supplies the
 * minimum bid, minimum raise, maximum bid and highest bet. The slider, the text box and the
 * shortcut buttons all write sliderBid.Value, and UpdateBettingButtons redraws the labels from it.
 * Every action ends in Bid, which hides the panel and sends the amount through OBROZO.Current.Bid,
 * where -1 is what the fold paths send. A timer seeded with a random number shifts the panel's
 * alignment and can switch on confirmation dialogs, while repeated clicks on one exact spot are
 * counted and sent in a CheatReport together with the input-usage counters.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using CyneNor.Models;
using CyneNor.Server;
using System.Media;
using static CyneNor.Server.VariantTypeUtil;


namespace CyneNor.uc
{
    public partial class ucBidding : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Does the one-time setup. Translation is skipped in the designer because Dic lookups need
        /// the running application. The settings subscription made here is removed and re-added in
        /// Loaded, so reloading the control never leaves two handlers attached.
        /// </summary>
        public ucBidding()
        {
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }

            // With play money there is no fiat conversion to show, so the bracketed fiat amounts
            // under every action button are collapsed for the lifetime of the control.
            if (SettingsProgram.FiatCurrency == Currency.PlayMoney)
            {
                cmdFoldFiatValue.Visibility = Visibility.Collapsed;
                cmdCallFiatValue.Visibility = Visibility.Collapsed;
                cmdRaiseFiatValue.Visibility = Visibility.Collapsed;
                cmdRaiseFiatValue2.Visibility = Visibility.Collapsed;
                cmdAllInFiatValue.Visibility = Visibility.Collapsed;
            }

            // When bidding hotkeys are disabled, the tooltips are cleared on all six action
            // buttons and all six pre-play containers.
            if (SettingsProgram.DisableBiddingHotkeys)
            {
                cmdAllIn.ToolTip = null;
                cmdCall.ToolTip = null;
                cmdCheck.ToolTip = null;
                cmdFold.ToolTip = null;
                cmdRaise.ToolTip = null;
                cmdRaise2.ToolTip = null;
                chkAllInContainer.ToolTip = null;
                chkCallContainer.ToolTip = null;
                chkCallAnyContainer.ToolTip = null;
                chkRaiseAnyContainer.ToolTip = null;
                chkCheckContainer.ToolTip = null;
                chkFoldContainer.ToolTip = null;
            }

            Loaded += UcBidding_Loaded;
            Unloaded += UcBidding_Unloaded;
            SettingsUser.Current.SettingsUserSaving += Current_SettingsUserSaving;
        }

        #region Props

        /// <summary>
        /// Backing field for Context. MinimumBid, MaximumBid and most other members dereference
        /// Context and Context.Info without a null check, so a table must be assigned before
        /// Refresh, UpdateBettingButtons or any button handler runs.
        /// </summary>
        Table _context;
        public Table Context
        {
            private get { return _context; }
            set 
            { 
                _context = value;
                // BeginInvoke queues SetSliderDistance on the dispatcher instead of running it
                // inside the setter, so the slider range is rebuilt only after the assignment has
                // returned.
                Dispatcher.BeginInvoke(new Action(SetSliderDistance));
            }
        }

        /// <summary>
        /// Fixed target amount for the second raise button in seven-stud variants. Refresh copies
        /// it from msg.Values[7], and cmdRaise2_Click sends it unchanged.
        /// </summary>
        long _raiseTo2;
        /// <summary>
        /// Position of the previous click on the anti-bot area. It is compared exactly, coordinate
        /// by coordinate, in cmdAntiBot_PreviewMouseDown.
        /// </summary>
        Point _checkPoint;
        /// <summary>
        /// Counts clicks that land on exactly the same point as the click before. It is only reset
        /// after a report is sent, not when a click lands elsewhere.
        /// </summary>
        int _clickCounter;
        /// <summary>
        /// The player last passed to Refresh. The anti-bot report reads its Rank and sends it as
        /// the reported player.
        /// </summary>
        Server.Player _currentPlayer;

        /// <summary>
        /// Within this class it is only ever set to true, in Bid.
        /// </summary>
        public bool HasBetThisRound { get; set; }

        /// <summary>
        /// MinimumBid, MinimumRaise, MaximumBid and HighestBet read the live table info on every
        /// access and cache nothing, so they always reflect the latest server state.
        /// </summary>
        private long MinimumBid
        {
            get { return Context.Info.MinimunBid; }
        }

        private long MinimumRaise
        {
            get { return Context.Info.MinimunRaise; }
        }

        private long MaximumBid
        {
            get { return Context.Info.MaximumBid; }
        }

        private long HighestBet
        {
            get { return Context.Info.HighestBet; }
        }

        /// <summary>
        /// The table's minimum bid at the moment Check or Call was ticked. If the minimum bid later
        /// differs, the stored pre-play no longer matches the situation, and Refresh,
        /// OtherPlayerTurn and CurrentPlayerTurn drop or skip it.
        /// </summary>
        private long PrePlayAmount { get; set; }

        FlowDirection symbolFlowDirection; 
        /// <summary>
        /// RightToLeft when amounts are shown in BB or the currency symbol follows the number;
        /// otherwise LeftToRight. PropertyChanged is raised only on a real change, so the repeated
        /// calls from UpdateBettingButtons cost no binding updates.
        /// </summary>
        public FlowDirection SymbolFlowDirection
        {
            get { return symbolFlowDirection; }
            set
            {
                if (symbolFlowDirection == value) return;
                symbolFlowDirection = value;
                OnPropertyChanged(nameof(SymbolFlowDirection));
            }
        }

        /// <summary>
        /// Input-usage counters (slider use, Min/Max clicks, Minus/Plus clicks, keys typed in the
        /// amount box). They are only read and zeroed when the anti-bot report is sent.
        /// </summary>
        int _sliderUsedCount;
        int _minMaxClickCount;
        int _minusPlusClickCount;
        int _valueEnteredFromKeyboardCount;

        #endregion

        #region Events

        /// <summary>
        /// Periodic timer that re-applies ChangeAlignmentForBiddingButtons. It is disposed and set
        /// to null in Unloaded and replaced at each hand start.
        /// </summary>
        System.Threading.Timer _botProtectionTimer;
        /// <summary>
        /// The random seed of the current timer, kept so that Loaded can recreate the timer with
        /// the same period after the control was unloaded.
        /// </summary>
        int _botProtectionNumber;
        /// <summary>
        /// When true, Check, Call and Raise first show an "are you sure" dialog. Only
        /// ChangeAlignmentForBiddingButtons sets it, and each of those three handlers clears it
        /// once the action goes ahead.
        /// </summary>
        bool _askBidConfirm;
        /// <summary>
        /// True while the current seven-stud turn is a bring-in. Refresh sets it from
        /// msg.Values[6].
        /// </summary>
        bool _isBringIn;

        /// <summary>
        /// Runs on every load, including reloads after Unloaded, so each piece of setup here must
        /// tolerate being repeated.
        /// </summary>
        void UcBidding_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps exactly one subscription, whether it came from the
            // constructor or from an earlier load.
            SettingsUser.Current.SettingsUserSaving -= Current_SettingsUserSaving;
            SettingsUser.Current.SettingsUserSaving += Current_SettingsUserSaving;
            // Restores the timer that Unloaded disposed, but only if a hand has already chosen a
            // seed; before the first HandStart the number is zero and nothing starts.
            if (_botProtectionTimer == null && _botProtectionNumber > 0 && SettingsProgram.BotProtection)
                StartBotProtectionTimer(_botProtectionNumber);

            // The handler is registered with handledEventsToo set to true, so it still fires when
            // the slider's own parts have already marked the mouse-down as handled.
            sliderBid.AddHandler(PreviewMouseDownEvent, new MouseButtonEventHandler(sliderBid_PreviewMouseDown), true);

            // The colourful-bidding setting swaps in resource brushes for each action button and
            // pre-play container. The Raise Any and All-In containers share the same brush key.
            if (SettingsProgram.UseColofulBidding)
            {
                cmdFold.Background = (System.Windows.Media.Brush)Application.Current.Resources["BidFoldButtonBrush"];
                cmdCheck.Background = (System.Windows.Media.Brush)Application.Current.Resources["BidCheckButtonBrush"];
                cmdCall.Background = (System.Windows.Media.Brush)Application.Current.Resources["BidCallButtonBrush"];
                cmdRaise.Background = (System.Windows.Media.Brush)Application.Current.Resources["BidRaiseButtonBrush"];
                cmdRaise2.Background = (System.Windows.Media.Brush)Application.Current.Resources["BidRaise2ButtonBrush"];
                cmdAllIn.Background = (System.Windows.Media.Brush)Application.Current.Resources["BidAllInButtonBrush"];
                chkFoldContainer.Background = (System.Windows.Media.Brush)Application.Current.Resources["PreBidFoldButtonBrush"];
                chkCheckContainer.Background = (System.Windows.Media.Brush)Application.Current.Resources["PreBidCheckButtonBrush"];
                chkCallContainer.Background = (System.Windows.Media.Brush)Application.Current.Resources["PreBidCallButtonBrush"];
                chkCallAnyContainer.Background = (System.Windows.Media.Brush)Application.Current.Resources["PreBidCallAnyButtonBrush"];
                chkRaiseAnyContainer.Background = (System.Windows.Media.Brush)Application.Current.Resources["PreBidAllInButtonBrush"];
                chkAllInContainer.Background = (System.Windows.Media.Brush)Application.Current.Resources["PreBidAllInButtonBrush"];
            }
        }

        /// <summary>
        /// Detaches from settings and stops the bot-protection timer. _botProtectionNumber is kept,
        /// so Loaded can restart the timer.
        /// </summary>
        void UcBidding_Unloaded(object sender, RoutedEventArgs e)
        {
            SettingsUser.Current.SettingsUserSaving -= Current_SettingsUserSaving;
            _botProtectionTimer?.Dispose();
            _botProtectionTimer = null;
        }

        /// <summary>
        /// A settings save can change currency or BB display and the slider step, so labels and
        /// slider range are recomputed. The cancel argument is never used.
        /// </summary>
        void Current_SettingsUserSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpdateBettingButtons();
            SetSliderDistance();
        }

        /// <summary>
        /// Fills the static texts. The amount-bearing labels are set later by UpdateBettingButtons
        /// and OtherPlayerTurn.
        /// </summary>
        void Translate()
        {
            cmdFoldLabel.Text = Dic.Get("BiddingFold");
            cmdCheckLabel.Text = Dic.Get("BiddingCheck");
            chkCheck.Content = Dic.Get("PreBiddingCheck");
            chkCall.Content = Dic.Get("PreBiddingCall");
            chkCallAny.Content = Dic.Get("PreBiddingCallAny");
            chkRaiseAny.Content = Dic.Get("PreBiddingRaiseAny");
            chkAllIn.Content = Dic.Get("PreBiddingAllIn");
            tbConfirmationAllIn.Text = Dic.Get("OptionAllInConfirmation");
            btnConfirmAllIn.Content = Dic.Get("BiddingAllIn");
            btnCancelAllIn.Content = Dic.Get("GlobalCancel");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the duplicate-message guard, so the next Refresh is processed even if it carries
        /// the same type and turn as the last one.
        /// </summary>
        public void ResetState()
        {
            _lastMsgType = ServerMsgType.Info;
            _lastTurnPlayerId = 0;
        }

        /// <summary>
        /// Entry point for each server message. It returns early for replays, duplicates and the
        /// end-of-hand messages, otherwise it shows the panel and dispatches on whose turn it is. A
        /// null player always hides the panel.
        /// </summary>
        public void Refresh(Server.ServerMsg msg, Server.Player me)
        {
            if (Context.IsReplay || me == null)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            // Duplicate guard: a second message of the same type with the same player to act is
            // ignored. Example: two PlayerTurnChange messages for player 7 rebuild the buttons
            // once.
            if (_lastMsgType == msg.Type && _lastTurnPlayerId == Context.Info.CurrentPlayerTurn)
            {
                return;
            }

            _lastMsgType = msg.Type;
            _lastTurnPlayerId = Context.Info.CurrentPlayerTurn;

            // Stored before the dispatcher call so the anti-bot report can name the player even
            // after this method returns.
            _currentPlayer = me;

            // Invoke runs the UI work synchronously on the dispatcher thread, so Refresh does not
            // return until the buttons are updated.
            Dispatcher.Invoke(() =>
            {
                // Each new hand gets a new seed and a new timer, disposing the previous one, so
                // the alignment can change from hand to hand.
                if (msg.Type == ServerMsgType.HandStart && SettingsProgram.BotProtection)
                {
                    _botProtectionTimer?.Dispose();
                    // Random.Next(1, 240) excludes the upper bound, so the seed lies between 1 and
                    // 239 seconds.
                    var randomNumber = new Random().Next(1, 240);
                    StartBotProtectionTimer(randomNumber);
                }

                //after muck/show , and cleaning. /all in rebuy / End of session/
                if (msg.Type == ServerMsgType.MoveToPot || msg.Type == ServerMsgType.HandStart || msg.Type == ServerMsgType.GameStatusChanged)
                {
                    // Pot collection, a new hand or a game-status change ends any pending pre-play
                    // choice: every checkbox is unticked and the panel is hidden.
                    ClearPrePlay();
                    Visibility = Visibility.Collapsed;
                    return;
                }

                Visibility = Visibility.Visible;

                // A ticked Check pre-play is dropped once the minimum bid has moved away from the
                // amount stored when it was ticked, because a check may no longer be possible.
                if (PrePlayAmount != MinimumBid)
                {
                    if (chkCheck.IsChecked.Value)
                        chkCheck.IsChecked = false;
                }

                // The panel offers live action buttons only when the server's current turn equals
                // this client's id.
                if (Context.MyId == Context.Info.CurrentPlayerTurn)
                {
                    // Builds the buttons first, so the bring-in and Raise2 adjustments below
                    // change an already prepared layout.
                    CurrentPlayerTurn(me);

                    if (msg.Type == ServerMsgType.PlayerTurnChange)
                    {
                        // Hanlde Bring-in
                        _isBringIn = VariantTypeUtil.IsSevenStudVariant(_context.Variant) && msg.Values != null && msg.Values[6] == 1;
                        // In seven-stud variants, msg.Values[6] equal to 1 marks a bring-in. With
                        // AlwaysBringIn set, the call is posted at once and the fold and Raise2
                        // setup below is skipped.
                        if (_isBringIn && SettingsUser.Current.AlwaysBringIn == true)
                        {
                            Logger.DebugLog($"[BringIn called] player={Context.Me.Name}, msg.Values[6]={msg.Values?[6]}, Hand={Context.Info?.HandNumber}");
                            // The sender and arguments are null because the click is synthetic;
                            // cmdCall_Click still shows its confirmation dialog if _askBidConfirm
                            // is set.
                            cmdCall_Click(null, null);
                            return;
                        }
                        // Fold is hidden during a bring-in, and the Call button is relabelled as
                        // the bring-in.
                        cmdFold.Visibility = _isBringIn ? Visibility.Collapsed : Visibility.Visible;
                        cmdCallLabel.Text = _isBringIn ? Dic.Get("BiddingBringIn") : Dic.Get("BiddingCall");

                        // Handle bet/raise2
                        if (VariantTypeUtil.IsSevenStudVariant(_context.Variant) && msg.Values != null)
                        {
                            // The Raise2 amount comes from msg.Values[7]; a value of zero or less
                            // keeps the button hidden.
                            _raiseTo2 = msg.Values[7];
                            Util.SetVisibleDispatch(cmdRaise2, _raiseTo2 > 0);
                            lblRaise2.Text = Dic.Get("BiddingBet");
                            SetButtonAmountText(cmdRaiseValue2, cmdRaiseCurrency2, cmdRaiseFiatValue2, _raiseTo2);
                        }
                    }
                }
                else
                {
                    // When it is not our turn, pre-play checkboxes make sense only for a seated,
                    // connected player who still holds cards, has chips and has not folded. In any
                    // other case the panel is hidden and any pending choice is discarded.
                    if (me == null || Context.Info.CurrentPlayerTurn == 0 || me.HasFold || me.Money == 0 || me.Status == PlayerStatus.Sitout
                    || me.Status == PlayerStatus.Cashier || me.Status == PlayerStatus.Disconnected || me.Cards == null || me.Cards.Count == 0)
                    {
                        Visibility = Visibility.Collapsed;
                        ClearPrePlay();
                        return;
                    }

                    // cmdRaise2 is not covered by HideAllButtons, so it is collapsed here to keep
                    // it off the panel outside our turn.
                    OtherPlayerTurn(me);
                    cmdRaise2.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Lays out the live controls for our turn, adds the configurable raise-size shortcut
        /// buttons, and then carries out any pre-play choice ticked earlier. If none was ticked, it
        /// alerts the player.
        /// </summary>
        void CurrentPlayerTurn(Server.Player me)
        {
            // Starts from everything collapsed; later steps make visible only what applies to the
            // current limits.
            HideAllButtons();

            // AllIn button will always be visible and disabled if not available
            Util.SetVisible(cmdAllIn, MaximumBid != 0);

            // Adjust Slider
            SetSliderDistance();

            // Buttons & texts
            UpdateBettingButtons();

            //Slider Shortcut Buttons

            bool isRaiseAvailable = MinimumRaise > 0 && Context.Limit != LimitType.FixedLimit;

            // isRaiseAvailable requires a positive minimum raise and a limit other than fixed
            // limit. In fixed limit the raise is offered through the All-In button, which
            // UpdateBettingButtons relabels as Bet or Raise.
            if (isRaiseAvailable)
            {
                cmdRaise.Visibility = Visibility.Visible;
                divSmallButtons.Visibility = Visibility.Visible;
                divSlider.Visibility = Visibility.Visible;
            }

            // Shortcut-button creation reads user configuration arrays by index. Any exception is
            // logged in the catch below, so the pre-play handling after it still runs.
            try
            {
                // The shortcut buttons are recreated from scratch on every turn, so old handlers
                // and stale amounts never survive.
                divSmallButtons.Children.Clear();
                // The BB shortcut set applies preflop only while the minimum bid is below 4 ×
                // BlindCurrent, that is two of the units AmountBBRaiseTo calls BB. Example: with
                // BlindCurrent 50, a minimum bid of 100 gives preflop buttons, while after a raise
                // to 200 the pot-fraction set is used instead.
                bool isPreFlop = isRaiseAvailable && Context.Info.Status == GameStatus.PreFlop && Context.Info.MinimunBid < (Context.BlindCurrent * 4);
                // Exactly the complement of isPreFlop whenever a raise is available, so at most
                // one of the two button sets is built.
                bool isPostFlop = isRaiseAvailable && ((Context.Info.Status != GameStatus.PreFlop) || (Context.Info.MinimunBid >= (Context.BlindCurrent * 4)));
                
                if (isPreFlop)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Each of the four configured slots holds a BB count. 0 disables the slot,
                        // 1 means all-in under no-limit and pot otherwise, -1 means pot, and any
                        // other number is a raise to that many BB.
                        int raiseBB = (int)(Context.Limit == Server.LimitType.NoLimit ? SettingsUser.Current.SliderShortcutButtonsConfig.NLPreFlopOptions[i] : SettingsUser.Current.SliderShortcutButtonsConfig.PLPreFlopOptions[i]);

                        if (raiseBB != 0)
                        {
                            string content;

                            if (raiseBB == 1)
                            {
                                content = Context.Limit == Server.LimitType.NoLimit ? Dic.Get("BiddingAllIn") : Dic.Get("GlobalPot");
                            }
                            else if (raiseBB == -1)
                            {
                                content = Dic.Get("GlobalPot");
                            }
                            else
                            {
                                content = raiseBB + "BB";
                            }

                            // Pot and all-in buttons are always enabled. A BB button is enabled
                            // only when its amount lies between MinimumRaise and MaximumBid and
                            // the current minimum bid does not exceed BlindCurrent × raiseBB.
                            // Example: BlindCurrent 50 and raiseBB 3 give 300, enabled when
                            // MinimumRaise ≤ 300 ≤ MaximumBid and the minimum bid ≤ 150.
                            Button cmdRaiseSizeButton = new Button()
                            {
                                Content = content,
                                Style = (Style)Application.Current.Resources["SmallBiddingButtonStyle"],
                                IsEnabled = (raiseBB == 1 || raiseBB == -1 || (MinimumRaise <= AmountBBRaiseTo(raiseBB) && MaximumBid >= AmountBBRaiseTo(raiseBB) && Context.Info.MinimunBid <= (Context.BlindCurrent * raiseBB)))
                            };

                            // raiseBB is declared inside the loop, so each closure captures its
                            // own value for its slot. Clicking only moves the slider; the bet is
                            // sent by the Raise button.
                            cmdRaiseSizeButton.Click += delegate
                            {
                                if (raiseBB == 1)
                                {
                                    // The slider clamps assigned values to its Minimum and
                                    // Maximum, so a pot or BB amount outside the range lands on
                                    // the nearest end.
                                    sliderBid.Value = Context.Limit == Server.LimitType.NoLimit ? MaximumBid : Context.PotBet;
                                }
                                else if (raiseBB == -1)
                                {
                                    sliderBid.Value = Context.PotBet;
                                }
                                else
                                {
                                    sliderBid.Value = AmountBBRaiseTo(raiseBB);
                                }
                            };

                            divSmallButtons.Children.Add(cmdRaiseSizeButton);
                        }
                    }
                }

                if (isPostFlop)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Post-flop slots hold a PostFlopOption per slot, chosen from the no-limit
                        // or pot-limit configuration depending on the table.
                        var raisePP = Context.Limit == Server.LimitType.NoLimit ? SettingsUser.Current.SliderShortcutButtonsConfig.NLPostFlopOptions[i] : SettingsUser.Current.SliderShortcutButtonsConfig.PLPostFlopOptions[i];

                        if (raisePP != PostFlopOption.Disabled)
                        {
                            // Only a CustomPercent slot reads its percentage from the parallel
                            // configuration array; for all other options the value stays 0.
                            var customPercent = 0;
                            if (raisePP ==PostFlopOption.CustomPercent)
                            {
                                customPercent = Context.Limit == Server.LimitType.NoLimit ? SettingsUser.Current.SliderShortcutButtonsConfig.NLPostFlopCustomPercents[i] : SettingsUser.Current.SliderShortcutButtonsConfig.PLPostFlopCustomPercents[i];
                            }

                            string content;
                            // The pot is snapshotted once for the label and enabled state. The
                            // click handlers below read PotBet again at click time.
                            var pot = _context.PotBet;
                            long amount;
                            if (raisePP == PostFlopOption.CustomPercent)
                            {
                                content = $"{customPercent}%";
                                // Rounded up to a whole amount: a pot of 1000 with 33% gives
                                // ceil(330.0) = 330, and a pot of 1001 gives ceil(330.33) = 331.
                                amount = (long)Math.Ceiling(pot * customPercent / 100.0);
                            }
                            else
                            {
                                content = PostFlopOptionToString(raisePP);
                                if(raisePP == PostFlopOption.AllIn)
                                {
                                    content = Context.Limit == Server.LimitType.NoLimit ? Dic.Get("BiddingAllIn") : Dic.Get("GlobalPot");
                                    amount = MaximumBid;
                                }
                                else if (raisePP == PostFlopOption.Pot)
                                {
                                    content = Dic.Get("GlobalPot");
                                    amount = pot;
                                }
                                else
                                {
                                    var multiplier = PostFlopOptionToDoubleMultiplier(raisePP);
                                    // Fractions of the pot are also rounded up: a pot of 1000 with
                                    // Pot23 gives ceil(666.67) = 667.
                                    amount = (long)Math.Ceiling(pot * multiplier);
                                }
                            }

                            // As in the preflop set, pot and all-in stay enabled whatever the
                            // amount, while fractional and percentage buttons need MinimumRaise ≤
                            // amount ≤ MaximumBid.
                            Button cmdRaiseSizeButton = new Button()
                            {
                                Content = content,
                                Style = (Style)Application.Current.Resources["SmallBiddingButtonStyle"],
                                IsEnabled = raisePP == PostFlopOption.AllIn || raisePP == PostFlopOption.Pot || (MinimumRaise <= amount && MaximumBid >= amount)
                            };

                            // The handler recomputes from the pot at click time, which can differ
                            // from the amount used for the button's label and enabled state.
                            cmdRaiseSizeButton.Click += delegate
                            {
                                if (raisePP == PostFlopOption.AllIn)
                                {
                                    sliderBid.Value = Context.Limit == Server.LimitType.NoLimit ? MaximumBid : _context.PotBet;
                                }
                                else if (raisePP == PostFlopOption.Pot)
                                {
                                    sliderBid.Value = _context.PotBet;
                                }
                                else if(raisePP == PostFlopOption.CustomPercent)
                                {
                                    sliderBid.Value = (long)Math.Ceiling(_context.PotBet * customPercent / 100.0); 
                                }
                                else
                                {
                                    // This branch keeps two decimals: a pot of 1000 with Pot23
                                    // puts 666.67 on the slider, and cmdRaise_Click truncates it
                                    // to 666 when it casts to long.
                                    sliderBid.Value = Math.Round(_context.PotBet * PostFlopOptionToDoubleMultiplier(raisePP), 2, MidpointRounding.AwayFromZero);
                                }
                            };

                            divSmallButtons.Children.Add(cmdRaiseSizeButton);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and continues, so a faulty configuration only costs the shortcut buttons.
                Logger.Log("Slider Shortcut Buttons Exception. More details:", ex);
            }

            // Auto-check, auto-fold, auto-call
            if (chkFold.IsChecked.Value)
            {
                // Pre-play choices run in a fixed priority: fold, check, call or call any, raise
                // any, all-in. Each one is unticked before it acts, so it fires once. A Check/Fold
                // tick checks when a free check exists (minimum bid equals our bet) and folds
                // otherwise.
                chkFold.IsChecked = false;
                if (cmdCheck.Visibility == Visibility.Visible && MinimumBid == Context.Me.MoneyBid)
                    Bid(MinimumBid);
                else
                    Bid(-1);
            }
            else if (PrePlayAmount == MinimumBid && chkCheck.IsChecked.Value)
            {
                // Check fires only if the minimum bid still equals the amount stored when it was
                // ticked, and only if the Check button is shown for this turn; otherwise the
                // player acts manually.
                chkCheck.IsChecked = false;
                if (cmdCheck.Visibility == Visibility.Visible)
                    cmdCheck_Click(null, null);
            }
            else if ((PrePlayAmount == MinimumBid && chkCall.IsChecked.Value) || chkCallAny.IsChecked.Value)
            {
                // Call needs the minimum bid to be unchanged since it was ticked, while Call Any
                // fires whatever the amount. Both ticks are cleared together.
                chkCall.IsChecked = false;
                chkCallAny.IsChecked = false;
                cmdCall_Click(null, null);
            }
            else if (chkRaiseAny.IsChecked.Value)
            {
                // Raise Any in fixed limit goes through the All-In button, which bids MaximumBid,
                // when MaximumBid is above a non-negative MinimumBid. If it is not, it falls back
                // to call and then to check. In other limits it raises to the slider's current
                // value, which SetSliderDistance has just set to its minimum.
                chkRaiseAny.IsChecked = false;
                if (Context.Limit == LimitType.FixedLimit)
                {
                    if (MinimumBid >= 0 && MaximumBid > MinimumBid && MaximumBid > 0)
                    {
                        cmdAllIn_Click(null, null);
                    }
                    else if (cmdCall.Visibility == Visibility.Visible)
                    {
                        cmdCall_Click(null, null);
                    }
                    else if (cmdCheck.Visibility == Visibility.Visible)
                    {
                        cmdCheck_Click(null, null);
                    }
                }
                else
                {
                    cmdRaise_Click(null, null);
                }
                    
            }
            else if(chkAllIn.IsChecked.Value)
            {
                // The all-in pre-play goes through cmdAllIn_Click, so the all-in confirmation
                // popup can still appear.
                chkAllIn.IsChecked = false;
                cmdAllIn_Click(null, null);
            }
            else
            {
                // With no pre-play to perform, the player is alerted. The sound plays only while
                // the table window is not active and the alert is not muted.
                var win = Window.GetWindow(this);
                if(!win.IsActive && !SettingsUser.Current.MuteYourTurnAlert)
                {
                    // Players with status Ready also get the table window activated, so their
                    // keystrokes reach this control.
                    SoundPlay.Play(SoundName.YourTurn, true, this);
                }

                // auto focus
                if (me.Status == PlayerStatus.Ready)
                    Util.ActivateWindow(win);
            }
        }

        /// <summary>
        /// Prepares the pre-play checkboxes shown while another player acts. Fold is always
        /// offered, Call Any depends on a program setting, and Check, Call, Raise Any and All-In
        /// depend on the bet situation and limit.
        /// </summary>
        void OtherPlayerTurn(Server.Player me)
        {
            HideAllButtons();

            // A pending all-in confirmation from our last turn is closed, so it cannot be
            // confirmed outside our turn.
            popupAllInConfirmation.Visibility = Visibility.Collapsed;

            chkFoldContainer.Visibility = Visibility.Visible;
            chkCallAnyContainer.Visibility = SettingsProgram.isVisibleCallAny
                ? Visibility.Visible
                : Visibility.Collapsed;

            // Check/Fold
            if ((MinimumBid == me.MoneyBid) && ((me.MoneyBid == 0) || (me.IsBigBlind && me.MoneyBid == (Context.BlindCurrent * 2) && me.MoneyBidTotal == 0)) )
            {
                // A free check exists when our bet already matches the minimum: either nothing is
                // bet yet, or we are the big blind holding exactly 2 × BlindCurrent with
                // MoneyBidTotal at 0. Example: BlindCurrent 50, big blind bet 100 and minimum 100
                // gives Check/Fold. Otherwise Fold stands alone and Call shows the amount still
                // owed.
                chkFold.Content = Dic.Get("BiddingCheck") + "/" + Dic.Get("BiddingFold");
                Util.SetVisible(chkCheckContainer, true);
                chkCallContainer.Visibility = Visibility.Collapsed;
            }
            else
            {
                chkFold.Content = Dic.Get("BiddingFold");
                var cs = GetCurrencySymbol();
                // The owed amount is the highest bet minus our current bet: highest 300 and our
                // bet 100 show Call 200.
                var ba = GetValueAmountText(HighestBet - me.MoneyBid);

                chkCall.Content = Dic.Get("PreBiddingCall") + " " + cs + ba;
                // A ticked Call whose stored amount no longer matches the minimum bid is unticked,
                // so the player must confirm the new price.
                if(chkCall.IsChecked.Value && MinimumBid != PrePlayAmount)
                    chkCall.IsChecked = false;
                chkCheckContainer.Visibility = Visibility.Collapsed;

                // Call appears only when someone has bet more than we have.
                Util.SetVisible(chkCallContainer, HighestBet > me.MoneyBid);
            }

            // Runs after the check/call visibility is set, because its fallback picks whichever of
            // those containers is visible.
            UpdateFixedLimitRaiseAnyPrePlay(me);

            // Treat pot-limit AllIn as Pot
            if (Context.Limit == LimitType.PotLimit)
            {
                // In pot limit the largest bet is the pot, so the All-In pre-play is labelled Pot.
                chkAllIn.Content = Dic.Get("GlobalPot");
            }

            if (Context.Limit == LimitType.FixedLimit)
            {
                // Fixed limit has no all-in pre-play; Raise Any covers it instead.
                chkAllInContainer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows Raise Any only in fixed limit, and only when the maximum bid exceeds a
        /// non-negative minimum bid. If that condition fails while Raise Any is ticked, the tick
        /// moves to Call, then Check, then Call Any, whichever container is visible first.
        /// </summary>
        private void UpdateFixedLimitRaiseAnyPrePlay(Server.Player me)
        {
            // A missing table, table info or player hides Raise Any rather than evaluating against
            // null data.
            if (Context?.Info == null || me == null)
            {
                chkRaiseAnyContainer.Visibility = Visibility.Collapsed;
                return;
            }

            //If it's not fixed limit - hide Raise Any and exit
            if (Context.Limit != LimitType.FixedLimit)
            {
                chkRaiseAnyContainer.Visibility = Visibility.Collapsed;
                return;
            }

            //This is Fixed Limit...check whether a raise above the current bet is possible
            bool isAllInSituation = MinimumBid >= 0
                                  && MaximumBid > MinimumBid
                                  && MaximumBid > 0;

            //A player is exactly all-in when the maximum bid equals the player's money plus money already bet.
            bool isExactAllIn = isAllInSituation && (MaximumBid == me.Money + me.MoneyBid);

            // Example: MinimumBid 200 and MaximumBid 200 means no raise is possible, so a ticked
            // Raise Any becomes a ticked Call if Call is visible.
            if (!isAllInSituation)
            {
                chkRaiseAnyContainer.Visibility = Visibility.Collapsed;

                //Gracefully fallback to call or check if the button is visible
                if (chkRaiseAny.IsChecked == true)
                {
                    // Unticking here also fires no other handler's exclusion logic until the
                    // replacement is ticked. Ticking the replacement runs its Checked handler,
                    // which clears the rest.
                    chkRaiseAny.IsChecked = false;

                    if (chkCallContainer.Visibility == Visibility.Visible) chkCall.IsChecked = true;
                    else if (chkCheckContainer.Visibility == Visibility.Visible) chkCheck.IsChecked = true;
                    else if (chkCallAnyContainer.Visibility == Visibility.Visible) chkCallAny.IsChecked = true;
                }
            }
            else
            {
                chkRaiseAnyContainer.Visibility = Visibility.Visible;
                // When the maximum bid equals the player's chips plus the amount already bet, a
                // raise means going all-in, so the label says All-In. Example: Money 400, MoneyBid
                // 100 and MaximumBid 500 gives All-In.
                chkRaiseAny.Content = isExactAllIn
                    ? Dic.Get("PreBiddingAllIn")
                    : Dic.Get("PreBiddingRaiseAny");
            }
        }

        /// <summary>
        /// Collapses every pre-play container and live button, plus the slider and shortcut area.
        /// cmdRaise2 is excluded and is handled by Refresh.
        /// </summary>
        void HideAllButtons()
        {
            chkFoldContainer.Visibility = Visibility.Collapsed;
            chkCheckContainer.Visibility = Visibility.Collapsed;
            chkCallContainer.Visibility = Visibility.Collapsed;
            chkCallAnyContainer.Visibility = Visibility.Collapsed;
            chkRaiseAnyContainer.Visibility = Visibility.Collapsed;
            chkAllInContainer.Visibility = Visibility.Collapsed;
            cmdFold.Visibility = Visibility.Collapsed;
            cmdCheck.Visibility = Visibility.Collapsed;
            cmdCall.Visibility = Visibility.Collapsed;
            cmdRaise.Visibility = Visibility.Collapsed;
            cmdAllIn.Visibility = Visibility.Collapsed;

            divSmallButtons.Visibility = Visibility.Collapsed;
            divSlider.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Maps the fixed pot fractions to multipliers. Disabled, and any option without a case
        /// such as Pot or CustomPercent, yields 0. The callers handle Pot and CustomPercent before
        /// reaching this method.
        /// </summary>
        private double PostFlopOptionToDoubleMultiplier(PostFlopOption postFlopOption) 
        {
            double multiplier = 0.0;
            switch (postFlopOption) {
                case CyneNor.Models.PostFlopOption.Disabled:
                    multiplier = 0.0;
                break;
                case CyneNor.Models.PostFlopOption.Pot14:
                    multiplier = 1.0/4.0;
                break;
                case CyneNor.Models.PostFlopOption.Pot13:
                    multiplier = 1.0/3.0;
                break;
                case CyneNor.Models.PostFlopOption.Pot12:
                    multiplier = 1.0/2.0;
                break;
                case CyneNor.Models.PostFlopOption.Pot23:
                    multiplier = 2.0/3.0;
                break;
                case CyneNor.Models.PostFlopOption.Pot34:
                    multiplier = 3.0/4.0;
                break;
                case CyneNor.Models.PostFlopOption.AllIn:
                    multiplier = 1.0;
                break;
            }
            return multiplier;
        }

        /// <summary>
        /// Label text for the fixed fractions; CurrentPlayerTurn overwrites the AllIn and Pot
        /// labels with translated text. Options without a case return an empty string.
        /// </summary>
        private string PostFlopOptionToString(PostFlopOption postFlopOption) 
        {
            string content = String.Empty;
            switch (postFlopOption) {
                case CyneNor.Models.PostFlopOption.Disabled:
                    content = "0";
                break;
                case CyneNor.Models.PostFlopOption.Pot14:
                    content = "1/4"; 
                break;
                case CyneNor.Models.PostFlopOption.Pot13:
                    content = "1/3"; 
                break;
                case CyneNor.Models.PostFlopOption.Pot12:
                    content = "1/2";
                break;
                case CyneNor.Models.PostFlopOption.Pot23:
                    content = "2/3";
                break;
                case CyneNor.Models.PostFlopOption.Pot34:
                    content = "3/4";
                break;
                case CyneNor.Models.PostFlopOption.AllIn:
                    content = "All-in/Pot"; 
                break;
            }
            return content;
        }

        /// <summary>
        /// Sets the slider's step, range and starting value from the current table. It does nothing
        /// in replays and before table info arrives.
        /// </summary>
        void SetSliderDistance()
        {
            if (Context.IsReplay)
                return;
            
            if (Context.Info != null)
            {
                // One step is 2 × BlindCurrent when AdjustBetSizeWithBB is set and BlindCurrent
                // otherwise: with BlindCurrent 50, arrows and page keys move by 100 or by 50.
                var amount = SettingsUser.Current.AdjustBetSizeWithBB ? (Context.BlindCurrent * 2) : Context.BlindCurrent;
                sliderBid.TickFrequency = amount;
                sliderBid.LargeChange = amount;
                sliderBid.SmallChange = amount;
                sliderBid.Maximum = MaximumBid;
                // The minimum is capped at the maximum so a short stack keeps a valid range.
                // Example: MinimumRaise 400 and MaximumBid 250 give a slider from 250 to 250.
                sliderBid.Minimum = Math.Min(MinimumRaise, MaximumBid);
                // Resetting to the minimum means each new turn starts at the smallest legal raise;
                // assigning Value fires ValueChanged, which redraws the labels.
                sliderBid.Value = sliderBid.Minimum;
            }
        }

        /// <summary>
        /// Converts a count of BB into chips, with one BB being 2 × BlindCurrent: BlindCurrent 50
        /// and nbBB 3 give 300.
        /// </summary>
        long AmountBBRaiseTo(int nbBB) {
            return Context.BlindCurrent * 2 * nbBB;
        }

        /// <summary>
        /// Unticks every pre-play choice and closes the all-in popup. The Checked handlers fire
        /// only on ticking, so unticking here triggers no further changes.
        /// </summary>
        void ClearPrePlay()
        {
            chkFold.IsChecked = false;
            chkCheck.IsChecked = false;
            chkCall.IsChecked = false;
            chkCallAny.IsChecked = false;
            chkRaiseAny.IsChecked = false;
            chkAllIn.IsChecked = false;
            popupAllInConfirmation.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Button hadlers

        /// <summary>
        /// When folding is free (our bet already meets the minimum), the player is asked whether to
        /// fold or check. Yes folds, No checks, and Cancel does nothing. Otherwise the fold is sent
        /// directly as Bid(-1).
        /// </summary>
        void cmdFold_Click(object sender, RoutedEventArgs e)
        {
            if (_context.Me != null && MinimumBid == Context.Me.MoneyBid)
            {
                // The custom captions map the first button, Fold, to Yes and the second, Check, to
                // No.
                var mbr = WPFMessageBox.Show(
                    Window.GetWindow(this),
                    Dic.Get("BiddingFreeCheck"),
                    Dic.Get("BiddingFold"),
                    new[] { Dic.Get("BiddingFold"), Dic.Get("BiddingCheck") },
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question
                );
                if (mbr == MessageBoxResult.Yes)
                {
                    Bid(-1);
                }
                else if (mbr == MessageBoxResult.No)
                {
                    //Handle checking the same way as cmdCheck_Click
                    HandleCheckButton();
                }
            }
            else
            {
                Bid(-1);
            }
        }

        /// <summary>
        /// With _askBidConfirm set by the bot-protection timer, only an explicit No returns. Any
        /// other answer proceeds, and the flag is then cleared so the next action needs no dialog.
        /// </summary>
        void cmdCheck_Click(object sender, RoutedEventArgs e)
        {
            if (_askBidConfirm && WPFMessageBox.Show(Window.GetWindow(this), Dic.Get("GlobalAreYouSure") + " "
                + Dic.Get("BiddingCheck") + "?",
                    Dic.Get("GlobalConfirmation"), new[] { Dic.Get("BiddingCheck"), Dic.Get("GlobalCancel") },
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            _askBidConfirm = false;
            HandleCheckButton();
        }

        /// <summary>
        /// Shared by the Check button and the "check" answer of the fold dialog. A minimum bid of
        /// -1 sends nothing; otherwise it bids the minimum, which equals our current bet when a
        /// check is possible.
        /// </summary>
        void HandleCheckButton()
        {
            if (MinimumBid == -1) return;
            
            Bid(MinimumBid);
        }

        /// <summary>
        /// Calls by bidding the table's minimum bid, a total amount rather than the difference
        /// shown on the button. A minimum bid of -1 sends nothing.
        /// </summary>
        void cmdCall_Click(object sender, RoutedEventArgs e)
        {
            if (_askBidConfirm && WPFMessageBox.Show(Window.GetWindow(this), Dic.Get("GlobalAreYouSure") + " "
                + Dic.Get("BiddingCall") + "?",
                    Dic.Get("GlobalConfirmation"), new[] { Dic.Get("BiddingCall"), Dic.Get("GlobalCancel") },
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            _askBidConfirm = false;

            // All-In
            if (MinimumBid == -1) return;

            Bid(MinimumBid);
        }

        /// <summary>
        /// Raises to the slider's value. The all-in check below can intercept a raise equal to the
        /// whole stack.
        /// </summary>
        void cmdRaise_Click(object sender, RoutedEventArgs e)
        {
            if (_askBidConfirm && WPFMessageBox.Show(Window.GetWindow(this), Dic.Get("GlobalAreYouSure") + " "
                + Dic.Get("BiddingRaise") + "?",
                    Dic.Get("GlobalConfirmation"), new[] { Dic.Get("BiddingRaise"), Dic.Get("GlobalCancel") },
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            _askBidConfirm = false;

            // The cast to long truncates any fraction left by the pot-multiplier shortcut buttons.
            var amount = (long)sliderBid.Value;

            BidWithAllInConfirmationCheck(amount);
        }

        /// <summary>
        /// Raise2 sends the fixed amount received from the server, with no confirmation dialog, but
        /// still through the all-in check.
        /// </summary>
        void cmdRaise2_Click(object sender, RoutedEventArgs e)
        {
            var amount = _raiseTo2;
            BidWithAllInConfirmationCheck(amount);
        }

        /// <summary>
        /// Bids MaximumBid. Depending on the limit type that is the whole stack, the pot, or the
        /// fixed-limit bet or raise.
        /// </summary>
        void cmdAllIn_Click(object sender, RoutedEventArgs e)
        {
            var amount = MaximumBid;
            BidWithAllInConfirmationCheck(amount);
        }

        void btnConfirmAllIn_Click(object sender, RoutedEventArgs e)
        {
            // The Tag was boxed as a long by BidWithAllInConfirmationCheck; this unboxing needs
            // exactly that type.
            Bid((long)btnConfirmAllIn.Tag);
            popupAllInConfirmation.Visibility = Visibility.Collapsed;
        }

        void btnCancelAllIn_Click(object sender, RoutedEventArgs e)
        {
            popupAllInConfirmation.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the in-panel all-in popup instead of bidding when all of these hold: confirmation
        /// is on, the table is no-limit, we are seated, the ring summary explicitly reports
        /// OptionAllInOrFold as false, and the amount equals our whole stack. In every other case
        /// it bids at once.
        /// </summary>
        private void BidWithAllInConfirmationCheck(long bidAmount)
        {
            // The user's nullable setting wins when set; otherwise the program default applies.
            var askConfirmation = SettingsUser.Current.AskConfirmationBeforeAllIn ?? SettingsProgram.AskConfirmationBeforeAllIn;
            var isFixedLimitOrPotLimit = Context.Limit == LimitType.FixedLimit || Context.Limit == LimitType.PotLimit;

            if (askConfirmation && !isFixedLimitOrPotLimit && _context.Me != null)
            {
                // A missing SummaryRing makes the comparison false, so no popup is shown. Example:
                // Money 900, MoneyBid 100 and amount 1000 opens the popup.
                if (_context.SummaryRing?.OptionAllInOrFold == false && bidAmount == (_context.Me.Money + _context.Me.MoneyBid))
                {
                    popupAllInConfirmation.Visibility = Visibility.Visible;
                    // The amount travels in the confirm button's Tag until btnConfirmAllIn_Click
                    // sends it.
                    btnConfirmAllIn.Tag = bidAmount;
                    return;
                }
            }

            Bid(bidAmount);
        }

        /// <summary>
        /// Final step of every action: it hides the panel, sends the table id, hand number and
        /// amount, then marks that we have bet this round. An amount of -1 is what the fold paths
        /// send.
        /// </summary>
        void Bid(long amount)
        {
            // The dispatching variant is used because Bid is reached both from UI handlers and
            // from the synthetic clicks inside Refresh.
            Util.SetVisibleDispatch(this, false);

            OBROZO.Current.Bid(Context.Info.Id, Context.Info.HandNumber, amount);
            HasBetThisRound = true;
        }
        #endregion

        #region Right click radio button handlers

        /// <summary>
        /// The container toggles its checkbox only when the click hit the container itself; clicks
        /// that bubble up from the checkbox have a different OriginalSource and would otherwise
        /// toggle it twice.
        /// </summary>
        void chkFoldContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
                chkFold.IsChecked = !chkFold.IsChecked.Value;
        }

        /// <summary>
        /// The six pre-play checkboxes behave like one radio group: ticking any of them unticks the
        /// other five.
        /// </summary>
        void chkFold_Checked(object sender, RoutedEventArgs e)
        {
            if (chkFold.IsChecked.Value)
            {
                chkCheck.IsChecked = false;
                chkCall.IsChecked = false;
                chkCallAny.IsChecked = false;
                chkRaiseAny.IsChecked = false;
                chkAllIn.IsChecked = false;
            }
        }

        void chkCheckContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
                chkCheck.IsChecked = !chkCheck.IsChecked.Value;
        }

        void chkCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (chkCheck.IsChecked.Value)
            {
                chkFold.IsChecked = false;
                chkCall.IsChecked = false;
                chkCallAny.IsChecked = false;
                chkRaiseAny.IsChecked = false;
                chkAllIn.IsChecked = false;
                // Records the minimum bid at tick time, so later code can tell whether the bet
                // changed since the choice was made.
                PrePlayAmount = Context.Info.MinimunBid;
            }
        }

        void chkCallContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
                chkCall.IsChecked = !chkCall.IsChecked.Value;
        }

        void chkCall_Checked(object sender, RoutedEventArgs e)
        {
            if (chkCall.IsChecked.Value)
            {
                chkCheck.IsChecked = false;
                chkFold.IsChecked = false;
                chkCallAny.IsChecked = false;
                chkRaiseAny.IsChecked = false;
                chkAllIn.IsChecked = false;
                PrePlayAmount = Context.Info.MinimunBid;
            }
        }

        void chkCallAnyContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
                chkCallAny.IsChecked = !chkCallAny.IsChecked.Value;
        }

        void chkCallAny_Checked(object sender, RoutedEventArgs e)
        {
            if (chkCallAny.IsChecked.Value)
            {
                chkFold.IsChecked = false;
                chkCheck.IsChecked = false;
                chkCall.IsChecked = false;
                chkRaiseAny.IsChecked = false;
                chkAllIn.IsChecked = false;
            }
        }

        void chkRaiseAnyContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
                chkRaiseAny.IsChecked = !chkRaiseAny.IsChecked.Value;
        }

        void chkRaiseAny_Checked(object sender, RoutedEventArgs e)
        {
            if (chkRaiseAny.IsChecked.Value)
            {
                chkFold.IsChecked = false;
                chkCheck.IsChecked = false;
                chkCall.IsChecked = false;
                chkAllIn.IsChecked = false;
                chkCallAny.IsChecked = false;
            }
        }

        void chkAllInContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
                chkAllIn.IsChecked = !chkAllIn.IsChecked.Value;
        }

        void chkAllIn_Checked(object sender, RoutedEventArgs e)
        {
            if (chkAllIn.IsChecked.Value)
            {
                chkFold.IsChecked = false;
                chkCheck.IsChecked = false;
                chkCall.IsChecked = false;
                chkRaiseAny.IsChecked = false;
                chkCallAny.IsChecked = false;
            }
        }

        #endregion

        #region Slider related events

        /// <summary>
        /// The wheel moves by one step of 2 × BlindCurrent or BlindCurrent and snaps the result
        /// with Util.RoundBid between the slider's bounds. When amounts are shown in BB, no custom
        /// stepping is applied. Either way, the use is counted.
        /// </summary>
        void sliderBid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!SettingsUser.Current.StacksInBBs)
            {
                var tickSize = SettingsUser.Current.AdjustBetSizeWithBB ? (Context.BlindCurrent * 2) : Context.BlindCurrent;
                double newValue = e.Delta > 0 ? sliderBid.Value + tickSize : sliderBid.Value - tickSize;
                sliderBid.Value = Util.RoundBid((long)newValue, (long)sliderBid.Minimum, (long)sliderBid.Maximum, tickSize);
            }
            _sliderUsedCount++;
        }

        /// <summary>
        /// Clicking the slider takes focus away from the amount box. UpdateBettingButtons rewrites
        /// that box only when it lacks keyboard focus, so this lets the text follow the slider
        /// again.
        /// </summary>
        void sliderBid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            txtBidValue.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            _sliderUsedCount++;
        }

        #endregion

        #region Textbox, string manipulation and formatting

        /// <summary>
        /// Set just before UpdateBettingButtons writes the amount text, so the resulting
        /// TextChanged is not treated as user input.
        /// </summary>
        bool _firedTextChangedFromUpdate;

        /// <summary>
        /// Parses typed amounts into chips and moves the slider. Values above MaximumBid are
        /// replaced by the maximum, and values below MinimumBid move the slider to the minimum but
        /// keep the typed text. Text that does not parse as a number is ignored.
        /// </summary>
        void txtBidValue_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The guard applies only when the box is unfocused, which is the case when
            // UpdateBettingButtons wrote to it. The flag is consumed by that one event.
            if (_firedTextChangedFromUpdate && !txtBidValue.IsKeyboardFocused)
            {
                _firedTextChangedFromUpdate = false;
                return;
            }

            if (double.TryParse(txtBidValue.Text, out var value))
            {
                // In BB mode the number is multiplied by 2 × BlindCurrent: 2.5 with BlindCurrent
                // 50 gives 250 chips. Otherwise the text is parsed in the table's play currency.
                var bid = SettingsUser.Current.StacksInBBs ? (long)(double.Parse(txtBidValue.Text) * 2 * Context.BlindCurrent) : Server.Formatting.ParseNumber(txtBidValue.Text, Context.CurrencyPlay);
                if (bid > MaximumBid)
                {
                    sliderBid.Value = MaximumBid;
                    txtBidValue.Text = GetValueAmountText(MaximumBid);
                    txtBidValue.CaretIndex = txtBidValue.Text.Length;
                }
                else if (bid < MinimumBid)
                {
                    sliderBid.Value = MinimumBid;
                    txtBidValue.CaretIndex = txtBidValue.Text.Length;
                }
                else
                {
                    sliderBid.Value = bid;
                    txtBidValue.CaretIndex = txtBidValue.Text.Length;
                }
            }
        }

        /// <summary>
        /// Every key press counts as keyboard input for the anti-bot report. Return places the
        /// typed amount on the slider and bids it at once, without the all-in confirmation popup.
        /// </summary>
        void txtBidValue_KeyDown(object sender, KeyEventArgs e)
        {
            _valueEnteredFromKeyboardCount++;

            if (e.Key == Key.Return && decimal.TryParse(txtBidValue.Text, out var value))
            {
                // The slider clamps the assigned value to its range, so the amount read back for
                // the bid is kept within the range.
                sliderBid.Value = SettingsUser.Current.StacksInBBs ? double.Parse(txtBidValue.Text) * 2 * Context.BlindCurrent : Server.Formatting.ParseNumber(txtBidValue.Text, Context.CurrencyPlay);
                Bid((long)sliderBid.Value);
            }
        }

        /// <summary>
        /// Every slider change, whether from the user, a shortcut button or code, redraws the
        /// amount labels.
        /// </summary>
        void sliderBid_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateBettingButtons();
        }

        /// <summary>
        /// Recomputes the action-button labels and amounts from the slider and table state on our
        /// turn. On another player's turn it only refreshes the Call pre-play amount.
        /// </summary>
        void UpdateBettingButtons()
        {
            if (Context.Me == null)
                return;

            // BB display and currencies whose symbol follows the amount both flip the symbol's
            // side.
            SymbolFlowDirection = SettingsUser.Current.StacksInBBs || CurrencyInfo.GetCurrencyInfo(Context.CurrencyPlay).SymbolAfter ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            if (Context.MyId == Context.Info.CurrentPlayerTurn)
            {
                if (VariantTypeUtil.IsSevenStudVariant(_context.Variant))
                {
                    // Raise2
                    SetButtonAmountText(cmdRaiseValue2, cmdRaiseCurrency2, cmdRaiseFiatValue2, _raiseTo2);
                }

                // Raise
                var raiseTo = (long)sliderBid.Value;
                // With a minimum bid of 0 nobody has bet yet, so the button reads Bet. Otherwise
                // it reads All-In when the slider is at our whole stack and Raise To below that.
                if (MinimumBid == 0)
                {
                    lblRaise.Text = Dic.Get("BiddingBet");
                    SetButtonAmountText(cmdRaiseValue, cmdRaiseCurrency, cmdRaiseFiatValue, raiseTo);
                }
                else
                {
                    if (raiseTo == Context.Me.Money + Context.Me.MoneyBid)
                        lblRaise.Text = Dic.Get("BiddingAllIn");
                    else
                        lblRaise.Text = Dic.Get("BiddingRaiseTo");
                    SetButtonAmountText(cmdRaiseValue, cmdRaiseCurrency, cmdRaiseFiatValue, raiseTo);
                }

                // Check/Call/All-in
                if (MinimumBid < 0)
                {
                    // A negative minimum bid hides Call and plays the AllInForce sound; only the
                    // Fold and All-In choices remain.
                    cmdCall.Visibility = Visibility.Collapsed;
                    // Play here if it is about to be shown
                    SoundPlay.Play(SoundName.AllInForce, this);
                }
                else if (MinimumBid == Context.Me.MoneyBid)
                    cmdCheck.Visibility = Visibility.Visible;
                else
                {
                    cmdCall.Visibility = Visibility.Visible;
                    // The button shows only the extra chips needed: minimum 200 with 50 already
                    // bet shows 150, while cmdCall_Click sends the total of 200.
                    SetButtonAmountText(cmdCallValue, cmdCallCurrency, cmdCallFiatValue,
                        MinimumBid - Context.Me.MoneyBid);
                }

                // All-in
                if (MaximumBid == Context.Me.Money + Context.Me.MoneyBid)
                {
                    // When the maximum bid is our whole stack, the button shows the chips still to
                    // add: Money 400 with MoneyBid 100 shows 400.
                    cmdAllInLabel.Text = Dic.Get("BiddingAllIn");
                    SetButtonAmountText(cmdAllInValue, cmdAllInCurrency, cmdAllInFiatValue,
                        MaximumBid - Context.Me.MoneyBid);
                }
                else
                {
                    // Otherwise no-limit hides the button. Fixed limit labels it Bet when no call
                    // is owed or the game is seven-stud, and Raise otherwise. Pot limit labels it
                    // Pot. These show the full MaximumBid, not the difference.
                    if (Context.Limit == LimitType.NoLimit)
                        cmdAllIn.Visibility = Visibility.Collapsed;
                    else
                    {
                        cmdAllInLabel.Text = Context.Limit == LimitType.FixedLimit
                            ? (MinimumBid == Context.Me.MoneyBid || VariantTypeUtil.IsSevenStudVariant(Context.Variant) ? Dic.Get("BiddingBet") : Dic.Get("BiddingRaise"))
                            : Dic.Get("GlobalPot");
                        SetButtonAmountText(cmdAllInValue, cmdAllInCurrency, cmdAllInFiatValue, MaximumBid);
                    }
                }

                // Text is written only while the user is not typing; the flag lets
                // txtBidValue_TextChanged skip this programmatic change.
                if (!txtBidValue.IsKeyboardFocused)
                {
                    _firedTextChangedFromUpdate = true;
                    txtBidValue.Text = GetValueAmountText(raiseTo);
                }
            }
            else
            {
                // check
                var cs = GetCurrencySymbol();
                // Same owed amount as in OtherPlayerTurn: highest bet minus our bet.
                var ba = GetValueAmountText(HighestBet - Context.Me.MoneyBid);

                chkCall.Content = Dic.Get("PreBiddingCall") + " " + cs + ba;
            }
        }

        /// <summary>
        /// Fills a button's amount, symbol and optional fiat lines. The symbol is set only when an
        /// amount text exists, and the fiat value is shown in parentheses without fractions.
        /// </summary>
        private void SetButtonAmountText(TextBlock valueText, TextBlock currencyText, TextBlock fiatValueText, long amount)
        {
            if (valueText != null)
            {
                valueText.Text = GetValueAmountText(amount);

                if (!String.IsNullOrEmpty(valueText.Text) && currencyText != null)
                {
                    currencyText.Text = GetCurrencySymbol();
                }
            }

            if (fiatValueText != null)
            {
                // Conversion is done by OBROZO.Current from the table currency to the program's
                // fiat currency.
                var fiatValue = OBROZO.Current.ConvertToFiatCurrency(Context.CurrencyPlay, amount);
                fiatValueText.Text = "(" +
                                     Server.Formatting.FormatNumberWithUnit(fiatValue, SettingsProgram.FiatCurrency, FormatingMode.DoNotDisplayFraction) +
                                     ")";
            }
        }



        /// <summary>
        /// Formats in table currency without fractions, or in BB units relative to BlindCurrent
        /// when StacksInBBs is set.
        /// </summary>
        String GetValueAmountText(Int64 amount) =>
            Server.Formatting.FormatNumber(amount, Context.CurrencyPlay, FormatingMode.DoNotDisplayFraction, Context.BlindCurrent, SettingsUser.Current.StacksInBBs);

        /// <summary>
        /// The currency lookup result may be null, in which case the symbol is null.
        /// </summary>
        String GetCurrencySymbol() => SettingsUser.Current.StacksInBBs ? "BB" : CurrencyInfo.GetCurrencyInfo(Context.CurrencyPlay)?.Symbol;

        #endregion

        #region Min/Minus/Plus/Max button handlers

        /// <summary>
        /// Min uses MinimumBid, not the slider's own Minimum; the slider clamps it into range.
        /// </summary>
        void cmdMin_Click(object sender, RoutedEventArgs e)
        {
            sliderBid.Value = MinimumBid;
            _minMaxClickCount++;
        }

        void cmdMax_Click(object sender, RoutedEventArgs e)
        {
            sliderBid.Value = MaximumBid;
            _minMaxClickCount++;
        }

        void cmdMinus_Click(object sender, RoutedEventArgs e)
        {
            // Minus and Plus use the same step as SetSliderDistance, and the slider clamps the
            // result at either end.
            var amount = SettingsUser.Current.AdjustBetSizeWithBB ? (Context.BlindCurrent * 2) : Context.BlindCurrent;
            sliderBid.Value -= amount;
            _minusPlusClickCount++;
        }

        void cmdPlus_Click(object sender, RoutedEventArgs e)
        {
            var amount = SettingsUser.Current.AdjustBetSizeWithBB ? (Context.BlindCurrent * 2) : Context.BlindCurrent;
            sliderBid.Value += amount;
            _minusPlusClickCount++;
        }

        #endregion

        #region Bot Protection

        /// <summary>
        /// Counts clicks on the anti-bot area that land on exactly the previous click's
        /// coordinates. When the count exceeds 5, it sends a CheatReport with the window geometry,
        /// seat position and input counters, then zeroes them all. The initial point is (0, 0).
        /// </summary>
        void cmdAntiBot_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var currentPoint = e.GetPosition(this);
            if (_checkPoint.X == currentPoint.X && _checkPoint.Y == currentPoint.Y)
            {
                _clickCounter++;
                if (_clickCounter > 5)
                {
                    // _currentPlayer must have been set by a Refresh before a report is built,
                    // because its Rank is read here.
                    int tablePosition = Context.GetPositionFromRank(_currentPlayer.Rank);

                    Window win = Window.GetWindow(this);

                    System.Drawing.Point mousePosition = new System.Drawing.Point((int)currentPoint.X, (int)currentPoint.Y);
                    System.Drawing.Size tableSize = new System.Drawing.Size((int)win.Width, (int)win.Height);
                    System.Drawing.Point tablePoint = new System.Drawing.Point((int)win.Left, (int)win.Top);

                    // After the report, all counters restart from zero; _checkPoint is still
                    // updated below, so the next identical click counts again.
                    CheatReport.Send(_currentPlayer, _clickCounter, mousePosition, tableSize, tablePoint, tablePosition, _sliderUsedCount, _minMaxClickCount, _minusPlusClickCount, _valueEnteredFromKeyboardCount);
                    _clickCounter = 0;
                    _sliderUsedCount = 0;
                    _minMaxClickCount = 0;
                    _minusPlusClickCount = 0;
                    _valueEnteredFromKeyboardCount = 0;
                }
            }
            _checkPoint = currentPoint;
        }

        /// <summary>
        /// Remembers the seed and starts a timer that fires at once and then every randomNumber
        /// seconds. Example: seed 30 re-applies the alignment every 30 seconds.
        /// </summary>
        private void StartBotProtectionTimer(int randomNumber)
        {
            _botProtectionNumber = randomNumber;
            // The timer callback runs on a pool thread, so the UI change is marshalled through
            // Dispatcher.BeginInvoke.
            _botProtectionTimer = new System.Threading.Timer(a =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ChangeAlignmentForBiddingButtons(randomNumber);
                }));
            }, 0, TimeSpan.Zero, TimeSpan.FromSeconds(randomNumber));
        }

        /// <summary>
        /// The same seed is passed on every tick, so the result stays fixed for the whole hand.
        /// Seeds 101 to 119 switch on confirmation dialogs, above 220 the panel aligns right, below
        /// 20 it aligns left, and otherwise it stretches.
        /// </summary>
        private void ChangeAlignmentForBiddingButtons(int randomNumber)
        {
            // The confirmation flag is set again on every tick with a seed in this range, so it
            // returns after each action clears it.
            if (randomNumber > 100 && randomNumber < 120)
                _askBidConfirm = true;

            if (randomNumber > 220)
            {
                HorizontalAlignment = HorizontalAlignment.Right;
                return;
            }
            if (randomNumber < 20)
            {
                HorizontalAlignment = HorizontalAlignment.Left;
                return;
            }
            HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        #endregion

        #region Notification members

        /// <summary>
        /// Raised only by OnPropertyChanged; in this class that happens only for
        /// SymbolFlowDirection.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private ServerMsgType _lastMsgType;
        private int _lastTurnPlayerId;
    }
}
