/*
 * Keeps the client-side state of one missions campaign for a single connection and turns server
 * messages into bindable properties, toast notifications and refresh requests. Initialize hooks
 * the connection's message, disconnect and reconnect events, plus system power events, and starts
 * a one-second timer. Refresh and Start send requests. Replies arrive through OnCustomMessage or
 * OnServerMessage, are validated, and land in ApplySnapshot or ApplyProgress on the UI dispatcher.
 * ApplySnapshot rebuilds the mission list and reuses view models whose ids match; ApplyProgress
 * updates missions in place and queues announcements. Each dispatched callback is tied to a
 * generation counter and the current connection, so work queued before Shutdown or a connection
 * switch is dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyneNor.Models;
using CyneNor.Server;

namespace CyneNor.Services
{
    /// <summary>Single connection-owned owner of missions state, status window and notifications.</summary>
    public sealed class MissionsService : INotifyPropertyChanged
    {
        /// <summary>
        /// Process-wide instance. The constructor is private, so every view and the connection
        /// share this one state.
        /// </summary>
        public static MissionsService Current { get; } = new MissionsService();
        /// <summary>
        /// Keys of notifications already raised for the current campaign, such as "complete:12",
        /// "12:50" or "campaign". HashSet.Add returning false is what suppresses a repeat toast.
        /// Cleared when a different campaign arrives, on Shutdown and on a forced disconnect.
        /// </summary>
        private readonly HashSet<string> _notified = new HashSet<string>();
        /// <summary>
        /// Index of Missions by mission id, kept in step with the collection by ApplySnapshot so
        /// that progress messages can find their view model.
        /// </summary>
        private readonly Dictionary<int, MissionViewModel> _missionsById = new Dictionary<int, MissionViewModel>();
        private OBROZO _connection;
        private DispatcherTimer _timer;
        private ActiveCampaign _campaign;
        private WinMissionsLobby _window;
        /// <summary>
        /// Stopwatch timestamps. _receivedAt is when the current snapshot arrived and is the base
        /// for countdowns. _requestAt is when the last request was sent and drives the 15-second
        /// timeout in OnTick.
        /// </summary>
        private long _receivedAt, _requestAt;
        /// <summary>
        /// _fresh means the shown data came from a snapshot not since invalidated by Fail.
        /// _refreshAgain records a refresh asked for while a request was in flight.
        /// _expiryRefreshSent limits OnTick to one refresh per expiry condition.
        /// </summary>
        private bool _loading, _starting, _refreshAgain, _fresh, _expiryRefreshSent;
        /// <summary>
        /// Incremented by Shutdown; Dispatch compares against it to discard callbacks queued before
        /// the last shutdown.
        /// </summary>
        private int _generation;
        /// <summary>
        /// Text key of the current error, looked up through MissionsText; null or empty means no
        /// error.
        /// </summary>
        private string _errorKey;

        /// <summary>
        /// Missions in server list order; _missionsById indexes the same objects by id.
        /// </summary>
        public ObservableCollection<MissionViewModel> Missions { get; } =
            new ObservableCollection<MissionViewModel>();

        /// <summary>Raised on the UI thread after an authoritative progress transition worth announcing.</summary>
        public event EventHandler<MissionToastEventArgs> ToastReady;

        /// <summary>
        /// Raised when pending toasts should be withdrawn: on shutdown, campaign change,
        /// disconnect, power resume, and when progress reports the campaign as Stopped.
        /// </summary>
        public event EventHandler NotificationsCleared;

        private MissionsService() { }

        public bool IsEnabled => _connection != null;

        /// <summary>
        /// Covers both a snapshot request and a start request. While true, Refresh only records a
        /// queued retry.
        /// </summary>
        public bool IsLoading => _loading || _starting;

        public bool IsAvailable => IsEnabled && _connection.IsConnected && _connection.IsAuthenticated &&
            !_connection.ForceDisconnect;

        public bool HasCampaign => _campaign != null;

        /// <summary>
        /// A campaign with no player state is one the user has not joined yet; the entry-related
        /// properties key off this.
        /// </summary>
        public bool IsEntry => HasCampaign && _campaign.Player == null;

        /// <summary>
        /// Starting also needs the entry window still open. EntrySeconds counts down from the
        /// snapshot and reaches zero when the start or end deadline passes.
        /// </summary>
        public bool CanStart => IsEntry && _fresh && !IsLoading && IsAvailable && EntrySeconds > 0;

        public bool HasError => !string.IsNullOrEmpty(_errorKey);

        public bool CanRetry => HasError && IsAvailable && !IsLoading;

        /// <summary>
        /// Requires fresh data, an Active player status and at least one running mission view
        /// model.
        /// </summary>
        public bool HasActiveMission => _fresh &&
            _campaign?.Player?.Status == "Active" &&
            Missions.Any(mission => mission.IsRunning);

        public string Title => _campaign?.Title ?? MissionsText.Get("MissionsTitle");

        public string MenuText => MissionsText.Get("MissionsTitle");

        /// <summary>
        /// Empty unless the data is fresh and the connection is usable. Shows a new label for a
        /// joinable campaign still inside its entry window, or completed/total while the player
        /// status is Active, for example 2 and 5 passed to MissionsMenuProgress.
        /// </summary>
        public string MenuBadgeText
        {
            get
            {
                if (!_fresh || !IsAvailable || !HasCampaign)
                    return "";
                if (IsEntry)
                    return EntrySeconds > 0 ? MissionsText.Get("MissionsNew") : "";
                return _campaign.Player.Status == "Active"
                    ? MissionsText.Format("MissionsMenuProgress", CompletedCount, MissionCount)
                    : "";
            }
        }

        public string RetryText => MissionsText.Get("MissionsRetry");

        public string StartText => MissionsText.Get("MissionsStart");

        public string BonusTitle => MissionsText.Get("MissionsCompletionBonus");

        public string ErrorText => HasError ? MissionsText.Get(_errorKey) : "";

        public string EmptyText => IsLoading ? MissionsText.Get("MissionsLoading") :
            HasError ? "" : MissionsText.Get("MissionsEmpty");

        /// <summary>
        /// Stale data with a campaign present reads as updating. Otherwise the player status
        /// selects the key: Expired gives MissionStatusExpired, and no player state gives an empty
        /// string.
        /// </summary>
        public string StatusText
        {
            get
            {
                if (!_fresh && HasCampaign)
                    return MissionsText.Get("MissionsUpdating");
                return _campaign?.Player == null
                    ? "" : MissionsText.Get("MissionStatus" + _campaign.Player.Status);
            }
        }

        public string IntroText => HasCampaign
            ? MissionsText.Format(Missions.Count == 1 ? "MissionsIntroOne" : "MissionsIntro", Missions.Count)
            : "";

        public string StartHint => IsEntry && _campaign.ScheduleMode == "Relative"
            ? MissionsText.Get("MissionsStartHint") : "";

        public string BonusReward => MissionsText.Reward(_campaign?.Reward);

        public string BonusImage => MissionsText.RewardImage(_campaign?.Reward);

        public string BonusSummary => MissionsText.RewardSummary(_campaign?.Reward);

        public string CampaignLabel => MissionsText.Get("MissionsCampaignLabel");

        public string MissionCountLabel => MissionsText.Get(
            MissionCount == 1 ? "MissionsCountLabelOne" : "MissionsCountLabel");

        public string SummaryDoneText => MissionsText.Get("MissionsSummaryDone");

        /// <summary>
        /// When BonusText is empty, shows a hint built from the number of missions still to do: all
        /// of them at entry, otherwise total minus completed. A count of one appends One to the
        /// key, so 4 missions with 3 completed gives MissionsBonusActiveHintOne with argument 1.
        /// </summary>
        public string BonusHint => HasCampaign && BonusText.Length == 0
            ? MissionsText.Format((IsEntry ? "MissionsBonusEntryHint" : "MissionsBonusActiveHint") +
                ((IsEntry ? MissionCount : MissionCount - CompletedCount) == 1 ? "One" : ""),
                IsEntry ? MissionCount : MissionCount - CompletedCount)
            : HasCampaign ? BonusText : "";

        public string OrderTile => MissionsText.Get(
            _campaign?.MissionOrder == "Sequential" ? "MissionsInstant" : "MissionsAnyOrderTile");

        public string OrderTileCaption => MissionsText.Get(
            _campaign?.MissionOrder == "Sequential" ? "MissionsNextOpens" : "MissionsPlayTogether");

        /// <summary>
        /// Sequential campaigns show a per-mission duration only if every mission shares one
        /// non-null value, otherwise a varies label. Free-order campaigns use the campaign
        /// duration, or a fixed-deadline label when none is set.
        /// </summary>
        public string DurationTile
        {
            get
            {
                if (!HasCampaign)
                    return "";
                if (_campaign.MissionOrder == "Sequential")
                {
                    // Distinct over nullable durations treats null as its own value, so a mix of 3
                    // days and none counts as two and falls to MissionsVaries.
                    var durations = Missions.Select(mission => mission.Definition.Duration).Distinct().ToList();
                    return durations.Count == 1 && Missions[0].Definition.Duration.HasValue
                        ? MissionsText.Days(Missions[0].Definition.Duration.Value)
                        : MissionsText.Get("MissionsVaries");
                }
                return _campaign.Duration.HasValue
                    ? MissionsText.Days(_campaign.Duration.Value)
                    : MissionsText.Get("MissionsFixedDeadline");
            }
        }

        public string DurationTileCaption => MissionsText.Get(
            _campaign?.MissionOrder == "Sequential" ? "MissionsPerMission" : "MissionsAllMissions");

        public string MissionListCaption => HasCampaign
            ? MissionsText.Format("MissionsListCaption",
                MissionsText.Get(_campaign.MissionOrder == "Sequential" ? "MissionsInOrder" : "MissionsAnyOrderTile"),
                DurationTile)
            : "";

        /// <summary>
        /// Outside a fresh, Active campaign this falls back to StatusText. For sequential order it
        /// names the first Active mission and switches to the last-mission wording when that
        /// mission's number equals MissionCount.
        /// </summary>
        public string CampaignHint
        {
            get
            {
                if (!_fresh || _campaign?.Player?.Status != "Active")
                    return StatusText;
                if (_campaign.MissionOrder != "Sequential")
                    return MissionsText.Get("MissionsParallelHint");
                MissionViewModel current = Missions.FirstOrDefault(mission =>
                    mission.Status == "Active");
                // No Active mission while the campaign is Active means the next mission's state
                // has not arrived yet.
                if (current == null)
                    return MissionsText.Get("MissionsUpdating");
                return MissionsText.Format(current.Number < MissionCount
                    ? "MissionsSequentialHint" : "MissionsLastMissionHint", current.Number);
            }
        }

        public int CompletedCount => Missions.Count(mission => mission.Status == "Completed");

        public int MissionCount => Missions.Count;

        public string BonusProgressText => HasCampaign
            ? MissionsText.Format("MissionsBonusProgress", CompletedCount, MissionCount) : "";

        /// <summary>
        /// Won if the player's reward flag is set; lost once any mission or the campaign itself is
        /// Expired or Stopped; otherwise empty, so BonusHint shows its count hint instead.
        /// </summary>
        public string BonusText => HasCampaign
            ? (_campaign.Player?.RewardWon == true ? MissionsText.Get("MissionsRewardWon")
               : (Missions.Any(mission =>
                   mission.Status == "Expired" || mission.Status == "Stopped") ||
                  _campaign.Player?.Status == "Stopped" ||
                  _campaign.Player?.Status == "Expired")
                ? MissionsText.Get("MissionsBonusLost") : "")
            : "";

        /// <summary>
        /// Seconds left: LastStartIn for Relative schedules, EndIn otherwise, each measured from
        /// the moment the snapshot was received.
        /// </summary>
        public double EntrySeconds =>
            MissionsText.Remaining(_campaign?.ScheduleMode == "Relative"
                ? _campaign.LastStartIn : _campaign?.EndIn, _receivedAt);

        public string EntryTimeText => HasCampaign && IsEntry
            ? MissionsText.Format(_campaign.ScheduleMode == "Relative"
                ? "MissionsStartBefore" : "MissionsEndsIn",
                MissionsText.Countdown(EntrySeconds))
            : "";

        /// <summary>
        /// Only Absolute campaigns show a shared end countdown while active. It reuses EntrySeconds
        /// because that reads EndIn for non-Relative schedules. !IsEntry ensures the player state
        /// exists before Status is read.
        /// </summary>
        public string CampaignTimeText => HasCampaign && _fresh && !IsEntry &&
            _campaign.ScheduleMode == "Absolute" && _campaign.Player.Status == "Active"
            ? MissionsText.Format("MissionsEndsIn", MissionsText.Countdown(EntrySeconds))
            : "";

        public string OrderText => HasCampaign
            ? MissionsText.Get(_campaign.MissionOrder == "Sequential"
                ? "MissionsRightAway" : "MissionsAnyOrder")
            : "";

        /// <summary>
        /// Long-form counterpart of DurationTile. Free order prints the campaign-wide duration or
        /// nothing; sequential order prints the shared per-mission duration or an
        /// individual-durations label.
        /// </summary>
        public string DurationText
        {
            get
            {
                if (!HasCampaign)
                    return "";
                if (_campaign.MissionOrder != "Sequential")
                    return _campaign.Duration.HasValue
                        ? MissionsText.Format("MissionsDurationAll", MissionsText.Days(_campaign.Duration.Value))
                        : "";
                var durations = Missions.Select(mission => mission.Definition.Duration).Distinct().ToList();
                return durations.Count == 1 && Missions[0].Definition.Duration.HasValue
                    ? MissionsText.Format("MissionsDurationPerMission",
                        MissionsText.Days(Missions[0].Definition.Duration.Value))
                    : MissionsText.Get("MissionsIndividualDurations");
            }
        }

        /// <summary>
        /// Absolute end date shown in local time in the short general date and time format.
        /// </summary>
        public string ScheduleText => HasCampaign && _campaign.ScheduleMode == "Absolute" && _campaign.EndDate.HasValue
            ? MissionsText.Format("MissionsEndsAt", _campaign.EndDate.Value.ToLocalTime().ToString("g"))
            : "";

        /// <summary>
        /// Binds the service to a connection. Calling it again with the same instance does nothing.
        /// A different instance first runs Shutdown, so no handlers or state from the previous
        /// connection remain. Subscriptions are made before the first Refresh so that its reply has
        /// a handler.
        /// </summary>
        public void Initialize(OBROZO connection)
        {
            if (ReferenceEquals(_connection, connection))
                return;
            Shutdown();
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _connection.OnCustomMessage += OnCustomMessage;
            _connection.OnServerMsg += OnServerMessage;
            _connection.OnReconnecting += OnDisconnected;
            _connection.OnDisconnect += OnDisconnected;
            _connection.OnReconnected += OnReconnected;
            _connection.OnConnected += OnConnected;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            // Background-priority timer ticking once a second. OnTick uses it for countdowns, the
            // request timeout and expiry refreshes.
            _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += OnTick;
            _timer.Start();
            // Bindings see IsEnabled turn true before the request is sent.
            Notify();
            Refresh();
        }

        /// <summary>
        /// Detaches from the connection and clears all campaign state. Incrementing _generation
        /// first turns any callback already queued through Dispatch into a no-op. Closing the
        /// window raises its Closed handler, which resets _window.
        /// </summary>
        public void Shutdown()
        {
            _generation++;
            if (_connection != null)
            {
                _connection.OnCustomMessage -= OnCustomMessage;
                _connection.OnServerMsg -= OnServerMessage;
                _connection.OnReconnecting -= OnDisconnected;
                _connection.OnDisconnect -= OnDisconnected;
                _connection.OnReconnected -= OnReconnected;
                _connection.OnConnected -= OnConnected;
                SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            }
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= OnTick;
                _timer = null;
            }
            _connection = null;
            _window?.Close();
            _campaign = null;
            Missions.Clear();
            _missionsById.Clear();
            _notified.Clear();
            _loading = _starting = _fresh = _refreshAgain = false;
            _expiryRefreshSent = false;
            _errorKey = null;
            NotificationsCleared?.Invoke(this, EventArgs.Empty);
            Notify();
        }

        /// <summary>
        /// Opens or restores the single lobby window and then requests data. The refresh is queued
        /// behind any request already in flight, so the window ends up showing data requested after
        /// it opened.
        /// </summary>
        public void ShowWindow()
        {
            if (!IsEnabled)
                return;
            if (_window == null)
            {
                _window = new WinMissionsLobby();
                // Clearing the field on close lets the next call create a new window.
                _window.Closed += (sender, args) => _window = null;
                _window.Show();
            }
            else if (_window.WindowState == WindowState.Minimized)
            {
                _window.WindowState = WindowState.Normal;
            }
            _window.Activate();
            Refresh(true);
        }

        /// <summary>
        /// Requests the active campaign. Without a usable connection it records a disconnected
        /// error instead. If a request is already pending, nothing is sent: with queueIfBusy the
        /// refresh is replayed after the next snapshot, otherwise it is dropped. Clears the error
        /// and stamps the request time for the timeout.
        /// </summary>
        public void Refresh(bool queueIfBusy = false)
        {
            if (!IsAvailable)
            {
                Fail("MissionsDisconnected");
                return;
            }
            if (IsLoading)
            {
                // Or-assignment, so a later unqueued call does not cancel an earlier queued one.
                _refreshAgain |= queueIfBusy;
                return;
            }
            _loading = true;
            _errorKey = null;
            _requestAt = Stopwatch.GetTimestamp();
            _connection.Send(new ClientMsg { Type = ClientMsgType.ActiveCampaign });
            Notify();
        }

        /// <summary>
        /// Asks the server to join the current campaign, only when CanStart holds. _starting blocks
        /// further refreshes until a snapshot, an error or the timeout clears it.
        /// </summary>
        public void Start()
        {
            if (!CanStart)
                return;
            _starting = true;
            _errorKey = null;
            _requestAt = Stopwatch.GetTimestamp();
            _connection.Send(new ClientMsg { Type = ClientMsgType.StartCampaign, Value = _campaign.Id });
            Notify();
        }

        /// <summary>
        /// Re-raises change notifications for every mission and for the service so localized text
        /// is read again. An EmoticonsInfo message also runs this.
        /// </summary>
        public void Translate()
        {
            foreach (MissionViewModel mission in Missions)
                mission.Notify();
            Notify();
        }

        /// <summary>
        /// Called from the connection's thread. Filters message types, takes the receive timestamp
        /// at once so countdowns are not shifted by dispatcher delay, and parses on the UI thread.
        /// A JSON null ActiveCampaign payload means no campaign. Any JsonException, including the
        /// validation failures thrown below, becomes an invalid-data error.
        /// </summary>
        private void OnCustomMessage(OBROZO sender, CustomMessageType type, object payload)
        {
            if (type == CustomMessageType.EmoticonsInfo)
            {
                Dispatch(sender, Translate);
                return;
            }
            if (type != CustomMessageType.ActiveCampaign && type != CustomMessageType.CampaignProgress)
                return;
            long receivedAt = Stopwatch.GetTimestamp();
            Dispatch(sender, () =>
            {
                try
                {
                    if (!(payload is JToken data))
                        throw new JsonSerializationException("Missing Missions payload.");
                    if (type == CustomMessageType.ActiveCampaign)
                        ApplySnapshot(data.Type == JTokenType.Null ? null : data.ToObject<ActiveCampaign>(),
                            receivedAt);
                    else
                        ApplyProgress(data.ToObject<CampaignProgress>(), receivedAt);
                }
                catch (JsonException ex)
                {
                    Logger.Log("Invalid Missions message", ex, false);
                    Fail("MissionsInvalidData");
                }
            });
        }

        /// <summary>
        /// Accepts Active, Completed, Expired and Stopped; Locked is allowed only when mission is
        /// true. Null passes, so callers decide whether state is required.
        /// </summary>
        private static void ValidateState(CampaignPlayerState state, bool mission)
        {
            if (state == null)
                return;
            if (state.Status != "Active" && state.Status != "Completed" &&
                state.Status != "Expired" && state.Status != "Stopped" &&
                (!mission || state.Status != "Locked"))
            {
                throw new JsonSerializationException("Unknown Missions status: " + state.Status);
            }
        }

        /// <summary>
        /// A reward is required and must be Cash, Emoji or TournamentTicket.
        /// </summary>
        private static void ValidateReward(MissionReward reward)
        {
            if (reward == null || reward.Type != "Cash" && reward.Type != "Emoji" &&
                reward.Type != "TournamentTicket")
            {
                throw new JsonSerializationException("Missing or unknown Missions reward.");
            }
        }

        /// <summary>
        /// Target must be positive, and progress and the optional countdowns non-negative; null
        /// countdowns pass. Each dealt index must fall inside the comma-separated CardPattern. With
        /// a three-part pattern, indices 0 to 2 pass and 3 throws; with no pattern, every index
        /// fails.
        /// </summary>
        private static void ValidateMissionState(MissionDefinition definition, MissionPlayerState state)
        {
            ValidateState(state, true);
            if (state == null)
                return;
            if (state.Target <= 0 || state.Progress < 0 || (state.DeadlineIn ?? 0) < 0 ||
                (state.DayEndsIn ?? 0) < 0)
            {
                throw new JsonSerializationException("Invalid mission progress counters: " + definition.Id);
            }
            if (state.PartsDealt != null)
            {
                int partCount = definition.CardPattern?.Split(',').Length ?? 0;
                if (state.PartsDealt.Any(index => index < 0 || index >= partCount))
                    throw new JsonSerializationException("Invalid mission pattern position: " + definition.Id);
            }
        }

        /// <summary>
        /// Replaces the campaign with a server snapshot, or clears it when null. Validation runs
        /// before any field is touched, so a rejected snapshot throws and leaves the previous state
        /// in place. For the same campaign id, view models are reused by mission id so bound items
        /// keep their identity. A different campaign also resets the sent-notification keys.
        /// </summary>
        private void ApplySnapshot(ActiveCampaign campaign, long receivedAt)
        {
            Dictionary<int, MissionViewModel> previousMissions;
            if (campaign != null)
            {
                // Rejects ids of zero or less, null or empty mission lists, null entries,
                // duplicate mission ids, and any unknown schedule mode or mission order.
                if (campaign.Id <= 0 || campaign.Missions == null || campaign.Missions.Count == 0 ||
                    campaign.Missions.Any(mission => mission == null) ||
                    campaign.Missions.Select(mission => mission.Id).Distinct().Count() != campaign.Missions.Count ||
                    campaign.ScheduleMode != "Relative" && campaign.ScheduleMode != "Absolute" ||
                    campaign.MissionOrder != "Sequential" && campaign.MissionOrder != "FreeOrder")
                {
                    throw new JsonSerializationException("Invalid campaign definition.");
                }
                ValidateState(campaign.Player, false);
                ValidateReward(campaign.Reward);
                foreach (MissionDefinition definition in campaign.Missions)
                {
                    if (!new[] { "PlayXHands", "PlayXTournaments", "GetSpecificHand",
                        "WinXHands", "WinWithHandStrength", "ConsecutiveDays",
                        "KnockOutPlayers", "CashInMTT" }.Contains(definition.Type) ||
                        definition.Id <= 0 || definition.Target <= 0 ||
                        campaign.Player != null && definition.Player == null || definition.Description == null)
                    {
                        throw new JsonSerializationException("Invalid mission definition: " + definition.Id);
                    }
                    ValidateMissionState(definition, definition.Player);
                    ValidateReward(definition.Reward);
                }
            }

            // The old index is copied before the fields are cleared so reusable view models can
            // still be looked up below.
            bool sameCampaign = campaign != null && campaign.Id == _campaign?.Id;
            previousMissions = sameCampaign ?
                new Dictionary<int, MissionViewModel>(_missionsById) :
                new Dictionary<int, MissionViewModel>();
            if (!sameCampaign)
            {
                _notified.Clear();
                NotificationsCleared?.Invoke(this, EventArgs.Empty);
            }
            _campaign = campaign;
            _receivedAt = receivedAt;
            Missions.Clear();
            _missionsById.Clear();
            if (campaign != null)
            {
                foreach (MissionDefinition definition in campaign.Missions)
                {
                    // Numbers are 1-based positions in the server's list order; the sequential
                    // hints and the next-mission lookup rely on them.
                    int number = Missions.Count + 1;
                    bool sequential = campaign.MissionOrder == "Sequential";
                    if (previousMissions.TryGetValue(definition.Id, out MissionViewModel mission))
                        mission.Update(definition, receivedAt, number, sequential);
                    else
                        mission = new MissionViewModel(definition, receivedAt, number, sequential);
                    Missions.Add(mission);
                    _missionsById.Add(mission.Id, mission);
                }
            }
            // A snapshot answers both refresh and start requests, so both flags end here.
            _loading = _starting = false;
            _fresh = true;
            // Keeps the sent flag only while an expiry condition still holds, so a later expiry
            // can trigger a new refresh.
            _expiryRefreshSent &= NeedsRefresh();
            _errorKey = null;
            Notify();
            // Replays a refresh queued by Refresh(true) while this request was in flight.
            if (_refreshAgain)
            {
                _refreshAgain = false;
                Refresh();
            }
        }

        /// <summary>
        /// Applies a pushed progress update. Updates for another player, another campaign, stale
        /// data or an unjoined campaign are ignored. Once the campaign is terminal, only a message
        /// repeating that status is accepted. All states are validated before any mission changes,
        /// so a bad message changes nothing. Toasts are collected first and raised only after state
        /// and bindings are updated.
        /// </summary>
        private void ApplyProgress(CampaignProgress progress, long receivedAt)
        {
            if (progress == null || progress.Missions == null)
                throw new JsonSerializationException("Missing campaign progress.");
            if (progress.IdPlayer != _connection.MyId)
                return;
            if (!_fresh || _campaign == null || progress.IdCampaign != _campaign.Id || _campaign.Player == null)
                return;
            if (IsTerminal(_campaign.Player.Status) && progress.Status != _campaign.Player.Status)
                return;
            ValidateState(progress, false);
            foreach (MissionPlayerState state in progress.Missions)
            {
                if (state == null || !_missionsById.ContainsKey(state.IdMission))
                    throw new JsonSerializationException("Unknown mission in progress message.");
                ValidateMissionState(_missionsById[state.IdMission].Definition, state);
            }
            var pending = new List<MissionToastEventArgs>();
            var completed = new List<MissionViewModel>();
            foreach (MissionPlayerState next in progress.Missions)
            {
                MissionViewModel mission = _missionsById[next.IdMission];
                // Terminal missions accept only a repeat of their status, and an Active mission is
                // never moved back to Locked.
                if (IsTerminal(mission.Status) && next.Status != mission.Status)
                    continue;
                if (mission.Status == "Active" && next.Status == "Locked")
                    continue;
                // Completion is announced once per mission id, and only for missions that already
                // had state and were not yet terminal.
                if (next.Status == "Completed")
                {
                    if (mission.Player != null && !IsTerminal(mission.Status) &&
                        _notified.Add("complete:" + mission.Id))
                        completed.Add(mission);
                }
                else
                {
                    string notification = GetNotification(mission, next);
                    if (notification != null)
                        pending.Add(new MissionToastEventArgs(progress.IdTable, notification));
                }
                // Apply comes after GetNotification because that method compares against the
                // mission's previous state.
                mission.Apply(next, receivedAt);
            }
            // Completion toasts are built after every mission is applied, so the following mission
            // (number + 1) is already Active if the same message unlocked it. For example,
            // finishing mission 2 links to mission 3.
            foreach (MissionViewModel mission in completed)
            {
                MissionViewModel nextMission = _campaign.MissionOrder == "Sequential" &&
                    progress.Status == "Active"
                    ? Missions.FirstOrDefault(candidate => candidate.Number == mission.Number + 1 &&
                        candidate.Status == "Active")
                    : null;
                pending.Add(new MissionToastEventArgs(progress.IdTable,
                    new MissionCompletionNotification(Title, mission, nextMission)));
            }
            // The campaign bonus toast fires once per campaign, on the transition into Completed
            // with the reward won.
            if (progress.Status == "Completed" && progress.RewardWon &&
                _campaign.Player.Status != "Completed" && _notified.Add("campaign"))
            {
                pending.Add(new MissionToastEventArgs(progress.IdTable,
                    new MissionCompletionNotification(Title, CompletedCount, MissionCount, BonusReward)));
            }
            // The progress message becomes the new player state, so its Status now drives every
            // campaign-level property.
            _campaign.Player = progress;
            _expiryRefreshSent &= NeedsRefresh();
            Notify();
            // A stopped campaign withdraws existing toasts and raises none of the pending ones.
            if (progress.Status == "Stopped")
            {
                NotificationsCleared?.Invoke(this, EventArgs.Empty);
                return;
            }
            foreach (MissionToastEventArgs notification in pending)
                ToastReady?.Invoke(this, notification);
        }

        /// <summary>
        /// Builds the text for a step that does not complete the mission; both the stored and
        /// incoming states must be Active. Count-type missions report only the highest newly
        /// crossed quarter mark. With target 20 and progress going from 4 to 11, the 25 mark (5)
        /// and the 50 mark (10) are both crossed and recorded, and the toast says 50.
        /// </summary>
        private string GetNotification(MissionViewModel mission, MissionPlayerState next)
        {
            MissionPlayerState previous = mission.Player;
            if (previous == null || IsTerminal(previous.Status))
                return null;
            if (previous.Status != "Active" || next.Status != "Active")
                return null;
            MissionDefinition definition = mission.Definition;
            if (definition.Type == "PlayXHands" || definition.Type == "WinXHands" ||
                definition.Type == "WinWithHandStrength")
            {
                int milestone = 0;
                foreach (int percent in new[] { 25, 50, 75 })
                {
                    // Comparing progress*100 with target*percent in 64-bit arithmetic avoids the
                    // rounding that integer division would cause.
                    if (previous.Progress * 100L < (long)next.Target * percent &&
                        next.Progress * 100L >= (long)next.Target * percent &&
                        _notified.Add(mission.Id + ":" + percent))
                    {
                        milestone = percent;
                    }
                }
                return milestone > 0 ? MissionsText.Format("MissionsMilestone", mission.Name, milestone) : null;
            }
            // Consecutive-day missions announce each day gained, for example progress 3 with
            // target 7.
            if (definition.Type == "ConsecutiveDays")
            {
                return next.Progress > previous.Progress
                    ? MissionsText.Format("MissionsDayCompleted", mission.Name, next.Progress, next.Target)
                    : null;
            }
            // Other types announce any progress gain with a type-specific phrase, such as the
            // MissionProgressKnockOutPlayers key.
            if (next.Progress > previous.Progress)
            {
                return MissionsText.Format("MissionsStepProgress", mission.Name,
                    MissionsText.Format("MissionProgress" + definition.Type, next.Progress, next.Target));
            }
            // With no count change, a specific-hand mission can still report newly dealt pattern
            // parts. Indices already present before are excluded, and the rest map to trimmed
            // pattern text.
            if (definition.Type == "GetSpecificHand" && next.PartsDealt != null)
            {
                string[] pattern = definition.CardPattern.Split(',');
                string[] newParts = next.PartsDealt.Except(previous.PartsDealt ?? new int[0])
                    .Select(index => pattern[index].Trim()).ToArray();
                if (newParts.Length > 0)
                    return MissionsText.Format("MissionsHandDealt", mission.Name, string.Join(", ", newParts));
            }
            return null;
        }

        /// <summary>
        /// Handles the server's replies to this service's requests. Errors addressed to this player
        /// or carrying no player id become error text. Codes 830 through 836 map to their own keys
        /// (832 gives MissionsError832); any other code gives the generic load error. A successful
        /// campaign response with Value 0 clears the campaign; other successful responses change
        /// nothing here.
        /// </summary>
        private void OnServerMessage(OBROZO sender, ServerMsg message)
        {
            if (message.Type != ServerMsgType.ActiveCampaignResponse &&
                message.Type != ServerMsgType.StartCampaignResponse)
                return;
            Dispatch(sender, () =>
            {
                if (message.IdPlayer != 0 && message.IdPlayer != sender.MyId)
                    return;
                if (message.ErrorCode != Error.NoError)
                {
                    int code = (int)message.ErrorCode;
                    Fail(code >= 830 && code <= 836 ? "MissionsError" + code : "MissionsLoadError");
                    return;
                }
                if (message.Type == ServerMsgType.ActiveCampaignResponse && message.Value == 0)
                    ApplySnapshot(null, Stopwatch.GetTimestamp());
            });
        }

        /// <summary>
        /// Runs once a second. It times out a request pending for 15 seconds, advances countdowns
        /// of active missions, and sends one refresh when an expiry condition is reached. The
        /// time-based properties are re-announced by name, leaving other bindings untouched.
        /// </summary>
        private void OnTick(object sender, EventArgs args)
        {
            if (IsLoading && Stopwatch.GetTimestamp() - _requestAt >= 15L * Stopwatch.Frequency)
                Fail("MissionsTimeout");
            if (_fresh)
            {
                foreach (MissionViewModel mission in Missions)
                    if (mission.Status == "Active")
                        mission.Tick();
                bool refreshNeeded = NeedsRefresh();
                _expiryRefreshSent &= refreshNeeded;
                // Only one expiry refresh is sent until the condition clears, so a snapshot that
                // still shows the condition does not cause a request every second.
                if (refreshNeeded && !_expiryRefreshSent && !IsLoading && IsAvailable)
                {
                    _expiryRefreshSent = true;
                    Refresh();
                }
            }
            foreach (string property in new[] { nameof(CanStart), nameof(HasActiveMission),
                nameof(MenuBadgeText), nameof(EntryTimeText), nameof(CampaignTimeText) })
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Shared failure path: ends any pending request, drops the queued refresh, marks the data
        /// stale and stores the text key. Missions stay in the list but are each marked stale until
        /// the next snapshot.
        /// </summary>
        private void Fail(string key)
        {
            _loading = _starting = _refreshAgain = false;
            _fresh = false;
            _errorKey = key;
            foreach (MissionViewModel mission in Missions)
                mission.MarkStale();
            Notify();
        }

        /// <summary>
        /// Completed, Expired and Stopped are final; ApplyProgress does not move a campaign or
        /// mission out of them.
        /// </summary>
        private static bool IsTerminal(string status) => status == "Completed" ||
            status == "Expired" || status == "Stopped";

        /// <summary>
        /// True when the entry window has closed, when an Absolute campaign's end has passed while
        /// it is Active, or when a mission awaits state or is a consecutive-days mission whose day
        /// countdown reached zero.
        /// </summary>
        private bool NeedsRefresh() => IsEntry && EntrySeconds <= 0 ||
            (_campaign?.ScheduleMode == "Absolute" && _campaign.Player?.Status == "Active" &&
             EntrySeconds <= 0) ||
            Missions.Any(mission => mission.IsAwaitingState ||
                mission.IsConsecutiveDays && mission.DaySeconds <= 0);

        /// <summary>
        /// The current connection is captured before dispatching, so the queued work is dropped if
        /// another connection is bound in the meantime. A forced disconnect discards the campaign
        /// entirely; other drops keep it as stale data.
        /// </summary>
        private void OnDisconnected()
        {
            OBROZO connection = _connection;
            Dispatch(connection, () =>
            {
                if (connection.ForceDisconnect)
                {
                    _campaign = null;
                    Missions.Clear();
                    _missionsById.Clear();
                    _notified.Clear();
                }
                Fail("MissionsDisconnected");
                NotificationsCleared?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Connect and reconnect both request a new snapshot on the UI thread.
        /// </summary>
        private void OnConnected(OBROZO sender, MemberProfile profile) => Dispatch(sender, () => Refresh());

        private void OnReconnected() => Dispatch(_connection, () => Refresh());

        /// <summary>
        /// On resume from sleep the data is marked stale with the updating message, toasts are
        /// withdrawn and a new snapshot is requested. Fail runs first because it clears any pending
        /// request, so the following Refresh sends whenever the connection is usable.
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs args)
        {
            if (args.Mode == PowerModes.Resume)
            {
                Dispatch(_connection, () =>
                {
                    Fail("MissionsUpdating");
                    NotificationsCleared?.Invoke(this, EventArgs.Empty);
                    Refresh();
                });
            }
        }

        /// <summary>
        /// Queues work on the WPF dispatcher at background priority. Nothing is queued without an
        /// application dispatcher or once its shutdown has started. Queued work runs only if no
        /// Shutdown happened since and the captured connection is still the bound one; a null
        /// connection never runs.
        /// </summary>
        private void Dispatch(OBROZO connection, Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.HasShutdownStarted)
                return;
            int generation = _generation;
            dispatcher.BeginInvoke(DispatcherPriority.Background, () =>
            {
                if (generation == _generation && connection != null && ReferenceEquals(connection, _connection))
                    action();
            });
        }

        /// <summary>
        /// An empty property name tells WPF bindings that every property may have changed.
        /// </summary>
        private void Notify() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
