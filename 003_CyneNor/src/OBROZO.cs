/*
 * Maintains one client session with a poker game server over a websocket. It sends the login and a
 * description of the machine, keeps a ping heartbeat running, and restores the session and the
 * open tables after the connection drops. Incoming JSON payloads reach protocol_OnDataReceive,
 * which deserializes each one by message type into lobby collections, caches and events. Batches
 * of server messages go through ProcessServerMsgs to a tournament, a table or general handling,
 * and end in RaiseEvent, which can show error dialogs. Reconnection runs from OBROZO_OnDisconnect
 * through ReconnectingAsync to ReconnectedAsync, which logs in again with the stored credentials,
 * re-requests every open table and raises OnReconnected once each of those tables has answered
 * with an Info message. Balances from PlayerBalance messages are cached per currency and account
 * type and read back by the balance getters near the end.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;

namespace CyneNor
{
    /// <summary>
    /// Builds on WebsocketConnection, whose connection events are wired in the constructor. Callers
    /// normally reach the one shared instance through Current.
    /// </summary>
    public class OBROZO : WebsocketConnection
    {
        #region Events

        public delegate void OnServerMsgHandler(OBROZO sender, ServerMsg msg);

        /// <summary>
        /// Raised by RaiseEvent for every message that reaches it, before the built-in error
        /// dialogs run. A subscriber that marks an error handled stops that error's dialog.
        /// </summary>
        public event OnServerMsgHandler OnServerMsg;

        public delegate void OnCustomMessageHandler(OBROZO sender, CustomMessageType type, object msg);

        /// <summary>
        /// The payload's runtime type depends on the message type. Some cases pass the deserialized
        /// object, while others (Gifts, GatewaysInfo, Settings, the default branch and more) pass
        /// the raw JToken.
        /// </summary>
        public event OnCustomMessageHandler OnCustomMessage;

        public delegate void OnConnectedHandler(OBROZO sender, MemberProfile profile);

        /// <summary>
        /// Raised only for a MemberProfile that arrives while IsAuthenticated is false, after
        /// SettingsUser has been loaded for that profile id. Because a disconnect clears
        /// IsAuthenticated, it fires again after every reconnect.
        /// </summary>
        public event OnConnectedHandler OnConnected;

        public delegate void OnSettingsChangedHandler();

        /// <summary>
        /// Raised after a Settings payload has been hydrated into SettingsLocal.Current and
        /// HasReceivedSettings is set, but before banners and the trust level from the same payload
        /// are read.
        /// </summary>
        public event OnSettingsChangedHandler OnSettingChanged;

        // Raised after skins info is refreshed from server and local skin settings are updated.
        public delegate void OnSkinSettingsChangedHandler();
        public event OnSkinSettingsChangedHandler OnSkinSettingsChanged;

        public delegate void OnGiftsChangedHandler(List<Gift> gifts);

        /// <summary>
        /// Receives the same list instance that has just been stored in Gifts.
        /// </summary>
        public event OnGiftsChangedHandler OnGiftsChanged;

        public delegate void OnRAFBonusesChangedHandler(List<RAFBonus> rafBonuses);

        public event OnRAFBonusesChangedHandler OnRAFBonusesChanged;

        public delegate void OnTicketsChangedHandler(List<TicketInfo> tickets);

        /// <summary>
        /// Unlike gifts and bonuses, a Tickets payload raises only this event and not
        /// OnCustomMessage.
        /// </summary>
        public event OnTicketsChangedHandler OnTicketsChanged;

        public delegate void OnBannersReceivedHandler(List<Banner> banners);

        /// <summary>
        /// Raised only when a Settings payload carries a "Banners" entry, which holds a JSON string
        /// that is deserialized on its own.
        /// </summary>
        public event OnBannersReceivedHandler OnBannersReceived;

        // Raised at the moment the connection drops, before any reconnection attempt.
        public delegate void OnReconnectingHandler();
        public event OnReconnectingHandler OnReconnecting;

        /// <summary>
        /// Raised when the client is authenticated again after a websocket recovery and the public lobby has been refreshed.
        /// </summary>
        public delegate void OnReconnectedHandler();
        public event OnReconnectedHandler OnReconnected;

        public delegate void OnTableReconnectedHandler(int tableId);
        /// <summary>
        /// Raised at most once per table id per restore: for the first Info message of a table
        /// still in the pending reconnect set. Ids that are not pending never raise it.
        /// </summary>
        public event OnTableReconnectedHandler OnTableReconnected;

        #endregion

        #region Fields

        /// <summary>
        /// Backing field for Current. ChangeCurrent can replace it.
        /// </summary>
        private static OBROZO _singleton;
        /// <summary>
        /// Stops overlapping runs of ReconnectingAsync. It is cleared both in that method's finally
        /// block and at the end of ReconnectedAsync.
        /// </summary>
        private bool _isReconnectionAttempt;
        /// <summary>
        /// Holds 0 or 1 and is flipped with Interlocked.CompareExchange. This ensures only one of
        /// OBROZO_OnConnectionRecovered and ReconnectingAsync restores the session after a given
        /// drop. A disconnect or a failed restore sets it back to 0.
        /// </summary>
        private int _sessionRestored;
        /// <summary>
        /// The username and password are kept so that PlayerLoginAsync can replay the same login
        /// after a reconnect. A non-null password is also the condition for automatic reconnection.
        /// </summary>
        private string _username;
        private string _password;
        private string _skinId;
        /// <summary>
        /// Cancels the background loop that re-requests pending tables. A new source is created
        /// each time StartPendingTableReconnectRetry starts a loop.
        /// </summary>
        private CancellationTokenSource _tableReconnectRetryCts;
        /// <summary>
        /// Ensures OnReconnected fires once per restore. It is reset in ReconnectedAsync under
        /// _pendingReconnectTablesLock.
        /// </summary>
        private bool _reconnectCompleteNotified;
        /// <summary>
        /// Time between rounds of re-requests for tables that have not yet answered after a
        /// reconnect.
        /// </summary>
        private const int TableReconnectRetryIntervalMs = 2000;
        /// <summary>
        /// Set when the server announces AdminShuttingDown. Later, on
        /// LoginConnectionFromAnotherDevice, it decides between exiting and relaunching.
        /// </summary>
        private bool _serverResetInProgress;
        private System.Threading.Timer _heartbeatTimer;
        /// <summary>
        /// The first ping goes out 3 seconds after the timer starts, then one every 3 seconds.
        /// </summary>
        private const int HeartbeatIntervalSec = 3;
        /// <summary>
        /// The last currency and filters passed to RefreshTables. They are reused whenever the
        /// lobby has to be reloaded on its own: after a reconnect, a jackpot update, or a live
        /// update for a table or tournament not in the lobby. Before the first call they hold
        /// default values.
        /// </summary>
        private Server.Currency _RefreshTablesCurrency;
        private ClientMsg.TableFilters _RefreshFilters;
        /// <summary>
        /// Set true by the first MemberProfile after login. It is cleared on disconnect and on
        /// application exit.
        /// </summary>
        public bool IsAuthenticated;
        /// <summary>
        /// When true, processing a Settings payload skips preloading card images.
        /// </summary>
        public bool DisableInterface;
        public List<Banner> Banners;
        public List<Gift> Gifts;
        public List<RAFBonus> RAFBonuses;
        public List<TicketInfo> Tickets;
        public List<Casino> Casinos;
        public GatewaysInfo Gateways;
        public SkinSettings SkinSettings;
        public List<Emoticon> Emoticons;
        /// <summary>
        /// Has one slot, so only one JoinTable call at a time can check and replace entries in
        /// _tables.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        #endregion

        #region Heartbeat

        /// <summary>
        /// Disposes any earlier timer first, so a second connection-established event still leaves
        /// only one heartbeat running.
        /// </summary>
        private void StartHeartbeat()
        {
            _heartbeatTimer?.Dispose();
            _heartbeatTimer = new System.Threading.Timer(SendHeartbeat, null, TimeSpan.FromSeconds(HeartbeatIntervalSec), TimeSpan.FromSeconds(HeartbeatIntervalSec));
        }

        private void StopHeartbeat()
        {
            _heartbeatTimer?.Dispose();
            _heartbeatTimer = null;
        }

        /// <summary>
        /// Runs on a thread-pool timer thread. Value2 carries Environment.TickCount at send time.
        /// NotifyPingSent is called before Send, so it always comes before the Pong that
        /// ProcessMessageGeneral passes to NotifyPongReceived.
        /// </summary>
        private void SendHeartbeat(object state)
        {
            // No ping is sent while the socket is down or after a forced disconnect, but the timer
            // keeps firing until StopHeartbeat disposes it.
            if (!IsConnected || ForceDisconnect)
                return;

            NotifyPingSent();
            Send(new ClientMsg
            {
                Type = ClientMsgType.Ping,
                Value2 = Environment.TickCount
            });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created on first access with disconnectOnExit left true, so that instance hooks the WPF
        /// application Exit event.
        /// </summary>
        public static OBROZO Current => _singleton ?? (_singleton = new OBROZO());

        /// <summary>
        /// True when the client initiated a graceful disconnect (logout or quit).
        /// When true, OnDisconnect skips reconnection — the client is leaving intentionally.
        /// When false (network drop), OnDisconnect triggers ReconnectingAsync.
        /// </summary>
        public bool PendingDisconnect { get; set; }

        /// <summary>
        /// Returns the password stored by the last credential Connect call, or null if that
        /// overload has not run.
        /// </summary>
        public string Password => _password;

        // True when the requested cashier tab should open after the next profile update.
        public bool ShouldShowCashierAfterProfileUpdate { get; set; }

        public bool ShouldRunCasinoGameAfterProfileUpdate { get; set; }

        // When the game starts, our profile is sent from server
        public MemberProfile Profile { get; set; }

        // Id of the local player, taken from the profile; 0 while no profile is loaded.
        public int MyId => Profile?.Id ?? 0;

        // User settings
        public SettingsUser SettingsUser { get; private set; }

        /// <summary>
        /// Set once a ServerMsgType.Settings payload has been processed.
        /// </summary>
        public bool HasReceivedSettings { get; private set; }

        /// <summary>
        /// Ids of the tables that were open when the last restore began. JoinTable removes an id
        /// the first time the interface rejoins it, so the existing Table object is reused exactly
        /// once.
        /// </summary>
        private HashSet<int> _reconnectTables = new HashSet<int>();
        /// <summary>
        /// Tables that have not yet answered with an Info message since the last restore. Only read
        /// or written under _pendingReconnectTablesLock.
        /// </summary>
        private readonly HashSet<int> _pendingReconnectTables = new HashSet<int>();
        private readonly object _pendingReconnectTablesLock = new object();

        // Balance cache key: "{Currency}_{AccountType}" -> value
        private readonly ConcurrentDictionary<string, long> _balances = new ConcurrentDictionary<string, long>();

        // Table balance cache key: "{TableId}_{Currency}_{AccountType}" -> value
        private readonly ConcurrentDictionary<string, long> _tableBalances = new ConcurrentDictionary<string, long>();

        // Active ring tables
        private readonly ConcurrentDictionary<int, Table> _tables = new ConcurrentDictionary<int, Table>();

        // Known tournaments (will be updated by messages)
        private readonly Dictionary<int, Tournament> _mtt = new Dictionary<int, Tournament>();

        // Cached detailed tournament summaries (recreated with every TournamentSummary received)
        private ConcurrentDictionary<int, TournamentSummary> _TournamentSummary = new ConcurrentDictionary<int, TournamentSummary>();

        /// <summary>
        /// Sent to the server as an integer in Value2 of the Version message.
        /// </summary>
        public Platform Platform = Platform.Windows;

        #endregion

        #region Data

        /// <summary>
        /// Full list of tables for the lobby.
        /// </summary>
        public MTObservableCollection<TableSummary> RingTablesSummaries = new MTObservableCollection<TableSummary>();

        /// <summary>
        /// Full list of tournaments for the lobby.
        /// </summary>
        public MTObservableCollection<TournamentSummary> TournamentsSummaries = new MTObservableCollection<TournamentSummary>();

        /// <summary>
        /// Holds only statuses whose IdPlayer equals MyId. Writes lock on the dictionary object
        /// itself.
        /// </summary>
        public Dictionary<Currency, PlayerLevelStatus> PlayerLevelStatusByCurrency = new Dictionary<Currency, PlayerLevelStatus>();

        /// <summary>
        /// Replaced as a whole by a JackPotsInfo payload. JackPotsUpdateInfo changes existing
        /// entries in place.
        /// </summary>
        public Dictionary<int, JackPotInfo> JackPotsInfo = new Dictionary<int, JackPotInfo>();

        /// <summary>
        /// Keyed by casting each CurrencyInfo.Id to Currency. A CurrenciesInfo payload replaces the
        /// whole dictionary.
        /// </summary>
        public Dictionary<Currency, CurrencyInfo> CurrencyInfo = new Dictionary<Currency, CurrencyInfo>();

        /// <summary>
        /// Rate per currency from ExchangeRate messages. ConvertToUsd divides an amount by it: a
        /// rate of 200 turns 5000 units into 25.
        /// </summary>
        private Dictionary<Currency, long> _exchangeRates = new Dictionary<Currency, long>();

        /// <summary>
        /// Budget of unexpected-error dialogs, starting at 3. It is checked before the error switch
        /// in RaiseEvent, so once it reaches 0 no error dialog of any kind is shown. Only the
        /// default branch lowers it.
        /// </summary>
        private int _iNbErrorThatCanBeShowned = 3;

        #endregion

        /// <summary>
        /// Each handler is removed before it is added, so it is attached only once per event on
        /// this instance.
        /// </summary>
        public OBROZO(bool disconnectOnExit = true)
        {
            // With no terms-and-conditions address configured, the general website address is
            // used.
            if (SettingsProgram.WebSiteTermsAndCondition == null)
                SettingsProgram.WebSiteTermsAndCondition = SettingsProgram.WebSite;

            // Adds a process-wide callback that accepts a server certificate only when there are
            // no SSL policy errors. Each new instance adds another copy of the delegate.
            ServicePointManager.ServerCertificateValidationCallback +=
                (o, c, ch, er) => er == SslPolicyErrors.None;

            OnDataReceive -= protocol_OnDataReceive;
            OnDataReceive += protocol_OnDataReceive;
            OnDisconnect -= OBROZO_OnDisconnect;
            OnDisconnect += OBROZO_OnDisconnect;
            OnConnectionEstablished -= OBROZO_OnConnectionEstablished;
            OnConnectionEstablished += OBROZO_OnConnectionEstablished;
            OnConnectionRecovered -= OBROZO_OnConnectionRecovered;
            OnConnectionRecovered += OBROZO_OnConnectionRecovered;

            // Pass false for an instance that should not send a disconnect when the WPF
            // application exits.
            if (disconnectOnExit)
            {
                try
                {
                    HookApplicationExit();
                }
                catch (Exception)
                {
                    //Suppress Error
                }
            }

            // a method of its own, so that a process without WPF fails inside the try above
            void HookApplicationExit() => Application.Current.Exit += Current_Exit;
        }

        /// <summary>
        /// Changes what Current returns from now on. The previous instance is not disconnected
        /// here.
        /// </summary>
        public static void ChangeCurrent(OBROZO obrozo)
        {
            _singleton = obrozo;
        }

        /// <summary>
        /// Show a disconnect message and exit. When restart is true (server reset), relaunch the game first.
        /// </summary>
        private static void ShowDisconnectAndExit(string message, string caption, bool restart = false)
        {
            // Dispatcher.Invoke blocks until the user closes the box, so the exit below waits for
            // the user to acknowledge it. Without a dispatcher, the box is shown on the calling
            // thread.
            try
            {
                if (Application.Current?.Dispatcher != null)
                    Application.Current.Dispatcher.Invoke(() => WPFMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand));
                else
                    WPFMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.Log("ShowDisconnectAndExit: failed to show message", ex, false);
                }
                catch
                {
                    // Ignore logging failure during shutdown.
                }
            }

            // Starts a new copy of the same executable with the "--restart" argument and its own
            // folder as working directory, before this process ends.
            if (restart)
            {
                try
                {
                    string exe = Process.GetCurrentProcess().MainModule.FileName;
                    Process.Start(new ProcessStartInfo(exe, "--restart")
                    {
                        UseShellExecute = true,
                        WorkingDirectory = System.IO.Path.GetDirectoryName(exe)
                    });
                }
                catch (Exception ex)
                {
                    try
                    {
                        Logger.Log("ShowDisconnectAndExit: restart failed", ex, false);
                    }
                    catch
                    {
                        // Ignore logging failure during shutdown.
                    }
                }
            }

            // Runs whether or not the message or the relaunch succeeded, so this method never
            // returns.
            Environment.Exit(0);
        }

        #region Connection

        /// <summary>
        /// Starts ConnectAsync without awaiting it, so this method returns before the socket is
        /// open and does not observe exceptions from the connect.
        /// </summary>
        public void Connect(string ip, int port, bool secureIfPossible)
        {
            ConnectAsync(ip, port, secureIfPossible);
        }

        /// <summary>
        /// Stores the credentials and the skin id, then starts the login without awaiting it. The
        /// login itself waits until the socket is connected, so this overload may be called before
        /// or after the address overload.
        /// </summary>
        public void Connect(string usernameOrEmail, string password, string skin, string skinId = "")
        {
            _username = usernameOrEmail;
            _password = password;
            _skinId = skinId;
            PlayerLoginAsync();
        }

        /// <summary>
        /// Polls IsConnected every 200 ms with no timeout. It then sends the Connect message with
        /// the username in Str1, the password in Str2 and the skin id in Str5. The server's
        /// MemberProfile reply is what sets IsAuthenticated.
        /// </summary>
        private async Task PlayerLoginAsync()
        {
            while (!IsConnected)
                await Task.Delay(200);

            Send(new ClientMsg
            {
                Type = ClientMsgType.Connect,
                Str1 = _username,
                Str2 = _password,
                Str5 = _skinId
            });
        }

        /// <summary>
        /// An async void handler. Only the first caller to move _sessionRestored from 0 to 1 runs
        /// ReconnectedAsync, so a recovery reported here and a reconnect finished by
        /// ReconnectingAsync cannot both restore the session.
        /// </summary>
        private async void OBROZO_OnConnectionRecovered()
        {
            if (Interlocked.CompareExchange(ref _sessionRestored, 1, 0) == 0)
            {
                await ReconnectedAsync();
            }
        }

        /// <summary>
        /// Gathers machine details and sends them in a Version message: fingerprint, OS caption and
        /// build, hardware vendor and model, user domain with MAC address, and user name. It then
        /// starts the heartbeat. If any gathering step throws, the message is skipped but the
        /// heartbeat still starts.
        /// </summary>
        private void OBROZO_OnConnectionEstablished()
        {
            Console.WriteLine("Connection established");

            try
            {
                string fingerPrint = FingerPrint.Value();

                using var osSearcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                using var osResults = osSearcher.Get();
                string osVersion = osResults.Cast<ManagementObject>()
                    .Select(x => x.GetPropertyValue("Caption"))
                    .FirstOrDefault()?.ToString()
                    ?? Environment.OSVersion.ToString();

                // Strips the vendor word from the caption, so "Microsoft Windows 11 Pro" becomes "
                // Windows 11 Pro" with the leading space kept.
                osVersion = osVersion.Replace("Microsoft", "");

                using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                string releaseId = key.GetValue("UBR")?.ToString() ?? "Unknown";
                string buildVersion = key.GetValue("CurrentBuild")?.ToString() ?? "Unknown";

                // Joins the build and update numbers, for example "22631" and "3007" become
                // "22631.3007". A missing value appears as "Unknown".
                buildVersion = buildVersion + "." + releaseId;

                var query = new SelectQuery("Select * from Win32_ComputerSystemProduct");
                string manufacturer = string.Empty;
                string model = string.Empty;
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    // With several results, the last product's vendor and name win. With none,
                    // both strings stay empty.
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        mo.Get();
                        manufacturer = mo["Vendor"]?.ToString() ?? "Unknown";
                        model = mo["Name"]?.ToString() ?? "Unknown";
                    }
                }

                var m = new ClientMsg
                {
                    Type = ClientMsgType.Version,
                    Str1 = Environment.UserDomainName + " / " + GetMacAddress(),                    // platform ID | MAC
                    Str2 = SettingsProgram.Referral,                                                // Referral
                    Str3 = AssemblyVersion.ToString(4),                                             // client version
                    Str4 = manufacturer + "; " + model + " / Username: " + Environment.UserName + " / " + osVersion + " " + buildVersion, // computer info
                    Str5 = fingerPrint
                };

                m.Value2 = (int)Platform;
                var msg = m;
                Send(msg);
            }
            catch (Exception e)
            {
                Console.WriteLine("[Error] Cannot send Version info to server: " + e.Message);
            }

            StartHeartbeat();
        }

        /// <summary>
        /// Version of the entry assembly. The Version message sends all four parts through
        /// ToString(4).
        /// </summary>
        public static Version AssemblyVersion => Assembly.GetEntryAssembly().GetName().Version;

        /// <summary>
        /// Static, so the address is looked up once per process. A null result is not cached, and
        /// the search runs again on the next call.
        /// </summary>
        private static string _macAddress;

        /// <summary>
        /// Picks the physical address of the interface with the highest reported Speed, skipping
        /// addresses shorter than 12 characters, such as empty ones. Because the comparison is
        /// strict, ties keep the first interface found. Example: interfaces reporting 100000000 and
        /// 1000000000 give the second one's address. It returns null when no interface qualifies.
        /// </summary>
        private string GetMacAddress()
        {
            if (_macAddress != null)
                return _macAddress;

            // select the interface with the highest speed value
            long highestSpeedNonzero = -1;

            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                string nicMac = n.GetPhysicalAddress().ToString();
                if (n.Speed > highestSpeedNonzero && nicMac != null && nicMac.Length >= 12)
                {
                    highestSpeedNonzero = n.Speed;
                    _macAddress = nicMac;
                }
            }

            return _macAddress;
        }

        /// <summary>
        /// Sets PendingDisconnect before anything else, so the disconnect that follows does not
        /// start a reconnection. Clearing IsAuthenticated before sending makes the Disconnect
        /// message go out at most once.
        /// </summary>
        private void Current_Exit(object sender, ExitEventArgs e)
        {
            if (IsConnected)
            {
                PendingDisconnect = true;
                if (IsAuthenticated)
                {
                    IsAuthenticated = false;
                    Send(ClientMsg.Disconnect());
                }
                CancelPendingOperations();
            }
        }

        /// <summary>
        /// Stops the heartbeat and the table retry loop, clears authentication and resets
        /// _sessionRestored so that the next recovery can restore again.
        /// </summary>
        private void OBROZO_OnDisconnect()
        {
            StopHeartbeat();
            CancelPendingTableReconnectRetry();
            IsAuthenticated = false;
            Interlocked.Exchange(ref _sessionRestored, 0);
            // Reconnects only when credentials were given through Connect, the client is not
            // leaving or forced out, and the socket is really down.
            if (_password != null && !ForceDisconnect && !PendingDisconnect && !IsConnected)
            {
                BroadcastMessage.AddMessage(new ServerMsg
                {
                    Text = Dic.Get("LobbyReconnecting"),
                    Value = -1
                });
                // Not awaited. The lobby banner added just above stays until ReconnectedAsync
                // removes it by the same text.
                ReconnectingAsync();
            }
        }
        /// <summary>
        /// The flag is checked before taking _reconnectLock to return early without waiting, and
        /// again inside it to catch a caller that queued while an earlier attempt was running.
        /// Exceptions are swallowed, and the finally block always clears the flag and releases the
        /// lock.
        /// </summary>
        private async Task ReconnectingAsync()
        {
            if (_isReconnectionAttempt) return;

            await _reconnectLock.WaitAsync();
            try
            {
                if (_isReconnectionAttempt) return;

                if (IsConnected)
                {
                    return;
                }

                _isReconnectionAttempt = true;

                // Raised once per attempt, before any retry delay.
                OnReconnecting?.Invoke();

                // Retries without limit, starting with a 1 second delay and never waiting more
                // than 10 seconds between attempts. It returns only when reconnected or when
                // RetryReconnectAsync gives up.
                bool reconnected = await RetryReconnectAsync(
                    initialDelayMs: 1000,             // Initial delay of 1 second
                    maxDelayMs: 10000,               // Maximum delay of 10 seconds
                    maxAttempts: -1,                // Infinite retries
                    token: default     // No cancellation token provided
                );

                if (!reconnected) return;

                // OBROZO_OnConnectionRecovered may already have claimed the restore for this drop.
                // In that case nothing is done here.
                if (Interlocked.CompareExchange(ref _sessionRestored, 1, 0) == 0)
                {
                    await ReconnectedAsync();
                }
            }
            catch (Exception)
            {
                //Suppress 
            }
            finally
            {
                _isReconnectionAttempt = false;
                _reconnectLock.Release();
            }
        }
        /// <summary>
        /// Restores a session on a socket that is already reconnected. It records the open tables,
        /// logs in again, clears the lobby lists, re-requests each table, starts the retry loop,
        /// reloads the lobby with the last filters and raises OnReconnected at once if no table is
        /// pending. A failure resets _sessionRestored so that a later recovery can try again.
        /// </summary>
        private async Task ReconnectedAsync()
        {
            Console.WriteLine("Reconnected successfully!");

            // A snapshot of the ids of the local tables, used by ReconnectTables and by
            // JoinTable's reuse check.
            _reconnectTables = new HashSet<int>(_tables.Keys);
            CancelPendingTableReconnectRetry();
            lock (_pendingReconnectTablesLock)
            {
                _pendingReconnectTables.Clear();
                _reconnectCompleteNotified = false;
                foreach (int tableId in _reconnectTables)
                    _pendingReconnectTables.Add(tableId);
            }
            // Until the new MemberProfile arrives, MyId reads 0, and UpdatePlayerBalanceCache
            // accepts balance messages for any player.
            Profile = null;
            try
            {
                await PlayerLoginAsync();
                // The lobby collections are cleared on the WPF dispatcher thread and awaited, so
                // they are empty before tables are re-requested.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    RingTablesSummaries.Clear();
                    TournamentsSummaries.Clear();
                });
                // A short pause after login before the table requests are sent.
                await Task.Delay(100);
                ReconnectTables();
                StartPendingTableReconnectRetry();
                RefreshTables(_RefreshTablesCurrency, _RefreshFilters);
                NotifyReconnectCompleteIfNoTablesPending();
                BroadcastMessage.RemoveMessage(Dic.Get("LobbyReconnecting"));
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Error] Failed to restore session: " + ex.Message);
                Interlocked.Exchange(ref _sessionRestored, 0);
            }
            // Also needed when the restore came from OBROZO_OnConnectionRecovered, which does not
            // pass through ReconnectingAsync's finally block.
            _isReconnectionAttempt = false;
        }

        /// <summary>
        /// Called for every Info message on a table, but only the call that removes the id from the
        /// pending set acts. Removal and the empty check happen under one lock, so exactly one
        /// caller sees allDone and completes the reconnect. Events are raised after the lock is
        /// released.
        /// </summary>
        private void MarkTableReconnected(int tableId)
        {
            bool removed;
            bool allDone;
            lock (_pendingReconnectTablesLock)
            {
                removed = _pendingReconnectTables.Remove(tableId);
                allDone = removed && _pendingReconnectTables.Count == 0;
            }

            if (!removed)
                return;

            OnTableReconnected?.Invoke(tableId);

            if (allDone)
            {
                CancelPendingTableReconnectRetry();
                NotifyReconnectCompleteIfNoTablesPending();
            }
        }

        /// <summary>
        /// Drops a pending table that has closed locally, without raising OnTableReconnected. If it
        /// was the last one, the reconnect is completed the same way as in MarkTableReconnected.
        /// </summary>
        private void RemovePendingReconnectTable(int tableId)
        {
            bool allDone;
            lock (_pendingReconnectTablesLock)
            {
                if (!_pendingReconnectTables.Remove(tableId))
                    return;
                allDone = _pendingReconnectTables.Count == 0;
            }

            if (allDone)
            {
                CancelPendingTableReconnectRetry();
                NotifyReconnectCompleteIfNoTablesPending();
            }
        }

        /// <summary>
        /// Setting the flag under the lock makes OnReconnected fire at most once per restore, even
        /// if ReconnectedAsync and MarkTableReconnected call this at the same time.
        /// </summary>
        private void NotifyReconnectCompleteIfNoTablesPending()
        {
            lock (_pendingReconnectTablesLock)
            {
                if (_pendingReconnectTables.Count > 0 || _reconnectCompleteNotified)
                    return;

                _reconnectCompleteNotified = true;
            }

            OnReconnected?.Invoke();
        }

        /// <summary>
        /// Cancels any earlier loop. A new loop is started only when tables are still pending.
        /// </summary>
        private void StartPendingTableReconnectRetry()
        {
            CancelPendingTableReconnectRetry();

            lock (_pendingReconnectTablesLock)
            {
                if (_pendingReconnectTables.Count == 0)
                    return;
            }

            _tableReconnectRetryCts = new CancellationTokenSource();
            // The task is discarded. The loop ends on its own through the token, an empty pending
            // set or ForceDisconnect.
            _ = RetryPendingTableReconnectsAsync(_tableReconnectRetryCts.Token);
        }

        /// <summary>
        /// The field is cleared before Cancel and Dispose, so a second call finds null and does
        /// nothing.
        /// </summary>
        private void CancelPendingTableReconnectRetry()
        {
            var cts = _tableReconnectRetryCts;
            _tableReconnectRetryCts = null;
            if (cts == null)
                return;

            cts.Cancel();
            cts.Dispose();
        }

        /// <summary>
        /// Every 2 seconds, re-requests each table that is still pending and drops those no longer
        /// in _tables. Example: three tables pending and two answer before the first delay ends, so
        /// only the third is requested again. Once it answers, MarkTableReconnected cancels this
        /// loop.
        /// </summary>
        private async Task RetryPendingTableReconnectsAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested && !ForceDisconnect)
                {
                    // The first round waits a full interval, because ReconnectTables has just sent
                    // the first requests. A cancellation during the delay throws and ends the loop
                    // through the catch below.
                    await Task.Delay(TableReconnectRetryIntervalMs, token);

                    List<int> pending;
                    lock (_pendingReconnectTablesLock)
                    {
                        if (_pendingReconnectTables.Count == 0)
                            return;
                        // Copied under the lock so the set can change while requests are sent
                        // outside it.
                        pending = _pendingReconnectTables.ToList();
                    }

                    foreach (int tableId in pending)
                    {
                        if (token.IsCancellationRequested || ForceDisconnect)
                            return;

                        if (!_tables.ContainsKey(tableId))
                        {
                            RemovePendingReconnectTable(tableId);
                            continue;
                        }

                        RequestReconnectTable(tableId);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Walks the snapshot taken by ReconnectedAsync, not the pending set. Ids already removed
        /// there by JoinTable are skipped.
        /// </summary>
        private void ReconnectTables()
        {
            foreach (int tableId in _reconnectTables)
                RequestReconnectTable(tableId);
        }

        /// <summary>
        /// Asks the server for the table's detail and summary, plus the tournament summary for a
        /// tournament table. Ids that are not tracked locally send nothing.
        /// </summary>
        private void RequestReconnectTable(int tableId)
        {
            if (!_tables.TryGetValue(tableId, out var table))
            {
                return;
            }

            var msg = new ClientMsg { Type = ClientMsgType.GetTableDetail, IdTable = tableId };
            Send(msg);

            ClientMsg clientMsg = new ClientMsg()
            {
                Type = ClientMsgType.GetTableSummary,
                Value = tableId
            };
            Send(clientMsg);

            if (table.IsTournament)
            {

                ClientMsg request = new ClientMsg()
                {
                    Type = ClientMsgType.GetTournamentSummary,
                    Value = table.Tour.Id
                };
                Send(request);
            }
        }

        /// <summary>
        /// Stores the arguments before sending, so later automatic refreshes repeat the lobby view
        /// the user asked for.
        /// </summary>
        public void RefreshTables(Currency currency, ClientMsg.TableFilters filters)
        {
            _RefreshTablesCurrency = currency;
            _RefreshFilters = filters;
            Send(new ClientMsg() { Type = ClientMsgType.GetTables, Filters = filters, Currency = currency });
        }

        #endregion

        #region Process messages

        /// <summary>
        /// Each payload is handled by one case. Any exception is logged by the catch at the end,
        /// and the rest of that payload's case is skipped.
        /// </summary>
        private void protocol_OnDataReceive(CustomMessageType type, JToken obj)
        {
            try
            {
                switch (type)
                {
                    case CustomMessageType.ServerMsg:
                        {
                            var msgs = obj.ToObject<List<ServerMsg>>();
                            ProcessServerMsgs(msgs);
                        }
                        break;

                    case CustomMessageType.CurrenciesInfo:
                        var currenciesInfo = obj.ToObject<List<CurrencyInfo>>();
                        // ToDictionary throws on a repeated id. In that case the catch logs it and
                        // the previous CurrencyInfo stays in place.
                        CurrencyInfo = currenciesInfo.ToDictionary(info => (Currency)info.Id, info => info);
                        break;

                    case CustomMessageType.FindPlayerResult:
                        {
                            var result = obj.ToObject<FindPlayerResult>();
                            OnCustomMessage?.Invoke(this, type, result);
                        }
                        break;

                    case CustomMessageType.PlayerLevelStatus:
                        {
                            var playerLevelStatus = obj.ToObject<PlayerLevelStatus>();
                            // A promotion updates the player's Level on every local table of the
                            // same currency where that player is found.
                            if (playerLevelStatus.IsPromotion)
                            {
                                lock (_tables)
                                {
                                    var promotedTables = _tables.Values.Where(t => t.Currency == playerLevelStatus.Currency);
                                    foreach (var t in promotedTables)
                                    {
                                        var p = t.FindPlayer(playerLevelStatus.IdPlayer);
                                        if (p != null)
                                        {
                                            p.Level = playerLevelStatus.Level;
                                        }
                                    }
                                }
                            }

                            if (playerLevelStatus.IdPlayer == MyId)
                            {
                                lock (PlayerLevelStatusByCurrency)
                                {
                                    PlayerLevelStatusByCurrency[playerLevelStatus.Currency] = playerLevelStatus;
                                }
                            }

                            OnCustomMessage?.Invoke(this, type, playerLevelStatus);
                        }
                        break;

                    case CustomMessageType.MemberPreference:
                        // Preferences are stored on the current Profile object, so they are
                        // replaced along with it by the next MemberProfile.
                        Profile.Preferences = obj.ToObject<MemberPreference>();
                        OnCustomMessage?.Invoke(this, type, Profile.Preferences);
                        break;

                    case CustomMessageType.MemberProfile:
                        try
                        {
                            // Defensive null check
                            if (obj == null || obj.Type == JTokenType.Null)
                                throw new JsonSerializationException("MemberProfile payload is null");

                            Profile = obj.ToObject<MemberProfile>();

                            // Defensive check after deserialization
                            if (Profile == null)
                                throw new JsonSerializationException("Deserialized MemberProfile is null");
                        }
                        catch (Exception ex)
                        {
                            Logger.DebugLog("[Deserialization] Failed to parse MemberProfile: " + ex.Message);
                            return; // Skip this message safely
                        }

                        OnCustomMessage?.Invoke(this, type, Profile);
                        // Is this the first Profile message?
                        if (!IsAuthenticated)
                        {
                            IsAuthenticated = true;

                            // Load settings
                            SettingsUser = SettingsUser.Load(Profile.Id);

                            // Override language?
                            if (!string.IsNullOrEmpty(SettingsUser.Lang))
                                Dic.LangOverided = SettingsUser.Lang;

                            // Trigger event
                            OnConnected?.Invoke(this, Profile);

                            // These checks read the static CyneNor.SettingsUser.Current rather
                            // than the SettingsUser property just loaded.
                            if (CyneNor.SettingsUser.Current.AutoRebuyTournament || CyneNor.SettingsUser.Current.AutoRebuy2XTournament)
                            {
                                SendTournamentAutoRebuyToServer();
                            }

                            if (CyneNor.SettingsUser.Current.AutoAddOnTournament)
                            {
                                ClientMsg m = new ClientMsg()
                                {
                                    Type = ClientMsgType.SetMTTAutoAddOn,
                                    Value = 1
                                };
                                Send(m);
                            }
                        }
                        break;

                    case CustomMessageType.BlindInformation:
                        {
                            var info = obj.ToObject<BlindInformation>();
                            OnCustomMessage?.Invoke(this, type, info);
                        }
                        break;

                    case CustomMessageType.TableSummaries:
                        {
                            if (obj == null)
                                return;
                            var tables = obj.ToObject<List<TableSummary>>();
                            // Local tables where the local player is found. Each incoming summary
                            // with the same id is flagged ImSitOnTheTable.
                            var mytables = Tables.Where(x => x.FindPlayer(MyId) != null).ToList();
                            foreach (var table in tables)
                            {
                                table.ImSitOnTheTable = mytables.Any(x => x.Id == table.Id);
                            }
                            // Replaces the whole ring lobby list in one call.
                            RingTablesSummaries.ReplaceRange(tables);
                            OnCustomMessage?.Invoke(this, type, tables);
                        }
                        break;

                    case CustomMessageType.SitNGoSummaries:
                    case CustomMessageType.TournamentsSummaries:
                    case CustomMessageType.SpinNGoSummaries:
                        {
                            if (obj == null)
                                return;
                            var tournamentSummaries = obj.ToObject<List<TournamentSummary>>();
                            // Sorted by start date, earliest first. A tournament already known in
                            // _mtt keeps its existing Summary object, refreshed with the new data,
                            // so the lobby and the Tournament share one instance.
                            tournamentSummaries = tournamentSummaries.OrderBy(t => t.DateStarting).ToList();
                            for (var index = 0; index < tournamentSummaries.Count; index++)
                            {
                                var s = tournamentSummaries[index];
                                if (_mtt.TryGetValue(s.Id, out var tournaments))
                                {
                                    // if the tournaments id are identical, this mean the local client already received detailed information about this tournament
                                    // we want to use those information instead of leaving the simple tournamentSummaries information, and remove outdated data
                                    tournaments.Summary.CopyDataFrom(s);
                                    tournamentSummaries[index] = tournaments.Summary;
                                }
                            }
                            TournamentsSummaries.ReplaceRange(tournamentSummaries);
                            // Timers are computed on the items now in the lobby collection, after
                            // the replace.
                            foreach (TournamentSummary ts in TournamentsSummaries)
                            {
                                ts.CalculateTimers();
                            }

                            OnCustomMessage?.Invoke(this, type, tournamentSummaries);
                        }
                        break;

                    case CustomMessageType.Gifts:
                        Gifts = obj.ToObject<List<Gift>>();
                        OnGiftsChanged?.Invoke(Gifts);
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.RAFBonuses:
                        RAFBonuses = obj.ToObject<List<RAFBonus>>();
                        OnRAFBonusesChanged?.Invoke(RAFBonuses);
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.Tickets:
                        Tickets = obj.ToObject<List<TicketInfo>>();
                        OnTicketsChanged?.Invoke(Tickets);
                        break;

                    case CustomMessageType.GatewaysInfo:
                        HandleGatewaysInfo(obj.ToObject<GatewaysInfo>());
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.EmoticonsInfo:
                        Emoticons = obj.ToObject<List<Emoticon>>();
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.JackPotsInfo:
                        var jackpots = obj.ToObject<List<JackPotInfo>>();
                        // A null list leaves JackPotsInfo null.
                        JackPotsInfo = jackpots?.ToDictionary(x => x.Id, y => y);
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.JackPotsUpdateInfo:
                        // Only fields that carry a value are patched: non-null strings, a positive
                        // prize pool and a non-null type. Ids not already known are ignored.
                        foreach (var jackpot in obj.ToObject<List<JackPotInfo>>())
                        {
                            if (JackPotsInfo.ContainsKey(jackpot.Id))
                            {
                                if (jackpot.Name != null)
                                    JackPotsInfo[jackpot.Id].Name = jackpot.Name;

                                if (jackpot.Description != null)
                                    JackPotsInfo[jackpot.Id].Description = jackpot.Description;

                                if (jackpot.PrizePool > 0)
                                    JackPotsInfo[jackpot.Id].PrizePool = jackpot.PrizePool;

                                if (jackpot.Type != null)
                                    JackPotsInfo[jackpot.Id].Type = jackpot.Type;
                            }
                        }

                        // After patching, the lobby is reloaded with the last currency and
                        // filters.
                        RefreshTables(_RefreshTablesCurrency, _RefreshFilters);
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.CasinosInfo:
                        Casinos = obj.ToObject<List<Casino>>();
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.SkinsInfo:
                        SkinSettings = obj.ToObject<SkinsInfo>().SkinSettings;
                        OnSkinSettingsChanged?.Invoke();
                        OnCustomMessage?.Invoke(this, type, obj);
                        break;

                    case CustomMessageType.Settings:
                        {
                            // Settings arrive as a flat string dictionary. Nested data such as
                            // banners comes as a JSON string inside it.
                            var settings = obj.ToObject<Dictionary<string, string>>();
                            var current = SettingsLocal.Current;
                            current.Hydrate(settings);
                            HasReceivedSettings = true;

                            OnSettingChanged?.Invoke();

                            if (!DisableInterface)
                                CardExt.PreLoadCardAsync();

                            if (settings.TryGetValue("Banners", out var bannersJson))
                            {
                                Banners = JsonConvert.DeserializeObject<List<Banner>>(bannersJson);
                                OnBannersReceived?.Invoke(Banners);
                            }

                            // int.Parse throws on a value that is not a number. The catch then
                            // logs it, and OnCustomMessage is not raised for this payload.
                            if (settings.TryGetValue("TrustLevel", out var trustStr))
                                current.PlayerTrustLevel = int.Parse(trustStr);

                            OnCustomMessage?.Invoke(this, type, obj);
                        }
                        break;

                    case CustomMessageType.TransactionsHistory:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<List<TransactionsHistory>>());
                        break;


                    case CustomMessageType.TournamentSummary:
                        {
                            var info = obj.ToObject<TournamentSummary>();
                            // Keeps the latest detailed summary per tournament id, overwriting the
                            // previous one.
                            _TournamentSummary[info.Id] = info;
                            OnCustomMessage?.Invoke(this, type, info);
                        }
                        break;

                    case CustomMessageType.TournamentSummaryUpdated:
                        var tournementSummaryUpdated = obj.ToObject<TournamentSummaryUpdate>();
                        // Updates and the event happen only for a tournament already in the lobby
                        // list. Other updates are dropped.
                        var tourTosummarise = TournamentsSummaries.FirstOrDefault(t => t.Id == tournementSummaryUpdated.Summary.Id);

                        if (tourTosummarise != null)
                        {
                            tourTosummarise.CopyDataFrom(tournementSummaryUpdated.Summary);
                            OnCustomMessage?.Invoke(this, type, tournementSummaryUpdated);
                        }
                        break;
                    case CustomMessageType.TableSummary:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<TableSummary>());
                        break;

                    case CustomMessageType.HandReplayData:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<Server.Models.HandReplayData>());
                        break;

                    case CustomMessageType.HandHistory:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<HandHistory>());
                        break;

                    case CustomMessageType.AntiBotQuestion:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<AntiBotQuestion>());
                        break;

                    case CustomMessageType.CallTimeStatus:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<List<PlayerCallTime>>());
                        break;

                    case CustomMessageType.TournamentInformation:
                        {
                            var tournamentInformation = obj.ToObject<Server.Models.TournamentInformation>();

                            // The information is applied only to tournaments tracked in _mtt, but
                            // the event is raised either way.
                            if (_mtt.TryGetValue(tournamentInformation.IdTournament, out var tournament3))
                            {
                                tournament3.ProcessTournamentInformation(tournamentInformation);
                            }

                            OnCustomMessage?.Invoke(this, type, tournamentInformation);
                        }
                        break;

                    case CustomMessageType.LiveLobbyRing:
                        {
                            var ring = obj.ToObject<LiveLobbyRing>();

                            var existTable = RingTablesSummaries.FirstOrDefault(t => t.Id == ring.IdTable);

                            // A new table is added once. A removed table is deleted if present.
                            // Any other update changes the statistics of a listed table, or
                            // reloads the lobby when the table is not listed.
                            if (ring.IsNewTable)
                            {
                                if (existTable == null)
                                    RingTablesSummaries.Add(ring.Summary);
                            }
                            else if (ring.Removed)
                            {
                                if (existTable != null)
                                    RingTablesSummaries.Remove(existTable);
                            }
                            else
                            {
                                if (existTable == null)
                                {
                                    RefreshTables(_RefreshTablesCurrency, _RefreshFilters);
                                }
                                else
                                {
                                    existTable.AveragePot = ring.AveragePot;
                                    existTable.HandPerHour = ring.HandPerHour;
                                    existTable.PlayerFlop = ring.PlayerFlop;
                                    existTable.WaitingList = ring.WaitingList;
                                    // Only a change in player count notifies the collection. The
                                    // other fields are written without a collection notification.
                                    if (existTable.PlayerCount != ring.NbPlayers)
                                    {
                                        existTable.PlayerCount = (byte)ring.NbPlayers;
                                        RingTablesSummaries.NotifyItemUpdate();
                                    }
                                }
                            }
                        }
                        break;

                    case CustomMessageType.LiveLobbyRingSelected:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<LiveLobbyRingSelected>());
                        break;

                    case CustomMessageType.LiveLobbyTournament:
                        {
                            var update = obj.ToObject<LiveLobbyTournament>();

                            var tournament = TournamentsSummaries.FirstOrDefault(t => t.Id == update.IdTournament);
                            // Falls back to the Summary of a tournament tracked in _mtt when it is
                            // not in the lobby list. When both miss, the lobby is reloaded
                            // instead.
                            if (tournament == null)
                            {
                                if (_mtt.TryGetValue(update.IdTournament, out var tournament1))
                                    tournament = tournament1.Summary;
                            }

                            if (tournament == null)
                            {
                                RefreshTables(_RefreshTablesCurrency, _RefreshFilters);
                            }
                            else
                            {
                                tournament.Status2 = update.Status2;
                                tournament.NbPlayerRegistered = update.NbPlayersRegistered;
                                tournament.NbPlayersActive = update.NbPlayersActive;
                                // The start date is rebuilt from the seconds remaining: StartIn 90
                                // gives the current UTC time plus 90 seconds.
                                tournament.DateStarting = DateTime.UtcNow.AddSeconds(update.StartIn);
                                tournament.StartIn = update.StartIn;
                                tournament.BreakIn = update.BreakIn;
                                tournament.BreakEvery = update.Summary.BreakEvery;
                                tournament.AddonBreakOn = update.Summary.AddonBreakOn;
                                tournament.Blind = update.Blind;
                                tournament.Ante = update.Ante;
                                tournament.NextBlind = update.NextBlind;
                                tournament.NextAnte = update.NextAnte;
                                tournament.BlindLevel = (byte)update.LevelNumber;
                                tournament.BlindIncreaseIn = update.BlindIncreaseIn;
                                tournament.RegistrationsStartIn = update.RegistrationsStartIn;
                                tournament.RegistrationEndIn = update.RegistrationEndIn;
                                // Any non-zero time until the break ends counts as being in a
                                // break.
                                tournament.IsInBreak = update.BreakEndIn != 0;
                                tournament.EndedSince = update.EndedSince;
                                tournament.ReBuyEndIn = update.ReBuyEndIn;
                                tournament.NextRotationIn = update.NextRotationIn;
                                tournament.NextVariant = update.NextVariant;
                                tournament.LevelNumber = update.LevelNumber;
                                tournament.FallGuysCurrentLevel = update.FallGuysCurrentLevel;
                                tournament.FallGuysNextLevelStartsWith = update.FallGuysNextLevelStartsWith;
                                tournament.FallGuysTotalLevels = update.FallGuysTotalLevels;
                                tournament.CalculateTimers();
                            }
                            OnCustomMessage?.Invoke(this, type, update);
                        }
                        break;

                    case CustomMessageType.WithdrawalCompleted:
                        // The payload is deserialized and the result discarded, and no event is
                        // raised for it.
                        obj.ToObject<DepositOrWithdrawal>();
                        //Funds are sent from GW, use OU UI
                        break;

                    case CustomMessageType.MixTablesDetails:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<MixTableVariantDetails>());
                        break;


                    case CustomMessageType.MixTableVariantUpdate:
                        OnCustomMessage?.Invoke(this, type, obj.ToObject<MixTableVariantUpdate>());
                        break;

                    case CustomMessageType.DepositCompleted:
                        obj.ToObject<DepositOrWithdrawal>();
                        //Funds are sent from GW, use OU UI
                        break;
                    // AskQuestion and every type not listed above pass the raw JToken to
                    // subscribers.
                    case CustomMessageType.AskQuestion:
                    default:
                        OnCustomMessage?.Invoke(this, type, obj);
                        if (type == CustomMessageType.GiftUnlocked)
                            CyneNor.Services.TrueRakebackThemeService.Current.RefreshAfterGiftUnlock();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("ProcessObject", ex);
            }
        }

        private void ProcessServerMsgs(IEnumerable<ServerMsg> msgs)
        {
            if (msgs == null)
                return;

            foreach (ServerMsg msg in msgs)
            {
                if (msg.Type == ServerMsgType.Info)
                    msg.Info.FixMe();

                if (msg.Type == ServerMsgType.MessageInfo)
                {
                    BroadcastMessage.AddMessage(msg);
                    continue;
                }

                if (msg.Type == ServerMsgType.PlayerBalance)
                {
                    UpdatePlayerBalanceCache(msg);
                }

                // A tournament id takes precedence over a table id. Messages with neither go to
                // general handling.
                if (msg.IdTournament != 0)
                    ProcessTournamentMsg(msg);
                else if (msg.IdTable != 0)
                    ProcessMessageTable(msg);
                else
                    ProcessMessageGeneral(msg);
            }
        }

        /// <summary>
        /// A table assignment can create the Table before the message is queued. For a tournament
        /// not tracked in _mtt, a non-error message is not delivered but triggers an MTTView
        /// request for that tournament.
        /// </summary>
        private void ProcessTournamentMsg(ServerMsg msg)
        {
            if (msg.Type == ServerMsgType.MTTTableAssigned)
            {
                HandleMTTTableAssigned(msg);
            }

            if (_mtt.TryGetValue(msg.IdTournament, out var tournament))
            {
                tournament.QueueMessage(msg, this);
                // An Info message for a tournament table counts as that table answering after a
                // reconnect.
                if (msg.Type == ServerMsgType.Info && msg.IdTable != 0)
                    MarkTableReconnected(msg.IdTable);
            }
            else if (msg.Type != ServerMsgType.Error)
            {
                Send(ClientMsg.MTTView(msg.IdTournament, true));
            }
        }

        /// <summary>The lobby shows its deposit and withdrawal entries for the gateways the server lists at login.</summary>
        public void HandleGatewaysInfo(GatewaysInfo gateways)
        {
            Gateways = gateways;
            // Appends each gateway name to the program-wide lists. The null-conditional chain
            // allows either part of the payload to be missing.
            gateways?.DepositResponse?.DepositGateways?.ForEach(g => SettingsProgram.DepositGateways.Add(g.Name));
            gateways?.WithdrawResponse?.WithdrawGateways?.ForEach(g => SettingsProgram.WithdrawalGateways.Add(g.Name));
        }

        /// <summary>
        /// The table id comes from msg.Value. A table is created only when it is not tracked yet
        /// and its tournament is known in _mtt.
        /// </summary>
        private void HandleMTTTableAssigned(ServerMsg msg)
        {
            var tableId = (int)msg.Value;

            if (_tables.TryGetValue(tableId, out _))
                return;

            if (!_mtt.TryGetValue(msg.IdTournament, out Tournament t))
                return;

            if (t == null)
                return;

            var table = new Table(tableId, t, this);
            if (_tables.TryAdd(table.Id, table))
                return;

            _tables.TryGetValue(tableId, out _);
        }

        /// <summary>
        /// A tournament table's message gets the tournament id and goes through
        /// ProcessTournamentMsg, so tournament handling sees every message for its tables. A
        /// message for an unknown table goes straight to RaiseEvent.
        /// </summary>
        private void ProcessMessageTable(ServerMsg msg)
        {
            if (_tables.TryGetValue(msg.IdTable, out Table table))
            {
                if (table.IsTournament)
                {
                    msg.IdTournament = table.Tour.Id;
                    ProcessTournamentMsg(msg);
                }
                else
                    table.ProcessMessage(msg, this);

                if (msg.Type == ServerMsgType.Info)
                    MarkTableReconnected(msg.IdTable);
            }
            else
            {
                RaiseEvent(msg);
            }
        }
        private void ProcessMessageGeneral(ServerMsg msg)
        {
            switch (msg.Type)
            {
                case ServerMsgType.Pong:
                    NotifyPongReceived();
                    break;

                case ServerMsgType.ExchangeRate:
                    // The currency comes from Value and its rate from Value2.
                    var currency = (Currency)(int)msg.Value;
                    var fiatAmount = msg.Value2;
                    _exchangeRates[currency] = fiatAmount;
                    break;

                case ServerMsgType.AdminShuttingDown:
                    _serverResetInProgress = true;
                    break;

                case ServerMsgType.Error:
                    // A NotConnected error returns before RaiseEvent, so subscribers never see it
                    // and no dialog is shown.
                    if (msg.ErrorCode == Error.NotConnected)
                    {
                        // Game server not ready yet (e.g. start, restart, or crash); reconnect in progress.
                        return;
                    }
                    break;
            }
            RaiseEvent(msg);
        }


        /// <summary>
        /// Ignores balances for other players once the local id is known. IdPlayer 0 is accepted.
        /// Example: Value2 as USD, Values[0] as CashOnTable, Value 5000 and IdTable 12 store 5000
        /// under "USD_CashOnTable" and also under "12_USD_CashOnTable".
        /// </summary>
        private void UpdatePlayerBalanceCache(ServerMsg msg)
        {
            if (msg?.Values == null || msg.Values.Count == 0) return;

            if (MyId != 0 && msg.IdPlayer != 0 && msg.IdPlayer != MyId) return;

            var currency = (Currency)(int)msg.Value2;
            var accountType = (AccountType)(int)msg.Values[0]; // Usually the first account is the CashAvailable/CashOnTable

            var key = GetBalanceKey(currency, accountType);
            _balances.AddOrUpdate(key, msg.Value, (k, oldVal) => msg.Value);

            if (msg.IdTable != 0 &&
                (accountType == AccountType.CashOnTable || accountType == AccountType.CashDollarOnTable))
            {
                var tableKey = GetTableBalanceKey(msg.IdTable, currency, accountType);
                _tableBalances.AddOrUpdate(tableKey, msg.Value, (k, oldVal) => msg.Value);
            }
        }

        private static string GetBalanceKey(Currency currency, AccountType type)
        {
            // Keys use the enum names, for example "USD_CashDollarAvailable".
            return currency.ToString() + "_" + type.ToString();
        }

        private static string GetTableBalanceKey(int tableId, Currency currency, AccountType type)
        {
            return tableId.ToString() + "_" + currency.ToString() + "_" + type.ToString();
        }

        /// <summary>
        /// The first Reinstall message for this client version only records the version and saves
        /// it. A second one for the same version shows the update notice and opens the link in
        /// msg.Text when it is an absolute http or https address.
        /// </summary>
        public void RaiseEvent(ServerMsg msg)
        {
            if (msg.Type == ServerMsgType.Reinstall)
            {
                if (SettingsLocal.Current.FailedUpdateVersion != AssemblyVersion)
                {
                    SettingsLocal.Current.FailedUpdateVersion = AssemblyVersion;
                    SettingsLocal.Current.Save();
                }
                else
                {
                    WPFMessageBox.Show("The game need to be updated or re-installed", "Minimum version required",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    if (!string.IsNullOrWhiteSpace(msg.Text)
                        && Uri.TryCreate(msg.Text, UriKind.Absolute, out var updateUri)
                        && (updateUri.Scheme == Uri.UriSchemeHttp || updateUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Util.OpenUrl(updateUri.AbsoluteUri);
                    }
                }
            }
            // Subscribers see every message first. An error they mark handled skips the dialogs
            // below.
            OnServerMsg?.Invoke(this, msg);

            // Show error message if the msg is not handled
            if (msg.Type == ServerMsgType.Error && !msg.IsHandled() && _iNbErrorThatCanBeShowned > 0)
            {
                // The switch takes the error code from Value. The default branch prefers ErrorCode
                // and falls back to Value only when ErrorCode is NoError.
                switch ((Error)(int)msg.Value)
                {
                    case Error.CreateAccountEmailTaken:
                    case Error.CreateAccountUsernameTaken:
                    case Error.AccountNotVerified:
                        // Already displayed elsewhere
                        msg.Handled();
                        break;

                    case Error.LoginUserNotFound:
                        WPFMessageBox.Show(Dic.Get("LoginErrUserNotFound"), SettingsProgram.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                        msg.Handled();
                        break;

                    case Error.CreateAccountReferralInvalid:
                        WPFMessageBox.Show(Dic.Get("AccountReferalCodeNotFound"), SettingsProgram.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                        msg.Handled();
                        break;
                    case Error.ChangePasswordWrongOldPassword:
                        msg.Handled();
                        break;

                    case Error.SameComputer:
                        WPFMessageBox.Show(Dic.Get("ErrorSameComputer"), SettingsProgram.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                        msg.Handled();
                        break;

                    case Error.CollusionRestriction:
                        WPFMessageBox.Show(Dic.Get("ErrorCollusionGroup"), SettingsProgram.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                        msg.Handled();
                        break;

                    case Error.LoginConnectionFromSameDevice:
                        // Another client connected with same device info; closing this socket.
                        Logger.Log("LoginConnectionFromSameDevice (probably reconnect)");
                        msg.Handled();
                        break;

                    case Error.LoginConnectionFromAnotherDevice:
                        // Stop reconnecting. Server reset: show message and close. Other login: show message and restart.
                        ForceDisconnect = true;
                        if (_serverResetInProgress)
                            ShowDisconnectAndExit(Dic.Get("LobbyDisconnect"), SettingsProgram.Name, restart: false);
                        else
                            ShowDisconnectAndExit(Dic.Get("LoginFromAnotherComputer"), Dic.Get("LobbyDisconnect"), restart: true);
                        msg.Handled();
                        break;

                    default:
                        Error error = msg.ErrorCode;
                        if (error == Error.NoError)
                            error = (Error)(int)msg.Value;

                        WPFMessageBox.Show(string.Format("{0} {1}", error, msg.Text), "Whoops! Unexpected error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Only unexpected errors count toward the three-dialog budget.
                        _iNbErrorThatCanBeShowned--;
                        break;
                }
            }
        }

        /// <summary>
        /// Takes the gift of this currency with the lowest point requirement. A requirement of 0
        /// means there is nothing to unlock. Example: gifts needing 500 and 1000 points with a
        /// balance of 700 return the 500-point gift.
        /// </summary>
        public Gift GiftThatCanBeUnlocked(Currency money)
        {
            var gift = GetGifts(money).OrderBy(g => g.PointsRequired).FirstOrDefault();
            if (gift == null || gift.PointsRequired == 0)
                return null;

            var balance = GetMoneyBalance(money, AccountType.PointsToUnlock);
            if (balance >= gift.PointsRequired)
                return gift;

            return null;
        }

        public IEnumerable<Gift> GetGifts(Currency currency)
        {
            if (Gifts == null)
                return Enumerable.Empty<Gift>();

            return Gifts.Where(g => g.Currency == currency);
        }

        #endregion

        #region Attatch to local data to server messages

        /// <summary>
        /// Returns the tracked tournament, or creates and stores one from the summary using the
        /// current MyId.
        /// </summary>
        public Tournament GetTournament(TournamentSummary tournementSummary)
        {
            if (!_mtt.TryGetValue(tournementSummary.Id, out var tournament))
            {
                tournament = new Tournament(tournementSummary, MyId);
                _mtt.Add(tournementSummary.Id, tournament);
            }
            return tournament;
        }

        /// <summary>
        /// Sends through Current, not through a particular instance.
        /// </summary>
        public static void TournamentRegister(int idTournament, bool register)
        {
            var request = ClientMsg.MTTRegister(idTournament, register);
            Current.Send(request);
        }

        /// <summary>
        /// Reuses an existing Table only when its id is still in the reconnect snapshot, and
        /// removes the id so that reuse happens once. Otherwise a new Table replaces any entry with
        /// the same id. _lock.Wait blocks the calling thread.
        /// </summary>
        public Table JoinTable(TableSummary tableSummary)
        {
            _lock.Wait();
            try
            {
                if (_tables.TryGetValue(tableSummary.Id, out Table existingTable))
                {
                    // Reconnect case
                    if (_reconnectTables.Contains(tableSummary.Id))
                    {
                        _reconnectTables.Remove(tableSummary.Id);
                        return existingTable;
                    }
                }

                // Create a new table
                var newTable = new Table(tableSummary, this);
                _tables[tableSummary.Id] = newTable;
                return newTable;
            }
            finally
            {
                _lock.Release();
            }
        }

        public Table JoinTableInTournament(int idTable, Tournament tournamentInfo)
        {
            // GetOrAdd returns any Table already stored under this id, so repeated calls share one
            // object.
            return _tables.GetOrAdd(idTable, (key) => new Table(key, tournamentInfo, this));
        }

        #endregion

        #region Send

        public void TakeSeat(int idTable, int rank)
        {
            Send(ClientMsg.TakeSeat(idTable, rank));
        }

        public void BuyChips(int idTable, long amount)
        {
            Send(ClientMsg.BuyChips(idTable, amount));
        }

        public void ChangeStatus(int idTable, PlayerStatus status)
        {
            Send(ClientMsg.ChangeStatus(idTable, status));
        }

        public void SendEmoticonChatMessage(int idTable, int emoticonId)
        {
            Send(ClientMsg.Chat(idTable, emoticonId));
        }

        /// <summary>
        /// The text "DISCONNECT" closes the socket with a normal closure instead of sending chat.
        /// The close is not awaited.
        /// </summary>
        public void SendLobbyChatMessage(string text)
        {
            if (text == "DISCONNECT")
            {
                if (_socket.State == WebSocketState.Open || _socket.State == WebSocketState.Connecting)
                {
                    _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "User disconnected", CancellationToken.None);
                }
                return;
            }
            Send(ClientMsg.Chat(0, text));
        }

        /// <summary>
        /// Some exact texts act on the local table instead of being sent: SHOW_ALL, CHIP_MODE n,
        /// SET_STACK amount, CORRUPT_DATA and DISCONNECT. Anything else goes to the server as table
        /// chat.
        /// </summary>
        public void SendTableChatMessage(int idTable, string text)
        {
            if (text == "SHOW_ALL")
            {
                FillTableWithCrap(idTable);
                return;
            }
            if (text.StartsWith("CHIP_MODE "))
            {
                // Substring(10) skips the 10 characters of "CHIP_MODE ", and likewise of
                // "SET_STACK " below.
                SettingsUser.ChipMode = Utility.StrToInt(text.Substring(10));
                FillTableWithCrap(idTable);
                return;
            }
            if (text.StartsWith("SET_STACK "))
            {
                var usdAmount = Utility.StrToDecimal(text.Substring(10));
                var table = GetTable(idTable);
                // The decimal amount is converted into the table's currency units. Every occupied
                // seat gets that stack, and the Info is replayed locally so the table redraws.
                // Nothing is sent to the server.
                var amount = usdAmount.DoubleToNumber(table.CurrencyPlay);
                for (var i = 0; i < table.NbSeats; ++i)
                {
                    var player = table.Info.Players[i];
                    if (player != null)
                    {
                        player.MoneyBid = amount;
                    }
                }
                table.ProcessMessage(new ServerMsg(ServerMsgType.Info, 0) { Info = table.Info }, this);
                return;
            }
            if (text == "CORRUPT_DATA")
            {
                var table = GetTable(idTable);
                for (var i = 0; i < 10; ++i)
                {
                    table.Info.Players[i] = null;
                }
                return;
            }
            if (text == "DISCONNECT")
            {
                if (_socket.State == WebSocketState.Open || _socket.State == WebSocketState.Connecting)
                {
                    _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "User disconnected", CancellationToken.None);
                }
                return;
            }
            Send(ClientMsg.Chat(idTable, text));
        }

        private void FillTableWithCrap(int idTable)
        {
            var table = GetTable(idTable);
            table.DebugFillTableWithAnything();
            // Replays the changed Info through the table's normal message path, so the display
            // updates without a server round trip.
            table.ProcessMessage(new ServerMsg(ServerMsgType.Info, 0) { Info = table.Info }, this);
        }

        public void Bid(int idTable, long handNumber, long amount)
        {
            Send(ClientMsg.Bid(idTable, handNumber, amount));
        }

        public void ReturnCards(int idTable, long handNumber, string cardsToReturn)
        {
            Send(ClientMsg.ReturnCards(idTable, handNumber, cardsToReturn));
        }

        #endregion

        #region Public

        public Tournament GetMtt(int idTournament)
        {
            _mtt.TryGetValue(idTournament, out Tournament tournament);
            return tournament;
        }

        public Table GetTable(int idTable)
        {
            _tables.TryGetValue(idTable, out Table table);
            return table;
        }

        /// <summary>
        /// A live view over the tracked tables, not a copy.
        /// </summary>
        public IEnumerable<Table> Tables => _tables.Values;

        /// <summary>
        /// Returns 0 for a currency and account type that have never been received.
        /// </summary>
        public long GetMoneyBalance(Currency currency, AccountType type)
        {
            var key = GetBalanceKey(currency, type);
            _balances.TryGetValue(key, out long value);
            return value;
        }

        public long GetTotalOnTablesBalanceForUi(Currency currency)
        {
            // Sum the cached on-table balances of every table where the local player is seated.
            long realMoney = 0;
            long play = 0;
            var any = false;
            foreach (var table in _tables.Values)
            {
                if (table.FindPlayer(MyId) == null)
                    continue;

                // Example: seated at two tables holding 3000 and 2000 CashOnTable, one of them
                // also with 200 CashDollarOnTable, gives 5200. Tables where the local player is
                // not seated are skipped.
                if (_tableBalances.TryGetValue(GetTableBalanceKey(table.Id, currency, AccountType.CashOnTable), out var vReal))
                {
                    realMoney += vReal;
                    any = true;
                }
                if (_tableBalances.TryGetValue(GetTableBalanceKey(table.Id, currency, AccountType.CashDollarOnTable), out var vPlay))
                {
                    play += vPlay;
                    any = true;
                }
            }
            if (any)
                return realMoney + play;

            // No table balance found for a seated player — fall back to the global on-table balances.
            return GetMoneyBalance(currency, AccountType.CashOnTable)
                   + GetMoneyBalance(currency, AccountType.CashDollarOnTable);
        }

        public long GetMoneyBalanceForTable(int tableId, Currency currency, AccountType type)
        {
            // Table id 0 and unknown keys both give 0.
            if (tableId == 0)
                return 0;

            if (_tableBalances.TryGetValue(GetTableBalanceKey(tableId, currency, type), out long value))
            {
                return value;
            }
            return 0;
        }

        public long GetCashDollarBalanceForUi(Currency currency)
        {
            return GetMoneyBalance(currency, AccountType.CashDollarAvailable);
        }

        public long GetCashDollarOnTableBalanceForUi(Currency currency)
        {
            return GetMoneyBalance(currency, AccountType.CashDollarOnTable);
        }

        public long GetCashDollarOnTableBalanceForUi(int tableId, Currency currency)
        {
            return GetMoneyBalanceForTable(tableId, currency, AccountType.CashDollarOnTable);
        }

        public void SendImage(int imageType, string filePath)
        {
            // The image is loaded from disk, compressed to JPEG and sent as base64 in Str1. It is
            // disposed after the send.
            using var image = Image.FromFile(filePath);
            Send(new ClientMsg
            {
                Type = ClientMsgType.ImageUpload,
                Value = imageType,
                Str1 = Convert.ToBase64String(Util.CompressToJpg(image))
            });
        }

        public void UpdateAutoReloadOption()
        {
            // Only tables whose Info lists the local player send their auto-reload preference.
            foreach (var t in _tables.Values)
                if (t.Info != null && t.Info.Players.Any(p => p != null && p.Id == MyId))
                    t.SendAutoReloadPreference();
        }

        public void SendTournamentAutoRebuyToServer()
        {
            byte value = 0; // Default AppServer.AutoRebuy.None
            // The 2X setting takes precedence when both rebuy options are on.
            if (CyneNor.SettingsUser.Current.AutoRebuy2XTournament)
                value = 2;
            else if (CyneNor.SettingsUser.Current.AutoRebuyTournament)
                value = 1; // AppServer.AutoRebuy.x1

            Send(new ClientMsg()
            {
                Type = ClientMsgType.SetMTTAutoRebuy,
                Value = value
            });
        }
        public decimal ConvertToFiatCurrency(Currency mainCurrency, long amount)
        {
            // A play-money fiat setting gives zero. USD goes through ConvertToUsd, and any other
            // setting throws.
            return SettingsProgram.FiatCurrency switch
            {
                Currency.PlayMoney => decimal.Zero,
                Currency.USD => ConvertToUsd(mainCurrency, amount),
                _ => throw new NotImplementedException($"There is no converter for fiat currency: {SettingsProgram.FiatCurrency}")
            };
        }

        public decimal ConvertToUsd(Currency cryptoCurrency, long amount)
        {
            // Without a known rate the result is zero. With one, the amount is divided by it as a
            // decimal, so 5000 at a rate of 200 gives 25.
            if (_exchangeRates.TryGetValue(cryptoCurrency, out var rate))
            {
                return (decimal)amount / rate;
            }
            return decimal.Zero;
        }

        #endregion
    }
}
