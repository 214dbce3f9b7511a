/*
 * Runs the main lobby window. The constructor builds one currency toggle per configured currency,
 * subscribes to the OBROZO client's events and binds the two grids to the client's live summary
 * collections. Each filter control writes one field and calls RefreshTables, which puts all fields
 * into a single TableFilters request. Replies arrive through Client_OnCustomMessage and
 * Current_OnServerMsg, which post most UI work to the Dispatcher to update grids, balances, detail
 * panels and popups. Table and tournament windows are found again by their Tag id, so each opens
 * only once. _init holds back refresh requests until Window_Loaded has set the default filters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using CyneNor.Server;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Interop;
using System.Resources;
using System.Windows.Input;
using CyneNor.Server.Models;
using CyneNor.Common;
using CyneNor.Models;
using System.Windows.Documents;
using CyneNor.Behaviors;
using System.Windows.Navigation;
using System.Windows.Markup;
namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WinLobbyUI.xaml
    /// </summary>
    public partial class WinLobbyUI : Window, INotifyPropertyChanged, IWinLobby
    {
        /// <summary>
        /// Created at ApplicationIdle priority, so ticks run on the UI thread only when it is
        /// otherwise idle. Window_Loaded sets the 1-second interval and starts it; each tick
        /// advances every visible tournament summary and updates the clock label.
        /// </summary>
        private readonly DispatcherTimer _timerRefresh = new DispatcherTimer(DispatcherPriority.ApplicationIdle);

        /// <summary>
        /// The list is replaced as a whole when a HandHistory custom message arrives, never
        /// changed in place. The auto-property does not notify, so that handler raises
        /// PropertyChanged itself to make the Replay menu's ItemsControl rebind.
        /// </summary>
        public ObservableCollection<HandPlayed> MostRecentHands { get; set; }
        /// <summary>
        /// Stays false through InitializeComponent and the default-setting at the start of
        /// Window_Loaded. RefreshTables and the Public/Private handlers return early while it is
        /// false, so the many Checked and SelectionChanged events fired during setup do not each
        /// send a table request.
        /// </summary>
        bool _init;
        /// <summary>
        /// Only the Minute component is compared in the tick, so the clock label changes once per
        /// minute rather than every second.
        /// </summary>
        DateTime _dateLastTimeDisplay = DateTime.MinValue;
        /// <summary>
        /// One-shot System.Threading.Timer whose callback runs on a pool thread, so HideMessage
        /// posts its UI changes to the Dispatcher. SetBanners replaces it each time it runs.
        /// </summary>
        Timer _timerDelayHideMessage;
        /// <summary>
        /// Fires SendPing on a pool thread, first at once and then every 60000 ms; it is disposed
        /// in Window_Closed.
        /// </summary>
        Timer _pingPong;

        ICommand _tileTablesCommand;
        ICommand _viewReplayCommand;

        /// <summary>
        /// Recent Pong messages, each holding its send tick (Value2) and receive tick (Value3).
        /// PingPong appends the newest sample, takes the minimum over the whole list and then trims
        /// the list back to at most four entries.
        /// </summary>
        LinkedList<ServerMsg> _pingPongs = new LinkedList<ServerMsg>();

        /// <summary>
        /// Static, so the count is shared by every WinLobbyUI instance. It is raised only in
        /// CreateTableUi and lowered only in tableWindow_Closed, so table windows opened any other
        /// way are not counted.
        /// </summary>
        static int _nbTableOpen;
        /// <summary>
        /// Raises PropertyChanged only on a real change, so assigning the same value again does not
        /// notify.
        /// </summary>
        public int NbTableOpen
        {
            get { return _nbTableOpen; }
            set
            {
                if (_nbTableOpen != value)
                {
                    _nbTableOpen = value;
                    this.OnPropertyChanged("NbTableOpen");
                }
            }
        }

        public ICommand TileTablesCommand
        {
            get
            {
                // Built on first access and cached in the field, so every binding sees the same
                // command instance. Its can-execute delegate enables the Tile tables button only
                // while CanTileTablesCommandExecute returns true.
                return _tileTablesCommand ?? (_tileTablesCommand = new Common.RelayCommand(param =>
                {
                    this.TileTablesCommandExecute();
                }, param =>
                {
                    return this.CanTileTablesCommandExecute();
                }));
            }
        }

        private void TileTablesCommandExecute()
        {
            TileTables();
        }

        private bool CanTileTablesCommandExecute()
        {
            // Tiling needs at least two counted windows: with 1 open table this returns false,
            // with 2 it returns true. This also keeps TileTables from dividing by zero, since 0
            // tables would give 0 columns there.
            if (NbTableOpen > 1)
                return true;
            return false;
        }

        public ICommand ViewReplayCommand
        {
            get
            {
                // Has no can-execute delegate, so the recent-hand buttons are always enabled. The
                // parameter is each hand's HandNumber, bound as CommandParameter in the menu template.
                return _viewReplayCommand ?? (_viewReplayCommand = new Common.RelayCommand(param =>
                {
                    this.ViewReplayCommandExecute(param);
                }));
            }
        }

        private void ViewReplayCommandExecute(object param)
        {
            // The bound HandNumber arrives boxed as a long. After this the flow is the same as
            // buttonReplay_Click.
            HandReplayer.ViewReplay((long)param);
            CloseReplayerMenuAndAcitvateReplayerWindow();
        }

        /// <summary>
        /// The filter fields hold the lobby's current choices. Each UI handler writes one field and
        /// then calls RefreshTables, which is the only place that turns them into a server request.
        /// _money also decides which balances and gifts the right-hand panel shows.
        /// </summary>
        Currency _money = Currency.PlayMoney;
        TableType _type = TableType.Ring;
        VariantType2? _variant;
        bool _hideFullTable;
        bool _hideEmptyTable;
        bool _showPrivate;
        StakeType _stakeSelection;
        LimitType _limitSelection;
        SpeedType _speedSelection;
        int _seatsSelection;

        /// <summary>
        /// Set from the ring grid's selection; null whenever that grid has no selected row.
        /// </summary>
        TableSummary _tableSelected;
        /// <summary>
        /// Holds the Summary object taken from the client's Tournament, not necessarily the grid's
        /// own row object. While it is set for a tournament without a password,
        /// TournamentSelected_PropertyChanged is hooked to it; RemoveTournamentDetailsHooks must
        /// run before the field is replaced, or the old object keeps redrawing the details.
        /// </summary>
        TournamentSummary _tournamentSelected;

        /// <summary>
        /// Points to the most recently constructed lobby; assigned first thing in the constructor.
        /// </summary>
        public static WinLobbyUI Current;

        /// <summary>
        /// Title of the popup last shown. SetPopup reopens the popup only when the configured title
        /// differs, so a settings refresh with the same title does not bring back a popup the user
        /// has closed.
        /// </summary>
        string _lastPopupText;

        /// <summary>
        /// Order matters here. InitializeComponent must run before any named control is touched.
        /// Setting DataContext to the window lets the XAML bindings to TileTablesCommand,
        /// ViewReplayCommand and MostRecentHands resolve against this class. The client events are
        /// hooked before the initial summary request at the end, so its reply can reach the
        /// handlers.
        /// </summary>
        public WinLobbyUI()
        {
            Current = this;

            InitializeComponent();
            DataContext = this;

            // These defaults equal what index 0 ("All") of each combo box produces. Window_Loaded
            // later selects index 0 again, which sets the same values through the handlers.
            _stakeSelection = StakeType.Undefined;
            _limitSelection = LimitType.Undefined;
            _speedSelection = SpeedType.Undefined;
            _seatsSelection = 0; // No selection by default

            _type = TableType.Ring;
            _variant = null;

            // One toggle-styled radio per configured currency, all in one group. Tag keeps the
            // Currency value, which radMoney_Checked and Translate read back.
            foreach (var item in SettingsLocal.Current.Currencies)
            {
                var radio = new RadioButton();
                radio.Content = item.FormatCurrency();
                radio.GroupName = "groupMoneyType";
                // The handler is attached before 527 checks the first radio, so that line already
                // runs radMoney_Checked. Its RefreshTables returns because _init is still false,
                // but CurrencyChanged still fills the balance labels.
                radio.Checked += radMoney_Checked;
                radio.Style = FindResource(typeof(ToggleButton)) as Style;
                radio.Tag = item;
                panelCurrencies.Children.Add(radio);
            }

            // Requires at least one configured currency; with an empty list, Children[0] throws.
            var first = panelCurrencies.Children[0] as RadioButton;
            first.IsChecked = true;
            // _money is also assigned directly here, so it holds the first currency even if
            // radMoney_Checked declined to change it.
            _money = (Currency)first.Tag;

            // Runs only at run time; in the XAML designer the labels keep their XAML text.
            if (!DesignerProperties.GetIsInDesignMode(this))
                Translate();

            // Bolds the language item whose Tag equals the auto-detected code, ignoring case, and
            // stops at the first match. If no Tag matches, no item is bolded.
            string lang = Dic.LangAutoDetect;
            foreach (MenuItem item in menuLanguage.Items)
            {
                if (lang.Equals(item.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    item.FontWeight = FontWeights.Bold;
                    break;
                }
            }

            // Both banner browsers start hidden; SetBanners in Window_Loaded shows each one whose
            // URL is set.
            add1.Visibility = System.Windows.Visibility.Collapsed;
            add2.Visibility = System.Windows.Visibility.Collapsed;

            // The change-password entry is always hidden. Withdrawal and Deposit are shown only
            // when at least one gateway of that kind is configured.
            Util.SetVisible(menuAccountChangePassword, false);
            Util.SetVisible(menuWithdrawal, SettingsProgram.WithdrawalGateways.Any());
            Util.SetVisible(menuDeposit, SettingsProgram.DepositGateways.Any());

            if (menuDeposit.Visibility == Visibility.Collapsed && menuWithdrawal.Visibility == Visibility.Collapsed)
                menuCashier.Header = menuTransfer.Header;

            // All four handlers are attached for the window's life. Window_Closing detaches only
            // OnDisconnect.
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            OBROZO.Current.OnCustomMessage += Client_OnCustomMessage;
            OBROZO.Current.OnSettingChanged += Current_OnSettingChanged;
            OBROZO.Current.OnDisconnect += Current_OnDisconnect;

            // The override applies to every Timeline in the process, not only this window. WPF
            // accepts such a metadata override only once per type, so it must not run a second
            // time in the same process.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(
                typeof(Timeline),
                new FrameworkPropertyMetadata { DefaultValue = 40 });

            // The sort is applied to the grid's view, so rows added later to the client's
            // collection are placed by player count too. Binding directly to the client's live
            // collections means a refresh needs no rebinding.
            gridTables.Items.SortDescriptions.Add(new SortDescription("PlayerCount", ListSortDirection.Descending));
            gridTables.ItemsSource = OBROZO.Current.RingTablesSummaries;

            gridTournaments.Items.SortDescriptions.Add(new SortDescription("DateStarting", ListSortDirection.Ascending));
            gridTournaments.ItemsSource = OBROZO.Current.TournamentsSummaries;

            // Startup request for the table summary listing; its reply is handled in
            // Client_OnCustomMessage.
            OBROZO.Current.Send(new ClientMsg() { Type = ClientMsgType.GetTables, Value = 1 });
        }

        /// <summary>
        /// Runs after the window is shown. It sets the default filters with _init still false, then
        /// enables refreshing and sends exactly one table request. After that it fills the title,
        /// avatar, balance, gifts and banners, and starts both timers.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SoundPlay.Init();

            // Those values cannot be selected by translation
            cbStake.SelectedIndex = 0;
            cbLimit.SelectedIndex = 0;
            cbSpeed.SelectedIndex = 0;
            cbNumberOfSeats.SelectedIndex = 0;
            // Checking the ring radio runs radTypeRing_Checked, which lays out the ring columns
            // and seat choices. The RefreshTables call inside it returns early because _init is
            // not yet set.
            radTypeRing.IsChecked = true;

            // Set only after every default is in place, so the single RefreshTables call below
            // carries the complete filter set.
            _init = true;
            RefreshTables();

            Title = string.Format("{0} - {1} - {2}", Dic.Get("GlobalLobby"), string.Format(Dic.Get("LobbyLoggedAs"), OBROZO.Current.Profile.Username), Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
            SetAvatar();
            RefreshPlayerBalance();

            BindGifts();

            // Asks the server for the custom messages; replies come back through
            // Client_OnCustomMessage.
            OBROZO.Current.Send(new ClientMsg() { Type = ClientMsgType.SubscribeLiveLobby });
            SetBanners();

            // Window_Loaded is the only place the tick handler is attached and the timer started.
            _timerRefresh.Interval = TimeSpan.FromSeconds(1);
            _timerRefresh.Tick += _timerRefresh_Tick;
            _timerRefresh.Start();

            // Due time 0 sends the first ping at once; after that SendPing runs every 60000 ms on
            // a pool thread.
            _pingPong = new Timer(SendPing, null, 0, 60000);
        }

        /// <summary>
        /// Shows the announcement popup only when its title is not blank and its expiration has not
        /// passed; otherwise the popup is collapsed. A missing banner URL, or a title equal to the
        /// last one shown, leaves the popup as it is. For example, after the user closes the popup,
        /// a settings change that keeps the same title leaves it closed, while a new title reopens
        /// it.
        /// </summary>
        void SetPopup()
        {
            if (string.IsNullOrWhiteSpace(SettingsLocal.Current.PopupTitle) || SettingsLocal.Current.PopupExpiration < DateTime.UtcNow)
            {
                canvasPopup.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            if (!string.IsNullOrWhiteSpace(SettingsLocal.Current.PopupBannerUrl) && _lastPopupText != SettingsLocal.Current.PopupTitle)
            {
                txtPopupTitle.Text = SettingsLocal.Current.PopupTitle;
                txtPopupDescription.Text = SettingsLocal.Current.PopupDescription;
                SetBanner(popupBrowser, SettingsLocal.Current.PopupBannerUrl);

                // A tournament id of 0 hides the Open button. Any other id is stored boxed in Tag,
                // and cmdPopupOpenLobby_Click unboxes it as an int.
                if (SettingsLocal.Current.PopupIdTournament == 0)
                {
                    cmdPopupOpenLobby.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    cmdPopupOpenLobby.Tag = SettingsLocal.Current.PopupIdTournament;
                    cmdPopupOpenLobby.Visibility = System.Windows.Visibility.Visible;
                }

                canvasPopup.Visibility = System.Windows.Visibility.Visible;
                _lastPopupText= SettingsLocal.Current.PopupTitle;
            }
        }

        /// <summary>
        /// Rewrites every translatable label from Dic. The constructor calls it and so does the
        /// language menu. It runs on the UI thread and replaces the title set in Window_Loaded.
        /// </summary>
        void Translate()
        {
            Title = Dic.Get("GlobalLobby") + " - WellaLix";
            menuLobby.Header = Dic.Get("GlobalLobby");
            menuLogout.Header = Dic.Get("LobbyLogout");
            menuExit.Header = Dic.Get("LobbyExit");
            menuAccount.Header = Dic.Get("LobbyAccount");
            menuUpdateAccount.Header = Dic.Get("LobbyUpdateAccount") + "...";
            menuAccountChangePassword.Header = Dic.Get("LobbyChangePassword") + "...";
            menuCashier.Header = Dic.Get("LobbyCashier");
            menuWithdrawal.Header = Dic.Get("LobbyWithdrawal") + "...";
            menuWithdrawal.ToolTip = Dic.Get("LobbyWithdrawalTT");
            menuDeposit.Header = Dic.Get("LobbyDeposit") + "...";
            menuDeposit.ToolTip = Dic.Get("LobbyDepositTT");
            menuLanguage.Header = Dic.Get("LobbyLanguage");

            menuHelp.Header = Dic.Get("LobbyHelp");
            // A chained assignment gives the Replay button and the Replay menu header the same
            // text.
            buttonReplay.Content = menuReplay.Header = Dic.Get("ButtonReplayHand");
            gbRecentHands.Header = Dic.Get("MostRecentHands") + ":";
            menuLiveSupport.Header = Dic.Get("LobbyLiveSupport") + "...";
            menuTransfer.Header = Dic.Get("CashierTransfer");

            // The Cashier menu always takes the Transfer label here, whichever cashier entries are
            // visible.
            menuCashier.Header = menuTransfer.Header;

            radTypeRing.Content = Dic.Get("LobbyRingGame");
            radTypeSitnGo.Content = Dic.Get("GlobalSitNGo");
            radTypeTournament.Content = Dic.Get("GlobalTournament");

            groupCurrency.Header = Dic.Get("LobbyCurrency");

            groupStakes.Header = Dic.Get("LobbyStakes");
            // The chained assignment gives all five "All" entries the same translated text.
            chkVariantAll.Content = itemStakeAll.Content = itemLimitAll.Content = itemSpeedAll.Content = itemSeatsAll.Content = Dic.Get("LobbyFilterAll");

            chkHoldEm.Content = VariantTypeUtil.TypeToString(VariantType2.TexasHoldem);
            chkOmaha.Content = VariantTypeUtil.TypeToString(VariantType2.Omaha);
            chkOmaha5.Content = VariantTypeUtil.TypeToString(VariantType2.Omaha5);
            chkSevenCardStud.Content = VariantTypeUtil.TypeToString(VariantType2.SevenStud);
            chkMixTable.Content = VariantTypeUtil.TypeToString(VariantType2.MixTable);

            itemStakeHigh.Content = Dic.Get("LobbyStakesHigh");
            itemStakeMedium.Content = Dic.Get("LobbyStakesMedium");
            itemStakeLow.Content = Dic.Get("LobbyStakesLow");
            itemStakeMicro.Content = Dic.Get("LobbyStakesMicro");

            groupType.Header = Dic.Get("LobbyType");
            groupPrivateTables.Header = Dic.Get("LobbyTableOptions");
            chkPrivate.Content = Dic.Get("LobbyPrivate");
            chkPublic.Content = Dic.Get("LobbyPublic");

            groupSpeed.Header = Dic.Get("GlobalSpeed");
            // Puts plain strings in place of the ComboBoxItem objects at indexes 1 and 2.
            // Replacing the selected item clears the selection, so menuLanguage_Click saves
            // cbSpeed.SelectedIndex before calling Translate and restores it afterward.
            cbSpeed.Items[1] = Dic.Get("GlobalSpeedNormal");
            cbSpeed.Items[2] = Dic.Get("GlobalSpeedFast");

            groupNumberOfSeats.Header = Dic.Get("LobbySeats");

            lblMoneyAvailableTitle.Text = Dic.Get("GlobalAvailable");
            lblMoneyOnTableTitle.Text = Dic.Get("LobbyOnTable");
            // The points row and the bonus header get the same text here. RefreshPlayerBalance
            // later overwrites lblPointsTitle with the formatted points title.
            lblBonusText.Text = lblPointsTitle.Text = Dic.Get("LobbyBonus");
            lblBonusText.ToolTip = lblPointsTitle.ToolTip = Dic.Get("LobbyBonusTT");

            lblTokensText.Text = Dic.Get("LobbyToken");
            lblTokensText.ToolTip = Dic.Get("LobbyTokenTT");

            lblStatPlayerOnline.Text = Dic.Get("LobbyPlayerOnline");
            colPlayerName.Header = Dic.Get("LobbyPlayerName");
            colCredit.Header = Dic.Get("LobbyCredit");
            colNameRing.Header = colNameTournament.Header = Dic.Get("GlobalName");
            colPlayersRing.Header = colPlayers.Header = Dic.Get("GlobalPlayer");
            colWaiting.Header = Dic.Get("LobbyWait");
            colAvgPot.Header = Dic.Get("LobbyAveragePot");
            colStakeAmt.Header = Dic.Get("LobbyStakeAmount");
            colPlayerFlop.Header = Dic.Get("LobbyPlayerPerFlop");
            colHandPerHour.Header = Dic.Get("LobbyHandPerHours");
            colEntryFee.Header = Dic.Get("GlobalEntryFee");
            colPayout.Header = Dic.Get("GlobalPayout");
            chkHideFull.Content = Dic.Get("LobbyHideFull");
            chkHideEmpty.Content = Dic.Get("LobbyHideEmpty");
            cmdMTTOpenLobby.Content = Dic.Get("LobbyOpenLobby");
            cmdMTTRegister.Content = Dic.Get("LobbyRegister");
            cmdPopupOpenLobby.Content = Dic.Get("LobbyPopupButton");

            // The resource key is "Currency" plus the enum name; for example, Currency.PlayMoney
            // looks up "CurrencyPlayMoney". The currency radios are relabeled from their Tag
            // values, so their order does not change.
            lblCurrency.Text = Dic.Get("Currency" + _money);
            foreach (RadioButton radio in panelCurrencies.Children)
            {
                radio.Content = ((Currency)radio.Tag).FormatCurrency();
            }
        }

        /// <summary>
        /// A blank URL hides the browser and stops. A URL ending in .jpg or .png, in any letter
        /// case, is passed as the img query of the AutoBanner page under UrlResources; for example,
        /// "promo.png" becomes UrlResources + "/AutoBanner?img=promo.png". Any other URL is opened
        /// as given.
        /// </summary>
        static void SetBanner(WebBrowser browser, string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                browser.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                browser.Visibility = Visibility.Visible;

                if (url.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase)
                 || url.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase))
                    url = SettingsLocal.Current.UrlResources + "/AutoBanner?img=" + url;
            }

            // The task only posts Navigate back to the browser's own dispatcher, so the navigation
            // itself still runs on the UI thread. The empty catch covers posting the call;
            // anything Navigate throws is raised later on the dispatcher, outside this try.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    browser.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        browser.Navigate(url);
                    }), null);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// The side browser add2 takes the Banner1 setting and the top browser add1 takes Banner2.
        /// The welcome text types out at 70 ms per character; for example, 40 characters give a
        /// 2800 ms animation, and the hide delay is ((int)2.8 + 2) * 1000 = 4000 ms. A period of -1
        /// makes the timer fire only once. Welcome must not be null, since its Length is read.
        /// </summary>
        void SetBanners()
        {
            SetBanner(add2, SettingsLocal.Current.Banner1);
            SetBanner(add1, SettingsLocal.Current.Banner2);

            txtMessage.Visibility = Visibility.Visible;

            var anim = TimeSpan.FromMilliseconds(SettingsLocal.Current.Welcome.Length * 70);
            AnimationUtil.TypewriteTextblock(SettingsLocal.Current.Welcome, txtMessage, anim);
            int delayMilliseconds = ((int)anim.TotalSeconds + 2) * 1000;

            if (_timerDelayHideMessage != null)
                _timerDelayHideMessage.Dispose();
            _timerDelayHideMessage = new Timer((obj) => { HideMessage(); }, null, delayMilliseconds, -1);

            SetPopup();
        }

        /// <summary>
        /// The settings-change event is handled by posting SetBanners to the UI thread. This
        /// restarts the welcome animation and its hide timer and checks the popup again.
        /// </summary>
        void Current_OnSettingChanged()
        {
            this.Dispatcher.BeginInvoke(new Action(SetBanners), null);
        }

        private void SetAvatar()
        {
            // CachedImage loads the URL that ResourceManager builds from the profile's avatar
            // value.
            imgAvatar.ImageUrl = ResourceManager.GetAvatarUrl(OBROZO.Current.Profile.Avatar);
        }

        /// <summary>
        /// Posted at Render priority, so any thread may call it. All figures are read for the
        /// current _money. In the tooltip, {0} is the points, {2:N0} the exchange rate with digit
        /// grouping and {1:p1} their ratio as a percent. For example, 2500 points at a rate of
        /// 10000 give "2500 / 10,000 (25.0 %)", depending on culture. Because of 1.0 *, the
        /// division is done in double, so a rate of 0 gives Infinity or NaN and does not throw.
        /// </summary>
        void RefreshPlayerBalance()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                new Action(() =>
                {
                    long pointConversion = SettingsLocal.Current.SettingPointExchangeRatePoints;
                    lblMoneyAvailable.Text = OBROZO.Current.GetMoneyBalance(_money, AccountType.CashAvailable).FormatNumberWithUnit(_money, FormatingMode.DoNotDisplayFraction);
                    lblMoneyOnTables.Text = OBROZO.Current.GetMoneyBalance(_money, AccountType.CashOnTable).FormatNumberWithUnit(_money, FormatingMode.DoNotDisplayFraction);
                    lblPoints.Text = OBROZO.Current.GetMoneyBalance(_money, AccountType.PointsToUnlock).FormatNumberWithUnit(Currency.Points);
                    var points = OBROZO.Current.GetMoneyBalance(_money, AccountType.PointsToUnlock);
                    progressBarPoints.Value = points;
                    progressBarPoints.ToolTip = string.Format("{0} / {2:N0} ({1:p1})", points, 1.0 * points /pointConversion, pointConversion);
                    if (_money == Currency.PlayMoney)
                    {
                        lblPointsTitle.Text = string.Format(Dic.Get("GlobalPoints"), Dic.Get("GlobalPointsPlayMoney"));
                    }
                    else
                    {
                        lblPointsTitle.Text = string.Format(Dic.Get("GlobalPoints"), "thun");
                    }
                }));
        }

        void Current_OnDisconnect()
        {
        }

        /// <summary>
        /// Relabels the currency heading, then refreshes the balance and gift panels, which both
        /// post their work to the Dispatcher.
        /// </summary>
        void CurrencyChanged()
        {
            lblCurrency.Text = Dic.Get("Currency" + _money);
            RefreshPlayerBalance();
            BindGifts();
        }

        /// <summary>
        /// Shows only gifts that CanBeUnlocked. With none, the bonus box is collapsed and its
        /// previous lines stay hidden. Otherwise each gift becomes one "remaining / total" line,
        /// such as "150 / 500", with a LineBreak placed before every line except the first. The
        /// Where query is lazy and is enumerated twice, once by Any and once by the loop.
        /// </summary>
        void BindGifts()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                new Action(() =>
            {
                var gifts = OBROZO.Current.GetGifts(_money).Where(g => g.AmountRemaining > 0);
                if (!gifts.Any())
                {
                    gridBonuses.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    gridBonuses.Visibility = Visibility.Visible;
                }
                lblBonuses.Inlines.Clear();
                foreach (Gift gift in gifts)
                {
                    if (lblBonuses.Inlines.Count > 0)
                        lblBonuses.Inlines.Add(new LineBreak());
                    lblBonuses.Inlines.Add(string.Format("{0} / {1}", gift.AmountRemaining.FormatNumber(_money, false), gift.AmountTotal.FormatNumber(_money, false)));
                }
            }));
        }

        /// <summary>
        /// Choosing real money when the profile country is "US" only shows a warning. _money, the
        /// grid and the balances keep the previous currency, although the radio itself stays
        /// checked. Any other choice refreshes the tables first and then the currency panels.
        /// </summary>
        private void radMoney_Checked(object sender, RoutedEventArgs e)
        {
            var money = (Currency)(sender as RadioButton).Tag;

            if (money == SettingsLocal.Current.RealMoney && OBROZO.Current.Profile.Country == "US")
            {
                WPFMessageBox.Show(this, "Players from the United States cannot play with real money because of Goverment regulations.",
                    "Country Restriction", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                _money = money;
                RefreshTables();
                CurrencyChanged();
            }
        }

        /// <summary>
        /// XAML wires both Checked and Unchecked to this handler, so IsChecked.Value always
        /// reflects the new state.
        /// </summary>
        private void chkHideEmpty_Checked(object sender, RoutedEventArgs e)
        {
            _hideEmptyTable = chkHideEmpty.IsChecked.Value;
            RefreshTables();
        }

        /// <summary>
        /// In the tournament modes this box carries the hide-tournament label, but it still sets
        /// the same hide-full filter.
        /// </summary>
        private void chkHideFull_Checked(object sender, RoutedEventArgs e)
        {
            _hideFullTable = chkHideFull.IsChecked.Value;
            RefreshTables();
        }

        /// <summary>
        /// The variant handlers react only to Checked. The shared radio group keeps exactly one
        /// variant checked, so the field always matches the visible choice.
        /// </summary>
        private void chkVariantAll_Checked(object sender, RoutedEventArgs e)
        {
            _variant = null;
            RefreshTables();
        }

        private void chkHoldEm_Checked(object sender, RoutedEventArgs e)
        {
            _variant = VariantType2.TexasHoldem;
            RefreshTables();
        }

        private void chkOmaha_Checked(object sender, RoutedEventArgs e)
        {
            _variant = VariantType2.Omaha;
            RefreshTables();
        }
        private void chkOmaha5_Checked(object sender, RoutedEventArgs e)
        {
            _variant = VariantType2.Omaha5;
            RefreshTables();
        }
        private void chkSevenCardStud_Checked(object sender, RoutedEventArgs e)
        {
            _variant = VariantType2.SevenStud;
            RefreshTables();

        }
        private void chkMixTable_Checked(object sender, RoutedEventArgs e)
        {
            _variant = VariantType2.MixTable;
            RefreshTables();
        }

        /// <summary>
        /// The index follows the order of the ComboBoxItems: 1 High, 2 Medium, 3 Low, 4 Micro.
        /// Index 0, and -1 when nothing is selected, fall to AllStake.
        /// </summary>
        private void cbStake_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (cbStake.SelectedIndex)
            {
                case 1:
                    _stakeSelection = StakeType.High;
                    break;
                case 2:
                    _stakeSelection = StakeType.Med;
                    break;
                case 3:
                    _stakeSelection = StakeType.Low;
                    break;
                case 4:
                    _stakeSelection = StakeType.Micro;
                    break;
                default:
                    _stakeSelection = StakeType.Undefined;
                    break;
            }
            RefreshTables();
        }

        /// <summary>
        /// Indexes 1 to 3 follow the item order in the XAML; index 0 or no selection yields
        /// any limit.
        /// </summary>
        private void cbLimit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (cbLimit.SelectedIndex)
            {
                case 1:
                    _limitSelection = LimitType.NoLimit;
                    break;
                case 2:
                    _limitSelection = LimitType.PotLimit;
                    break;
                case 3:
                    _limitSelection = LimitType.FixedLimit;
                    break;
                default:
                    _limitSelection = LimitType.Undefined;
                    break;
            }
            RefreshTables();
        }

        /// <summary>
        /// The default leaves the speed out, so "All" asks for tables of any speed.
        /// </summary>
        private void cbSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (cbSpeed.SelectedIndex)
            {
                case 1:
                    _speedSelection = SpeedType.Normal;
                    break;
                case 2:
                    _speedSelection = SpeedType.Fast;
                    break;
                default:
                    _speedSelection = SpeedType.Undefined;
                    break;
            }
            RefreshTables();
        }

        /// <summary>
        /// Collapsing a ComboBoxItem does not change its index, so the ring mode's hidden seat
        /// items do not shift this index-to-value mapping.
        /// </summary>
        private void cbNumberOfSeats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (cbNumberOfSeats.SelectedIndex)
            {
                case 1:
                    _seatsSelection = 2;
                    break;
                case 2:
                    _seatsSelection = 3;
                    break;
                case 3:
                    _seatsSelection = 4;
                    break;
                case 4:
                    _seatsSelection = 5;
                    break;
                case 5:
                    _seatsSelection = 6;
                    break;
                case 6:
                    _seatsSelection = 7;
                    break;
                case 7:
                    _seatsSelection = 8;
                    break;
                case 8:
                    _seatsSelection = 9;
                    break;
                case 9:
                    _seatsSelection = 10;
                    break;
                default:
                    _seatsSelection = 0;
                    break;
            }
            RefreshTables();
        }

        /// <summary>
        /// The selection is cleared before the grid is shown. RefreshTables runs before the columns
        /// change and returns at once when disconnected. Only the 2-, 6-, 9- and 10-seat items are
        /// offered for ring games. The stored seat choice is not reset, so a choice made in another
        /// mode stays in effect.
        /// </summary>
        private void radTypeRing_Checked(object sender, RoutedEventArgs e)
        {
            _type = TableType.Ring;
            gridTables.SelectedItem = null;
            gridTables.Visibility = Visibility.Visible;
            gridTournaments.Visibility = Visibility.Collapsed;
            panelRingDetails.Visibility = Visibility.Visible;
            panelMTTDetail.Visibility = Visibility.Collapsed;
            RefreshTables();

            colAvgPot.Visibility = Visibility.Visible;
            colStakeAmt.Visibility = Visibility.Visible;
            colPlayerFlop.Visibility = Visibility.Visible;
            colHandPerHour.Visibility = Visibility.Visible;
            colEntryFee.Visibility = Visibility.Collapsed;
            colPayout.Visibility = Visibility.Collapsed;
            colSchedule.Visibility = Visibility.Collapsed;
            colScheduleDate.Visibility = Visibility.Collapsed;

            groupNumberOfSeats.Visibility = Visibility.Visible;
            itemSeats2.Visibility = Visibility.Visible;
            itemSeats3.Visibility = Visibility.Collapsed;
            itemSeats4.Visibility = Visibility.Collapsed;
            itemSeats5.Visibility = Visibility.Collapsed;
            itemSeats6.Visibility = Visibility.Visible;
            itemSeats7.Visibility = Visibility.Collapsed;
            itemSeats8.Visibility = Visibility.Collapsed;
            itemSeats9.Visibility = Visibility.Visible;
            itemSeats10.Visibility = Visibility.Visible;

            UpdateFilterLabel(false);
        }

        /// <summary>
        /// Sit &amp; Go shows payout but no schedule, and offers every seat count. panelMTTDetail
        /// is not shown here; it appears when DisplayTournamentDetails runs for a selected
        /// tournament.
        /// </summary>
        private void radTypeSitnGo_Checked(object sender, RoutedEventArgs e)
        {
            _type = TableType.SitnGo;
            gridTables.SelectedItem = null;
            gridTables.Visibility = Visibility.Collapsed;
            gridTournaments.Visibility = Visibility.Visible;
            panelRingDetails.Visibility = Visibility.Collapsed;
            RefreshTables();

            colAvgPot.Visibility = Visibility.Collapsed;
            colStakeAmt.Visibility = Visibility.Collapsed;
            colPlayerFlop.Visibility = Visibility.Collapsed;
            colHandPerHour.Visibility = Visibility.Collapsed;
            colEntryFee.Visibility = Visibility.Visible;
            colPayout.Visibility = Visibility.Visible;
            colSchedule.Visibility = Visibility.Collapsed;
            colScheduleDate.Visibility = Visibility.Collapsed;

            groupNumberOfSeats.Visibility = Visibility.Visible;
            itemSeats2.Visibility = Visibility.Visible;
            itemSeats3.Visibility = Visibility.Visible;
            itemSeats4.Visibility = Visibility.Visible;
            itemSeats5.Visibility = Visibility.Visible;
            itemSeats6.Visibility = Visibility.Visible;
            itemSeats7.Visibility = Visibility.Visible;
            itemSeats8.Visibility = Visibility.Visible;
            itemSeats9.Visibility = Visibility.Visible;
            itemSeats10.Visibility = Visibility.Visible;

            UpdateFilterLabel(true);
        }

        /// <summary>
        /// The Seats group is hidden for scheduled tournaments, but _seatsSelection keeps its last
        /// value and RefreshTables still sends it.
        /// </summary>
        private void radTypeTournament_Checked(object sender, RoutedEventArgs e)
        {
            _type = TableType.Tournament;
            gridTables.SelectedItem = null;
            gridTables.Visibility = Visibility.Collapsed;
            gridTournaments.Visibility = Visibility.Visible;
            panelRingDetails.Visibility = Visibility.Collapsed;
            RefreshTables();

            colAvgPot.Visibility = Visibility.Collapsed;
            colStakeAmt.Visibility = Visibility.Collapsed;
            colPlayerFlop.Visibility = Visibility.Collapsed;
            colHandPerHour.Visibility = Visibility.Collapsed;
            colEntryFee.Visibility = Visibility.Visible;
            colPayout.Visibility = Visibility.Collapsed;
            colSchedule.Visibility = Visibility.Visible;
            colScheduleDate.Visibility = Visibility.Visible;

            groupNumberOfSeats.Visibility = Visibility.Collapsed;

            UpdateFilterLabel(true);
        }

        /// <summary>
        /// The two toggle buttons act as a pair: checking one unchecks the other and sets
        /// _showPrivate. No Unchecked handler is wired, so clicking the checked button again can
        /// leave both unchecked while _showPrivate keeps its last value.
        /// </summary>
        private void chkPrivate_Checked(object sender, RoutedEventArgs e)
        {
            if (!_init) return;
            _showPrivate = true;
            chkPublic.IsChecked = false;
            RefreshTables();
        }

        private void chkPublic_Checked(object sender, RoutedEventArgs e)
        {
            if (!_init) return;
            _showPrivate = false;
            chkPrivate.IsChecked = false;
            RefreshTables();
        }

        /// <summary>
        /// In tournament modes the hide-full box is relabeled and the hide-empty box is hidden.
        /// _hideEmptyTable keeps its value and RefreshTables still sends it.
        /// </summary>
        void UpdateFilterLabel(bool tournament)
        {
            if (tournament)
            {
                chkHideFull.Content = Dic.Get("LobbyHideTournament");
                chkHideEmpty.Visibility = Visibility.Collapsed;
            }
            else
            {
                chkHideFull.Content = Dic.Get("LobbyHideFull");
                chkHideEmpty.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Enumerates the tournament grid's view items, so only rows passing the grid's current
        /// view are ticked.
        /// </summary>
        void _timerRefresh_Tick(object sender, EventArgs e)
        {
            foreach (TournamentSummary tourn in gridTournaments.Items)
            {
                tourn.Tick();
            }
            if (DateTime.Now.Minute != _dateLastTimeDisplay.Minute)
            {
                lblTime.Text = DateTime.Now.ToShortTimeString();
                _dateLastTimeDisplay = DateTime.Now;
            }
        }

        /// <summary>
        /// Does nothing while disconnected or before Window_Loaded sets _init. For example, with
        /// Hide full checked, Hold'em chosen, ring mode and default combos, the request asks for
        /// ring tables, hides full ones and lists Texas Hold'em as the only variant. The loading
        /// overlay stays up until a list-refresh custom message hides it.
        /// </summary>
        void RefreshTables()
        {
            if (!OBROZO.Current.IsConnected || !_init)
                return;

            var filters = new ClientMsg.TableFilters
            {
                TableType = _type,
                HideFull = _hideFullTable,
                HideEmpty = _hideEmptyTable,
                ShowPrivate = _showPrivate,
                // a filter left at "All" sends no list, and the server then keeps every table
                Variants = _variant == null ? null : new List<VariantType2> { _variant.Value },
                Stakes = _stakeSelection == StakeType.Undefined ? null : new List<StakeType> { _stakeSelection },
                Limits = _limitSelection == LimitType.Undefined ? null : new List<LimitType> { _limitSelection },
                Speeds = _speedSelection == SpeedType.Undefined ? null : new List<SpeedType> { _speedSelection },
                NbSeats = _seatsSelection == 0 ? null : new List<int> { _seatsSelection },
            };

            lblLoading.Visibility = Visibility.Visible;
            OBROZO.Current.RefreshTables(_money, filters);
        }

        #region Table Tiling

        /// <summary>
        /// Works out the row from the element that was clicked. A result of -1 means no row was
        /// found, and nothing opens.
        /// </summary>
        private void gridTables_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            int index = Util.GetSelectedIndexFromDoubleClick(grid, e.OriginalSource as DependencyObject);
            if (index != -1)
            {
                LoadTable(gridTables.Items[index] as TableSummary);
            }
        }

        private void gridTournament_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            int index = Util.GetSelectedIndexFromDoubleClick(grid, e.OriginalSource as DependencyObject);
            if (index != -1)
            {
                LoadTournament(gridTournaments.Items[index] as TournamentSummary);
            }
        }

        /// <summary>
        /// Takes either a summary or a bare table id, which is used for tournament tables. If a
        /// window for that id already exists it is brought forward instead. A password is asked
        /// only for a summary with HasPassword, and cancelling sends nothing. The client's cached
        /// Table is reused when it has one. The window is created before the join message is sent.
        /// </summary>
        public void LoadTable(TableSummary tableSelected, Tournament tournamentInfo = null, int idTable = 0)
        {
            if (tableSelected != null)
                idTable = tableSelected.Id;
            if (idTable == 0)
                return;
            
            var window = FindWindowTable(idTable);
            if (window != null)
            {
                Util.ActivateWindow(window);
                return;
            }

            string password = null;
            if (tableSelected != null && tableSelected.HasPassword)
            {
                WinPassword wp = new WinPassword();
                wp.IdTable = tableSelected.Id;
                if (!wp.ShowDialog().Value)
                    return;
                password = wp.txtPassword.Password;
            }

            Table table = OBROZO.Current.GetTable(idTable);
            if (table == null)
            {
                // Without a summary the table belongs to a tournament, so it is joined through
                // tournamentInfo; that argument may be null when called with only an id.
                table = tableSelected == null ? OBROZO.Current.JoinTableInTournament(idTable, tournamentInfo) : OBROZO.Current.JoinTable(tableSelected);
            }
            CreateTableUi(table);
            OBROZO.Current.Send(ClientMsg.JoinTable(idTable, password));
        }

        /// <summary>
        /// Tag stores the table id boxed as an int; FindWindowTable matches it by comparing string
        /// forms. The Closed handler keeps NbTableOpen in step with these windows.
        /// </summary>
        private void CreateTableUi(Table t)
        {
            WinTable tableWindow = new WinTable();
            tableWindow.Table = t;
            tableWindow.Tag = t.Id;
            tableWindow.Closed += tableWindow_Closed;
            tableWindow.Show();
            Util.ActivateWindow(tableWindow);
            NbTableOpen++;
        }

        void tableWindow_Closed(object sender, EventArgs e)
        {
            NbTableOpen--;
        }
        

        /// <summary>
        /// Arranges table windows in a near-square grid. For 5 tables, columns = ceil(sqrt 5) = 3
        /// and rows = ceil(5/3) = 2, so a 1920×1040 maximized area gives 640×520 cells. Each window
        /// keeps its aspect ratio and is scaled by its larger size-to-cell ratio. An 800×600 window
        /// has ratios 1.154 in height and 1.25 in width, so it becomes 640×480.
        /// </summary>
        private void TileTables()
        {
            int tableAcross = (int)Math.Ceiling(Math.Sqrt(NbTableOpen));
            int tableDown = (int)Math.Ceiling((double)NbTableOpen / tableAcross);

            int left = 0;
            int top = 0;
            int width = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Width / tableAcross;
            int height = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Height / tableDown;
            
            int count = 0;
            // Goes through every open WinTable in the application, including windows not counted
            // in NbTableOpen, so more windows than planned cells can be placed.
            foreach (Window window in App.Current.Windows)
            {
                if (window is WinTable)
                {
                    window.WindowState = System.Windows.WindowState.Normal;
                    window.Activate();

                    double ratioHeight = window.Height / height;
                    double ratioWidth = window.Width / width;

                    if (ratioHeight > ratioWidth)
                    {
                        window.Width /= ratioHeight; 
                        window.Height = height;
                    }
                    else
                    {
                        window.Width = width; 
                        window.Height /= ratioWidth;
                    }

                    window.Left = left;
                    window.Top = top;

                    // After every tableAcross windows, the next window starts a new row. Each row
                    // is placed 8 px less than the current window's height below the last one, and
                    // each window 13 px less than its width to the right, so neighbours overlap by
                    // those amounts.
                    if ((count + 1) % tableAcross == 0)
                    {
                        left = 0;
                        top += (int)window.Height - 8;
                    }
                    else
                    {
                        left += (int)window.Width - 13;
                    }
                    count++;
                }
            }
        }

        #endregion

        #region Tournament Window

        /// <summary>
        /// Opens a tournament lobby unless one with the same id is already open, in which case that
        /// one is brought forward. Cancelling the password prompt opens nothing. reconnect is
        /// passed unchanged to WinTournamentLobby.Init.
        /// </summary>
        private void LoadTournament(TournamentSummary tournamentSelected, bool reconnect = false)
        {
            if (tournamentSelected == null)
                return;

            lock(this)
            {
                var window = FindWindowTournament(tournamentSelected);
                if (window != null)
                {
                    Util.ActivateWindow(window);
                    return;
                }

                string password = null;
                if (tournamentSelected.HasPassword)
                {
                    WinPassword wp = new WinPassword();
                    wp.IdTournement = tournamentSelected.Id;
                    if (!wp.ShowDialog().Value)
                        return;
                    password = wp.txtPassword.Password;
                }
                var twin = new WinTournamentLobby();
                // Tag holds the id as a string, which FindWindowTournament compares against.
                twin.Tag = tournamentSelected.Id.ToString();
                twin.Init(OBROZO.Current.GetTournament(tournamentSelected), password, reconnect);
                twin.Show();
            }
        }

        #endregion

        /// <summary>
        /// An id of 0 never matches. Tags are compared as strings because table windows store a
        /// boxed int.
        /// </summary>
        private static WinTable FindWindowTable(int idTable)
        {
            foreach (Window window in Application.Current.Windows)
            {
                var wtable = window as WinTable;
                if (idTable != 0 && wtable != null && window.Tag != null && window.Tag.ToString() == idTable.ToString())
                {
                    return wtable;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first tournament lobby whose Tag string equals the summary's id.
        /// </summary>
        private static WinTournamentLobby FindWindowTournament(TournamentSummary tournamentSummary)
        {
            foreach (Window window in Application.Current.Windows)
            {
                var win = window as WinTournamentLobby;
                if (win != null && window.Tag != null)
                {
                    if (window.Tag.ToString() == tournamentSummary.Id.ToString())
                        return win;
                }
            }
            return null;
        }

        #region Detail

        /// <summary>
        /// The player list is cleared first, so it shows live data only after
        /// LiveLobbyRingSelected arrives. The MoneyConverterPlayer resource is a single shared
        /// instance, so setting its Currency changes how the credit column formats for this table.
        /// The waiting list starts from the summary and is replaced by the live reply. Password
        /// tables get no live request, so their player list stays empty.
        /// </summary>
        private void gridTables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _tableSelected = gridTables.SelectedItem as TableSummary;
            gridPlayerList.ItemsSource = null;
            if (_tableSelected != null)
            {
                panelMTTDetail.Visibility = Visibility.Collapsed;
                RemoveTournamentDetailsHooks();

                (FindResource("MoneyConverterPlayer") as Converters.MoneyConverter).Currency = _tableSelected.Currency;
                lblSelectedTableName.Text = _tableSelected.Name;
                waitingListControl.ItemsSource = _tableSelected.WaitingListName;

                if (!_tableSelected.HasPassword)
                {
                    OBROZO.Current.Send(new ClientMsg() { Type = ClientMsgType.SubscribeLiveLobbySelected, IdTable = _tableSelected.Id });
                }
            }
        }

        /// <summary>
        /// Detaches the redraw handler from the current tournament summary, if one is set.
        /// </summary>
        private void RemoveTournamentDetailsHooks()
        {
            if (_tournamentSelected != null)
            {
                _tournamentSelected.PropertyChanged -= TournamentSelected_PropertyChanged;
            }
        }

        /// <summary>
        /// The previous hook is removed before the field changes. The grid's row is then replaced
        /// by the Summary of the client's Tournament object, so later change events come from that
        /// object. For a password-protected tournament no view request is sent, no hook is attached
        /// and the details panel is left as it was. Clearing the selection also leaves the panel
        /// unchanged.
        /// </summary>
        private void gridTournament_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RemoveTournamentDetailsHooks();

            _tournamentSelected = gridTournaments.SelectedItem as TournamentSummary;
            if (_tournamentSelected != null)
            {
                (FindResource("MoneyConverterPlayer") as Converters.MoneyConverter).Currency = Currency.Tournament;
                lblSelectedTableName.Text = _tournamentSelected.Name;

                Tournament tourn = OBROZO.Current.GetTournament(_tournamentSelected);
                _tournamentSelected = tourn.Summary;

                if (!_tournamentSelected.HasPassword)
                {
                    OBROZO.Current.Send(ClientMsg.MTTView(_tournamentSelected.Id, true));

                    _tournamentSelected.PropertyChanged += TournamentSelected_PropertyChanged;
                    DisplayTournamentDetails(_tournamentSelected);
                }
            }
        }

        /// <summary>
        /// Changes to DateStarting do not redraw the panel; every other property does, on the UI
        /// thread. The field is read when the posted call runs, so the panel always shows the
        /// tournament selected at that moment.
        /// </summary>
        private void TournamentSelected_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DateStarting")
                return;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DisplayTournamentDetails(_tournamentSelected);
            }), null);
        }

        /// <summary>
        /// The Register button is shown when either action is allowed; if both are, the Register
        /// label is written last and wins. For an open tournament the user is not registered in and
        /// cannot join, the status becomes the start time, which stays MinValue for Sit &amp; Go or
        /// unscheduled ones, and the registration count is left out. The status line is added only
        /// for scheduled tournaments; the rebuy, start, guaranteed-prize and late-registration
        /// lines appear only when their values are set.
        /// </summary>
        private void DisplayTournamentDetails(TournamentSummary summary)
        {
            panelRingDetails.Visibility = Visibility.Collapsed;
            panelMTTDetail.Visibility = Visibility.Visible;

            string registerStatus = Dic.Get("LobbyRegistrationClose");
            if (summary == null)
            {
                cmdMTTRegister.Visibility = Visibility.Collapsed;
                return;
            }

            bool showTime = true;
            bool canUnregister = summary.CanUnRegister();
            bool canRegister = summary.CanRegister();

            Util.SetVisible(cmdMTTRegister, canRegister || canUnregister);
            if (canUnregister)
                cmdMTTRegister.Content = Dic.Get("LobbyUnRegister");
            if (canRegister)
                cmdMTTRegister.Content = Dic.Get("LobbyRegister");

            switch (summary.Status2)
            {
                case TournamentStatus2.RegistrationOpen:
                    if (summary.ImRegistered)
                    {
                        registerStatus = Dic.Get("LobbyRegistrationOpen");
                    }
                    else
                    {
                        DateTime time = DateTime.MinValue;
                        if (summary.Type != TableType.SitnGo && summary.DateStarting != DateTime.MinValue)
                            time = summary.DateStarting;

                        if (!canRegister)
                        {
                            registerStatus = time.DateTimeToString();
                            showTime = false;
                        }
                        else
                        {
                            registerStatus = Dic.Get(summary.DateStarting != DateTime.MinValue ?
                                "LobbyRegistrationOpen" : "LobbyRegistrationLate");
                        }
                    }
                    break;
                case TournamentStatus2.RunningWithLateRegistration:
                    registerStatus = Dic.Get("LobbyRegistrationLate");
                    break;
                case TournamentStatus2.RunningRegistrationClosed:
                    registerStatus = Dic.Get("LobbyRegistrationRunning");
                    break;
                case TournamentStatus2.Completed:
                    registerStatus = Dic.Get("LobbyRegistrationCompleted");
                    break;
                case TournamentStatus2.Canceled:
                    registerStatus = Dic.Get("LobbyRegistrationCanceled");
                    break;
                default:
                    break;
            }

            StringBuilder sb = new StringBuilder();
            if (summary.Type == TableType.Tournament)
            {
                sb.AppendFormat("{0}: {1}", Dic.Get("GlobalStatus"), registerStatus);
                sb.Append(Environment.NewLine);
            }
            sb.AppendFormat("{0}: {1}", Dic.Get("GlobalEntryFee"), summary.EntryFeeStr);
            if (summary.InitialBuyFree)
            {
                sb.Append(Environment.NewLine);
                sb.AppendFormat("{0}: {1}", Dic.Get("GlobalRebuy"), summary.RebuyFeeStr);
            }

            DateTime timeToDisplay = SettingsLocal.Current.TimeToLocal(summary.DateStarting);
            if (timeToDisplay != DateTime.MinValue)
            {
                sb.Append(Environment.NewLine);
                sb.AppendFormat("{1}: {0}", timeToDisplay.DateTimeToString(), Dic.Get("LobbyStartSchedule"));
            }
            if (showTime)
            {
                sb.Append(Environment.NewLine);
                sb.AppendFormat("{0}: {1}", Dic.Get("LobbyNbRegistrations"), summary.NbPlayerRegistered);
            }
            if (summary.PrizeGuaranteed != 0)
            {
                sb.Append(Environment.NewLine);
                sb.AppendFormat("{0}: {1}", Dic.Get("LobbyGuaranteedPrize"), summary.PrizeGuaranteed.FormatNumberWithUnit(summary.Currency));
            }

            sb.Append(Environment.NewLine);
            sb.AppendFormat("{0} {1} {2}", Dic.Get("TournamentLobbyBlindIncrease"), summary.PeriodDuration, Dic.Get("GlobalMinutes"));
            if (summary.LateRegistrationDuration != 0)
            {
                sb.Append(Environment.NewLine);
                sb.AppendFormat("{0} {1} {2}", Dic.Get("TournamentLobbyLateRegistration"), summary.LateRegistrationDuration, Dic.Get("GlobalMinutes"));
            }
            txtMTTDetails.Text = sb.ToString();
        }

        /// <summary>
        /// Opens or brings forward the lobby for the current tournament selection; it does nothing
        /// when that is null.
        /// </summary>
        private void cmdMTTOpenLobby_Click(object sender, RoutedEventArgs e)
        {
            LoadTournament(_tournamentSelected);
        }

        /// <summary>
        /// Opens the tournament lobby and then toggles registration: if ImRegistered is false at
        /// click time it registers, otherwise it unregisters.
        /// </summary>
        private void cmdMTTRegister_Click(object sender, RoutedEventArgs e)
        {
            if (_tournamentSelected == null)
                return;

            if (_tournamentSelected.DateStarting != DateTime.UtcNow)
                LoadTournament(_tournamentSelected);

            OBROZO.TournamentRegister(_tournamentSelected.Id, !_tournamentSelected.ImRegistered);
        }
        #endregion

        #region Menu
        /// <summary>
        /// Close runs the Closing and Closed handlers first, then Environment.Exit ends the
        /// process.
        /// </summary>
        private void menuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Environment.Exit(0);
        }

        /// <summary>
        /// Clears the saved credentials. The App mutex, where App took it, is released before the same executable
        /// is started again with the same arguments, so the new process can acquire it. Then this process shuts down.
        /// </summary>
        private void menuLogout_Click(object sender, RoutedEventArgs e)
        {
            Logout();
        }

        public void Logout()
        {
            SettingsLocal.Current.Username = string.Empty;
            SettingsLocal.Current.Password = string.Empty;
            SettingsLocal.Current.Save();
            if (!SettingsProgram.IsDemoServer)
                App.Mutex.ReleaseMutex();
            Process.Start(Environment.ProcessPath, Environment.GetCommandLineArgs().Skip(1));
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        public void ShowCashier(Currency currency, bool deposit)
        {
            WinCashier.ShowCashier(currency, deposit);
        }

        /// <summary>
        /// The casino games open in a window of their own over the lobby; a second call brings it forward.
        /// </summary>
        public void ShowCasinoLobby()
        {
            var open = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Content is uc.ucCasino);
            if (open != null)
            {
                Util.ActivateWindow(open);
                return;
            }
            var casino = new uc.ucCasino();
            casino.Init();
            new Window { Owner = this, Tag = "casino", Title = Dic.Get("CasinoGames"), Content = casino, Width = 1100, Height = 700 }.Show();
        }

        /// <summary>
        /// A click on the banner opens the tournament it names, or else its address.
        /// </summary>
        public void SetBannerAction(Banner banner, Border border)
        {
            border.Cursor = Cursors.Hand;
            border.MouseLeftButtonUp += (s, e) =>
            {
                if (banner.IdTournament != 0)
                    OBROZO.Current.Send(ClientMsg.GetTournamentSummary(banner.IdTournament));
                else if (!string.IsNullOrWhiteSpace(banner.Url))
                    Util.OpenUrl(banner.Url);
            };
        }

        private void menuUpdateAccount_Click(object sender, RoutedEventArgs e)
        {
            new WinRegistrationAccount(this).Show();
        }

        private void menuAccountChangePassword_Click(object sender, RoutedEventArgs e)
        {
            var wlp = new WinLostPassword();
            wlp.Mode = ActivationMode.ChangePassword;
            wlp.Email = OBROZO.Current.Profile.Email;
            wlp.Show();
        }

        private void menuLiveSupport_Click(object sender, RoutedEventArgs e)
        {
            // Opens the support page with the default handler, passing the player's name and email
            // as query values.
            Util.OpenUrl(SettingsLocal.Current.SupportUrl + string.Format("?Name={0}&Email={1}", Uri.EscapeUriString(OBROZO.Current.Profile.NameOrUsername), OBROZO.Current.Profile.Email));
        }

        /// <summary>
        /// Reuses an already open How-to-play window instead of opening a second one.
        /// </summary>
        private void menuHowToPlay_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window win in App.Current.Windows)
            {
                if (win is WinHowToPlay)
                {
                    win.Activate();
                    return;
                }
            }
            new WinHowToPlay().Show();
        }

        /// <summary>
        /// Saves the choice to local settings and sets it in Dic before calling Translate, so the
        /// new labels use the new language. Restoring the speed index runs
        /// cbSpeed_SelectionChanged, which also sends a new table request.
        /// </summary>
        private void menuLanguage_Click(object sender, RoutedEventArgs e)
        {
            var lang = (sender as MenuItem).Tag as string;
            OBROZO.Current.SettingsUser.Lang = lang;
            OBROZO.Current.SettingsUser.Save();
            Dic.LangOverided = lang;
            var speedSelection = cbSpeed.SelectedIndex;
            Translate();
            cbSpeed.SelectedIndex = speedSelection;
        }

        private void menuTransfer_Click(object sender, RoutedEventArgs e)
        {
            new WinTransfer().Show();
        }

        /// <summary>
        /// A left click on the avatar opens the same account window as the menu.
        /// </summary>
        private void imgAvatar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            menuUpdateAccount_Click(sender, e);
        }
        #endregion

        private void lblBonusLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void lblFunMoney_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void addText1_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                Util.OpenUrl(SettingsLocal.Current.AddLink);
        }

        private void menuDeposit_Click(object sender, RoutedEventArgs e)
        {
            // The top menu entry and the Deposit button under the side banner both open the
            // cashier through this handler.
            WinCashier.ShowCashier(SettingsLocal.Current.RealMoney, true);
        }

        private void menuWithdrawal_Click(object sender, RoutedEventArgs e)
        {
            WinCashier.ShowCashier(SettingsLocal.Current.RealMoney, false);
        }

        /// <summary>
        /// The client may raise this off the UI thread, so each branch posts its UI work. A list
        /// refresh hides the loading overlay and selects the first row of whichever grid is
        /// visible, which in turn sends that row's detail request. GetTournament and JoinTable run
        /// on the calling thread before the window call is posted. An empty recent-hands list keeps
        /// the previous list and its visibility.
        /// </summary>
        void Client_OnCustomMessage(OBROZO sender, CustomMessageType type, object obj)
        {
            switch (type)
            {
                case CustomMessageType.Gifts:
                    BindGifts();
                    CheckGiftCanBeUnlocked();
                    break;
                case CustomMessageType.TournamentsSummaries:
                case CustomMessageType.TableSummaries:
                case CustomMessageType.SitNGoSummaries:
                    Util.SetVisibleDispatch(lblLoading, false);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (gridTables.IsVisible)
                        {
                            gridTables.SelectedIndex = 0;
                        }
                        else if (gridTournaments.IsVisible)
                        {
                            gridTournaments.SelectedIndex = 0;
                        }
                    }), null);
                    break;
                case CustomMessageType.TournamentSummary:
                    {
                        var tour = sender.GetTournament(obj as TournamentSummary);
                        this.Dispatcher.BeginInvoke(new Action(() => LoadTournament(tour.Summary, true)), null);
                    }
                    break;
                case CustomMessageType.TableSummary:
                    {
                        var t = sender.JoinTable(obj as TableSummary);
                        this.Dispatcher.BeginInvoke(new Action(() => LoadTable(t.SummaryRing)), null);
                    }
                    break;
                case CustomMessageType.HandHistory:
                    {
                        var hands = obj as HandHistory;
                        if (hands.Hands.Count > 0)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MostRecentHands = new ObservableCollection<HandPlayed>(hands.Hands);
                                Util.SetVisibleDispatch(gbRecentHands, true);
                                this.OnPropertyChanged("MostRecentHands");
                            }), null);
                        }
                    }
                    break;
                case CustomMessageType.LiveLobbyRingSelected:
                    // The live reply replaces both the waiting list and the player list of the
                    // selected ring table.
                    var ll = obj as LiveLobbyRingSelected;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        waitingListControl.ItemsSource = ll.WaitingListName;
                        gridPlayerList.ItemsSource = ll.Players;
                    }), null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the Unlock button only when the client reports a gift that can be unlocked; the
        /// amount is not used here.
        /// </summary>
        void CheckGiftCanBeUnlocked()
        {
            var gift = OBROZO.Current.GiftThatCanBeUnlocked(_money);
            Util.SetVisibleDispatch(cmdUnlockMoney, gift != null);
        }

        /// <summary>
        /// The button is hidden at once, so a second click cannot send a second request. The gift
        /// and amount are worked out again at click time. The button comes back only after the next
        /// PlayerBalance or Gifts check.
        /// </summary>
        private void cmdUnlockPlayMoney_Click(object sender, RoutedEventArgs e)
        {
            cmdUnlockMoney.Visibility = Visibility.Collapsed;
            var gift = OBROZO.Current.GiftThatCanBeUnlocked(_money);
            if (gift != null)
                OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GiftUnlock, Value = gift.Id });
        }

        /// <summary>
        /// Each table window is asked to close, and the first refusal cancels the lobby close and
        /// stops the loop. The check uses the exact WinTable type, so subclasses are skipped.
        /// Exceptions are logged and the close goes on.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                foreach (Window win in Application.Current.Windows)
                {
                    if (win.GetType() == typeof(WinTable))
                    {
                        if (!((WinTable)win).RequestClose())
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                OBROZO.Current.OnDisconnect -= Current_OnDisconnect;
            }
            catch (Exception ex)
            {
                ExceptionLog.Log("Error in Lobby Closing", ex);
            }
        }

        /// <summary>
        /// Shuts down the application after deleting the hand log folder; the ping timer is
        /// disposed after the shutdown call.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            HandLogger.DeleteLogFolder();
            Application.Current.Shutdown();
            if (_pingPong != null)
                _pingPong.Dispose();
        }

        /// <summary>
        /// Any message carrying a tournament id that the client does not know is dropped before the
        /// switch. When the server confirms the player's own seat-out at a tournament table, Invoke
        /// runs synchronously, so the table window exists before this handler continues; it opens
        /// only if not already open.
        /// </summary>
        void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            Tournament tour = null;
            if (msg.IdTournament != 0)
            {
                tour = OBROZO.Current.GetMtt(msg.IdTournament);
                if (tour == null)
                    return;

                // Confirmation from the server I'm about to seat out a tournament
                if (msg.Value != 0 && msg.Type == ServerMsgType.MTTTableAssigned && msg.IdPlayer == sender.MyId)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (FindWindowTable((int)msg.Value) == null)
                            LoadTable(null, idTable: (int)msg.Value);
                    }), null);
                }
            }
            switch (msg.Type)
            {
                case ServerMsgType.Info:
                    if (msg.IdPlayer == sender.MyId)
                    {
                        // For an Info message addressed to this player, Value carries the table id
                        // to open.
                        this.Dispatcher.BeginInvoke(new Action(() => LoadTable(null, idTable: (int)msg.Value)), null);
                    }
                    break;
                case ServerMsgType.MTTStarting:
                    if (tour != null && tour.Summary.ImRegistered)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() => LoadTournament(tour.Summary)), null);
                    }
                    break;
                case ServerMsgType.PlayerBalance:
                {
                    // Both calls post their own UI work, so this branch needs no dispatch of its
                    // own.
                    RefreshPlayerBalance();
                    CheckGiftCanBeUnlocked();
                    break;
                }
                case ServerMsgType.ImageUploadResponse:
                {
                    if (msg.Value == 1)
                        this.Dispatcher.BeginInvoke(new Action(() => SetAvatar()), null);
                    break;
                }
                case ServerMsgType.Pong:
                    PingPong(msg);
                    break;
                case ServerMsgType.StatsPlayerOnline:
                {
                    if (msg.Values == null || msg.Values.Count != 3)// ensure structure of message
                        break;

                    // For example, Value 120 with Values 80, 30 and 10 gives "<online> 120 (80
                    // <ring>, 30 <tournament>, 10 <watching>)", with each label taken from Dic.
                    string txt = string.Format("{0} {1} ({2} {3}, {4} {5}, {6} {7})",
                        Dic.Get("LobbyPlayerOnline"),
                        msg.Value,
                        msg.Values[0],
                        Dic.Get("LobbyRingGame"),
                        msg.Values[1],
                        Dic.Get("GlobalTournament"),
                        msg.Values[2],
                        Dic.Get("LobbyWatching"));

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lblStatPlayerOnline.Text = txt;
                    }), null);
                }
                    break;
                case ServerMsgType.Error:
                    // The Handled flag lets only one handler react to a given error message.
                    if (msg.IsHandled())
                        break;
                    var error = (Error)msg.Value;
                    switch (error)
                    {
                        // The tournament-specific branches read tour.Summary.Name, so they rely on
                        // the message carrying a known tournament id.
                        case CyneNor.Server.Error.TournamentRegistrationPrivate:
                            msg.Handled();
                            WPFMessageBox.Show(this, Dic.Get("LobbyPrivate"),
                                                      Dic.Get("GlobalTournament") + " " + tour.Summary.Name,
                                                      MessageBoxButton.OK, MessageBoxImage.Warning);
                            break;
                        case CyneNor.Server.Error.TableDoesntExist:
                            // Error_ListRefresh re-sends the current filter request on the UI
                            // thread.
                            this.Dispatcher.BeginInvoke(new Action(() => RefreshTables()), null);
                            msg.Handled();
                            break;
                        case CyneNor.Server.Error.TournamentRegistrationNotEnoughFund:
                            WPFMessageBox.Show(this, "Not enough funds.", Dic.Get("GlobalTournament") + " " + tour.Summary.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                            msg.Handled();
                            break;
                        case CyneNor.Server.Error.TournamentRegistrationRequestDeposit:
                            WPFMessageBox.Show(this, Dic.Get("LobbyPlayersWithDepositOnly"), Dic.Get("GlobalTournament") + " " + tour.Summary.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                            msg.Handled();
                            break;
                        case Error.TournamentRegistrationRequireRakeback:
                            WPFMessageBox.Show(this, Dic.Get("LobbyPlayersWithRakebackOnly"), Dic.Get("GlobalTournament") + " " + tour.Summary.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                            msg.Handled();
                            break;
                        case CyneNor.Server.Error.TournamentRegistrationFull:
                            WPFMessageBox.Show(this, "Tournament has reach the maximum number of players.", Dic.Get("GlobalTournament") + " " + tour.Summary.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                            msg.Handled();
                            break;
                        case CyneNor.Server.Error.TournamentRegistrationClose:
                            WPFMessageBox.Show(this, "Tournament registrations are closed", "Tournament " + tour.Summary.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                            msg.Handled();
                            break;
                        case CyneNor.Server.Error.SameComputer:
                            WPFMessageBox.Show(this, Dic.Get("ErrorSameComputer"), Dic.Get("GlobalError"), MessageBoxButton.OK, MessageBoxImage.Hand);
                            msg.Handled();
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called on the timer's pool thread. The welcome text is swapped for the top banner only
        /// when Banner2 is set; otherwise the text stays. The timer is disposed after the UI work
        /// is posted.
        /// </summary>
        private void HideMessage()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!string.IsNullOrWhiteSpace(SettingsLocal.Current.Banner2))
                {
                    txtMessage.Visibility = Visibility.Collapsed;
                    add1.Visibility = Visibility.Visible;
                }
            }), null);

            _timerDelayHideMessage.Dispose();
        }

        /// <summary>
        /// Value2 carries the send tick, which PingPong later reads from the Pong. The popup expiry
        /// check also runs here, so an expired popup disappears within about one ping period.
        /// </summary>
        private void SendPing(object o)
        {
            OBROZO.Current.Send(new ClientMsg() { Type = ClientMsgType.Ping, Value2 = Environment.TickCount });

            if (SettingsLocal.Current.PopupExpiration < DateTime.UtcNow)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (canvasPopup.Visibility == System.Windows.Visibility.Visible)
                        canvasPopup.Visibility = System.Windows.Visibility.Collapsed;
                }), null);
            }
        }

        /// <summary>
        /// Stamps the receive tick into Value3, so the round trip is Value3 minus Value2. The clock
        /// offset is recomputed only when this round trip equals the fastest among the kept
        /// samples. For example, a ping sent at tick 1000 and received at 1080 gives 80; if no kept
        /// sample is faster, the offset is updated from the server's Value plus half of that delay.
        /// </summary>
        private void PingPong(ServerMsg msg)
        {
            msg.Value3 = Environment.TickCount;
            _pingPongs.AddLast(msg);

            long lastDelay = msg.Value3 - msg.Value2;

            // find min trip time
            var bestPing = _pingPongs.OrderBy(pp => pp.Value3 - pp.Value2).First();

            // calculate avg time thru that ping
            if (lastDelay == bestPing.Value3 - bestPing.Value2)
            {
                // add half to get time to receive that message
                long serverTime = msg.Value + lastDelay / 2;
                DateTime serverDateTime = new DateTime(serverTime, DateTimeKind.Utc);
                SettingsLocal.Current.ClockOffset = DateTime.Now.Subtract(serverDateTime);
            }

            // keep last 5 to min
            if (_pingPongs.Count > 4)
                _pingPongs.RemoveFirst();
        }

        /// <summary>
        /// Only hides the popup; _lastPopupText is unchanged, so the same title will not reopen it.
        /// </summary>
        private void imgPopupclose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Util.SetVisible(canvasPopup, false);
        }

        /// <summary>
        /// Tag is unboxed as an int. It is set only when the button is shown for a non-zero
        /// tournament id. The popup closes either way.
        /// </summary>
        private void cmdPopupOpenLobby_Click(object sender, RoutedEventArgs e)
        {
            int idTournament = (int)(cmdPopupOpenLobby.Tag);
            if (idTournament != 0)
            {
                OBROZO.Current.Send(ClientMsg.GetTournamentSummary(idTournament));
            }
            Util.SetVisible(canvasPopup, false);
        }

        /// <summary>
        /// Keyboard focus goes to the hand-id box as the submenu opens, and the recent-hands list
        /// is requested; the reply fills MostRecentHands.
        /// </summary>
        private void menuReplay_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            txtHandReplay.Focus();
            Keyboard.Focus(txtHandReplay);
            OBROZO.Current.Send(new ClientMsg(){ Type = ClientMsgType.HandHistory});
        }

        /// <summary>
        /// Only Enter is acted on. Marking it handled keeps the key from reaching the menu before
        /// the replay starts.
        /// </summary>
        private void txtHandReplay_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            e.Handled = true;

            buttonReplay_Click(sender, e);
        }

        /// <summary>
        /// The id is parsed with StrToInt64; the button is enabled only when that gives a non-zero
        /// value.
        /// </summary>
        private void buttonReplay_Click(object sender, RoutedEventArgs e)
        {
            HandReplayer.ViewReplay(txtHandReplay.Text.StrToInt64());
            CloseReplayerMenuAndAcitvateReplayerWindow();
        }

        private void txtHandReplay_TextChanged(object sender, TextChangedEventArgs e)
        {
            //Disable the 'Show replay' button if text doesn't represent an integer.
            buttonReplay.IsEnabled = ( txtHandReplay.Text.StrToInt64() != 0);
        }

        /// <summary>
        /// Cancels focus loss while keyboard focus stays inside the Replay menu, so typing keeps
        /// going to the text box.
        /// </summary>
        private void txtHandReplay_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (menuReplay.IsKeyboardFocusWithin)
                e.Handled = true;
        }

        /// <summary>
        /// Raises a synthetic left MouseUp on the header item, then brings the replayer window
        /// forward.
        /// </summary>
        private void CloseReplayerMenuAndAcitvateReplayerWindow()
        {
            menuHandHistory.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Mouse.MouseUpEvent });
            HandReplayer.TryActivateReplayerWindow();
        }

        /// <summary>
        /// Wired to the two banner browsers only. Through the MSHTML document it removes body
        /// margin and padding, hides overflow and sets a black background, so the banner fills its
        /// frame.
        /// </summary>
        private void Banner_LoadCompleted(object sender, NavigationEventArgs e)
        {
            dynamic doc = ((WebBrowser)sender).Document;
            doc.body.style.margin = "0";
            doc.body.style.padding = "0";
            doc.body.style.overflow = "hidden";
            doc.body.style.background = "Black";
        }

        #region INotifyPropertyChanged Members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Used by NbTableOpen and the recent-hands handler; the setters do nothing more than this.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this,
                    new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// Paired with Window_Resizing: both banner areas are hidden while the window is being
        /// resized and shown again once the resize finishes.
        /// </summary>
        private void Window_Resized(object sender, EventArgs e)
        {
            Banner1.Visibility = Visibility.Visible;
            Banner2.Visibility = Visibility.Visible;
        }

        private void Window_Resizing(object sender, EventArgs e)
        {
            Banner1.Visibility = Visibility.Collapsed;
            Banner2.Visibility = Visibility.Collapsed;
        }

    }
}
