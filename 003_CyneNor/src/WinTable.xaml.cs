/*
 * Sets up one table window and connects it to app-wide messaging. The constructor subscribes to
 * Prism event-aggregator events and to events on OBROZO.Current and SettingsUser.Current, binds
 * the window to itself, localizes its labels and adjusts the table buttons. Assigning Table runs
 * Init for the new table. Picking a different hand in the history list after one is already
 * selected starts a replay of that hand. The two tip commands send a ClientMsg through
 * OBROZO.Current with the current price, and each stays disabled while its price is zero.
 */
using CommonServiceLocator;
using CustomChromeLibrary;
using Microsoft.Web.WebView2.Core;
using CyneNor.Common;
using CyneNor.Converters;
using CyneNor.Events;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using CyneNor.Services;
using CyneNor.uc;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using ArcSegment = System.Windows.Media.ArcSegment;
using Brush = System.Windows.Media.Brush;
using BrushConverter = System.Windows.Media.BrushConverter;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ContextMenuService = System.Windows.Controls.ContextMenuService;
using Control = System.Windows.Controls.Control;
using DesignerProperties = System.ComponentModel.DesignerProperties;
using Image = System.Windows.Controls.Image;
using ImageSource = System.Windows.Media.ImageSource;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using LinearGradientBrush = System.Windows.Media.LinearGradientBrush;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using PathFigure = System.Windows.Media.PathFigure;
using Point = System.Windows.Point;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Size = System.Windows.Size;
using Vector = System.Windows.Vector;
using SystemColors = System.Drawing.SystemColors;
using System.Windows.Threading;
using System.Windows.Interop;
using DataFormats = System.Windows.DataFormats;
using System.Windows.Forms;
using static System.Windows.Forms.LinkLabel;
using System.Runtime.InteropServices.ComTypes;


namespace CyneNor
{
    /// <summary>
    /// Main PG Client instance that handles a table (cards, players, chat etc...)
    /// </summary>
    public partial class WinTable : CustomChromeWindow, IWinTable 
    {
        #region constructor

        /// <summary>
        /// The order of steps matters: named elements exist only after InitializeComponent, user
        /// settings are prepared before SettingsUser.Current is used, and handlers are attached
        /// before Util.CheckIsCasinoGameRunning.
        /// </summary>
        public WinTable()
        {
            InitializeComponent();

            // Runs before the SettingsUserSaving handler is attached to SettingsUser.Current
            // below.
            Util.InitSettingsUser();

            // The aggregator is resolved from the service locator and kept in _ea, so each new
            // window adds its own set of subscriptions.
            _ea = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _ea.GetEvent<BountyPlayerSelectedEvent>().Subscribe(OnBountyPlayerSelected);
            _ea.GetEvent<ShowHudForPlayerEvent>().Subscribe(OnShowHudForPlayer);
            _ea.GetEvent<ShowPlayerNoteEvent>().Subscribe(OnShowPlayerNote);
            _ea.GetEvent<IsCasinoGameRunningEvent>().Subscribe(OnCasinoGameRunningChanged);

            // Handlers go onto the shared SettingsUser.Current and OBROZO.Current instances, so
            // every open table window receives each of these events.
            SettingsUser.Current.SettingsUserSaving += Current_SettingUserSaving;
            OBROZO.Current.OnSettingChanged += Current_OnSettingChanged;
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            OBROZO.Current.OnReconnecting += Current_OnReconnecting;
            OBROZO.Current.OnConnected += Current_OnConnected;
            OBROZO.Current.OnTableReconnected += Current_OnTableReconnected;

            // Called after the IsCasinoGameRunningEvent subscription above, so if this check
            // publishes that event, OnCasinoGameRunningChanged already receives it.
            Util.CheckIsCasinoGameRunning();

            // Bindings resolve against this window's own properties, such as Table, DealerImage
            // and the tip prices.
            DataContext = this;
            // _isBinding is readonly, so it can only be assigned here in the constructor; it is
            // true while Translate and ModifyTableButtons run and false afterwards.
            _isBinding = true;

            // Keeps the grid width as loaded from XAML, before any later change to it.
            this._tableGridOriginalWidth = this.tableGrid.Width;

            txtVersion.Text = Assembly.GetEntryAssembly().GetName().Version.ToString(4);

            // Skipped in design mode so the designer never calls Dic.Get.
            if (!DesignerProperties.GetIsInDesignMode(this))
                Translate();

            ModifyTableButtons();

            _isBinding = false;

            // The strip-dealer image follows the program setting, and the rock image starts
            // hidden.
            Util.SetVisible(imgStripDealer, SettingsProgram.IsTip2StripAvailable);
            Util.SetVisible(imgRock, false);
            ((MoneyConverter)Resources["MoneyConverter"]).Currency = SettingsProgram.ChipCurrencyDisplayAs;


            // With hand logging on, the background image is removed, the grid turns black and the
            // table image is dimmed to 20% opacity.
            if (HandLogger.EnableHandLogging)
            {
                MainGrid.Background = Brushes.Black;
                imgBackground.Visibility = Visibility.Collapsed;
                imgTable.Opacity = 0.2;
            }
        }

        #endregion

        /// <summary>
        /// Reassigning the same table reference returns early, so Init does not run twice.
        /// PropertyChanged fires before Init, so bindings already see the new table while it is
        /// being set up.
        /// </summary>
        public Table Table
        {
            get { return _table; }
            set
            {
                if (_table == value)
                    return;

                _table = value;
                OnPropertyChanged(nameof(Table));

                Init(_table);
            }
        }

        System.Windows.FlowDirection _symbolFlowDirection;
        /// <summary>
        /// Raises PropertyChanged only when the direction actually changes.
        /// </summary>
        public System.Windows.FlowDirection SymbolFlowDirection
        {
            get { return _symbolFlowDirection; }
            set
            {
                if (_symbolFlowDirection == value)
                    return;

                _symbolFlowDirection = value;
                OnPropertyChanged(nameof(SymbolFlowDirection));
            }
        }

        /// <summary>
        /// Null when the main window does not implement IWinLobby.
        /// </summary>
        public IWinLobby WinLobby => Application.Current.MainWindow as IWinLobby;


        #region HandReplayer

        public long CurrentHandNumber { get; set; } = 0;
        public long PreviousHandNumber { get; set; } = 0;

        public ObservableCollection<HandPlayed> Hands { get; set; }

        HandPlayed _selectedHand;
        /// <summary>
        /// A replay starts only when both the old and the new selection are non-null. Choosing the
        /// first hand (old value null) or clearing the selection does not start one. ViewReplay is
        /// called before the field changes, and the list then scrolls the chosen item into view.
        /// </summary>
        public HandPlayed SelectedHand
        {
            get { return _selectedHand; }
            set
            {
                if (_selectedHand != value)
                {
                    if (value != null && _selectedHand != null) // there is a null when first selecting an elem 
                    {
                        HandReplayer.ViewReplay(value.HandNumber, this);
                    }

                    _selectedHand = value;
                    OnPropertyChanged(nameof(SelectedHand));
                    this.listBoxHandHistory.ScrollIntoView(_selectedHand);
                }
            }
        }

        #endregion

        /// <summary>
        /// Reads Table directly, so Table must be set before this is used.
        /// </summary>
        public bool IsRaceTrack
        {
            get { return Table.IsRaceTrack; }
        }

        BitmapImage _dealerImage = null;
        public BitmapImage DealerImage
        {
            get { return _dealerImage; }
            set
            {
                if (_dealerImage == value)
                    return;

                _dealerImage = value;
                OnPropertyChanged(nameof(DealerImage));
            }
        }

        /// <summary>
        /// A price of zero makes the matching command unavailable. The display strings are
        /// formatted with the current table's currency, so Table must be set before they are read.
        /// </summary>
        long _tipToStripPrice = 0;
        public string TipToStripPrice => Formatting.FormatNumberWithUnit(this._tipToStripPrice, this.Table.Currency);
        long _tipToReplacePrice = 0;
        public string TipToReplacePrice => Formatting.FormatNumberWithUnit(this._tipToReplacePrice, this.Table.Currency);

        int _potResultCounter = 0;
        long _rabbitHuntingPrice = 0;
        int _rabbitHuntingFreeCounter = 0;
        /// <summary>
        /// Starts as chips until another currency is assigned.
        /// </summary>
        Currency _rabbitHuntingChargeCurrency = Currency.Chip;

        VariantType2? _mixTableVariant = null;

        private MixTableDetailsViewModel _mixTableDetailsViewModel;

        public MixTableDetailsViewModel MixTableDetailsViewModel
        {
            get { return _mixTableDetailsViewModel; }
            set
            {
                if (_mixTableDetailsViewModel == value)
                    return;

                _mixTableDetailsViewModel = value;
                OnPropertyChanged(nameof(MixTableDetailsViewModel));
            }
        }

        #region CONSTANTS

        private const double PotLeft = 330;
        /// <summary>
        /// Unlike its neighbours, this is not const, so the top position of the pots can change at
        /// run time.
        /// </summary>
        private double _potTop = 260;
        private const int DistanceBetweenPots = 100;

        #endregion

        #region PUBLIC

        List<int> availableIndexes;
        /// <summary>
        /// The two lists are indexed in parallel, one point per seat for each card.
        /// </summary>
        readonly List<Point> _cardsDestinationFirstCard = new List<Point>();
        readonly List<Point> _cardsDestinationSecondCard = new List<Point>();
        readonly List<System.Windows.Controls.Image> _foldedCardOnTable = new List<System.Windows.Controls.Image>();
        /// <summary>
        /// Null until call-time statuses have been assigned.
        /// </summary>
        List<PlayerCallTime> _callTimeStatuses = null;
        readonly List<ucPlayer> _playersUi = new List<ucPlayer>();
        readonly List<ucAmount> _bidsUi = new List<ucAmount> { };
        readonly List<Image> _dealerUi = new List<Image> { };
        readonly List<Image> _rockUi = new List<Image> { };
        readonly List<ucAmount> _potsUi = new List<ucAmount> { };
        bool _positionSavedRT = false;
        bool _positionSavedOval = false;
        List<double[]> playersPlacement;
        List<double[]> bidsPlacement;
        List<double[]> dealersPlacement;
        List<double[]> rocksPlacement;
        List<double[]> playersPlacementOval;
        double _tableGridOriginalWidth;
        #endregion

        #region PRIVATE

        readonly bool _isBinding = true;
        int _playerIndex;
        int _secondsToBuyChips;

        double _aspectRatio;
        bool _mRestoreIfMove;

        /// <summary>
        /// Nullable, so it can hold a third "not decided" state next to true and false.
        /// </summary>
        bool? _adjustingHeight;

        bool _isClose;
        bool _forceClose; // when user click close from taskbar, we must forcefully close the window

        /// <summary>
        /// These two flags track whether closing was confirmed and whether the confirmation box is
        /// currently open.
        /// </summary>
        private bool _closeConfirmed = false;
        private bool _isClosingMessageBoxShown = false;

        int _chatCounter;
        int _bulletCount = 0;
        /// <summary>
        /// Null means no seat was requested when the table loaded.
        /// </summary>
        int? _preferedSeatAtLoading = null;
        bool _templateRacetrackAtLoading = false;

        private bool _updatingTimeBankToggle = false;

        TableHudStatistic _tableHudStatistic;

        /// <summary>
        /// Looked up once from application resources when the window is constructed. The as-cast
        /// yields null if the resource is missing or is not a Storyboard.
        /// </summary>
        System.Windows.Media.Animation.Storyboard _blinkAnimation = Application.Current.Resources["BlinkAnimation"] as System.Windows.Media.Animation.Storyboard;
        System.Windows.Media.Animation.Storyboard _blinkAnimationShort = Application.Current.Resources["BlinkAnimationShort"] as System.Windows.Media.Animation.Storyboard;

        /// <summary>
        /// Both conditions must hold. If the program setting is true and the user value is null,
        /// the default is true, so strength is shown. If the program setting is false, strength
        /// stays hidden whatever the user chose.
        /// </summary>
        bool _isHsVisible = SettingsProgram.ShowHandStrenght && SettingsUser.Current.ShowHandStrength.GetValueOrDefault(SettingsProgram.ShowHandStrenght);

        bool _isWinnerByFold = false;
        bool _rebuyOnNextHand = false;
        bool _replaceCardsInitialized = false;
        Table _table;
        long _amountWonThisRound;
        // Replay
        uc.ucGamePause _ucPause;
        private HandReplayData _replayData;
        private int _replayerIterator = 0;
        private DispatcherTimer _timerReplayer = null;
        private EventHandler _timerReplayerHandler = null;

        /// <summary>
        /// Created once on first access. Its can-execute check reads _tipToStripPrice, so the
        /// button follows that price.
        /// </summary>
        RelayCommand _tipToStripCommand;
        public ICommand TipToStripCommand
        {
            get
            {
                return _tipToStripCommand ?? (_tipToStripCommand = new RelayCommand(param => TipToStripCommandExecute(), param => CanTipToStripCommandExecute()));
            }
        }

        /// <summary>
        /// Sends a TipUpgrade request with the table id and the current strip price as its value.
        /// </summary>
        private void TipToStripCommandExecute()
        {
            OBROZO.Current.Send(new ClientMsg()
            {
                Type = ClientMsgType.TipUpgrade,
                IdTable = Table.Id,
                Value = _tipToStripPrice,
            });
        }

        /// <summary>
        /// Disabled only while the price is zero; any other value, including a negative one,
        /// enables the command.
        /// </summary>
        private bool CanTipToStripCommandExecute()
        {
            if (_tipToStripPrice == 0)
                return false;

            return true;
        }


        /// <summary>
        /// Built the same way as TipToStripCommand, but driven by _tipToReplacePrice.
        /// </summary>
        RelayCommand _tipToReplaceCommand;

        public ICommand TipToReplaceCommand
        {
            get
            {
                return _tipToReplaceCommand ?? (_tipToReplaceCommand = new RelayCommand(param => TipToReplaceCommandExecute(), param => CanTipToReplaceCommandExecute()));
            }
        }

        /// <summary>
        /// Sends a TipChange request. It reads _table directly, which is the same object the Table
        /// property returns.
        /// </summary>
        private void TipToReplaceCommandExecute()
        {
            OBROZO.Current.Send(new ClientMsg()
            {
                Type = ClientMsgType.TipChange,
                IdTable = _table.Id,
                Value = _tipToReplacePrice,
            });
        }

        private bool CanTipToReplaceCommandExecute()
        {
            if (_tipToReplacePrice == 0)
                return false;

            return true;
        }

        HwndSource _hwndSource;
        IEventAggregator _ea;

        #endregion
        #region Translation

        /// <summary>
        /// Fills in labels and tooltips from Dic keys. Some entries combine two keys, such as the
        /// last-hand tooltip with the replay hint in parentheses, and the waiting label gets a
        /// trailing colon.
        /// </summary>
        private void Translate()
        {
            lblHandNumber.ToolTip = Dic.Get("TableThisHand");
            btnPreviousHand.ToolTip = Dic.Get("TableLastHand") + " (" + Dic.Get("TableClickForReplay") + ")";
            txtPrevHand2.Content = Dic.Get("PreviousHand");
            txtPreviousHandID.Text = Dic.Get("PreviousHandID");
            txtCurrentHandID.Text = Dic.Get("CurrentHandID");

            lblWaiting.Text = Dic.Get("TableWaitingInfo") + ":";
            miTourInfo.Header = Dic.Get("TournamentInfo");
            cmdOptions.ToolTip = Dic.Get("TableOptions");
            cmdTournamentLobby.ToolTip = Dic.Get("GlobalTournament") + " " + Dic.Get("GlobalLobby");
            cmdCasino.ToolTip = Dic.Get("GoToCasino");

            headerDealer.ToolTip = Dic.Get("TableDealer");
            headerChat.ToolTip = Dic.Get("TableChat");
            headerEmoText.ToolTip = Dic.Get("TableEmoText");
            headerEmoImage.ToolTip = Dic.Get("TableEmoImage");
            headerReplayer.ToolTip = Dic.Get("TabHandHistoryReplayer");
            headerTournament.ToolTip = Dic.Get("GlobalTournament");
            headerPlayerStats.ToolTip = Dic.Get("TabPlayerStats");

            cmdPayBB.Content = Dic.Get("TablePostBB");
            lblPostBB.Text = Dic.Get("TablePostBBInfo");

            cmdWait.Content = Dic.Get("TableWaitingJoinAction");
            cmdWaitStop.Content = Dic.Get("TableWaitingLeaveAction");

            btnExpandChat.ToolTip = Dic.Get("GlobalExpand");
            btnCollapseChat.ToolTip = Dic.Get("GlobalCollapse");

            cmdImBack.Content = Dic.Get("ButtonIMBack");
            cbSitOutNextHand.Content = Dic.Get("TableSitOutNextHand");
            cbSitOutNextBB.Content = Dic.Get("TableSitoutNextBB");
            cbSetStraddle.Content = Dic.Get("BiddingStraddle");
            cbMakeDeal.Content = Dic.Get("TournamentMakeDeal");

            cmdRebuy.ToolTip = Dic.Get("GlobalRebuy");
            cmdReload.ToolTip = Dic.Get("ButtonReload");
            cmdLobby.ToolTip = Dic.Get("TableGoToLobby");
            cmdTileTables.ToolTip = Dic.Get("TablesTile");
            cmdLeaveSeat.ToolTip = Dic.Get("ButtonLeaveSeat");
            cmdLeaveTable.ToolTip = Dic.Get("ButtonLeaveTable");

            // HandReplayer

            txtReplayHand.Text = Dic.Get("ReplayHand");
            tbHand.Text = Dic.Get("ButtonReplayHand");
            btnPrevReplay.ToolTip = Dic.Get("ReplayerPrevReplay");
            btnRestart.ToolTip = Dic.Get("ReplayerRestart");
            btnPlay.ToolTip = Dic.Get("ReplayerPlay");
            btnPause.ToolTip = Dic.Get("ReplayerPause");
            btnNextAction.ToolTip = Dic.Get("ReplayerNext");
            btnNextReplay.ToolTip = Dic.Get("ReplayerNextReplay");
            btnTip2Strip.Content = Dic.Get("Tip2Strip");
            lblNoSpellZone.Text = Dic.Get("GlobalNoSpellZone");

            txtBattleshipsBoard.Text = Dic.Get("BattleshipsBoard");
        }


        #endregion
    }
}
