/*
 * Draws one seat of a poker table and keeps it in step with the server. It listens to the assigned
 * Table's OnTableInfo events, which are run on the UI thread, to OBROZO.Current custom and server
 * messages, and to user settings saves. Each message becomes an update of the seated player's
 * name, stack, cards, status label, countdown bars, sounds or context menu. SetPlayer binds a
 * Player, or null for an empty seat, and stores its id in _idCurrentPlayer, which
 * Handle_OnTableInfo uses to tell whether a message is about this seat. Table must be set before
 * messages arrive, because card lookup, money formatting and status handling read it directly. The
 * Unloaded handler releases the subscriptions and timers and sets _closed, which makes
 * RestoreCurrentPlayerTurn do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using CommonServiceLocator;
using Prism.Events;
using CyneNor.Converters;
using CyneNor.Events;
using CyneNor.Models;
using CyneNor.Server;
using Card = CyneNor.Server.Card;
using ClientMsg = CyneNor.Server.ClientMsg;
using ServerMsg = CyneNor.Server.ServerMsg;
using Timer = System.Timers.Timer;

namespace CyneNor.uc
{
    /// <summary>
    /// User control that renders a player on the table
    /// </summary>
    public partial class ucPlayer : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Avatar opacity levels passed to SetAvatarEffect. Full opacity is for an active player.
        /// The faded level is for a disconnected or reconnecting player. The half level is for
        /// sitting out and for any running countdown started by StartCountdown.
        /// </summary>
        private static readonly double DefaultOpacity = 1.0;
        private static readonly double DisconnectOpacity = 0.2;
        private static readonly double SitoutOpacity = 0.5;

        /// <summary>
        /// Plays the timebank sound. MpTimeBankMediaEnded reopens and replays it while
        /// _dateTimeBankOver is still in the future, so it loops for the whole timebank or
        /// disconnect protection. BetPeriodOver stops it earlier.
        /// </summary>
        private readonly MediaPlayer _mpTimeBank = new MediaPlayer();
        /// <summary>
        /// Player bound to this seat, or null for an empty seat. SetPlayer assigns it, and
        /// Handle_OnTableInfo refreshes it from Table.FindPlayer on each message about this seat.
        /// </summary>
        private Player _currentPlayer;
        private IEventAggregator _ea;

        /// <summary>
        /// Id of the bound player, or 0 for an empty seat. Every id check treats 0 as no player, so
        /// a message with IdPlayer 0 never takes the per-player branch of Handle_OnTableInfo.
        /// </summary>
        private int _idCurrentPlayer;
        private bool _raceTrack;
        /// <summary>
        /// Set by the first SetPlayer call. Later calls with the same Player instance then return
        /// early; before the first call, even the same instance is fully applied.
        /// </summary>
        private bool _init;
        /// <summary>
        /// Set on Unloaded and cleared when a different Table is assigned. RestoreCurrentPlayerTurn
        /// does nothing while it is set.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// True from a TimeBankUsing message until a bid, fold, muck or draw message arrives. While
        /// it is set, HideStatusLabel keeps the countdown label visible, and
        /// RestoreCurrentPlayerTurn redraws the timebank bar instead of the normal turn bar.
        /// </summary>
        private bool _isUsingTimebank;
        private Table _table;
        /// <summary>
        /// Single-shot System.Timers timers created lazily by EnsureTimeRunningTimer. They raise
        /// timer_Elapsed on a pool thread five seconds before the thinking time or the timebank
        /// runs out.
        /// </summary>
        private Timer _timerPlaySoundAtYourTurnFiveSeconds;
        private Timer _timerPlaySoundAtTimeBankFiveSeconds;
        /// <summary>
        /// Created on the first SetStatusLabel call and reused afterwards. It fires once,
        /// nbSecondKeep seconds after the last restart, and hides the label through the dispatcher.
        /// </summary>
        private Timer _timerSetBackCashText; // reset text
        /// <summary>
        /// Measured in local time with DateTime.Now, unlike the UTC turn deadlines.
        /// MpTimeBankMediaEnded and RestoreCurrentPlayerTurn compare it with DateTime.Now.
        /// </summary>
        private DateTime _dateTimeBankOver; // date & time when timebank is over
        private bool _flip;

        /// <summary>
        /// Items of the PlayerContextMenu resource, found by name in the constructor. The resource
        /// must hold items with these names, because SetPlayer and the menu handlers use several of
        /// them directly.
        /// </summary>
        private MenuItem _menuItemSetNote;
        private MenuItem _menuItemRemoveNote;
        private MenuItem _menuItemMutePlayer;
        private MenuItem _menuItemUnMutePlayer;
        private MenuItem _menuItemSetPreferredSeat;

        /// <summary>
        /// Read from application resources when the control is built. It is null if the resource is
        /// missing or is not a Storyboard, which is why the reconnecting blink is started and
        /// stopped with null-conditional calls.
        /// </summary>
        private readonly Storyboard _blinkAnimationStrong = Application.Current.Resources["BlinkAnimationStrong"] as Storyboard;
        private static readonly BrushConverter _brushConverter = new BrushConverter();
        /// <summary>
        /// Semi-transparent black behind the status label. StartCountdown swaps it for Transparent,
        /// and BetPeriodOver puts it back.
        /// </summary>
        private static readonly Brush _divStatusBackgroundBrush = (Brush)_brushConverter.ConvertFrom("#AA000000");
        /// <summary>
        /// Call-time state set by SetTimer. The countdown ends _callTimeDuration seconds after
        /// _activatedAt; timerTick compares this end with the current UTC time every second.
        /// </summary>
        private DispatcherTimer _callTimer;
        private DateTime _activatedAt;
        private bool _canLeaveTable;
        private int _callTimeDuration;
        /// <summary>
        /// Note tooltip background that ClearNote restores after a colored note has been shown.
        /// </summary>
        private static readonly Brush _defaultNoteToolTipBackgroundBrush = (Brush)_brushConverter.ConvertFrom("#EBEBEB");

        /// <summary>
        /// Backing field for SymbolFlowDirection. It is LeftToRight only when stacks are shown in
        /// currency and the currency symbol comes before the amount; otherwise it is RightToLeft.
        /// </summary>
        private FlowDirection symbolFlowDirection;
        /// <summary>
        /// Set by a WinnerByFold message and cleared by HandStart. RevealCard plays the
        /// winner-by-fold sound only while it is set.
        /// </summary>
        private bool _isWinnerByFold;
        private ObservableCollection<PlayerSpell> _earnedSpells;
        private PlayerSpell _bountySpell;

        /// <summary>
        /// Set one second ahead when a note is removed. Until then SetNote and the MemberPreference
        /// handler skip rebinding, so the cleared note marker stays cleared during that second.
        /// </summary>
        private DateTime _suppressNoteRebindUntilUtc;
        /// <summary>
        /// Built once so the same delegate instance is attached with handledEventsToo in
        /// StartReplaceCards. _gridCardsMouseUpHandlerAttached keeps it from being added twice.
        /// </summary>
        private readonly RoutedEventHandler _gridCardsMouseUpHandler;
        private bool _gridCardsMouseUpHandlerAttached;
        /// <summary>
        /// UTC deadline and length of the current turn. SetCurrentPlayerTurn and
        /// RestoreCurrentPlayerTurn set them, and BetPeriodOver clears them.
        /// RestoreCurrentPlayerTurn reuses the stored length so the bar keeps its full scale.
        /// </summary>
        private DateTime _myTurnDeadlineUtc;
        private int _myTurnTotalSeconds;
        /// <summary>
        /// Number of hole cards that can be selected in draw games: 4 for Badugi, 5 otherwise.
        /// StartReplaceCards sets it, and it bounds the loops that select, deselect and read the
        /// cards.
        /// </summary>
        private int _cardsCount = 5;

        /// <summary>
        /// Receives the indices, from 0 to _cardsCount - 1, of the selected cards. The list passed
        /// is Table.Me.SelectedCards itself, not a copy.
        /// </summary>
        public delegate void OnTripleDrawCardsSelectionHandler(List<int> selectedCards);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Makes the control its own DataContext so XAML bindings read BountySpell, EarnedSpells
        /// and SymbolFlowDirection. It then hides the seat content and takes-seat button until
        /// SetPlayer fills them, caches the context menu items, and subscribes to global events.
        /// </summary>
        public ucPlayer()
        {
            InitializeComponent();
            this.DataContext = this;

            // In the designer it stops here, before the service locator and the OBROZO and
            // settings singletons are touched.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            _gridCardsMouseUpHandler = new RoutedEventHandler(this.gridCards_MouseUp);
            _ea = ServiceLocator.Current.GetInstance<IEventAggregator>();

            this.Translate();

            this.tbCardsReplacedCount.Text = string.Empty;
            this.gridNbReplacedCards.Visibility = Visibility.Collapsed;
            this.gridPlayer.Visibility = Visibility.Hidden;
            this.cmdTakeSeat.Visibility = Visibility.Collapsed;
            this.countdownCircle.Visibility = Visibility.Collapsed;
            this.countdownLine.Visibility = Visibility.Collapsed;
            // The avatar shares the stats area's context menu, so right-clicking either one opens
            // the same menu.
            this.imgAvatar.ContextMenu = this.gridStats.ContextMenu;

            // Hooked before any playback, so the timebank loop in MpTimeBankMediaEnded works from
            // the first timebank.
            _mpTimeBank.MediaEnded += this.MpTimeBankMediaEnded;
            _mpTimeBank.Stop();

            // Hand-logging mode uses a plain high-contrast look with fixed colors and hidden
            // avatars. Later code also skips avatars, flags, sounds and countdown visuals while
            // this flag is on.
            if (HandLogger.EnableHandLogging)
            {
                this.cmdTakeSeat.Foreground = Brushes.Silver;
                this.cmdTakeSeat.Background = Brushes.Black;
                this.lblName.Foreground = Brushes.White;
                this.lblCash.Foreground = Brushes.Yellow;
                this.lblStatus.Foreground = Brushes.White;
                this.pedastal.BorderBrush = Brushes.Black;
                this.pedastal.Background = Brushes.Black;
                this.pedastal.Opacity = 1.0;
                this.DefaultAvatarImage.Visibility = Visibility.Hidden;
                this.imgAvatar.Visibility = Visibility.Hidden;
                this.ellipse.Visibility = Visibility.Hidden;
            }

            this.SetHat();

            // keep references to the context menu items
            foreach (var item in (this.Resources["PlayerContextMenu"] as ContextMenu).Items)
            {
                // Each item goes through a cast to FrameworkElement and then an as-cast to
                // MenuItem. Entries that are not MenuItems become null and fall through the switch
                // untouched.
                var menuItem = (FrameworkElement)item as MenuItem;
                switch (menuItem?.Name)
                {
                    case "menuSetNote":
                        _menuItemSetNote = menuItem;
                        break;
                    case "menuRemoveNote":
                        _menuItemRemoveNote = menuItem;
                        break;
                    case "menuMutePlayer":
                        _menuItemMutePlayer = menuItem;
                        break;
                    case "menuUnMutePlayer":
                        _menuItemUnMutePlayer = menuItem;
                        break;
                    case "menuSetPreferredSeat":
                        _menuItemSetPreferredSeat = menuItem;
                        break;
                }
            }

            // These three subscriptions are on global objects that outlive the control, so
            // UcPlayer_Unloaded removes them.
            SettingsUser.Current.SettingsUserSaving += this.Current_SettingsUserSaving;
            OBROZO.Current.OnCustomMessage += this.Current_OnCustomMessage;
            OBROZO.Current.OnServerMsg += this.Current_OnServerMsg;
        }

        /// <summary>
        /// Refreshes the cash-dollar tooltip when a PlayerBalance message concerns the local user's
        /// seat. The seat must hold the local player, Value2 must equal the table currency, and the
        /// first Values entry must be 2048. IdPlayer and IdTable must match when non-zero, so zero
        /// acts as a wildcard. The update is posted with BeginInvoke so it runs on the UI thread
        /// whatever thread raised the event.
        /// </summary>
        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            if (msg == null || msg.Type != ServerMsgType.PlayerBalance)
            {
                return;
            }

            if (this.Table == null || this._currentPlayer == null || this._currentPlayer.Id != OBROZO.Current.MyId)
            {
                return;
            }

            if ((int)msg.Value2 != (int)this.Table.Currency)
            {
                return;
            }

            if (msg.Values == null || msg.Values.Count == 0 || (int)msg.Values[0] != 2048)
            {
                return;
            }

            if (msg.IdPlayer != 0 && msg.IdPlayer != OBROZO.Current.MyId)
            {
                return;
            }

            if (msg.IdTable != 0 && msg.IdTable != this.Table.Id)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(() => { this.UpdateCashDollarTooltip(this._currentPlayer); });
        }

        /// <summary>
        /// Called when the control is built and on every settings save, so a theme change shows or
        /// hides the hat without rebinding the player.
        /// </summary>
        private void SetHat()
        {
            Util.SetVisible(this.imgHat, "Christmas".Equals(SettingsUser.Current.ThemeName));
        }

        /// <summary>
        /// Reapplies everything that depends on user settings: the hat, the symbol direction (same
        /// rule as the Table setter), the card order through SetCards, and the stack format (BB or
        /// currency) through SetMoneyText. It reads _table directly, so Table must already be set.
        /// </summary>
        private void Current_SettingsUserSaving(object sender, CancelEventArgs e)
        {
            this.SetHat();
            this.SymbolFlowDirection = !SettingsUser.Current.StacksInBBs && !CurrencyInfo.GetCurrencyInfo(_table.CurrencyPlay).SymbolAfter ? FlowDirection.LeftToRight : FlowDirection.RightToLeft;

            if (this._currentPlayer != null && this._currentPlayer.Cards != null)
            {
                this.SetCards(this._currentPlayer.Cards);
            }

            if (this._currentPlayer != null)
            {
                this.SetMoneyText(this._currentPlayer);
            }
        }

        /// <summary>
        /// On MemberPreference messages it rereads the bound player's note on the UI thread,
        /// synchronously through Invoke. It skips this while a note removal is still inside its
        /// one-second window.
        /// </summary>
        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if (this._currentPlayer != null && type == CustomMessageType.MemberPreference)
            {
                if (DateTime.UtcNow < this._suppressNoteRebindUntilUtc)
                {
                    return;
                }

                this.Dispatcher?.Invoke(new Action(this.SetNote));
            }
        }

        private void Translate()
        {
            this.WinnerText.Text = Dic.Get("GlobalWinner").ToUpper();
        }

        #region Public Properties & Constructor

        /// <summary>
        /// Dependency property backing <see cref="Amount"/>
        /// </summary>
        public static readonly DependencyProperty AmountProperty =
        DependencyProperty.Register("Amount", typeof(Int64), typeof(ucPlayer),
        new UIPropertyMetadata((Int64)0, OnAmountChange));

        /// <summary>
        /// Money amount to display
        /// </summary>
        public Int64 Amount
        {
            // SetAmountWithAnimation animates this value with a Storyboard that targets the Amount
            // property. Every intermediate value runs OnAmountChange, which rewrites lblCash.
            get { return (Int64)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
        }

        /// <summary>
        /// Bound in XAML. PropertyChanged is raised only when a different reference is assigned.
        /// SetPlayer sets it from the player's spells on bounty tables.
        /// </summary>
        public PlayerSpell BountySpell
        {
            get
            {
                return _bountySpell;
            }

            set
            {
                if (_bountySpell == value)
                {
                    return;
                }

                _bountySpell = value;
                this.OnPropertyChanged("BountySpell");
            }
        }

        public ObservableCollection<PlayerSpell> EarnedSpells
        {
            get
            {
                return _earnedSpells;
            }

            set
            {
                if (_earnedSpells == value)
                {
                    return;
                }

                _earnedSpells = value;
                this.OnPropertyChanged("EarnedSpells");
            }
        }

        /// <summary>
        /// Assigning a different table moves the OnTableInfo subscription from the old table to the
        /// new one and clears _closed. It also pushes the table currency into the
        /// MoneyConverterPlayer resource and recomputes the symbol direction. The new value must
        /// not be null, because it is subscribed to directly; assigning the same table does
        /// nothing.
        /// </summary>
        public Table Table
        {
            get
            {
                return _table;
            }
            set
            {
                if (_table != value)
                {
                    if (_table != null)
                    {
                        _table.OnTableInfo -= this.Handle_OnTableInfoDispatcher;
                    }

                    _table = value;
                    _closed = false;
                    _table.OnTableInfo += this.Handle_OnTableInfoDispatcher;
                    ((MoneyConverter)this.Resources["MoneyConverterPlayer"]).Currency = _table.Currency;
                    // Example: stacks in currency with a symbol placed before the amount give
                    // LeftToRight. Stacks in big blinds, or a currency whose symbol follows the
                    // amount, give RightToLeft.
                    this.SymbolFlowDirection = !SettingsUser.Current.StacksInBBs && !CurrencyInfo.GetCurrencyInfo(_table.CurrencyPlay).SymbolAfter ? FlowDirection.LeftToRight : FlowDirection.RightToLeft;
                }
            }
        }

        public Player CurrentPlayer => this._currentPlayer;

        /// <summary>
        /// Index position in the seats array
        /// </summary>
        [Description("Index position in the seats array")]
        [Browsable(true)]
        public int Position { get; set; }

        /// <summary>
        ///  Flip player horizontally
        /// </summary>
        [Description("Flip player horizontally")]
        [Browsable(true)]
        public bool Flip
        {
            // Each assignment applies one of two mirror-image layouts, even if the value did not
            // change.
            get => _flip;
            set
            {
                this._flip = value;

                if (this._flip)
                {
                    FlipPlayerLayoutHorizontally();
                }
                else
                {
                    FlipPlayerLayoutToNormal();
                }
            }
        }

        public FlowDirection SymbolFlowDirection
        {
            get => symbolFlowDirection;
            set
            {
                if (symbolFlowDirection == value)
                {
                    return;
                }

                symbolFlowDirection = value;
                OnPropertyChanged(nameof(SymbolFlowDirection));
            }
        }

        /// <summary>
        /// Racetrack look and feel
        /// </summary>
        [Description("Racetrack look and feel")]
        [Browsable(true)]
        public bool RaceTrack
        {
            // Cards are redrawn after a change because, for variants GetucCard does not list,
            // race-track tables use slots 2 and 3 instead of 3 and 4. Off the UI thread, the
            // redraw is posted to the dispatcher.
            get { return _raceTrack; }
            set
            {
                _raceTrack = value;

                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(SetUiElements);
                    return;
                }

                SetUiElements();
            }
        }

        /// <summary>
        /// Set all user controls
        /// </summary>
        private void SetUiElements()
        {
            //set empty cards
            SetCards(null);

            // Clearing first and then drawing again forces every slot to redraw, because SetCards
            // skips slots whose card has not changed.
            if (_currentPlayer != null)
            {
                //setup cards again
                SetCards(_currentPlayer.Cards);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Return card coordinate from player
        /// used for dealer animation
        /// </summary>
        /// <param name="cardIndex">Card index from 0 to 5</param>
        /// <returns>Coordinate</returns>
        public Point GetCardCoordinate(int cardIndex)
        {
            // X is the control's Canvas.Left plus the left margin of the slot that GetucCard maps
            // this index to for the current variant. Y is 100 below the control's Canvas.Top. Both
            // are NaN when the control has no Canvas position.
            return new Point(
            (Canvas.GetLeft(this) + this.GetucCard(cardIndex).Margin.Left),
            (Canvas.GetTop(this) + 100));
        }

        /// <summary>
        /// Runs Handle_OnTableInfo synchronously on the UI thread through Invoke, so the code
        /// raising the table event waits until the seat is updated.
        /// </summary>
        private void Handle_OnTableInfoDispatcher(Table t, ServerMsg msg, Player me)
        {
            Dispatcher.Invoke(() =>
            {
                this.Handle_OnTableInfo(t, msg, me);
            });
        }

        /// <summary>
        /// Works in stages. Seat changes (take seat, leave, tournament table assignment) first
        /// clear this seat if they concern the bound player and refresh the take-seat button. A
        /// PlayerTakeSeat then binds the newcomer when their rank maps to this Position, and
        /// returns. Any other message whose IdPlayer is the bound player goes through the
        /// per-player switch and returns. Only the remaining messages reach the table-wide switch.
        /// </summary>
        private void Handle_OnTableInfo(Table t, ServerMsg msg, Player me)
        {
            if (msg.Type == ServerMsgType.PlayerTakeSeat || msg.Type == ServerMsgType.PlayerLeave || msg.Type == ServerMsgType.MTTTableAssigned)
            {
                // Clears only on PlayerLeave, or on MTTTableAssigned with a non-zero table id. A
                // PlayerTakeSeat by the same player does not clear the seat here.
                if (msg.IdPlayer == this._idCurrentPlayer && this._idCurrentPlayer != 0)
                {
                    if (msg.Type == ServerMsgType.PlayerLeave)
                    {
                        this.SetPlayer(null);
                    }
                    else if (msg.IdTable != 0 && msg.Type == ServerMsgType.MTTTableAssigned)
                    {
                        this.SetPlayer(null);
                    }
                }

                // me is the local player passed by the table. The take-seat button is offered only
                // while the local user holds no seat.
                this.ShowTakeSeatButton(me == null);

                this.InvalidateMeasure();
            }

            if (msg.Type == ServerMsgType.PlayerTakeSeat)
            {
                // Rank is the server seat number, and GetPositionFromRank maps it to an on-screen
                // index. Each seat control therefore picks up only the player for the seat it
                // draws.
                if (t.GetPositionFromRank(msg.PlayerData.Rank) == this.Position)
                {
                    var isBounty = t.Tour != null && t.Tour.Summary.IsBounty;
                    this.SetPlayer(this.Table.FindPlayer(msg.IdPlayer), isBounty);

                    // In cash games, a player with zero money is shown as sitting (the take-seat
                    // button showing TableSitting) until OnAmountChange sees a positive amount.
                    if (this.Table.IsTournament || this.Table.IsReplay || msg.PlayerData.Money > 0)
                    {
                        this.ShowPlayer();
                    }
                    else
                    {
                        this.ShowSitting();
                    }

                    this.UpdateLayout();
                    this.InvalidateMeasure();
                }

                return;
            }

            // The player is fetched again on every message so later reads use the table's current
            // Player object. _currentPlayer is overwritten even when the lookup returns null.
            if (msg.IdPlayer == this._idCurrentPlayer && this._idCurrentPlayer != 0)
            {
                var player = this.Table.FindPlayer(msg.IdPlayer);
                _currentPlayer = player;
                this.OnPropertyChanged("CurrentPlayer");

                if (player == null)
                {
                    HandLogger.LogError($"Missing player '{msg.PlayerData?.Name ?? "???"}' #{msg.IdPlayer}", this.Table.Info);
                    return;
                }

                // For every bid type the message carries the bid in Value, the remaining stack in
                // Value2 and the cap money in Value3. The stack is redrawn here, before the switch
                // below sets the status label.
                if (msg.Type == ServerMsgType.BidAllIn ||
                    msg.Type == ServerMsgType.BidBet ||
                    msg.Type == ServerMsgType.BidCall ||
                    msg.Type == ServerMsgType.BidCheck ||
                    msg.Type == ServerMsgType.BidRaise ||
                    msg.Type == ServerMsgType.BidSmallBlind ||
                    msg.Type == ServerMsgType.BidBigBlind ||
                    msg.Type == ServerMsgType.BidAnte ||
                    msg.Type == ServerMsgType.BidRock ||
                    msg.Type == ServerMsgType.BidStraddle)
                {
                    //update money
                    player.MoneyBid = msg.Value;
                    player.Money = msg.Value2;
                    player.CAPMoney = msg.Value3;
                    this.SetMoneyText(player);
                }

                switch (msg.Type)
                {
                    // Resets per-hand state: the winner-by-fold flag, the countdown and timers,
                    // and the cards shown.
                    case ServerMsgType.HandStart:
                        this._isWinnerByFold = false;
                        BetPeriodOver();
                        this.SetCards(null);
                        this.SetMoneyText(player);
                        break;

                    case ServerMsgType.PlayerSetRunItTwice:
                        this.SetStatusRunItTwice();
                        break;

                    // Value carries the timebank length in seconds.
                    case ServerMsgType.TimeBankUsing:
                        this.StartUsingTimebank((int)msg.Value);
                        break;

                    case ServerMsgType.PlayerBuyChips:
                        player.CAPMoney = msg.Value3;
                        this.SetMoneyText(player);
                        break;

                    case ServerMsgType.WinnerByFold:
                        this._isWinnerByFold = true;
                        break;

                    case ServerMsgType.CardDiscard:
                        this.SetCards(null);
                        break;

                    // Reads the status from the refreshed player object, not from the message.
                    case ServerMsgType.PlayerStatus:
                        this.PlayerStatusChanged(this._currentPlayer.Status);
                        break;

                    // Each bid ends the countdown and shows the action name. Labels set without
                    // the true flag fade after 3 seconds. Straddle, all-in, fold and muck labels
                    // stay until a later HideStatusLabel call.
                    case ServerMsgType.BidCheck:
                    {
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("BiddingCheck"));
                        _isUsingTimebank = false;
                        break;
                    }
                    case ServerMsgType.BidCall:
                    {
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("BiddingCall"));
                        _isUsingTimebank = false;
                        break;
                    }
                    case ServerMsgType.BidRaise:
                    {
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("BiddingRaise"));
                        _isUsingTimebank = false;
                        break;
                    }
                    case ServerMsgType.BidBet:
                    {
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("BiddingBet"));
                        _isUsingTimebank = false;
                        break;
                    }
                    case ServerMsgType.BidStraddle:
                    {
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("BiddingStraddle"), true);
                        this.gridStraddle.Visibility = Visibility.Visible;
                        _isUsingTimebank = false;
                        break;
                    }
                    case ServerMsgType.BidAllIn:
                    {
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("BiddingAllIn"), true);
                        _isUsingTimebank = false;
                        break;
                    }
                    // Updates the cap money from Value3 before redrawing the stack. It also hides
                    // the draw counter and clears the cards.
                    case ServerMsgType.Fold:
                    {
                        player.CAPMoney = msg.Value3;
                        this.gridNbReplacedCards.Visibility = Visibility.Collapsed;
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("BiddingFold"), true);
                        _isUsingTimebank = false;
                        this.SetCards(null);
                        this.SetMoneyText(player);
                        break;
                    }
                    case ServerMsgType.MuckCard:
                    {
                        BetPeriodOver();
                        SetStatusLabel(Dic.Get("TableMuck"), true);
                        _isUsingTimebank = false;
                        this.SetCards(player.Cards);
                        break;
                    }
                    // Dealing makes the seat visible and fully opaque, then draws the player's
                    // cards and, in single-draw variants, the second row.
                    case ServerMsgType.SendCardHidden:
                    {
                        ShowPlayer();
                        this.SetAvatarEffect(DefaultOpacity);
                        this.SetCards(player.Cards);
                        this.SetCardsR2T(player.CardsR2T);
                        this.SetMoneyText(player);
                        break;
                    }
                    // Both rows are redrawn with the flip animation.
                    case ServerMsgType.RevealCard:
                    {
                        this.SetCards(player.Cards, true);
                        this.SetCardsR2T(player.CardsR2T, true);
                        if (this._isWinnerByFold)
                        {
                            SoundPlay.Play(SoundName.WinnerByFold, this);
                        }

                        break;
                    }
                    // Folded players are skipped. Value is the number of cards the player
                    // replaced; it is added to the per-hand list shown in the draw counter.
                    case ServerMsgType.ReplaceCardsPeriodOver:
                    {
                        if (player.HasFold)
                        {
                            break;
                        }

                        this._isUsingTimebank = false;
                        BetPeriodOver();
                        var replacedCardsCount = (int)msg.Value;
                        UpdateDrawCardsReplacedCount(replacedCardsCount);
                        break;
                    }
                    // Values[0] carries the turn length in seconds. A value of 0 or less falls
                    // back to Table.TimeToPlay in SetCurrentPlayerTurn.
                    case ServerMsgType.PlayerTurnCardsReturnChange:
                    {
                        if (player.HasFold)
                        {
                            break;
                        }

                        this._isUsingTimebank = false;
                        BetPeriodOver();
                        HideStatusLabel();
                        if (this._idCurrentPlayer == msg.IdPlayer)
                        {
                            this.SetCurrentPlayerTurn((int)msg.Values[0]);
                        }

                        break;
                    }
                    // Here the turn length is read from Values[5], so the message must carry at
                    // least six values.
                    case ServerMsgType.PlayerTurnChange:
                    {
                        HideStatusLabel();
                        if (this._idCurrentPlayer == msg.IdPlayer)
                        {
                            this.SetCurrentPlayerTurn((int)msg.Values[5]);
                        }
                        else
                        {
                            BetPeriodOver();
                        }

                        break;
                    }
                    case ServerMsgType.ReturnBackMoney:
                    {
                        BetPeriodOver();
                        this.SetMoneyText(player);
                        break;
                    }
                    case ServerMsgType.MTTTableAssigned:
                    {
                        this.SetPlayer(null);
                        break;
                    }
                    case ServerMsgType.TipUpgradeResponse:
                    case ServerMsgType.TipChangeResponse:
                    {
                        // update stack
                        this.SetMoneyText(player);
                        break;
                    }
                    case ServerMsgType.DisconnectionProtectionTime:
                        StartUsingDisconnectProtection((int)msg.Value);
                        break;

                    case ServerMsgType.EndOfHand:
                    {
                        HideStatusLabel();
                        break;
                    }
                    // Shows the chat bubble and hides it three seconds later from a pool task,
                    // which is why the hide goes through SetVisibleDispatch. Each message starts
                    // its own delay.
                    case ServerMsgType.Chat:
                    {
                        if (string.IsNullOrEmpty(msg.Text))
                        {
                            break;
                        }

                        this.txtChat.Text = msg.Text;
                        Util.SetVisible(this.bubbleChat);

                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(3000);
                            Util.SetVisibleDispatch(this.bubbleChat, false);
                        });
                        break;
                    }
                }

                return;
            }

            // Table-wide messages, and messages about other players.
            switch (msg.Type)
            {
                // The draw badge is refreshed on every game status change. A Value of 1 also
                // clears all hole cards and second-row cards.
                case ServerMsgType.GameStatusChanged:
                {
                    this.UpdateDrawStatusBadge();
                    this.HideStatusLabel();
                    if (msg.Value == 1)
                    {
                        //Clear user cards
                        SetCards(null);
                        this.ClearAllCardsR2T();
                    }

                    break;
                }
                case ServerMsgType.PlayerTurnChange:
                {
                    BetPeriodOver();
                    break;
                }
                case ServerMsgType.PotResult:
                {
                    this.HideStatusLabel();
                    break;
                }
                case ServerMsgType.ReturnBackMoney:
                {
                    BetPeriodOver();
                    break;
                }
                // The three list-style mute messages replace the table's whole muted list with
                // msg.Values, then redraw this seat from that list.
                case ServerMsgType.MutedPlayers:
                    this.Table.MutedPlayers = msg.Values;
                    this.ApplyMuteStateFromTable();
                    break;
                case ServerMsgType.MutePlayerResponse:
                    this.Table.MutedPlayers = msg.Values;
                    this.ApplyMuteStateFromTable();
                    break;
                case ServerMsgType.UnmutePlayerResponse:
                    this.Table.MutedPlayers = msg.Values;
                    this.ApplyMuteStateFromTable();
                    break;
                // Adds a single id (from Value) to the list, without duplicates; an id of 0 is not
                // added. The seat is redrawn only when the id belongs to its own player.
                case ServerMsgType.MutedPlayer:
                {
                    long idPlayer = msg.Value;
                    if (idPlayer != 0)
                    {
                        if (this.Table.MutedPlayers == null)
                        {
                            this.Table.MutedPlayers = new List<long>();
                        }
                        if (!this.Table.MutedPlayers.Contains(idPlayer))
                        {
                            this.Table.MutedPlayers.Add(idPlayer);
                        }
                    }
                    if (idPlayer == this._idCurrentPlayer)
                    {
                        this.ApplyMuteStateFromTable();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Derives the muted icon and the mute and unmute menu items from Table.MutedPlayers. An
        /// empty seat or a missing table hides all three. The local user's own seat never offers
        /// mute or unmute. For any other player exactly one of the two items is visible.
        /// </summary>
        private void ApplyMuteStateFromTable()
        {
            if (this._idCurrentPlayer == 0 || this.Table == null)
            {
                Util.SetVisible(this.imgPlayerMuted, false);
                Util.SetVisible(this._menuItemMutePlayer, false);
                Util.SetVisible(this._menuItemUnMutePlayer, false);
                return;
            }
            bool playerMuted = this.Table.MutedPlayers != null && this.Table.MutedPlayers.Contains(this._idCurrentPlayer);
            Util.SetVisible(this.imgPlayerMuted, playerMuted);
            if (this._idCurrentPlayer == this.Table.MyId)
            {
                Util.SetVisible(this._menuItemMutePlayer, false);
                Util.SetVisible(this._menuItemUnMutePlayer, false);
            }
            else
            {
                Util.SetVisible(this._menuItemMutePlayer, !playerMuted);
                Util.SetVisible(this._menuItemUnMutePlayer, playerMuted);
            }
        }

        /// <summary>
        /// Example: a player who replaces 2 cards and then stands pat in the next draw gives
        /// CardsReplacedCount [2, 0], shown as "2    0". The label comes from BiddingDiscard for
        /// the first round and BiddingStandPat for the second.
        /// </summary>
        private void UpdateDrawCardsReplacedCount(int replacedCardsCount)
        {
            this.CardsReplacedCount.Add(replacedCardsCount);
            RefreshDrawCardsReplacedCountDisplay();

            if (replacedCardsCount == 0)
            {
                this.SetStatusLabel(Dic.Get("BiddingStandPat"));
            }
            else
            {
                this.SetStatusLabel(Dic.Get("BiddingDiscard"));
            }
        }

        /// <summary>
        /// Rebuilds the counter text from the list, joining the entries with four spaces. The
        /// counter becomes visible only when the list has at least one entry; an empty list leaves
        /// its visibility unchanged. The badge is refreshed in end-of-betting mode first.
        /// </summary>
        public void RefreshDrawCardsReplacedCountDisplay()
        {
            this.tbCardsReplacedCount.Text = string.Empty;
            this.UpdateDrawStatusBadge(isBetPeriodOver: true);
            if (this.CardsReplacedCount == null)
            {
                this.CardsReplacedCount = new List<int>();
            }

            this.CardsReplacedCount.ForEach(cardsCount =>
            {
                var seperator = string.IsNullOrEmpty(tbCardsReplacedCount.Text) ? "" : "    ";
                tbCardsReplacedCount.Text += seperator + cardsCount.ToString();
                this.gridNbReplacedCards.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Sizes and colors the draw badge from Table.Info.Status. In triple draw the width is 25
        /// up to the second betting round, 50 at the second draw and third betting round, and 75 at
        /// the third draw and last betting round. Single-draw and drama-draw variants stay at 25
        /// (drama draw also at the second draw). Draw rounds take the drawing brush only when
        /// isBetPeriodOver is true; other statuses leave the badge unchanged.
        /// </summary>
        public void UpdateDrawStatusBadge(bool isBetPeriodOver = false)
        {
            switch (this.Table.Info.Status)
            {
                case GameStatus.ReplaceCards1:
                {
                    if (isBetPeriodOver)
                    {
                        this.tripleDrawBadgeBg.Width = 25;
                        this.tripleDrawBadgeHighlight.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        this.tripleDrawBadgeHighlight.CornerRadius = new CornerRadius(12);
                        this.tripleDrawBadgeHighlight.Background = Application.Current.Resources["TripleDrawDrawingBrush"] as Brush;
                    }

                    break;
                }
                case GameStatus.ReplaceCards2:
                {
                    if (isBetPeriodOver)
                    {
                        this.tripleDrawBadgeBg.Width = VariantTypeUtil.isDramaDrawGame(this.Table.Variant) ? 25 : 50;
                        this.tripleDrawBadgeHighlight.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        this.tripleDrawBadgeHighlight.CornerRadius = new CornerRadius(0, 12, 12, 0);
                        this.tripleDrawBadgeHighlight.Background = Application.Current.Resources["TripleDrawDrawingBrush"] as Brush;
                    }

                    break;
                }
                case GameStatus.ReplaceCards3:
                {
                    if (isBetPeriodOver)
                    {
                        if (VariantTypeUtil.IsDrawVariantWithOnly1Draw(this.Table.Variant) || VariantTypeUtil.isDramaDrawGame(this.Table.Variant))
                        {
                            this.tripleDrawBadgeBg.Width = 25;
                            this.tripleDrawBadgeHighlight.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            this.tripleDrawBadgeHighlight.CornerRadius = new CornerRadius(12);
                        }
                        else
                        {
                            this.tripleDrawBadgeBg.Width = 75;
                        }

                        this.tripleDrawBadgeHighlight.Background = Application.Current.Resources["TripleDrawDrawingBrush"] as Brush;
                    }

                    break;
                }
                case GameStatus.TripleDrawBettingRound1:
                {
                    this.tripleDrawBadgeBg.Width = 25;
                    this.tripleDrawBadgeHighlight.Background = Application.Current.Resources["TripleDrawBettingBrush"] as Brush;
                    break;
                }
                case GameStatus.TripleDrawBettingRound2:
                {
                    this.tripleDrawBadgeBg.Width = 25;
                    this.tripleDrawBadgeHighlight.Background = Application.Current.Resources["TripleDrawBettingBrush"] as Brush;
                    break;
                }
                case GameStatus.TripleDrawBettingRound3:
                {
                    this.tripleDrawBadgeBg.Width = VariantTypeUtil.IsDrawVariantWithOnly1Draw(this.Table.Variant) || VariantTypeUtil.isDramaDrawGame(this.Table.Variant) ? 25 : 50;
                    this.tripleDrawBadgeHighlight.Background = Application.Current.Resources["TripleDrawBettingBrush"] as Brush;
                    break;
                }
                case GameStatus.TripleDrawBettingRound4:
                {
                    if (VariantTypeUtil.IsDrawVariantWithOnly1Draw(this.Table.Variant) || VariantTypeUtil.isDramaDrawGame(this.Table.Variant))
                    {
                        this.tripleDrawBadgeBg.Width = 25;
                    }
                    else
                    {
                        this.tripleDrawBadgeBg.Width = 75;
                    }

                    this.tripleDrawBadgeHighlight.Background = Application.Current.Resources["TripleDrawBettingBrush"] as Brush;
                    break;
                }
            }
        }


        /// <summary>
        /// One entry per completed draw round for this seat. StartReplaceCards clears it at the
        /// first replace round of a hand.
        /// </summary>
        public List<int> CardsReplacedCount { get; set; } = new List<int>();

        /// <summary>
        /// Raised with Table.Me.SelectedCards whenever the selection is read from the cards or
        /// reset. UcPlayer_Unloaded clears its subscribers.
        /// </summary>
        public event OnTripleDrawCardsSelectionHandler OnCardsSelectionChanged;

        /// <summary>
        /// For draw variants, sets the selectable card count. On the local user's own seat, while
        /// not folded, it makes the first _cardsCount slots clickable and attaches the mouse-up
        /// handler once with handledEventsToo, so clicks the cards mark handled still reach
        /// gridCards_MouseUp. Non-draw variants disable every slot. The first replace round also
        /// clears the selection and the replaced-count history on every seat.
        /// </summary>
        public void StartReplaceCards(VariantType2 variant, bool isFirstReplaceRound = false)
        {
            if (VariantTypeUtil.IsDrawVariant(variant))
            {
                this._cardsCount = variant == VariantType2.Badugi ? 4 : 5;

                if (isFirstReplaceRound)
                {
                    this.DeselectTripleDrawCards();
                    this.CardsReplacedCount.Clear();
                }

                if (this.CurrentPlayer != null
                    && this.Table.Me != null
                    && this.Table.Me.Id == this.CurrentPlayer.Id
                    && !this.CurrentPlayer.HasFold)
                {
                    this.EnableSelectingCards();

                    if (!_gridCardsMouseUpHandlerAttached)
                    {
                        this.gridCards.AddHandler(MouseUpEvent, this._gridCardsMouseUpHandler, true);

                        _gridCardsMouseUpHandlerAttached = true;
                    }
                }
            }
            else
            {
                DisableSelectingCards();
            }
        }

        /// <summary>
        /// Needs Table.Me. It unselects the cards and turns off their hit testing when the round
        /// ends.
        /// </summary>
        public void StopReplaceCards()
        {
            if (this.Table.Me != null)
            {
                this.DeselectTripleDrawCards();
                this.DisableSelectingCards();
            }
        }

        /// <summary>
        /// Unselects the first _cardsCount slots mapped for the variant. It then empties the shared
        /// selection list and notifies listeners with that same list, which may be null.
        /// </summary>
        public void DeselectTripleDrawCards()
        {
            if (this.Table.Me == null)
            {
                return;
            }

            for (var cardIdx = 0; cardIdx < this._cardsCount; cardIdx++)
            {
                this.GetucCard(cardIdx).IsSelected = false;
            }

            this.Table.Me.SelectedCards?.Clear();

            this.OnCardsSelectionChanged?.Invoke(this.Table.Me.SelectedCards);
        }

        /// <summary>
        /// Turns off hit testing on all eight hole-card slots whatever the variant.
        /// EnableSelectingCards turns it back on only for the slots mapped to the first _cardsCount
        /// indices.
        /// </summary>
        private void DisableSelectingCards()
        {
            this.imgCard0.IsHitTestVisible = false;
            this.imgCard1.IsHitTestVisible = false;
            this.imgCard2.IsHitTestVisible = false;
            this.imgCard3.IsHitTestVisible = false;
            this.imgCard4.IsHitTestVisible = false;
            this.imgCard5.IsHitTestVisible = false;
            this.imgCard6.IsHitTestVisible = false;
            this.imgCard7.IsHitTestVisible = false;
        }

        private void EnableSelectingCards()
        {
            for (var cardIdx = 0; cardIdx < this._cardsCount; cardIdx++)
            {
                this.GetucCard(cardIdx).IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Set or remove indicator for player set to run it twice
        /// </summary>
        private void SetStatusRunItTwice()
        {
            // The name turns MediumAquamarine only when the program setting enables run-it-twice
            // and the player's RunItTwice equals 1. Any other value restores Gainsboro.
            if (SettingsProgram.RunItTwice && this._currentPlayer.RunItTwice == 1)
            {
                this.lblName.Foreground = Brushes.MediumAquamarine;
            }
            else
            {
                this.lblName.Foreground = Brushes.Gainsboro;
            }
        }

        /// <summary>
        /// Starts the looping timebank sound for the unmuted local user outside hand logging, and
        /// schedules the warning five seconds before the end. It shows the countdown text and bar,
        /// then records the end time that the sound loop and RestoreCurrentPlayerTurn check. The
        /// status label is given empty text and a lifetime of nbSecond, so it stays up for the
        /// whole timebank.
        /// </summary>
        private void StartUsingTimebank(int nbSecond)
        {
            this._isUsingTimebank = true;
            if (!SettingsUser.Current.Mute.GetValueOrDefault() && this._currentPlayer.Id == OBROZO.Current.MyId && !HandLogger.EnableHandLogging)
            {
                _mpTimeBank.Position = TimeSpan.Zero;
                _mpTimeBank.Open(SoundPlay.GetSoundUrl(SoundName.Timebank));
                _mpTimeBank.Play();
            }

            this.ScheduleTimeRunningSoundFiveSecondsBeforeTimebankExpires(nbSecond);

            if (!HandLogger.EnableHandLogging)
            {
                this.SetStatusLabel(string.Empty, false, nbSecond);
                this.StartCountdown(this.lblTimebank, nbSecond);
                this.ShowTimerBar(nbSecond);
            }

            this._dateTimeBankOver = DateTime.Now.AddSeconds(nbSecond);
        }

        /// <summary>
        /// Uses the same sound and end-time handling as the timebank, but shows the
        /// disconnect-protection grid and counts down in tbDiscProtTimer. It neither sets
        /// _isUsingTimebank nor schedules the warning sound.
        /// </summary>
        private void StartUsingDisconnectProtection(int nbSecond)
        {
            if (!SettingsUser.Current.Mute.GetValueOrDefault() && this._currentPlayer.Id == OBROZO.Current.MyId && !HandLogger.EnableHandLogging)
            {
                _mpTimeBank.Position = TimeSpan.Zero;
                _mpTimeBank.Open(SoundPlay.GetSoundUrl(SoundName.Timebank));
                _mpTimeBank.Play();
            }

            if (!HandLogger.EnableHandLogging)
            {
                this.StartCountdown(this.tbDiscProtTimer, nbSecond);
                this.ShowDisconnectProtection(nbSecond);
            }

            this._dateTimeBankOver = DateTime.Now.AddSeconds(nbSecond);
        }

        /// <summary>
        /// Replays the clip each time it ends while the recorded end time is still ahead, giving a
        /// loop that stops by itself. BetPeriodOver can stop it sooner.
        /// </summary>
        private void MpTimeBankMediaEnded(object sender, EventArgs e)
        {
            if (!SettingsUser.Current.Mute.GetValueOrDefault()
                && this._currentPlayer.Id == OBROZO.Current.MyId
                && !HandLogger.EnableHandLogging
                && this._dateTimeBankOver > DateTime.Now)
            {
                _mpTimeBank.Position = TimeSpan.Zero;
                _mpTimeBank.Open(SoundPlay.GetSoundUrl(SoundName.Timebank));
                _mpTimeBank.Play();
            }
        }

        /// <summary>
        /// Ends any running turn on this seat. It clears the stored deadline, stops the timebank
        /// sound and both warning timers, and hides the countdown visuals and disconnect
        /// protection. It also restores the avatar opacity and status background that
        /// StartCountdown changed. Every action and every other player's turn change calls it.
        /// </summary>
        private void BetPeriodOver()
        {
            this._myTurnDeadlineUtc = default(DateTime);
            this._myTurnTotalSeconds = 0;

            _mpTimeBank.Stop();

            this._timerPlaySoundAtYourTurnFiveSeconds?.Stop();
            this._timerPlaySoundAtTimeBankFiveSeconds?.Stop();

            this.divActive.Visibility = Visibility.Collapsed;
            this.countdownCircle.Visibility = Visibility.Collapsed;
            this.countdownLine.Visibility = Visibility.Collapsed;
            this.countdownCircle.StopAnimation();
            this.countdownLine.StopAnimation();
            this.lblTimebank.Visibility = Visibility.Collapsed;
            this.gridDiscProtection.Visibility = Visibility.Collapsed;
            this.SetAvatarEffect(DefaultOpacity);
            this.divStatus.Background = _divStatusBackgroundBrush;
        }

        /// <summary>
        /// Hides only the turn visuals. Unlike BetPeriodOver it keeps the stored deadline, the
        /// sound and the warning timers, so RestoreCurrentPlayerTurn can redraw the bar later.
        /// </summary>
        public void PauseThinkingTimer()
        {
            this.divActive.Visibility = Visibility.Collapsed;
            this.countdownCircle.Visibility = Visibility.Collapsed;
            this.countdownLine.Visibility = Visibility.Collapsed;
            this.countdownCircle.StopAnimation();
            this.countdownLine.StopAnimation();
        }

        /// <summary>
        /// Fades the avatar and, on an occupied seat, blinks the connection-problem icon.
        /// RestoreReconnectingEffect stops the blink and sets the opacity from the player's status.
        /// </summary>
        public void ApplyReconnectingEffect()
        {
            this.SetAvatarEffect(DisconnectOpacity);
            if (this._currentPlayer != null)
            {
                this.imgConnectionProblem.Visibility = Visibility.Visible;
                _blinkAnimationStrong?.Begin(this.imgConnectionProblem);
            }
        }

        public void RestoreReconnectingEffect()
        {
            _blinkAnimationStrong?.Stop(this.imgConnectionProblem);
            this.imgConnectionProblem.Visibility = Visibility.Collapsed;
            if (this._currentPlayer == null)
            {
                this.SetAvatarEffect(DefaultOpacity);
            }
            else
            {
                switch (this._currentPlayer.Status)
                {
                    case PlayerStatus.Sitout:
                        this.SetAvatarEffect(SitoutOpacity);
                        break;
                    case PlayerStatus.Disconnected:
                        this.SetAvatarEffect(DisconnectOpacity);
                        break;
                    default:
                        this.SetAvatarEffect(DefaultOpacity);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the text in upper case. Unless keepUntilEndOfHand is set, it restarts the
        /// single-shot timer with this call's interval, so only the last call's delay counts.
        /// Example: SetStatusLabel(Dic.Get("BiddingCall")) hides after 3000 ms. Labels that are
        /// kept stay until a later message calls HideStatusLabel.
        /// </summary>
        private void SetStatusLabel(string statusText, bool keepUntilEndOfHand = false, int nbSecondKeep = 3)
        {
            this.lblStatus.Text = statusText.ToUpper();
            this.divStatus.Visibility = Visibility.Visible;

            if (!keepUntilEndOfHand)
            {
                if (this._timerSetBackCashText == null)
                {
                    this._timerSetBackCashText = new Timer(nbSecondKeep * 1000); // after nbSecondKeep timer status
                    this._timerSetBackCashText.AutoReset = false; // single shot
                    this._timerSetBackCashText.Elapsed += this._timerSetBackCashText_Elapsed;
                }

                this._timerSetBackCashText.Stop();
                this._timerSetBackCashText.Interval = nbSecondKeep * 1000;
                this._timerSetBackCashText.Start();
            }
        }

        /// <summary>
        /// In tournaments the label is always hidden. Otherwise it is hidden only for a bound
        /// player who is not on timebank and is not sitting out, disconnected or at the cashier, so
        /// those lasting statuses stay visible. Table must be set.
        /// </summary>
        private void HideStatusLabel()
        {
            if (this.Table.IsTournament || (this._currentPlayer != null && !this._isUsingTimebank
                && this._currentPlayer.Status != PlayerStatus.Sitout
                && this._currentPlayer.Status != PlayerStatus.Disconnected
                && this._currentPlayer.Status != PlayerStatus.Cashier))
            {
                this.divStatus.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// System.Timers raises this on a pool thread, so the hide is posted to the dispatcher.
        /// </summary>
        private void _timerSetBackCashText_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(this.HideStatusLabel);
        }

        /// <summary>
        /// Works out how long this seat's turn bar runs. A totalSeconds of 0 or less falls back to
        /// Table.TimeToPlay. The deadline comes from the table: MyTurnDeadlineUtc for the local
        /// user, CurrentTurnDeadlineUtc for others. When a deadline is set, the remaining time is
        /// the whole seconds left, at least 1; example: totalSeconds 20 and a deadline 12.7 s away
        /// give a 12 s bar scaled against 20. Without a deadline the bar runs the full length and a
        /// deadline is computed from now.
        /// </summary>
        private void SetCurrentPlayerTurn(int totalSeconds = 0)
        {
            if (totalSeconds <= 0)
            {
                totalSeconds = this.Table.TimeToPlay;
            }

            var deadline = this._idCurrentPlayer == OBROZO.Current.MyId ? this.Table.MyTurnDeadlineUtc : this.Table.CurrentTurnDeadlineUtc;
            var remainingSeconds = deadline != default(DateTime)
                ? Math.Max(1, (int)(deadline - DateTime.UtcNow).TotalSeconds)
                : totalSeconds;

            this._myTurnDeadlineUtc = deadline != default(DateTime) ? deadline : DateTime.UtcNow.AddSeconds(totalSeconds);
            this._myTurnTotalSeconds = totalSeconds;

            //set start bar clock
            this.ShowTimerBar(remainingSeconds, totalSeconds);

            // show active player
            this.ShowPlayer();

            // Only the local user's seat raises its cards above other elements (display mode 1)
            // and schedules the five-second warning, based on the time that remains.
            if (this._idCurrentPlayer == OBROZO.Current.MyId)
            {
                // highlight user cards
                if (!HandLogger.EnableHandLogging
                    && SettingsProgram.YourTurnCardsDisplayMode == 1)
                {
                    Panel.SetZIndex(gridCards, 1);
                }

                this.ScheduleTimeRunningSoundDuringThinkingTime(remainingSeconds);
            }
        }

        /// <summary>
        /// Redraws the turn bar on the local user's seat only, for example after
        /// PauseThinkingTimer. An active timebank comes first and uses its local end time.
        /// Otherwise the table's deadline is used while it is still ahead, scaled against the
        /// stored turn length or Table.TimeToPlay. Nothing happens after Unloaded or once the
        /// deadline has passed.
        /// </summary>
        public void RestoreCurrentPlayerTurn()
        {
            if (this._idCurrentPlayer == OBROZO.Current.MyId)
            {
                if (this._closed)
                {
                    return;
                }

                if (this._isUsingTimebank && this._dateTimeBankOver > DateTime.Now)
                {
                    var nbSecond = Math.Max(1, (int) (this._dateTimeBankOver - DateTime.Now).TotalSeconds);
                    this.ShowTimerBar(nbSecond);
                    return;
                }

                var deadline = this.Table.MyTurnDeadlineUtc;
                if (deadline == default(DateTime) || deadline <= DateTime.UtcNow)
                {
                    return;
                }

                var remainingSeconds = (int)(deadline - DateTime.UtcNow).TotalSeconds;
                var totalSeconds = this._myTurnTotalSeconds > 0 ? this._myTurnTotalSeconds : this.Table.TimeToPlay;
                this._myTurnDeadlineUtc = deadline;
                this._myTurnTotalSeconds = totalSeconds;
                this.ShowTimerBar(remainingSeconds, totalSeconds);
            }
        }

        /// <summary>
        /// Example: 20 seconds left schedule the warning at 15000 ms. With 5 seconds or less left,
        /// any pending warning is stopped instead.
        /// </summary>
        private void ScheduleTimeRunningSoundDuringThinkingTime(int timeToPlay)
        {
            if (timeToPlay <= 0)
            {
                return;
            }

            var intervalMs = (timeToPlay - 5) * 1000;
            if (intervalMs > 0)
            {
                EnsureTimeRunningTimer(ref _timerPlaySoundAtYourTurnFiveSeconds, intervalMs);
            }
            else
            {
                this._timerPlaySoundAtYourTurnFiveSeconds?.Stop();
            }
        }

        /// <summary>
        /// Always cancels the previous timebank warning first. It schedules a new one only when
        /// more than 5 seconds remain and the seat is the unmuted local user outside hand logging.
        /// Example: 30 seconds schedule the warning at 25000 ms.
        /// </summary>
        private void ScheduleTimeRunningSoundFiveSecondsBeforeTimebankExpires(int nbSecond)
        {
            this._timerPlaySoundAtTimeBankFiveSeconds?.Stop();

            if (nbSecond <= 5)
            {
                return;
            }

            if ((SettingsUser.Current.Mute.GetValueOrDefault() || this._currentPlayer?.Id != OBROZO.Current.MyId || HandLogger.EnableHandLogging))
            {
                return;
            }

            EnsureTimeRunningTimer(ref _timerPlaySoundAtTimeBankFiveSeconds, (nbSecond - 5) * 1000);
        }

        /// <summary>
        /// Creates the single-shot timer on first use, writing it into the caller's field through
        /// ref, or stops and reuses the existing one. It then restarts the timer with the new
        /// interval, so each timer has at most one warning pending.
        /// </summary>
        private void EnsureTimeRunningTimer(ref Timer timer, int intervalMs)
        {
            if (intervalMs <= 0)
            {
                timer?.Stop();
                return;
            }

            if (timer == null)
            {
                timer = new Timer();
                timer.AutoReset = false;
                timer.Elapsed += this.timer_Elapsed;
            }
            else
            {
                timer.Stop();
            }

            timer.Interval = intervalMs;
            timer.Start();
        }

        /// <summary>
        /// Both countdown controls get the remaining seconds and the total, and a total of 0 is
        /// passed through as is. In hand logging the visibility changes are skipped, but the
        /// animations still start.
        /// </summary>
        private void ShowTimerBar(int nbSeconds, int totalSeconds = 0)
        {
            if (!HandLogger.EnableHandLogging)
            {
                this.divActive.Visibility = Visibility.Visible;
                this.countdownCircle.Visibility = Visibility.Visible;
                this.countdownLine.Visibility = Visibility.Visible;
            }

            this.countdownCircle.Seconds = nbSeconds;
            this.countdownCircle.StartAnimation(totalSeconds);
            this.countdownLine.Seconds = nbSeconds;
            this.countdownLine.StartAnimation(totalSeconds);
        }

        /// <summary>
        /// Runs on a pool thread. It plays the time-running sound and brings the table window to
        /// the front through the dispatcher.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            SoundPlay.Play(SoundName.TimeRunning, true, this);
            this.Dispatcher.BeginInvoke(
                () => { Util.ActivateWindow(Window.GetWindow(this)); });
        }

        /// <summary>
        /// Start the seconds timer animation for the <paramref name="target"/> text in <paramref name="seconds"/>.
        /// </summary>
        /// <remarks>At the end, it will display a blank</remarks>
        /// <param name="target">Name of the TextBlock to animate</param>
        /// <param name="seconds">Total timer in seconds</param>
        private void StartCountdown(FrameworkElement target, int seconds)
        {
            // Builds a discrete string animation on the target's Text. It shows seconds - 1 at
            // once, counts down by one each second, and shows a blank at the full duration.
            // Example: 4 seconds give "3" at 0 s, "2" at 1 s, "1" at 2 s and " " at 4 s; 1 second
            // or less gives only the blank. The target is found by name, so it must be a named
            // element of this control.
            this.SetAvatarEffect(SitoutOpacity);
            this.divStatus.Background = Brushes.Transparent; // transparent brush
            target.Visibility = Visibility.Visible;

            var animation = new StringAnimationUsingKeyFrames();
            for (var i = seconds - 1; i > 0; i--)
            {
                var keyTime = TimeSpan.FromSeconds(seconds - 1 - i);
                var keyFrame = new DiscreteStringKeyFrame(i.ToString(), KeyTime.FromTimeSpan(keyTime));
                animation.KeyFrames.Add(keyFrame);
            }

            animation.KeyFrames.Add(new DiscreteStringKeyFrame(" ", KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds))));

            Storyboard.SetTargetName(animation, target.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(TextBlock.TextProperty));

            var storyboard = new Storyboard {Children = {animation}};
            storyboard.Begin(this); //Note that storyboard need to be started from a parent object of the target
        }

        /// <summary>
        /// Hides the grid after the given number of seconds from a pool task. BetPeriodOver can
        /// collapse it earlier.
        /// </summary>
        private void ShowDisconnectProtection(int seconds)
        {
            Util.SetVisible(this.gridDiscProtection);

            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(seconds * 1000);
                Util.SetVisibleDispatch(this.gridDiscProtection, false);
            });
        }

        /// <summary>
        /// Money Amount (bet/stack)
        /// </summary>
        /// <param name="player"></param>
        private void SetMoneyText(Player player)
        {
            if (player == null)
            {
                HandLogger.LogError("Missing player ???", this.Table.Info);
                return;
            }

            // Sets Amount at once with a zero duration; OnAmountChange formats lblCash from it.
            // The stack, the optional cap and the currency label are then formatted again here,
            // and the tooltip is refreshed.
            this.SetAmountWithAnimation(player.Money, TimeSpan.Zero); //set money for bet amount if any
            var talkingPlayer = player;
            var table = this.Table;
            // Formats with the table's play currency and current blind, so stacks can be shown in
            // big blinds when StacksInBBs is on.
            lblCash.Text = Formatting.FormatNumber(player.Money, table.CurrencyPlay, FormatingMode.DisplayZero, table.BlindCurrent, SettingsUser.Current.StacksInBBs);
            if (table.IsCap)
            {
                var cap = Formatting.FormatNumber(talkingPlayer.CAPMoney, table.CurrencyPlay, FormatingMode.DisplayZero, table.BlindCurrent, SettingsUser.Current.StacksInBBs);
                this.lblCap.Visibility = Visibility.Visible;
                this.lblCap.Text = cap;
            }
            else
            {
                this.lblCap.Visibility = Visibility.Collapsed;
            }

            if (!string.IsNullOrEmpty(this.lblCash.Text))
            {
                // The currency label reads "BB" in big-blind mode and the currency symbol
                // otherwise. It is left unchanged when the stack text is empty.
                this.lblCashCurrency.Text = SettingsUser.Current.StacksInBBs ? "BB" : CurrencyInfo.GetCurrencyInfo(this.Table.CurrencyPlay)?.Symbol;
            }

            this.UpdateCashDollarTooltip(player);
        }

        /// <summary>
        /// Only the local user's seat gets a tooltip: "C", the play currency symbol and the
        /// formatted cash-dollar balance held at this table. Every other seat has its tooltip
        /// cleared.
        /// </summary>
        private void UpdateCashDollarTooltip(Player player)
        {
            if (player == null || this.Table == null || player.Id != OBROZO.Current.MyId)
            {
                this.pCash.ToolTip = null;
                return;
            }

            long cashDollarBalance = OBROZO.Current.GetCashDollarOnTableBalanceForUi(this.Table.Id, this.Table.Currency);
            string symbol = CurrencyInfo.GetCurrencyInfo(this.Table.CurrencyPlay)?.Symbol ?? string.Empty;
            string formattedDollar = Formatting.FormatNumber(cashDollarBalance, this.Table.CurrencyPlay, FormatingMode.DisplayZero);
            this.pCash.ToolTip = "C" + symbol + formattedDollar;
        }

        /// <summary>
        /// The public overload animates over one second. SetMoneyText uses the private overload
        /// with zero duration.
        /// </summary>
        public void SetAmountWithAnimation(Int64 amount)
        {
            SetAmountWithAnimation(amount, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Animates the Amount dependency property from its current value to amount, and each step
        /// runs OnAmountChange. The duration is forced to zero when animated amounts are off or
        /// hand logging is on. Begin(this) supplies the control as the target, since only the
        /// property path is set.
        /// </summary>
        private void SetAmountWithAnimation(Int64 amount, TimeSpan time)
        {
            Storyboard sb = new Storyboard();
            Storyboard.SetTargetProperty(sb, new PropertyPath("Amount"));

            //disable animation if desired
            if (!SettingsProgram.AnimatedAmount || HandLogger.EnableHandLogging)
            {
                time = TimeSpan.Zero;
            }
            Int64Animation animation = new Int64Animation(amount, new Duration(time));
            sb.Children.Add(animation);
            sb.Begin(this);
        }

        /// <summary>
        /// Callback when dependency <see cref="AmountProperty"/> has changed
        /// </summary>
        /// <param name="d">Context</param>
        /// <param name="e">Argument who provide changes</param>
        private static void OnAmountChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs for every animated value and formats the stack, cap and currency label as
            // SetMoneyText does, but from the animated value. If the seat still shows the sitting
            // text and the value turns positive, it switches to the full player view. Table must
            // be set, and on cap tables a player must be bound.
            long newvalue = (Int64)e.NewValue;
            ucPlayer itc = d as ucPlayer;

            Table table = itc.Table;
            Player player = itc.CurrentPlayer;

            itc.lblCash.Text = Formatting.FormatNumber(newvalue, table.CurrencyPlay, FormatingMode.DisplayZero, table.BlindCurrent, SettingsUser.Current.StacksInBBs);
            if (table.IsCap)
            {
                var cap = Formatting.FormatNumber(player.CAPMoney, table.CurrencyPlay, FormatingMode.DisplayZero, table.BlindCurrent, SettingsUser.Current.StacksInBBs);
                itc.lblCap.Visibility = Visibility.Visible;
                itc.lblCap.Text = cap;
            }
            else
            {
                itc.lblCap.Visibility = Visibility.Collapsed;
            }

            if (!string.IsNullOrEmpty(itc.lblCash.Text))
            {
                itc.lblCashCurrency.Text = SettingsUser.Current.StacksInBBs
                    ? "BB"
                    : CurrencyInfo.GetCurrencyInfo(itc.Table.CurrencyPlay)?.Symbol;
            }

            itc.UpdateCashDollarTooltip(player);

            if (newvalue > 0 && (string)itc.cmdTakeSeat.Content == Dic.Get("TableSitting"))
            {
                itc.ShowPlayer();
                itc.UpdateLayout();
            }
        }

        /// <summary>
        /// Maps a status to label text, label color and avatar opacity, and clears the second card
        /// row each time. Ready and Sitout also make the seat visible; Cashier and Disconnected
        /// leave visibility as it is. The labels fade after 3 seconds, but HideStatusLabel keeps
        /// the Sitout, Cashier and Disconnected labels up outside tournaments.
        /// </summary>
        private void PlayerStatusChanged(PlayerStatus playerStatus)
        {
            switch (playerStatus)
            {
                case PlayerStatus.Ready:
                    this.ClearAllCardsR2T();
                    this.SetStatusLabel(Dic.Get("StatusSitDown"));
                    this.lblStatus.Foreground = Brushes.White;
                    this.SetAvatarEffect(DefaultOpacity);
                    ShowPlayer();
                    break;
                case PlayerStatus.Cashier:
                    this.ClearAllCardsR2T();
                    this.SetStatusLabel(Dic.Get("StatusCashier"));
                    this.lblStatus.Foreground = Application.Current.Resources["DarkGoldBrush"] as Brush;
                    this.SetAvatarEffect(DefaultOpacity);
                    break;
                case PlayerStatus.Sitout:
                    this.ClearAllCardsR2T();
                    this.SetStatusLabel(Dic.Get("StatusSitout"));
                    this.lblStatus.Foreground = Application.Current.Resources["TournamentText"] as Brush;
                    this.SetAvatarEffect(SitoutOpacity);
                    ShowPlayer();
                    break;
                case PlayerStatus.Disconnected:
                    this.ClearAllCardsR2T();
                    this.SetStatusLabel(Dic.Get("StatusDisconnected"));
                    this.lblStatus.Foreground = Application.Current.Resources["RedTextBrush"] as Brush;
                    this.SetAvatarEffect(DisconnectOpacity);
                    break;
            }
        }

        /// <summary>
        /// Show play button to take seat
        /// </summary>
        public void ShowTakeSeatButton(bool display)
        {
            // Tournaments and replays never change the button. A disabled seat hides it. When
            // display is true, meaning the local user is not seated, empty seats offer a clickable
            // take-seat button. When false, an inert EmptySeat label shows only if the setting
            // asks to always show empty seats and nobody sits there. The winner grid is visible
            // only when the button is not offered.
            if (this.Table.IsTournament || this.Table.IsReplay)
            {
                return;
            }

            if (this.Table.IsSeatDisable(this.Position))
            {
                Util.SetVisible(this.cmdTakeSeat, false);
            }
            else if (display)
            {
                this.cmdTakeSeat.Content = Dic.Get("TableTakeSeat");
                this.cmdTakeSeat.Tag = "";
                this.cmdTakeSeat.IsHitTestVisible = true;
                Util.SetVisible(this.cmdTakeSeat, this._currentPlayer == null);
            }
            else
            {
                var  player = Table.GetPlayerAtPosition(Position);
                this.cmdTakeSeat.Content = Dic.Get("TableEmptySeat");
                this.cmdTakeSeat.Tag = "EmptySeat";
                Util.SetVisible(this.cmdTakeSeat, SettingsProgram.AlwaysShowEmptySeats && player == null);
                this.cmdTakeSeat.IsHitTestVisible = false;
            }

            Util.SetVisible(WinnerGrid, !display);
        }

        /// <summary>
        /// Dispatch player to all kind of user control
        /// </summary>
        public void SetPlayer(Player p, bool isBounty = false)
        {
            // Binding the same Player instance again after the first call returns early.
            // isNewPlayer compares ids, so rebinding a new object for the same player does not
            // reload the note.
            if (p != null && p == this._currentPlayer && _init)
            {
                return;
            }

            if (SettingsProgram.Is6hSeating)
            {
                this._menuItemSetPreferredSeat.Visibility = Visibility.Collapsed;
            }

            this._init = true;
            bool isNewPlayer = this._currentPlayer == null || p == null || this._currentPlayer.Id != p.Id;

            this._currentPlayer = p;
            this.OnPropertyChanged("CurrentPlayer");

            // Bounty spells are applied only when the player's bounty is positive.
            if (isBounty)
            {
                if (_currentPlayer?.Bounty > 0)
                {
                    this.borderBounty.Visibility = Visibility.Visible;
                    this.BountySpell = p.PlayerSpells.BountySpell;
                    this.EarnedSpells = new ObservableCollection<PlayerSpell>(p.PlayerSpells.EarnedSpells);
                }
            }

            // empty seat
            if (p == null)
            {
                // For an empty seat it resets the id to 0 and hides every per-player element, then
                // returns before the note and mute refresh at the end.
                this.gridPlayer.Visibility = Visibility.Hidden;
                this._idCurrentPlayer = 0;
                this.imgAvatar.ImageUrl = null;

                _menuItemSetNote.Visibility = Visibility.Collapsed;
                _menuItemRemoveNote.Visibility = Visibility.Collapsed;
                Util.SetVisible(this.imgPlayerMuted, false);
                Util.SetVisible(this._menuItemMutePlayer, false);
                Util.SetVisible(this._menuItemUnMutePlayer, false);
                this.ClearNote();
                this.pCash.ToolTip = null;
                return;
            }
            else
            {
                this._idCurrentPlayer = p.Id;

                if (this._idCurrentPlayer != this.Table.MyId)
                {
                    // Notes are offered unless the table is an anonymous ring; a missing
                    // SummaryRing counts as not anonymous.
                    bool existingRing = !(this.Table?.SummaryRing?.IsAnonymous ?? false);

                    Util.SetVisible(this._menuItemSetNote, existingRing);
                    Util.SetVisible(this._menuItemRemoveNote, existingRing);
                    Util.SetVisible(this._menuItemMutePlayer);
                }
                else
                {
                    Util.SetVisible(this._menuItemMutePlayer, false);
                    Util.SetVisible(this._menuItemUnMutePlayer, false);
                }
            }

            // no winner
            Panel.SetZIndex(gridCards, 0);
            this.gridPlayer.Visibility = Visibility.Visible;
            this.cmdTakeSeat.Visibility = Visibility.Collapsed;

            #region avatar
            // Avatar lookup failures are swallowed and leave the previous URL in place. The
            // default avatar then shows when the URL is null and the setting allows it.
            try
            {
                if (!HandLogger.EnableHandLogging)
                {
                    this.imgAvatar.ImageUrl = ResourceManager.GetAvatarUrl(p);
                }
            }
            catch (Exception)
            {
            }

            Util.SetVisibleOrHidden(
                this.DefaultAvatarImage,
                SettingsProgram.ShowDefaultAvatar && this.imgAvatar.ImageUrl == null && !HandLogger.EnableHandLogging);

            //display country flag
            if (!string.IsNullOrEmpty(p.Country) && !HandLogger.EnableHandLogging)
            {
                this.imgCountryFlag.Source = Util.LoadCountryFlagImage(p.Country);

                Util.SetVisible(this.imgCountryFlag, this.imgCountryFlag.Source != null);
            }

            #endregion

            //set name
            if (HandLogger.EnableHandLogging && !string.IsNullOrEmpty(p.RealName))
            {
                // In hand logging the real name is shown when known. The tooltip shows the real
                // name whenever it is not null.
                this.lblName.Text = p.RealName;
            }
            else
            {
                this.lblName.Text = p.Name;
            }

            //set realName in ToolTip
            if (p.RealName != null)
            {
                this.lblName.ToolTip = p.RealName;
            }

            var table = this.Table;
            if (table?.Info?.Players != null)
            {
                // CAPMoney is copied from the table info's entry with the same id, or set to 0
                // when there is none.
                p.CAPMoney = 0;
                foreach (var player in table?.Info?.Players)
                {
                    if (player != null && player.Id == p.Id)
                    {
                        p.CAPMoney = player.CAPMoney;
                        break;
                    }
                }

                lblCash.Text = Formatting.FormatNumber(p.Money, table.CurrencyPlay, FormatingMode.DisplayZero, table.BlindCurrent, SettingsUser.Current.StacksInBBs);
                if (table.IsCap)
                {
                    var cap = Formatting.FormatNumber(p.CAPMoney, table.CurrencyPlay, FormatingMode.DisplayZero, table.BlindCurrent, SettingsUser.Current.StacksInBBs);
                    this.lblCap.Visibility = Visibility.Visible;
                    this.lblCap.Text = cap;
                    // Cap tables fix the stack font size at 16 and set the program-wide cards
                    // display mode to 2, so SetCurrentPlayerTurn then no longer raises gridCards.
                    lblCash.FontSize = 16;
                    Behaviors.AutoFitTextBehavior.SetDefaultFontSize(lblCash, 16);

                    SettingsProgram.YourTurnCardsDisplayMode = 2;
                }
                else
                {
                    this.lblCap.Visibility = Visibility.Collapsed;
                }

                if (!string.IsNullOrEmpty(this.lblCash.Text))
                {
                    this.lblCashCurrency.Text = SettingsUser.Current.StacksInBBs ? "BB" : CurrencyInfo.GetCurrencyInfo(this.Table.CurrencyPlay)?.Symbol;
                }

                this.UpdateCashDollarTooltip(p);

                //set player status
                switch (p.Status)
                {
                    // A disconnected status is shown only outside replays, and a cashier status
                    // shows the sitting view. Other statuses show the cards unless the player
                    // folded; a folded player who is still to act keeps the cards already drawn.
                    case PlayerStatus.Disconnected:
                        if (!this.Table.IsReplay)
                        {
                            this.PlayerStatusChanged(p.Status);
                        }

                        break;
                    case PlayerStatus.Sitout:
                        this.PlayerStatusChanged(p.Status);
                        break;
                    case PlayerStatus.Cashier:
                        this.ShowSitting();
                        break;
                    default:
                        {
                            //fold players
                            if (p.HasFold)
                            {
                                if (p.Id != this.Table.Info.CurrentPlayerTurn)
                                {
                                    //only set cards on player who are playing
                                    this.SetCards(null);
                                }
                            }
                            else
                            {
                                this.SetCards(p.Cards);
                            }

                            break;
                        }
                }

                //set current player turn
                if (this.Table.Info.CurrentPlayerTurn == p.Id)
                {
                    this.SetCurrentPlayerTurn();
                }

                if (p.Mark == 1)
                {
                    //Pro player, set background color to a nice GOLD gradiant color
                    if (!HandLogger.EnableHandLogging)
                    {
                        this.imgProPlayer.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    this.imgProPlayer.Visibility = Visibility.Collapsed;
                }

                this.SetStatusRunItTwice();
                this.InvalidateMeasure();
            }

            // The note is reloaded only when the bound player changed, while the mute state is
            // refreshed on every call.
            if (isNewPlayer)
            {
                this.SetNote();
            }

            this.ApplyMuteStateFromTable();
        }

        public void SetWinningCards(List<Card> winningCards, bool isWinnerByFold = false, bool is27SingleDraw = false)
        {
            // Stud layouts drop their raised cards first. Each slot then highlights its winning
            // cards unless the win was by fold, and the second row is highlighted too for single
            // draw. When enabled, the winner label fades in over 2 seconds and back out with
            // AutoReverse, at 10 frames per second.
            if (VariantTypeUtil.IsSevenStudVariant(this.Table.Variant))
            {
                this.ResetMarginForPlayerCards();
            }

            //check if winner by fold because cards are null in that case, in teir case, do not hightlight player cards
            for (var i = 0; i < _table.NbCards; i++)
            {
                if (!isWinnerByFold)
                {
                    this.GetucCard(i).SetWinningCards(winningCards);

                    //should highlight secone triple draw card
                    if (is27SingleDraw)
                    {
                        this.GetucCardR2T(i).SetWinningCards(winningCards);
                    }
                }
            }

            //fade the winner label in and out
            #region storyboard

            //display winning label for 2 seconds
            if (SettingsProgram.ShowWinningLabel)
            {
                var sb = new Storyboard();
                Timeline.SetDesiredFrameRate(sb, 10);
                Storyboard.SetTarget(sb, this.WinnerGrid);
                Storyboard.SetTargetProperty(sb, new PropertyPath("(Opacity)"));

                var a1 = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(2)))
                {
                    AutoReverse = true,
                    EasingFunction = new CircleEase
                    {
                        EasingMode = EasingMode.EaseOut
                    }
                };
                sb.Children.Add(a1);
                sb.Begin();
            }

            #endregion
        }

        /// <summary>
        /// Report animation complete dispatched by <see cref="ucPlayer"/>
        /// Used for render final card during animation winner by fold
        /// </summary>
        /// <param name="cardIndex">Card index</param>
        public void ReportAnimationComplete(int cardIndex)
        {
            // Draws the card at cardIndex from the bound player's cards into its mapped slot once
            // a deal animation has finished.
            if (this._currentPlayer == null)
            {
                return;
            }

            this.GetucCard(cardIndex).SetCard(this._currentPlayer.Cards, cardIndex);
        }

        public void ShowSelectPlayer(bool show = true)
        {
            Util.SetVisible(this.grSelectPlayer, show);
        }

        public void ShowAs72Winner()
        {
            // A new instance is set on each call, so the animation starts over.
            this.cc72winner.Content = new uc72win();
            ((uc72win)this.cc72winner.Content).Show();
        }

        public void Show72AnimatedAmount(Int64 amount, Table context)
        {
            this.ccAnimatedAmount.Content = new ucAnimatedAmount();
            ((ucAnimatedAmount)this.ccAnimatedAmount.Content).Show(amount, context);
        }

        /// <summary>
        /// Stores the call-time values. When the call time is already running, it starts a
        /// one-second DispatcherTimer, whose ticks run on the UI thread.
        /// </summary>
        public void SetTimer(int tableId, PlayerCallTime playerCT)
        {
            //set the start values
            _canLeaveTable = playerCT.CanLeaveTable;
            _activatedAt = playerCT.ActivatedAt;
            _callTimeDuration = playerCT.CallTimeDuration;

            //check if timer is already activated and set the counter elements (Grid) visible
            if (playerCT.IsActivated)
            {
                //activate small Dispatcher Timer instead of a system Timer which needs Dispatcher.Invoke
                _callTimer = new DispatcherTimer();
                _callTimer.Interval = TimeSpan.FromSeconds(1);
                _callTimer.Tick += timerTick;
                _callTimer.Start();
            }
        }

        /// <summary>
        /// Remaining time is ActivatedAt plus CallTimeDuration seconds, minus the current UTC time;
        /// ActivatedAt is read as UTC. Example: 120 s activated 90 s ago leave 30 s. At zero or
        /// below, the timer stops and the expired icon replaces the text. The counter shows only
        /// while the player cannot leave the table.
        /// </summary>
        private void timerTick(object sender, EventArgs e)
        {
            //update time left by user
            TimeSpan utcTimeLeft;
            utcTimeLeft = this._activatedAt.AddSeconds(this._callTimeDuration).Subtract(DateTime.Now.ToUniversalTime());

            //if call time left is equal or smaller 0.... 
            if (utcTimeLeft <= TimeSpan.FromSeconds(0))
            {
                //...stop the timer...
                _callTimer.Stop();
                //...reset the counter-textfield...
                this.txtCallTimer.Text = string.Empty;

                //...hide the counter text...
                Util.SetVisible(this.txtCallTimer, false);

                //...and show the expired indicator
                Util.SetVisible(this.imgCallTimeExpired);

                return;
            }

            #region set call timer visibility with every tick
            Util.SetVisible(this.gridCallTimer, !_canLeaveTable);
            Util.SetVisible(this.txtCallTimer, !_canLeaveTable);
            #endregion

            #region generate and set timeLeft text with every tick
            var text = Util.TimeSpanToStringInMinutes(utcTimeLeft);
            txtCallTimer.Text = text;
            #endregion

            // Minutes is the minutes part of the TimeSpan, so 0:45 left gives 0 and turns the text
            // green.
            txtCallTimer.Foreground = utcTimeLeft.Minutes < 1 ? Brushes.Green : Brushes.Black;
        }

        #endregion

        #region private method

        /// <summary>
        /// Mirror of FlipPlayerLayoutHorizontally: each element set there is set here with left and
        /// right swapped, so a change to one method must be mirrored in the other.
        /// </summary>
        private void FlipPlayerLayoutToNormal()
        {
            // gridPedastal alignment to Right
            this.gridPedastal.HorizontalAlignment = HorizontalAlignment.Right;
            this.pedastal2.HorizontalAlignment = HorizontalAlignment.Right;
            this.imgProPlayer.HorizontalAlignment = HorizontalAlignment.Right;
            this.imgNote.HorizontalAlignment = HorizontalAlignment.Right;

            // gridAvatar alignment to Left
            this.gridAvatar.HorizontalAlignment = HorizontalAlignment.Left;

            // take seat button
            this.cmdTakeSeat.HorizontalAlignment = HorizontalAlignment.Left;
            this.borderBounty.HorizontalAlignment = HorizontalAlignment.Left;

            this.imgHat.Margin = new Thickness(-37, -2, 0, 25);
            this.gridCards.Margin = new Thickness(50, 0, -50, 44);
            this.gridNameAndMoney.Margin = new Thickness(24, 0, 0, 0);
            this.gridNbReplacedCards.Margin = new Thickness(30, 0, -30, -70);
            this.gridRebuyCounter.Margin = new Thickness(30, 0, -30, -64);
            this.gridStraddle.Margin = new Thickness(32, 0, -32, 50);
            this.imgPlayerMuted.Margin = new Thickness(-60, 0, 0, 10);

            this.imgHatScaleTransform.ScaleX = -1;

            this.borderBounty.HorizontalAlignment = HorizontalAlignment.Left;
            this.borderBounty.Margin = new Thickness(20, 0, 10, -22);
            DockPanel.SetDock(this.gridBountyIcon, Dock.Left);
            this.bountyCrosshair.Margin = new Thickness(-4, -4, 0, -5);
            this.bountyCrosshairCelebrity.Margin = new Thickness(-5, -5, 0, -6);
            this.bountySpell.Margin = new Thickness(-16, -16, -12, -16);

            this.icEarnedSpells.HorizontalAlignment = HorizontalAlignment.Left;
            this.icEarnedSpells.Margin = new Thickness(26, 0, 0, -12);
            this.imgEarnedSpells.HorizontalAlignment = HorizontalAlignment.Right;

            this.gridHudStats.HorizontalAlignment = HorizontalAlignment.Right;
        }

        /// <summary>
        /// Mirror of FlipPlayerLayoutToNormal, with the same elements and the left and right
        /// margins swapped.
        /// </summary>
        private void FlipPlayerLayoutHorizontally()
        {
            // gridPedastal alignment to Left
            this.gridPedastal.HorizontalAlignment = HorizontalAlignment.Left;
            this.pedastal2.HorizontalAlignment = HorizontalAlignment.Left;
            this.imgProPlayer.HorizontalAlignment = HorizontalAlignment.Left;
            this.imgNote.HorizontalAlignment = HorizontalAlignment.Left;

            // gridAvatar alignment to Right
            this.gridAvatar.HorizontalAlignment = HorizontalAlignment.Right;

            //take seat button
            this.cmdTakeSeat.HorizontalAlignment = HorizontalAlignment.Right;
            this.borderBounty.HorizontalAlignment = HorizontalAlignment.Right;

            this.imgHat.Margin = new Thickness(35, -10, -5, 20);
            this.gridCards.Margin = new Thickness(-30, 0, 30, 44);
            this.gridNameAndMoney.Margin = new Thickness(0, 0, 24, 0);
            this.gridNbReplacedCards.Margin = new Thickness(-30, 0, 30, -70);
            this.gridRebuyCounter.Margin = new Thickness(-30, 0, 30, -64);
            this.gridStraddle.Margin = new Thickness(-32, 0, 32, 50);
            this.imgPlayerMuted.Margin = new Thickness(0, 0, -60, 10);

            this.imgHatScaleTransform.ScaleX = 1;

            this.borderBounty.HorizontalAlignment = HorizontalAlignment.Right;
            this.borderBounty.Margin = new Thickness(10, 0, 20, -22);
            DockPanel.SetDock(this.gridBountyIcon, Dock.Right);
            this.bountyCrosshair.Margin = new Thickness(0, -4, -4, -5);
            this.bountyCrosshairCelebrity.Margin = new Thickness(0, -5, -5, -6);
            this.bountySpell.Margin = new Thickness(-12, -16, -16, -16);

            this.icEarnedSpells.HorizontalAlignment = HorizontalAlignment.Right;
            this.icEarnedSpells.Margin = new Thickness(0, 0, 26, -12);
            this.imgEarnedSpells.HorizontalAlignment = HorizontalAlignment.Left;

            this.gridHudStats.HorizontalAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// The TableSitting text also acts as a state flag: OnAmountChange compares the button
        /// content with it to decide when to show the player.
        /// </summary>
        private void ShowSitting()
        {
            this.gridPlayer.Visibility = Visibility.Hidden;
            this.cmdTakeSeat.Visibility = Visibility.Visible;
            this.cmdTakeSeat.Content = Dic.Get("TableSitting");
            this.cmdTakeSeat.IsHitTestVisible = false;
        }

        /// <summary>
        /// Shows the player grid and resets the button to its take-seat state, so a later
        /// ShowTakeSeatButton starts from a clickable button.
        /// </summary>
        private void ShowPlayer()
        {
            this.gridPlayer.Visibility = Visibility.Visible;
            this.cmdTakeSeat.Visibility = Visibility.Collapsed;
            this.cmdTakeSeat.Content = Dic.Get("TableTakeSeat");
            this.cmdTakeSeat.IsHitTestVisible = true;
        }

        private void SetAvatarEffect(double opacity)
        {
            this.imgAvatar.Opacity = opacity;
            this.DefaultAvatarImage.Opacity = opacity;
        }

        /// <summary>
        /// Update player cards
        /// </summary>
        /// <param name="cards">List of <see cref="CyneNor.Server.Card"></see></param>
        private void SetCards(IList<Card> cards, bool flipAnimate = false)
        {
            // First applies the layout: stud variants raise slots 2 to 5 and other variants reset
            // them. A null list clears every slot. For each of the table's NbCards slots, a card
            // is redrawn only when it differs, so repeated calls do not restart the flip
            // animations; slots beyond the list are cleared.
            if (VariantTypeUtil.IsSevenStudVariant(this.Table.Variant))
            {
                this.PopUp7StudPlayerCards();
            }
            else
            {
                this.ResetMarginForPlayerCards();
            }

            if (cards == null)
            {
                //foreach player who fold or no card animation
                this.ClearAllCards();
                return;
            }

            if (this._currentPlayer != null)
            {
                if (VariantTypeUtil.IsOmahaVariant(this.Table.Variant) || VariantTypeUtil.IsHoldemVariant(this.Table.Variant))
                {
                    //We need to sort the player cards but not the board cards
                    this._currentPlayer.Cards = this.SortCards(this._currentPlayer.Cards);

                    // cards is often the same list just replaced on the player, so it is sorted
                    // too to keep both in the same order.
                    cards = this.SortCards(cards.ToList());
                }
            }

            for (var i = 0; i < _table.NbCards; i++)
            {
                if (i < cards.Count)
                {
                    if (!this.CardEquals(this.GetucCard(i).CurrentCard, cards[i]))
                    {
                        this.GetucCard(i).SetCard(cards, i, flipAnimate);
                    }
                }
                else
                {
                    if (this.GetucCard(i).CurrentCard != null)
                    {
                        this.GetucCard(i).SetCard(null);
                    }
                }
            }
        }

        private void SetCardsR2T(IList<Card> cardsR2T, bool flipAnimate = false)
        {
            // Only single-draw variants use the second card row; every other variant returns
            // without touching it.
            if (this.Table.Variant != VariantType2.SingleDraw
                && this.Table.Variant != VariantType2.CapSingleDraw)
            {
                return;
            }

            if (cardsR2T == null)
            {
                //foreach player who fold or no card animation
                this.ClearAllCardsR2T();
                return;
            }

            for (var i = 0; i < _table.NbCards; i++)
            {
                if (i < cardsR2T.Count)
                {
                    if (!this.CardEquals(this.GetucCardR2T(i).CurrentCard, cardsR2T[i]))
                    {
                        this.GetucCardR2T(i).SetCard(cardsR2T, i, flipAnimate);
                    }
                }
                else
                {
                    if (this.GetucCardR2T(i).CurrentCard != null)
                    {
                        this.GetucCardR2T(i).SetCard(null);
                    }
                }
            }
        }

        /// <summary>
        /// Clears all eight hole-card slots directly, whatever the variant, so slots that GetucCard
        /// does not map are emptied too.
        /// </summary>
        private void ClearAllCards()
        {
            // Clear cards
            this.imgCard0.SetCard(null);
            this.imgCard1.SetCard(null);
            this.imgCard2.SetCard(null);
            this.imgCard3.SetCard(null);
            this.imgCard4.SetCard(null);
            this.imgCard5.SetCard(null);
            this.imgCard6.SetCard(null);
            this.imgCard7.SetCard(null);
        }

        /// <summary>
        /// Clears all eight second-row slots; PlayerStatusChanged and a game-status reset call it.
        /// </summary>
        public void ClearAllCardsR2T()
        {
            // Clear cards
            this.imgCard10.SetCard(null);
            this.imgCard11.SetCard(null);
            this.imgCard12.SetCard(null);
            this.imgCard13.SetCard(null);
            this.imgCard14.SetCard(null);
            this.imgCard15.SetCard(null);
            this.imgCard16.SetCard(null);
            this.imgCard17.SetCard(null);
        }

        /// <summary>
        /// Compare two cards are equal
        /// </summary>
        private bool CardEquals(Card a, Card b)
        {
            // Two nulls are equal, and a null never equals a card. Otherwise only Number and Suit
            // are compared.
            if (a == null || b == null)
            {
                return a == b;
            }

            return a.Number == b.Number && a.Suit == b.Suit;
        }

        /// <summary>
        /// ClubSpade mode need sort by suits descending instead of descending order by rank
        /// </summary>
        /// <param name="cards"></param>
        /// <returns></returns>
        private List<Card> SortCards(List<Card> cards)
        {
            // Ascending and Descending sort by Number. ByColorDescending groups the suits as
            // spades, diamonds, clubs, then hearts, with rank descending inside each group;
            // example: 2♥, K♠, 9♣, A♠ becomes A♠, K♠, 9♣, 2♥. Any other setting returns the list
            // unchanged.
            if (SettingsUser.Current.SortCards.GetValueOrDefault() == CyneNor.SortCards.Ascending)
            {
                cards = cards.OrderBy(x => x.Number).ToList();
            }
            else if (SettingsUser.Current.SortCards.GetValueOrDefault() == CyneNor.SortCards.Descending)
            {
                cards = cards.OrderByDescending(x => x.Number).ToList();
            }
            else if (SettingsUser.Current.SortCards.GetValueOrDefault() == CyneNor.SortCards.ByColorDescending)
            {
                cards = cards.OrderBy(x => x.Suit == CardSuit.Heart)
                             .ThenBy(x => x.Suit == CardSuit.Club)
                             .ThenBy(x => x.Suit == CardSuit.Diamond)
                             .ThenBy(x => x.Suit == CardSuit.Spade)
                             .ThenByDescending(x => x.Number).ToList();
            }

            return cards;
        }

        /// <summary>
        /// Maps a hole-card index to a slot for the variant. Hold'em uses slots 2 and 4, three-card
        /// games 1, 3 and 5, four-card games 1 to 4, five-card games 1 to 5, six-card games 1 to 6
        /// and seven-card games 0 to 6. Indices past the hand size return the last slot, and mixed
        /// tables always return slot 1.
        /// </summary>
        private ucCard GetucCard(int index)
        {
            switch (this._table.Variant)
            {
                case VariantType2.TexasHoldem:
                case VariantType2.TexasHoldemRock:
                case VariantType2.CapTexasHoldem:
                case VariantType2.SixPlusHoldem:
                    return index == 0 ? this.imgCard2 : this.imgCard4;
                case VariantType2.Poker3X4:
                case VariantType2.Omaha3:
                    switch (index)
                    {
                        case 0:
                            return this.imgCard1;
                        case 1:
                            return this.imgCard3;
                        default:
                            return this.imgCard5;
                    }
                case VariantType2.Omaha:
                case VariantType2.OmahaHiLo:
                case VariantType2.TriOmaha:
                case VariantType2.CapOmaha:
                case VariantType2.Badugi:
                    switch (index)
                    {
                        case 0:
                            return this.imgCard1;
                        case 1:
                            return this.imgCard2;
                        case 2:
                            return this.imgCard3;
                        default:
                            return this.imgCard4;
                    }
                case VariantType2.Omaha5:
                case VariantType2.Omaha5HiLo:
                case VariantType2.TripleDraw:
                case VariantType2.Badeucey:
                case VariantType2.CapOmaha5:
                case VariantType2.FiveCardDraw:
                case VariantType2.SingleDraw:
                case VariantType2.CapOmaha5HiLo:
                case VariantType2.CapSingleDraw:
                case VariantType2.A5TripleDraw:
                case VariantType2.Badacey:
                case VariantType2.Dramaha:
                case VariantType2.TwoSevenDramaha:
                case VariantType2.Dramadugi:
                case VariantType2.CapDramaha:
                case VariantType2.CapTwoSevenDramaha:
                case VariantType2.CapDramadugi:
                    switch (index)
                    {
                        case 0:
                            return this.imgCard1;
                        case 1:
                            return this.imgCard2;
                        case 2:
                            return this.imgCard3;
                        case 3:
                            return this.imgCard4;
                        default:
                            return this.imgCard5;
                    }
                case VariantType2.Omaha6:
                case VariantType2.CapOmaha6:
                    switch (index)
                    {
                        case 0:
                            return this.imgCard1;
                        case 1:
                            return this.imgCard2;
                        case 2:
                            return this.imgCard3;
                        case 3:
                            return this.imgCard4;
                        case 4:
                            return this.imgCard5;
                        default:
                            return this.imgCard6;
                    }
                case VariantType2.SevenStud:
                case VariantType2.SevenStudHiLo:
                case VariantType2.Omaha7:
                case VariantType2.Razz:
                case VariantType2.CapOmaha7:
                case VariantType2.TwoSevenRazz:
                    switch (index)
                    {
                        case 0:
                            return this.imgCard0;
                        case 1:
                            return this.imgCard1;
                        case 2:
                            return this.imgCard2;
                        case 3:
                            return this.imgCard3;
                        case 4:
                            return this.imgCard4;
                        case 5:
                            return this.imgCard5;
                        default:
                            return this.imgCard6;
                    }
                case VariantType2.MixTable:
                    return this.imgCard1; //only display one card for mixed games

                default:
                    if (this.RaceTrack)
                    {
                        // Highlight Player's Card
                        return index == 0 ? this.imgCard2 : this.imgCard3;
                    }
                    else
                    {
                        // Highlight Player's Card
                        return index == 0 ? this.imgCard3 : this.imgCard4;
                    }
            }
        }

        /// <summary>
        /// Indices 0 to 4 map to imgCard11 through imgCard15; any higher index also returns
        /// imgCard15.
        /// </summary>
        private ucCard GetucCardR2T(int index)
        {
            switch (index)
            {
                case 0:
                    return this.imgCard11;
                case 1:
                    return this.imgCard12;
                case 2:
                    return this.imgCard13;
                case 3:
                    return this.imgCard14;
                case 4:
                    return this.imgCard15;
                default:
                    return this.imgCard15;
            }
        }

        /// <summary>
        /// Pop up player cards, not the community cards, for 7 card stud
        /// </summary>
        private void PopUp7StudPlayerCards()
        {
            // Raises slots 2 to 5 by 10 units. Thickness is a struct, so each margin is copied,
            // changed and assigned back.
            var t2 = this.imgCard2.Margin;
            t2.Top = -10;
            this.imgCard2.Margin = t2;

            var t3 = this.imgCard3.Margin;
            t3.Top = -10;
            this.imgCard3.Margin = t3;

            var t4 = this.imgCard4.Margin;
            t4.Top = -10;
            this.imgCard4.Margin = t4;

            var t5 = this.imgCard5.Margin;
            t5.Top = -10;
            this.imgCard5.Margin = t5;
        }

        /// <summary>
        /// Reset the top margin of the player cards
        /// </summary>
        private void ResetMarginForPlayerCards()
        {
            // Resets slots 1 to 5, which covers every slot that PopUp7StudPlayerCards raises.
            var t1 = this.imgCard1.Margin;
            t1.Top = 0;
            this.imgCard1.Margin = t1;

            var t2 = this.imgCard2.Margin;
            t2.Top = 0;
            this.imgCard2.Margin = t2;

            var t3 = this.imgCard3.Margin;
            t3.Top = 0;
            this.imgCard3.Margin = t3;

            var t4 = this.imgCard4.Margin;
            t4.Top = 0;
            this.imgCard4.Margin = t4;

            var t5 = this.imgCard5.Margin;
            t5.Top = 0;
            this.imgCard5.Margin = t5;
        }

        /// <summary>
        /// Take the seat, or offer a deposit when the balance is too low
        /// </summary>
        private void cmdTakeSeat_Click(object sender, RoutedEventArgs e)
        {
            //check if balance is enough
            var cashBalance = OBROZO.Current.GetMoneyBalance(Table.Currency, AccountType.CashAvailable);
            var cashDollarBalance = OBROZO.Current.GetMoneyBalance(Table.Currency, AccountType.CashDollarAvailable);

            // The minimum buy-in is BB times TakeSeatMin in the table currency. Example: BB 20 and
            // TakeSeatMin 40 need 800 of cash plus cash-dollar balance. Below that a message is
            // shown instead. It asks Yes/No to open the cashier only when a deposit gateway
            // accepts the play currency or any currency (CurrencyId -1); otherwise only OK is
            // offered.
            if (cashBalance + cashDollarBalance < this.Table.SummaryRing.BB * this.Table.SummaryRing.TakeSeatMin)
            {
                var depositAvailable = OBROZO.Current.Gateways?.DepositResponse != null
                    && OBROZO.Current.Gateways?.DepositResponse.DepositGateways.FindAll((x) =>
                    {
                        return x.CurrencyId == -1 || x.CurrencyId == (int)this.Table.CurrencyPlay;
                    }).Count > 0;

                var msg = Dic.Get("ReloadMinimumRequired") + ": " + CyneNor.Server.Formatting.FormatNumberWithUnit(this.Table.SummaryRing.BB * this.Table.SummaryRing.TakeSeatMin, this.Table.CurrencyPlay, FormatingMode.DisplayZero) + "\n\n";
                msg += Dic.Get("ReloadNotEnoughCredit");
                if (depositAvailable)
                {
                    msg += "\n\n" + Dic.Get("DepositNowQuestion");
                }

                var boxButton = depositAvailable ? MessageBoxButton.YesNo : MessageBoxButton.OK;

                if (WPFMessageBox.Show(Window.GetWindow(this), msg, Dic.Get("TableTakeSeat"), boxButton, MessageBoxImage.Exclamation, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    WinCashier.ShowCashier(this.Table.CurrencyPlay, true);
                }
            }
            else
            {
                // Sends the rank for this position; the seat itself is filled later when the
                // server's PlayerTakeSeat message arrives.
                OBROZO.Current.TakeSeat(this.Table.Id, this.Table.GetRankFromPosition(this.Position, true));
            }
        }

        /// <summary>
        /// Publishes the player's id, shown name and avatar; subscribers to ShowPlayerNoteEvent
        /// handle the editing.
        /// </summary>
        private void menuSetNote_Click(object sender, RoutedEventArgs e)
        {
            if (this._idCurrentPlayer != 0)
            {
                var payload = new ShowPlayerNotePayload(this._idCurrentPlayer, this.lblName.Text, this.imgAvatar);
                this._ea.GetEvent<ShowPlayerNoteEvent>().Publish(payload);
            }
        }

        /// <summary>
        /// After confirmation, it clears the note display, blocks rebinding for one second and
        /// removes the note and color from local preferences at once. It then sends SetPlayerNotes
        /// and SetPlayerColor with null text for the player.
        /// </summary>
        private void menuRemoveNote_Click(object sender, RoutedEventArgs e)
        {
            if (this._idCurrentPlayer == 0)
            {
                Util.SetVisible(this._menuItemRemoveNote, false);
                return;
            }

            if (WPFMessageBox.Show(Window.GetWindow(this),
                    Dic.Get("PlayerNoteRemoveConfirmation"),
                    Dic.Get("TableRemovePlayerNote")
                    , new string[] { null, null, Dic.Get("GlobalYes"), null },
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK, MessageBoxOptions.None) ==
                MessageBoxResult.Cancel)
            {
                return;
            }

            this.ClearNote();
            Util.SetVisible(this._menuItemRemoveNote, false);
            this._suppressNoteRebindUntilUtc = DateTime.UtcNow.AddSeconds(1);

            // Remove in the local preferences so the UI stays in sync immediately.
            var prefs = OBROZO.Current?.Profile?.Preferences;
            if (prefs != null)
            {
                prefs.PlayerNotes?.Remove(this._idCurrentPlayer);
                prefs.PlayerColor?.Remove(this._idCurrentPlayer);
            }

            var msg = new ClientMsg
            {
                Type = ClientMsgType.SetPlayerNotes,
                Value = this._idCurrentPlayer,
                Str1 = null
            };
            OBROZO.Current.Send(msg);

            msg = new ClientMsg
            {
                Type = ClientMsgType.SetPlayerColor,
                Value = this._idCurrentPlayer,
                Str1 = null
            };
            OBROZO.Current.Send(msg);
        }

        /// <summary>
        /// True when either a non-blank note or a non-blank color is stored. Missing preference
        /// data, or any exception, counts as no note.
        /// </summary>
        private bool HasPlayerNote(int playerId)
        {
            try
            {
                var prefs = OBROZO.Current?.Profile?.Preferences;
                if (prefs == null)
                {
                    return false;
                }

                string note = null;
                string color = null;
                prefs.PlayerNotes?.TryGetValue(playerId, out note);
                prefs.PlayerColor?.TryGetValue(playerId, out color);
                return !string.IsNullOrWhiteSpace(note) || !string.IsNullOrWhiteSpace(color);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resets the note display to its empty state; the stored preferences are left unchanged.
        /// </summary>
        private void ClearNote()
        {
            this.tbNoteToolTip.Text = null;
            this.imgNote.Visibility = Visibility.Collapsed;
            this.borderNoteToolTip.Background = _defaultNoteToolTipBackgroundBrush;
        }

        /// <summary>
        /// The menu items and the icon change before the server replies. MutePlayerResponse then
        /// sets the state again from the returned list.
        /// </summary>
        private void menuMutePlayer_Click(object sender, RoutedEventArgs e)
        {
            Util.SetVisible(this._menuItemMutePlayer, false);
            Util.SetVisible(this._menuItemUnMutePlayer);
            Util.SetVisible(this.imgPlayerMuted);
            if (this._idCurrentPlayer != 0)
            {
                var msg = new ClientMsg
                {
                    Type = ClientMsgType.MutePlayer,
                    IdTable = this.Table.Id,
                    Value = this._idCurrentPlayer
                };
                OBROZO.Current.Send(msg);
            }
        }

        /// <summary>
        /// Same pattern as muting: the interface switches at once and UnmutePlayerResponse sets it
        /// again from the server's list.
        /// </summary>
        private void menuUnmutePlayer_Click(object sender, RoutedEventArgs e)
        {
            Util.SetVisible(this._menuItemMutePlayer);
            Util.SetVisible(this._menuItemUnMutePlayer, false);
            Util.SetVisible(this.imgPlayerMuted, false);
            if (this._idCurrentPlayer != 0)
            {
                var msg = new ClientMsg
                {
                    Type = ClientMsgType.UnmutePlayer,
                    IdTable = this.Table.Id,
                    Value = this._idCurrentPlayer
                };
                OBROZO.Current.Send(msg);
            }
        }

        /// <summary>
        /// Visibility is worked out again each time the menu opens, because notes, preferred seats
        /// and mute lists can change while it is closed. Set-note and remove-note appear only for
        /// other players on non-anonymous tables, and remove-note only when a note exists.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var existingRing = !(this.Table?.SummaryRing?.IsAnonymous ?? false);

            if(this._menuItemSetNote != null)
            {
                Util.SetVisible(this._menuItemSetNote, existingRing && this._idCurrentPlayer != 0 && this._idCurrentPlayer != this.Table?.MyId);
            }
            
            if(this._menuItemRemoveNote != null)
            {
                Util.SetVisible(this._menuItemRemoveNote, existingRing && this._idCurrentPlayer != 0 && this._idCurrentPlayer != this.Table?.MyId && this.HasPlayerNote(this._idCurrentPlayer));
            }

            // The preferred seat is stored per table size. The item's header and icon switch
            // between set and remove depending on whether one is stored for NbSeats.
            var pos = SettingsUser.Current.GetPreferredSeat(this.Table.NbSeats);
            if (!pos.HasValue)
            {
                this._menuItemSetPreferredSeat.Header = Dic.Get("TableSetAsPreferedSeat");
                this._menuItemSetPreferredSeat.Icon = new Image()
                {
                    Source = Application.Current.Resources["imgLike"] as DrawingImage,
                    Width = 16,
                    Height = 16,
                };
            }
            else
            {
                this._menuItemSetPreferredSeat.Header = Dic.Get("TableRemoveAsPreferedSeat");
                this._menuItemSetPreferredSeat.Icon = new Image()
                {
                    Source = Application.Current.Resources["imgRemove"] as DrawingImage,
                    Width = 12,
                    Height = 12,
                };
            }

            if (this.Table.MutedPlayers != null)
            {
                bool playerMuted = this.Table.MutedPlayers.Contains(this._idCurrentPlayer);
                Util.SetVisible(this._menuItemMutePlayer, !playerMuted);
                Util.SetVisible(this._menuItemUnMutePlayer, playerMuted);
            }
        }

        private void menuSetPreferredSeat_Click(object sender, RoutedEventArgs e)
        {
            // Toggles per table size. Any stored preferred seat for NbSeats is cleared, even one
            // for a different seat; otherwise this position's rank is stored. Either way the
            // settings are saved at once.
            if (SettingsUser.Current.GetPreferredSeat(this.Table.NbSeats).HasValue)
            {
                SettingsUser.Current.ClearPreferredSeat(this.Table.NbSeats);
            }
            else
            {
                var rank = this.Table.GetRankFromPosition(this.Position, false);
                SettingsUser.Current.SetPreferredSeat(this.Table.NbSeats, rank);
            }

            SettingsUser.Current.Save();
        }

        /// <summary>
        /// Does nothing during the removal window. Missing preference data or an anonymous ring
        /// hides the remove item and leaves the current marker unchanged. The marker shows only
        /// when a color is stored; BrushConverter parses that color, which also becomes the tooltip
        /// background. The note tooltip shows only for non-blank text.
        /// </summary>
        private void SetNote()
        {
            try
            {
                if (DateTime.UtcNow < this._suppressNoteRebindUntilUtc)
                {
                    return;
                }

                if (this._currentPlayer == null
                    || OBROZO.Current.Profile == null
                    || OBROZO.Current.Profile.Preferences == null
                    || OBROZO.Current.Profile.Preferences.PlayerNotes == null
                    || OBROZO.Current.Profile.Preferences.PlayerColor == null
                    || (this.Table?.SummaryRing?.IsAnonymous ?? false))
                {
                    Util.SetVisible(this._menuItemRemoveNote, false);
                    return;
                }

                Util.SetVisible(this._menuItemRemoveNote, this._currentPlayer.Id != this.Table?.MyId && this.HasPlayerNote(this._currentPlayer.Id));

                OBROZO.Current.Profile.Preferences.PlayerColor.TryGetValue(this._currentPlayer.Id, out var color);

                if (color == null)
                {
                    this.ClearNote();
                    return;
                }

                OBROZO.Current.Profile.Preferences.PlayerNotes.TryGetValue(this._currentPlayer.Id, out var note);
                if (string.IsNullOrWhiteSpace(note))
                {
                    this.borderNoteToolTip.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.borderNoteToolTip.Visibility = Visibility.Visible;
                }

                this.tbNoteToolTip.Text = note;
                this.imgNote.ContextMenu = this.gridStats.ContextMenu;
                this.imgNote.Visibility = Visibility.Visible;
                this.imgNote.Fill = _brushConverter.ConvertFromString(color) as SolidColorBrush;
                this.borderNoteToolTip.Background = this.imgNote.Fill;
            }
            catch (NullReferenceException nullRefEx)
            {
                Logger.Log("NullReferenceException in method ucPlayer.SetNote()." + Environment.NewLine +
                            "Exception details:" + Environment.NewLine +
                            nullRefEx +
                            Environment.NewLine +
                            "Inner Exception details:" + Environment.NewLine +
                            nullRefEx.InnerException);
            }
        }

        #endregion

        /// <summary>
        /// Detaches every global and table subscription and disposes the timers, so the control no
        /// longer reacts to messages. _closed stops RestoreCurrentPlayerTurn; the Table setter
        /// clears it when the control gets a different table.
        /// </summary>
        private void UcPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            //unregister obrozo events
            SettingsUser.Current.SettingsUserSaving -= this.Current_SettingsUserSaving;
            OBROZO.Current.OnCustomMessage -= this.Current_OnCustomMessage;
            OBROZO.Current.OnServerMsg -= this.Current_OnServerMsg;
            if (this._mpTimeBank != null)
            {
                this._mpTimeBank.MediaEnded -= this.MpTimeBankMediaEnded;
            }
            if (this._timerPlaySoundAtYourTurnFiveSeconds != null)
            {
                this._timerPlaySoundAtYourTurnFiveSeconds.Elapsed -= this.timer_Elapsed;
                this._timerPlaySoundAtYourTurnFiveSeconds.Stop();
                this._timerPlaySoundAtYourTurnFiveSeconds.Dispose();
            }
            if (this._timerPlaySoundAtTimeBankFiveSeconds != null)
            {
                this._timerPlaySoundAtTimeBankFiveSeconds.Elapsed -= this.timer_Elapsed;
                this._timerPlaySoundAtTimeBankFiveSeconds.Stop();
                this._timerPlaySoundAtTimeBankFiveSeconds.Dispose();
            }
            if (this._table != null)
            {
                this._table.OnTableInfo -= this.Handle_OnTableInfoDispatcher;
            }
            if (this._timerSetBackCashText != null)
            {
                this._timerSetBackCashText.Elapsed -= this._timerSetBackCashText_Elapsed;
                this._timerSetBackCashText.Dispose();
            }

            this.OnCardsSelectionChanged = null;
            this._closed = true; // reset timer
        }

        /// <summary>
        /// Rebuilds Table.Me.SelectedCards from the IsSelected state of the first _cardsCount
        /// mapped slots, reusing the existing list. It raises OnCardsSelectionChanged and marks the
        /// event handled. Example: in Badugi with indices 0 and 3 selected it yields [0, 3].
        /// </summary>
        private void gridCards_MouseUp(object sender, RoutedEventArgs e)
        {
            if (this.Table == null || this.Table.Me == null)
            {
                return;
            }

            if (this.Table.Me.SelectedCards == null)
            {
                this.Table.Me.SelectedCards = new List<int>();
            }
            else
            {
                this.Table.Me.SelectedCards.Clear();
            }

            for (var cardIdx = 0; cardIdx < this._cardsCount; cardIdx++)
            {
                if (this.GetucCard(cardIdx).IsSelected.GetValueOrDefault())
                {
                    this.Table.Me.SelectedCards.Add(cardIdx);
                }
            }

            this.OnCardsSelectionChanged?.Invoke(this.Table.Me.SelectedCards);

            e.Handled = true;
        }

        /// <summary>
        /// On an occupied seat it hides the selector and publishes this player's id through
        /// BountyPlayerSelectedEvent.
        /// </summary>
        private void ecSelectPlayer_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this._idCurrentPlayer != 0)
            {
                Util.SetVisible(this.grSelectPlayer, false);
                _ea.GetEvent<BountyPlayerSelectedEvent>().Publish(this._idCurrentPlayer);
            }
        }

        /// <summary>
        /// On an occupied seat it publishes the player's id and avatar so subscribers can show the
        /// HUD for that player.
        /// </summary>
        private void elipseHudBg_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this._idCurrentPlayer != 0)
            {
                var payload = new ShowHudForPlayerPayload(this._idCurrentPlayer, this.imgAvatar);
                this._ea.GetEvent<ShowHudForPlayerEvent>().Publish(payload);
            }
        }
    }
}
