/*
 * Shows one seat of a poker table: occupant name, avatar, stack, hole cards, action messages, turn
 * timer bar, chat bubble and a private note about the player. Server messages come in through the
 * Context table's OnTableMsg event and are marshaled onto the UI thread. The handler then routes
 * each message to helpers that update the labels, cards, timers and sounds for this seat. The
 * seat's occupant is held in _currentPlayer and _idCurrentPlayer, which SetPlayer writes and
 * nearly every other method reads. Context must be assigned before any message, card or money
 * method runs, because they all read the table through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using CyneNorServer;
using System.Timers;
using System.ComponentModel;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucPlayer.xaml.
    /// </summary>
    /// <remarks>
    /// This component is displayed at fixed location point around the table so it should be the smaller
    /// component as possible.
    /// </remarks>
    public partial class ucPlayer : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// Stack value shown in lblCash, registered as a dependency property so a storyboard can
        /// animate it; OnAmountChange reformats the label on each change.
        /// </summary>
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register(
            "Amount",                           // String -- name of the property
            typeof(Int64),                      // Type -- type of the property
            typeof(ucPlayer),                   // Type -- type of the owner class
            new UIPropertyMetadata(             // PropertyMetadata -- property metadata object
                0L,                             // default
                OnAmountChange));               // callback function when value has changed

        /// <summary>
        /// Avatar opacity for a seated, active player.
        /// </summary>
        private static readonly double DefaultOpacity = 1.0D;
        /// <summary>
        /// Avatar opacity for a disconnected player.
        /// </summary>
        private static readonly double DisconnectOpacity = 0.2D;
        /// <summary>
        /// Avatar opacity for a player sitting out or away at the cashier.
        /// </summary>
        private static readonly double SitoutOpacity = 0.5D;

        #endregion


        #region Fields

        /// <summary>
        /// Occupant of this seat, or null when the seat is empty; replaced by a fresh lookup from
        /// Context on each message about this player.
        /// </summary>
        private CyneNorServer.Player _currentPlayer = null;
        /// <summary>
        /// Id of the occupant; 0 means the seat is empty, and message routing only matches this
        /// seat when it is non-zero.
        /// </summary>
        private int _idCurrentPlayer = 0;
        private bool _raceTrack = false;
        /// <summary>
        /// Set by the first SetPlayer call; after that, calling SetPlayer again with the same
        /// player reference does nothing.
        /// </summary>
        private Boolean _init = false;
        private Boolean _closed = false;
        private Table _context;
        /// <summary>
        /// Storyboards of the turn timer: _sbHollow recolors the background shape and _sbBar
        /// shrinks and recolors the moving bar; BetPeriodOver stops both.
        /// </summary>
        private Storyboard _sbBar, _sbHollow;
        /// <summary>
        /// Created on the first turn of the local user and reused; it plays the hurry-up sound
        /// halfway through the turn.
        /// </summary>
        private Timer _timerPlaySoundAtYourTurn;
        private readonly MediaPlayer _mpTimeBank = new MediaPlayer();
        /// <summary>
        /// End time of the running time bank; the media-ended handler keeps replaying the sound
        /// until this moment.
        /// </summary>
        private DateTime _dateTimeBankOver;
        /// <summary>
        /// One-shot timer that swaps the action message back to the cash label; created once and
        /// restarted by each SetMessage.
        /// </summary>
        private Timer _timerSetBackCashText;

        #endregion



        #region Constructor
        public ucPlayer()
        {
            // Loads the XAML controls; every member access below depends on them existing.
            InitializeComponent();

            // Text lookup is skipped when the control is rendered in the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }

            canvasNote.Visibility = Visibility.Collapsed;
            // The avatar shares the stats panel's context menu, so right-clicking either offers
            // the note and preferred-seat items.
            this.imgAvatar.ContextMenu = this.gridStats.ContextMenu;

            _mpTimeBank.MediaEnded += MpTimeBankMediaEnded;
            // The time bank sound is opened once here and rewound before each play.
            _mpTimeBank.Open(SoundPlay.GetSoundUrl(SoundName.Timebank));

            this.gContent.Visibility = Visibility.Collapsed;
            cmdTakeSeat.Visibility = Visibility.Collapsed;

            // In hand logging mode the seat uses flat black and white colors and hides the avatar;
            // other methods also check this flag to skip messages, timer bars and animations.
            if (HandLogger.EnableHandLogging)
            {
                lblName.Foreground = Brushes.White;
                lblCash.Foreground = Brushes.Yellow;
                lblMessage.Foreground = Brushes.White;

                pedastal1.Background = Brushes.Black;
                pedastal1.BorderBrush = Brushes.Black;
                pedastal2.BorderBrush = Brushes.Black;
                pedastal2.Background = Brushes.Black;

                imgAvatar.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Load all text following current language.
        /// </summary>
        private void Translate()
        {
            // The take-seat caption is wrapped in a TextBlock so its font can be sized;
            // ShowTakeSeatButton checks for this TextBlock to know when Translate must run again.
            TextBlock txt = new TextBlock();
            txt.Text = Dic.Get("TableTakeSeat");
            cmdTakeSeat.Content = txt;
            Util.AppropriateFont(txt, 8, 12, 95);
            cmdCloseNote.Content = Dic.Get("GlobalOk");
            menuNote.Header = Dic.Get("TableSetPlayerNote");
        }

        #endregion



        #region Properties

        public Table Context
        {
            get => _context;
            set
            {
                // Moves the message subscription from the old table to the new one, so the seat
                // never listens to two tables. The new value is dereferenced, so it must not be
                // null.
                if (_context != value)
                {
                    if (_context != null) _context.OnTableMsg -= _Context_OnTableMsgDispatcher;
                    _context = value;
                    _closed = false;
                    _context.OnTableMsg += new Table.OnTableMsgHandler(_Context_OnTableMsgDispatcher);
                }
            }
        }

        [Description("Index position in the seats array")]
        [Browsable(true)]
        public Int32 Position
        {
            get; set;
        }

        [Description("Racetrack look and feel")]
        [Browsable(true)]
        public Boolean RaceTrack
        {
            get => _raceTrack;
            set
            {
                // The flag is stored first so that SetUiElements reads the new value whichever
                // thread sets it.
                _raceTrack = value;

                // Off the UI thread the layout change is queued asynchronously, so it may apply
                // after the setter returns.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke((Action)(SetUiElements));
                    return;
                }
                SetUiElements();
            }
        }

        /// <summary>
        /// Switches the seat between the compact racetrack layout (40 px avatar, side pedestal) and
        /// the large layout (95 px avatar, centred pedestal).
        /// </summary>
        private void SetUiElements()
        {
            if (_raceTrack)
            {
                gridStats.Margin = new Thickness(20, 0, 0, 0);
                imgAvatar.Width = 40;
                imgAvatar.Height = 40;
                imgAvatar.Margin = new Thickness(28, 2, 0, 37);
                borderBounty.Margin = new Thickness(22, 0, 0, 64);
                gridCards.Margin = new Thickness(0, 0, 0, 20);
                gridChat.Margin = new Thickness(35, 0, 0, 70);

                pedastal1.Visibility = Visibility.Visible;
                pedastal2.CornerRadius = new CornerRadius(0, 3, 3, 0);
                pedastal2.Margin = new Thickness(45, 0, 0, 0);
                pedastal2.MinWidth = 85;
                imgProPlayer.Margin = new Thickness(0, 0, 0, 4);
                imgHasNote.Margin = new Thickness(0, 0, 0, 2);
                divBar.Margin = new Thickness(0, 1, 0, 1);
                WinnerGrid.Margin = new Thickness(0, 0, 0, 10);

                Panel.SetZIndex(imgAvatar, 0);
            }
            else
            {
                gridStats.Margin = new Thickness(10, 15, 0, -15);
                imgAvatar.Width = 95;
                imgAvatar.Height = 95;
                imgAvatar.Margin = new Thickness(60, 15, 0, 55);
                borderBounty.Margin = new Thickness(75, 15, 0, 120);
                gridCards.Margin = new Thickness(0, 20, 0, 5);
                gridChat.Margin = new Thickness(50, 0, 0, 60);

                pedastal1.Visibility = Visibility.Hidden;
                pedastal2.CornerRadius = new CornerRadius(3);
                pedastal2.Margin = new Thickness(38, 0, -38, 0);
                pedastal2.MinWidth = 95;
                imgProPlayer.Margin = new Thickness(0, 0, -38, 4);
                imgHasNote.Margin = new Thickness(0, 0, -38, 2);
                divBar.Margin = new Thickness(38, 1, -38, 1);
                WinnerGrid.Margin = new Thickness(0, 0, -20, 0);

                Panel.SetZIndex(imgAvatar, -1);
            }
            // Cards are cleared and redrawn because for two-card variants GetucCard picks
            // different card slots depending on RaceTrack.
            SetCards(null);
            if (_currentPlayer != null) SetCards(_currentPlayer.Cards);
        }

        #endregion



        #region Public functions

        /// <summary>
        /// Returns a table-level point for the given card slot, used as an animation target.
        /// Canvas.GetLeft and GetTop are NaN unless the control has been placed on a Canvas.
        /// </summary>
        public Point GetCardCoordinate(int cardIndex)
        {
            var ucCard = GetucCard(cardIndex);

            // use the GetLeft of the parent canvas
            // because ucCard is not arranged at this point
            return new Point(
                Canvas.GetLeft(this) + ucCard.Margin.Left,
                Canvas.GetTop(this) + 100);
        }

        #endregion




        #region Message management

        /// <summary>
        /// Table messages can be raised off the UI thread; Invoke runs the handler synchronously on
        /// the dispatcher, so the raising thread waits until the seat has been updated.
        /// </summary>
        private void _Context_OnTableMsgDispatcher(Table t, ServerMsg msg, CyneNorServer.Player me)
        {
            Dispatcher.Invoke((Action)(() => _Context_OnTableMsg(t, msg, me)));
        }

        /// <summary>
        /// Handles each table message in three stages: join and quit messages (seat assignment and
        /// the take-seat button), messages about this seat's own player, and messages about other
        /// players that still affect this seat.
        /// </summary>
        private void _Context_OnTableMsg(Table t, ServerMsg msg, CyneNorServer.Player me)
        {
            // Show or hide take seat
            if (msg.Type == ServerMsgType.MSG_TABLE_QUIT || msg.Type == ServerMsgType.MSG_TABLE_JOIN)
            {
                // When this seat's occupant quits, the seat is cleared before the button state is
                // recalculated.
                if (msg.IdPlayer == _idCurrentPlayer && _idCurrentPlayer != 0)
                {
                    if (msg.Type == ServerMsgType.MSG_TABLE_QUIT || (msg.IdTable != 0 && msg.Type == ServerMsgType.MSG_TABLE_END_GAME))
                    {
                        SetPlayer(null);
                    }
                }
                // The take-seat button is offered only while the local viewer (me) has no seat at
                // the table.
                ShowTakeSeatButton(me == null);
            }


            if (msg.Type == ServerMsgType.MSG_TABLE_JOIN)
            {
                // A join is matched to this seat by converting the player's rank into a seat
                // position; a join never goes on to the per-player handling below.
                if (t.GetPositionFromRank(msg.PlayerData.Rank) == this.Position)
                {
                    // A player joined this seat
                    this.SetPlayer(Context.FindPlayer(msg.IdPlayer));
                }
                return;
            }

            if (msg.IdPlayer == _idCurrentPlayer && _idCurrentPlayer != 0)
            {
                // The player object is looked up again because the table may have replaced it; if
                // it is gone, the message is ignored.
                var player = Context.FindPlayer(msg.IdPlayer);
                _currentPlayer = player;
                if (player == null) return;

                // For betting actions, Value carries the amount bid and Value2 the remaining
                // stack; both are copied into the player before the stack label is refreshed.
                if (msg.Type == ServerMsgType.MSG_BET || msg.Type == ServerMsgType.MSG_CHECK ||
                    msg.Type == ServerMsgType.MSG_CALL || msg.Type == ServerMsgType.MSG_POSTBLIND ||
                    msg.Type == ServerMsgType.MSG_RAISE || msg.Type == ServerMsgType.MSG_HASTENOTBET ||
                    msg.Type == ServerMsgType.MSG_HASTENOTRAISE || msg.Type == ServerMsgType.MSG_ALLIN)
                {
                    // Update player amount and bid amount
                    player.MoneyBid = msg.Value;
                    player.Money = msg.Value2;
                    SetMoneyText(player);
                }

                switch (msg.Type)
                {
                    // Sit-out, sit-in and disconnect changes are shown from the refreshed player's
                    // Status.
                    case ServerMsgType.MSG_STATUS:
                        PlayerStatusChanged();    // Sitout & Sitin
                        break;

                    case ServerMsgType.MSG_CHECK:
                        BetPeriodOver();
                        SetMessage(Dic.Get("BiddingCheck"));
                        break;

                    case ServerMsgType.MSG_CALL:
                        BetPeriodOver();
                        SetMessage(Dic.Get("BiddingCall"));
                        SetAvatarEffect(DefaultOpacity);
                        break;

                    case ServerMsgType.MSG_RAISE:
                        BetPeriodOver();
                        SetMessage(Dic.Get("BiddingRaise"));
                        SetAvatarEffect(DefaultOpacity);
                        break;

                    case ServerMsgType.MSG_BET:
                        BetPeriodOver();
                        SetMessage(Dic.Get("BiddingBet"));
                        SetAvatarEffect(DefaultOpacity);
                        break;

                    case ServerMsgType.MSG_ALLIN:
                        BetPeriodOver();
                        SetMessage(Dic.Get("BiddingAllIn"), true);     // Keep all in display until next deal
                        SetAvatarEffect(DefaultOpacity);
                        break;

                    // A fold clears the hole cards shown on this seat.
                    case ServerMsgType.MSG_FOLD:
                        BetPeriodOver();
                        SetMessage(Dic.Get("BiddingFold"));
                        SetCards(null);
                        break;

                    case ServerMsgType.MSG_SITIN:
                        SetAvatarEffect(DefaultOpacity);
                        SetCards(player.Cards);
                        SetMoneyText(player);
                        break;

                    // The timer bar starts for the occupant whose turn it is.
                    case ServerMsgType.MSG_YOURTURN:
                        if (_idCurrentPlayer == msg.IdPlayer)
                        {
                            SetCurrentPlayerTurn();
                        }
                        else
                        {
                            BetPeriodOver();
                        }
                        break;

                    // A new hand hides the previous cards and stops any leftover timer bar.
                    case ServerMsgType.MSG_START_GAME:
                        BetPeriodOver();
                        SetCards(null);
                        SetMoneyText(player);
                        break;

                    case ServerMsgType.MSG_WINNER:
                        BetPeriodOver();
                        SetMoneyText(player);
                        break;

                    // Cards revealed at showdown come from the message itself, not from the player
                    // object.
                    case ServerMsgType.MSG_SHOW_CARDS:
                        SetCards(msg.Cards);
                        break;

                    case ServerMsgType.MSG_MUCK:
                        SetCards(null);
                        break;

                    // When more community cards arrive or a player stands up, the win percentage
                    // is recalculated.
                    case ServerMsgType.MSG_HAND_GET_CARDS5:
                    case ServerMsgType.MSG_SETSTANDUP:
                        UpdateChanceToWin();
                        break;

                    case ServerMsgType.MSG_RUNITTWICE:
                        SetStatusRunItTwice();
                        break;

                    // The time bank length in seconds arrives in Value.
                    case ServerMsgType.MSG_TIMEBANK:
                        StartUsingTimebank((int)msg.Value);
                        break;

                    case ServerMsgType.MSG_ADDON:
                        SetMoneyText(player);
                        break;

                    case ServerMsgType.MSG_RELOADED:
                        SetMoneyText(player);
                        break;

                    case ServerMsgType.MSG_REBUY:
                        SetMoneyText(player);
                        break;

                    case ServerMsgType.MSG_TALK:
                        txtChat.Text = msg.Text;
                        gridChat.Visibility = Visibility.Visible;
                        // A background task waits three seconds and then hides the chat bubble
                        // through a dispatcher-aware helper.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            // Hide message chat after 3 sec
                            System.Threading.Thread.Sleep(3000);
                            Util.SetVisibleDispatch(gridChat, false);
                        });
                        break;
                }
            }
            else
            {
                // Update chanceToWin in case of Rabbit hunting occurs
                switch (msg.Type)
                {
                    // Community cards can still come after this seat's player is out of the hand,
                    // so the message area is cleared and the percentage refreshed; Value 1 also
                    // hides the cards.
                    case ServerMsgType.MSG_HAND_GET_CARDS5:
                        this.HideMessage();
                        if (msg.Value == 1)
                        {
                            // Set card to hide in case of customer already reloaded
                            this.SetCards(null);
                        }
                        this.UpdateChanceToWin();
                        break;

                    case ServerMsgType.MSG_POT_DISTRIBUTION:
                        HideMessage();
                        break;

                    // Another player's turn or a winner announcement ends any timer bar still
                    // shown on this seat.
                    case ServerMsgType.MSG_YOURTURN:
                    case ServerMsgType.MSG_WINNER:
                        BetPeriodOver();
                        break;
                }
            }
        }

        /// <summary>
        /// Estimates the occupant's winning chance from their cards and the board. The opponent
        /// count includes every occupied seat that has not folded, this player included. For
        /// example, six seated players with two folds gives nbPlayers = 4. Returns 0 when the seat
        /// is empty.
        /// </summary>
        private double CalculateChanceToWin()
        {
            var player = _currentPlayer;
            if (player == null) return 0;
            var h = new Hand(_context.Variant, _context.IsHiLo);
            h.PlayerCards = player.Cards;
            h.PublicCards = _context.Info.PublicCards;
            int nbPlayers = this._context.Info.Players.Count(pl => pl != null && !pl.HasFold);

            return h.ChanceToWin(nbPlayers, 0.2);
        }

        /// <summary>
        /// Tints the name in a light peach color while the player has chosen to run it twice, and
        /// resets it to white otherwise.
        /// </summary>
        private void SetStatusRunItTwice()
        {
            if (_currentPlayer.RunItTwice)
            {
                // To identify who is running it twice
                lblName.Foreground = new SolidColorBrush(Color.FromRgb(255, 230, 200));
            }
            else
            {
                lblName.Foreground = new SolidColorBrush(Colors.White);
            }
        }

        #endregion



        #region Timebank functions

        /// <summary>
        /// Starts the time bank display: the sound plays only on the local user's own seat when not
        /// muted, the message and bar show the seconds, and the end time is stored. For example,
        /// nbSecond 30 shows the time bank text with 30 and keeps looping the sound for 30 s.
        /// </summary>
        private void StartUsingTimebank(int nbSecond)
        {
            if (!SettingsUser.Current.Mute && _currentPlayer.Id == OBROZO.Current.MyId)
            {
                _mpTimeBank.Position = TimeSpan.Zero;
                _mpTimeBank.Play();
            }
            if (!HandLogger.EnableHandLogging)
            {
                SetMessage(Dic.Get("TableTimebank") + " " + nbSecond.ToString());
                ShowTimerBar(nbSecond);
            }
            _dateTimeBankOver = DateTime.Now.AddSeconds(nbSecond);
        }

        /// <summary>
        /// Loops the time bank sound while the time bank is still running for the local user.
        /// BetPeriodOver stops playback, and Stop does not raise MediaEnded, so the loop ends there
        /// too.
        /// </summary>
        private void MpTimeBankMediaEnded(object sender, EventArgs e)
        {
            if (!SettingsUser.Current.Mute && _currentPlayer != null && _currentPlayer.Id == OBROZO.Current.MyId && _dateTimeBankOver > DateTime.Now)
            {
                // Play timebank sound as long as timebank is active
                _mpTimeBank.Position = TimeSpan.Zero;
                _mpTimeBank.Play();
            }
        }

        #endregion



        #region Player indicators

        /// <summary>
        /// Ends every turn indicator: the time bank sound, both timer storyboards, the pending
        /// hurry-up sound and the two timer shapes.
        /// </summary>
        private void BetPeriodOver()
        {
            _mpTimeBank.Stop();

            _sbHollow?.Stop();
            _sbBar?.Stop();
            _timerPlaySoundAtYourTurn?.Stop();
            divActive.Visibility = Visibility.Collapsed;
            divBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Replaces the cash label with an action message. Unless keepUntilEndOfHand is set, the
        /// one-shot timer brings the cash label back. The timer interval is set only when the timer
        /// is first created, so later nbSecondKeep values do not change it.
        /// </summary>
        private void SetMessage(string msg, Boolean keepUntilEndOfHand = false, int nbSecondKeep = 3)
        {
            if (!HandLogger.EnableHandLogging)
            {
                lblMessage.Text = msg;
                lblMessage.Visibility = Visibility.Visible;
                lblCash.Visibility = Visibility.Collapsed;
            }

            if (!keepUntilEndOfHand)
            {
                // Set back cash text after n seconds
                if (_timerSetBackCashText == null)
                {
                    _timerSetBackCashText = new Timer(nbSecondKeep * 1000);
                    _timerSetBackCashText.AutoReset = false;
                    _timerSetBackCashText.Elapsed += _timerSetBackCashText_Elapsed;
                }
                // Restarting the one-shot timer pushes the deadline back, so a new message gets
                // its full display time.
                _timerSetBackCashText.Start();
            }
        }

        /// <summary>
        /// Brings the cash label back, except for a non-tournament player who is sitting out,
        /// disconnected or at the cashier, whose status message stays. An empty seat at a
        /// non-tournament table also keeps its message.
        /// </summary>
        private void HideMessage()
        {
            if (Context.IsTournament || ((_currentPlayer != null) && (_currentPlayer.Status != PlayerStatus.OUT_LAG && _currentPlayer.Status != PlayerStatus.DISCONNECTED && _currentPlayer.Status != PlayerStatus.OUT_FREE)))
            {
                Util.SetVisible(lblMessage, false);
                Util.SetVisible(lblCash, true);
            }

        }

        /// <summary>
        /// The timer fires on a thread-pool thread, so the label change is queued on the
        /// dispatcher.
        /// </summary>
        void _timerSetBackCashText_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(HideMessage));
        }

        /// <summary>
        /// Shows the turn timer for the table's time to play. On the local user's own seat it also
        /// arms the hurry-up sound at half that time. For example, TimeToPlay 20 gives an interval
        /// of 20 × 500 = 10000 ms, so the sound plays after 10 s.
        /// </summary>
        private void SetCurrentPlayerTurn()
        {
            ShowTimerBar(Context.TimeToPlay);
            if (_idCurrentPlayer == OBROZO.Current.MyId)
            {
                if (_timerPlaySoundAtYourTurn == null)
                {
                    _timerPlaySoundAtYourTurn = new Timer();
                    _timerPlaySoundAtYourTurn.AutoReset = false;
                    _timerPlaySoundAtYourTurn.Elapsed += timer_Elapsed;
                }
                _timerPlaySoundAtYourTurn.Interval = Context.TimeToPlay * 500;  // Time x 0.5 sec
                _timerPlaySoundAtYourTurn.Start();   // Starts timer only when it is your turn
            }
        }

        /// <summary>
        /// Builds two storyboards of nbSeconds length. One fades the background gradient stops from
        /// green to red; the other recolors the bar green, yellow, red and shrinks its Width from
        /// the pedestal's current width to 0. For example, with 15 s and a 95 px pedestal the bar
        /// loses about 6.3 px per second. Both run at low frame rates to keep redraws cheap.
        /// </summary>
        private void ShowTimerBar(int nbSeconds)
        {
            if (!HandLogger.EnableHandLogging)
            {
                divActive.Visibility = Visibility.Visible;
                divBar.Visibility = Visibility.Visible;
            }

            Duration _nbSecondsDuration = new Duration(TimeSpan.FromSeconds(nbSeconds));

            _sbHollow = new Storyboard();
            Timeline.SetDesiredFrameRate(_sbHollow, 2);
            _sbHollow.Duration = _nbSecondsDuration;

            var col = new ColorAnimationUsingKeyFrames();
            col.Duration = _nbSecondsDuration;
            col.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(64, 206, 2), KeyTime.FromPercent(0)));
            col.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(216, 24, 24), KeyTime.FromPercent(1.0)));
            Storyboard.SetTargetProperty(col, new PropertyPath("(Shape.Fill).(GradientBrush.GradientStops)[0].(GradientStop.Color)"));
            _sbHollow.Children.Add(col);

            var col2 = new ColorAnimationUsingKeyFrames();
            Timeline.SetDesiredFrameRate(col2, 10);
            col2.Duration = _nbSecondsDuration;
            col2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(5, 63, 0), KeyTime.FromPercent(0)));
            col2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(70, 60, 0), KeyTime.FromPercent(0.5)));
            col2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(82, 1, 0), KeyTime.FromPercent(1.0)));
            Storyboard.SetTargetProperty(col2, new PropertyPath("(Shape.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)"));
            _sbHollow.Children.Add(col2);
            // The hollow storyboard targets divActive; its property paths expect a Shape filled
            // with a gradient brush that has at least two stops.
            _sbHollow.Begin(divActive);

            // The real moving timerbar
            _sbBar = new Storyboard();
            Timeline.SetDesiredFrameRate(_sbBar, 2);
            _sbBar.Duration = _nbSecondsDuration;

            col = new ColorAnimationUsingKeyFrames();
            col.Duration = _nbSecondsDuration;
            col.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(0, 255, 0), KeyTime.FromPercent(0)));
            col.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 255, 0), KeyTime.FromPercent(0.5)));
            col.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 0, 0), KeyTime.FromPercent(1.0)));
            Storyboard.SetTargetProperty(col, new PropertyPath("(Shape.Fill).Color"));
            _sbBar.Children.Add(col);

            // The starting width is measured now, so the pedestal must already be laid out or the
            // bar starts at zero width.
            var width = new DoubleAnimation(gridPedastal.ActualWidth, 0, _sbBar.Duration);
            Storyboard.SetTargetProperty(width, new PropertyPath("Width"));
            _sbBar.Children.Add(width);

            _sbBar.Begin(divBar);
        }

        #endregion



        #region Sound functions

        /// <summary>
        /// Runs on a timer thread: plays the hurry-up sound and queues activation of the window
        /// that hosts this seat so the user notices their turn.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            SoundPlay.Play(SoundName.TimeRunning, true, this);
            this.Dispatcher.BeginInvoke((Action)(() => Util.ActivateWindow(Window.GetWindow(this))));
        }

        #endregion



        #region Money management

        public long Amount
        {
            get => (long)GetValue(AmountProperty);
            set => SetValue(AmountProperty, value);
        }

        /// <summary>
        /// Refreshes the stack label from player.Money, using the table's currency.
        /// </summary>
        private void SetMoneyText(CyneNorServer.Player player)
        {
            if (player == null) return;

            string s = Formatting.FormatNumberWithUnit(player.Money, Context.CurrencyPlay, FormatingMode.DEFAULT);
            // A non-empty formatted amount removes any action message, within HideMessage's status
            // rules.
            if (!string.IsNullOrEmpty(s)) HideMessage();

            // A zero-length animation sets Amount straight away; the label is then set again with
            // the same formatted text.
            SetAmountWithAnimation(player.Money, TimeSpan.Zero);
            lblCash.Content = s;
        }

        /// <summary>
        /// Public entry point that counts the stack toward the new amount over one second.
        /// </summary>
        public void SetAmountWithAnimation(Int64 amount)
        {
            SetAmountWithAnimation(amount, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Animates Amount from its current value to the target amount. Hand logging mode forces
        /// the duration to zero so the value jumps.
        /// </summary>
        private void SetAmountWithAnimation(Int64 amount, TimeSpan time)
        {
            var stor = new Storyboard();
            Storyboard.SetTargetProperty(stor, new PropertyPath(AmountProperty));
            if (HandLogger.EnableHandLogging) time = TimeSpan.Zero;
            var anim = new Int64Animation(amount, new Duration(time));
            stor.Children.Add(anim);
            stor.Begin(this);
        }

        /// <summary>
        /// Runs on every change of Amount, including each animation frame, so the label counts up
        /// or down during the animation. It reads the owning seat's Context, which must be set.
        /// </summary>
        private static void OnAmountChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = (Int64)e.NewValue;
            var myUc = d as ucPlayer;

            myUc.lblCash.Content = Formatting.FormatNumberWithUnit(v, myUc.Context.CurrencyPlay, FormatingMode.DEFAULT);
        }

        #endregion



        #region Player status

        /// <summary>
        /// Maps the occupant's status to a message and avatar opacity. The foreground is reset
        /// first so the red used for a disconnect does not carry over to later messages. Other
        /// statuses leave the message unchanged.
        /// </summary>
        private void PlayerStatusChanged()
        {
            lblMessage.Foreground = Application.Current.Resources["RealMetalBrush"] as Brush;
            switch (_currentPlayer.Status)
            {
                case PlayerStatus.SITDOWN:
                    SetMessage(Dic.Get("StatusSitDown"));
                    SetAvatarEffect(DefaultOpacity);
                    break;

                case PlayerStatus.OUT_FREE:
                    SetMessage(Dic.Get("StatusCashier"));
                    SetAvatarEffect(DefaultOpacity);
                    break;

                case PlayerStatus.OUT_LAG:
                    SetMessage(Dic.Get("StatusSitout"));
                    SetAvatarEffect(SitoutOpacity);
                    break;

                case PlayerStatus.DISCONNECTED:
                    lblMessage.Foreground = Application.Current.Resources["RedTextBrush"] as Brush;
                    SetMessage(Dic.Get("StatusDisconnected"));
                    SetAvatarEffect(DisconnectOpacity);
                    break;
            }
        }

        private void SetAvatarEffect(double opacity)
        {
            this.imgAvatar.Opacity = opacity;
        }

        #endregion



        #region Purchase tools

        /// <summary>
        /// Controls the take-seat button: tournaments and replays never change it, and disabled
        /// seats always hide it. Otherwise it shows only on an empty seat. When the viewer is
        /// already seated (display false), an empty seat shows the fixed text "Empty Seat" and
        /// cannot be clicked. The winner area is shown only when display is false.
        /// </summary>
        public void ShowTakeSeatButton(bool display)
        {
            if (Context.IsTournament || Context.IsReplay) return;
            if (Context.IsSeatDisable(this.Position))
            {
                Util.SetVisible(cmdTakeSeat, false);
                return;
            }

            if (display)
            {
                cmdTakeSeat.IsHitTestVisible = true;
                // The fixed text replaces the TextBlock, so the translated caption is rebuilt when
                // the button becomes clickable again.
                if (!(cmdTakeSeat.Content is TextBlock)) Translate();
                Util.SetVisible(cmdTakeSeat, _currentPlayer == null);
            }
            else
            {
                Util.SetVisible(cmdTakeSeat, _currentPlayer == null);
                cmdTakeSeat.IsHitTestVisible = false;
                cmdTakeSeat.Content = "Empty Seat";
            }

            Util.SetVisible(WinnerGrid, !display);
        }

        /// <summary>
        /// Assigns or clears the occupant and refreshes every part of the seat: visibility, avatar,
        /// name, stack, opacity by status, cards, turn timer, pro badge, run-it-twice tint and
        /// note. Passing the same player again after the first call returns immediately.
        /// </summary>
        public void SetPlayer(CyneNorServer.Player p, bool isBounty = false)
        {
            if (p != null && p == this._currentPlayer)
            {
                if (_init) return;
            }
            _init = true;

            // The note is reloaded only when the occupant actually changes, or when either side of
            // the change is an empty seat.
            bool loadNote = (_currentPlayer == null || p == null || _currentPlayer.Id != p.Id);
            _currentPlayer = p;

            // The bounty badge is shown only for bounty tables with a positive bounty; this method
            // never hides it.
            if (isBounty)
            {
                if (_currentPlayer?.Bounty > 0)
                {
                    borderBounty.Visibility = Visibility.Visible;
                    borderBounty.DataContext = _currentPlayer;
                }
            }

            if (p == null)
            {
                gContent.Visibility = Visibility.Collapsed;
                // Clearing the id to 0 stops all per-player message handling for this seat.
                _idCurrentPlayer = 0;
                imgAvatar.ImageUrl = null;
            }
            else
            {
                _idCurrentPlayer = p.Id;
                gContent.Visibility = Visibility.Visible;
                cmdTakeSeat.Visibility = Visibility.Collapsed;
                imgAvatar.ImageUrl = ResourceManager.GetAvatarUrl(p);
                lblName.Text = p.Name;
                lblCash.Content = Formatting.FormatNumberWithUnit(p.Money, Context.CurrencyPlay, FormatingMode.NONE);

                if (p.Status == CyneNorServer.PlayerStatus.DISCONNECTED)
                {
                    SetAvatarEffect(DisconnectOpacity);
                }
                else if (p.Status == CyneNorServer.PlayerStatus.OUT_LAG || p.Status == CyneNorServer.PlayerStatus.OUT_FREE)
                {
                    SetAvatarEffect(SitoutOpacity);
                    // Outside tournaments, a player who is away shows no stack.
                    if (!Context.IsTournament) lblCash.Content = null;
                }
                else if (p.HasFold)
                {
                    // A folded player's cards are hidden unless it is still their turn.
                    if (p.Id != this.Context.Info.CurrentPlayerTurn)
                        SetCards(null);
                }
                else
                {
                    SetCards(p.Cards);
                }

                // A player joining while it is already their turn gets the timer bar right away.
                if (Context.Info.CurrentPlayerTurn == p.Id)
                {
                    SetCurrentPlayerTurn();
                }

                if (p.Mark == 1)
                {
                    if (!HandLogger.EnableHandLogging)
                        imgProPlayer.Visibility = Visibility.Visible;
                }
                else
                {
                    imgProPlayer.Visibility = Visibility.Collapsed;
                }

                SetStatusRunItTwice();
                this.UpdateLayout();
            }

            // The note loads after _idCurrentPlayer is updated, because SetNote looks it up by
            // that id.
            if (loadNote) SetNote();
        }

        /// <summary>
        /// Shows the given cards in the slots used by the variant; null hides them. All seven slots
        /// are cleared first so that no card from another variant or layout is left behind.
        /// </summary>
        private void SetCards(IList<Card> cards)
        {
            if (cards == null)
            {
                imgCard0.SetCard(null);
                imgCard1.SetCard(null);
                imgCard2.SetCard(null);
                imgCard3.SetCard(null);
                imgCard4.SetCard(null);
                imgCard5.SetCard(null);
                imgCard6.SetCard(null);
            }

            // Only the first NbCards slots are filled, through the variant mapping in GetucCard.
            for (int index = 0; index < _context.NbCards; index++)
            {
                this.GetucCard(index).SetCard(cards, index);
            }

            UpdateChanceToWin();
        }

        /// <summary>
        /// Appends the win percentage to the name only when the player's first card is face up and
        /// the game is not private. For example, 0.347 is shown as about 35%, depending on culture.
        /// Otherwise the plain name is shown.
        /// </summary>
        private void UpdateChanceToWin()
        {
            if (_currentPlayer != null && Context.Info.Status != GameStatus.PRIVATE && _currentPlayer.Cards != null && _currentPlayer.Cards.Count > 0 && !_currentPlayer.Cards[0].IsHidden)
            {
                var player = _currentPlayer;
                // The estimate runs on a background task and returns through the dispatcher.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    double chanceToWin = CalculateChanceToWin();
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The result is dropped if another player has taken the seat meanwhile.
                        if (_currentPlayer != player) return;
                        lblName.Text = string.Format("{0} {1:P0}", player.Name, chanceToWin);
                    }));
                });
            }
            else
            {
                lblName.Text = string.Format("{0}", _currentPlayer?.Name);
            }
        }

        /// <summary>
        /// Refuses to take a seat when the local user's money is below big blind × TakeSeatMin; for
        /// example, a BB of 2 and a TakeSeatMin of 50 need 100. When Context.Me is null the lifted
        /// comparison is false, so the request is sent.
        /// </summary>
        private void cmdTakeSeat_Click(object sender, RoutedEventArgs e)
        {
            // If TakeSeatMin != -1, than this is a CashGame
            if (Context.Me?.Money < Context.SummaryRing.BB * Context.SummaryRing.TakeSeatMin)
            {
                WPFMessageBox.Show(Window.GetWindow(this), Dic.Get("ReloadNotEnoughCredit"), Dic.Get("TableTakeSeat"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The seat's screen position is converted back to a server rank before the seat
            // request is sent.
            OBROZO.Current.TakeSeat(Context.Id, Context.GetRankFromPosition(this.Position, true));
        }
        #endregion



        #region Card management

        /// <summary>
        /// Highlights the winning cards in each active slot and, unless hand logging is on, fades
        /// the winner area in over 2 s and back out over another 2 s.
        /// </summary>
        internal void SetWinningCards(List<Card> winningCards)
        {
            for (int i = 0; i < this._context.NbCards; i++)
            {
                GetucCard(i).SetWinningCards(winningCards);
            }

            if (!HandLogger.EnableHandLogging)
            {
                Storyboard story = new Storyboard();
                Timeline.SetDesiredFrameRate(story, 10);
                Storyboard.SetTarget(story, WinnerGrid);
                Storyboard.SetTargetProperty(story, new PropertyPath("(Opacity)"));

                DoubleAnimation animation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(2)));
                animation.AutoReverse = true;
                animation.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseOut };
                story.Children.Add(animation);

                story.Begin();
            }
        }

        /// <summary>
        /// Called after a card animation for this seat ends, to draw the player's real card in that
        /// slot.
        /// </summary>
        internal void ReportAnimationComplete(int cardIndex)
        {
            if (_currentPlayer == null) return;

            GetucCard(cardIndex).SetCard(_currentPlayer.Cards, cardIndex);
        }

        /// <summary>
        /// Maps a logical card index to a slot control. Omaha uses slots 2 to 5, five-card uses 2
        /// to 6 and seven-card uses 0 to 6; any larger index falls back to the last slot. Other
        /// variants use two centred slots, 2 and 3 in racetrack layout or 3 and 4 otherwise.
        /// </summary>
        private ucCard GetucCard(int index)
        {
            switch (_context.Variant)
            {
                case VariantType.OMAHAPL:
                case VariantType.OMAHAHILO:
                    switch (index)
                    {
                        case 0: return imgCard2;
                        case 1: return imgCard3;
                        case 2: return imgCard4;
                        default: return imgCard5;
                    }

                case VariantType.FIVECARDS:
                    switch (index)
                    {
                        case 0: return imgCard2;
                        case 1: return imgCard3;
                        case 2: return imgCard4;
                        case 3: return imgCard5;
                        default: return imgCard6;
                    }

                case VariantType.SEVENCARDS:
                    switch (index)
                    {
                        case 0: return imgCard0;
                        case 1: return imgCard1;
                        case 2: return imgCard2;
                        case 3: return imgCard3;
                        case 4: return imgCard4;
                        case 5: return imgCard5;
                        default: return imgCard6;
                    }
            }
            if (RaceTrack)
            {
                if (index == 0) return imgCard2;
                return imgCard3;
            }
            else
            {
                if (index == 0) return imgCard3;
                return imgCard4;
            }
        }
        #endregion



        #region User note

        /// <summary>
        /// Opens the note editor over the seat and focuses the text box.
        /// </summary>
        private void menuNote_Click(object sender, RoutedEventArgs e)
        {
            canvasNote.Visibility = Visibility.Visible;
            txtNote.Focus();
        }

        /// <summary>
        /// Toggles the preferred seat for tables of this size: it clears an existing preference, or
        /// else stores this seat's rank, and saves the settings either way.
        /// </summary>
        private void menuPreferedSeat_Click(object sender, RoutedEventArgs e)
        {
            if (SettingsUser.Current.GetPreferedSeat(this.Context.NbSeats).HasValue)
            {
                SettingsUser.Current.ClearPreferedSeat(this.Context.NbSeats);
            }
            else
            {
                var rank = Context.GetRankFromPosition(this.Position, false);
                SettingsUser.Current.SetPreferedSeat(this.Context.NbSeats, rank);
            }
            SettingsUser.Current.Save();
        }

        private void cmdCloseNote_Click(object sender, RoutedEventArgs e)
        {
            SaveAndClose();
        }

        /// <summary>
        /// Loads the note for the current occupant into the editor, the stats tooltip and the note
        /// badge, or clears all three when no note exists. It does nothing when local settings are
        /// unavailable.
        /// </summary>
        private void SetNote()
        {
            if (OBROZO.Current.LocalSettings == null) return;
            string txtPosition = null;

            var notes = OBROZO.Current.LocalSettings.Notes;
            if (notes.ContainsKey(_idCurrentPlayer))
            {
                txtNote.Text = notes[_idCurrentPlayer];
                if (!string.IsNullOrWhiteSpace(txtPosition))
                {
                    gridStats.ToolTip = txtPosition + Environment.NewLine + txtNote.Text;
                }
                else
                {
                    gridStats.ToolTip = txtNote.Text;
                }

                imgHasNote.ToolTip = txtNote.Text;
                imgHasNote.ContextMenu = gridStats.ContextMenu;
                imgHasNote.Visibility = Visibility.Visible;
            }
            else
            {
                txtNote.Clear();
                gridStats.ToolTip = string.IsNullOrWhiteSpace(txtPosition) ? null : txtPosition;
                imgHasNote.ToolTip = null;
                imgHasNote.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Saves the trimmed note under the occupant's id. A blank note removes the entry, and an
        /// empty seat saves nothing. The display is then refreshed and the editor closed.
        /// </summary>
        private void SaveAndClose()
        {
            if (_idCurrentPlayer != 0)
            {
                var notes = OBROZO.Current.LocalSettings.Notes;
                var note = this.txtNote.Text.Trim();

                if (string.IsNullOrWhiteSpace(note))
                {
                    if (notes.ContainsKey(_idCurrentPlayer)) notes.Remove(_idCurrentPlayer);
                }
                else
                {
                    if (notes.ContainsKey(_idCurrentPlayer))
                        notes[_idCurrentPlayer] = note;
                    else
                        notes.Add(_idCurrentPlayer, note);
                }
                OBROZO.Current.LocalSettings.Save();
            }

            SetNote();
            canvasNote.Visibility = Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Stops the hurry-up timer and detaches from table messages so an unloaded seat no longer
        /// reacts to them.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _timerPlaySoundAtYourTurn?.Stop();
            if (_context != null) _context.OnTableMsg -= _Context_OnTableMsgDispatcher;
            _closed = true;
        }

        /// <summary>
        /// Sets the preferred-seat menu text to remove or set, depending on whether a preference
        /// exists for this table size.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (SettingsUser.Current.GetPreferedSeat(this.Context.NbSeats).HasValue)
            {
                menuSetPreferedSeat.Header = Dic.Get("TableRemoveAsPreferedSeat");
            }
            else
            {
                menuSetPreferedSeat.Header = Dic.Get("TableSetAsPreferedSeat");
            }
        }
    }
}
