using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyneNor.GameServer
{
    /// <summary>The stand-in's state and its answer to each ClientMsg. Every change runs under one lock.</summary>
    public sealed class Lobby
    {
        private readonly object _sync = new object();
        private readonly List<CurrencyInfo> _currencies = new List<CurrencyInfo>();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<int, RingTable> _tables = new Dictionary<int, RingTable>();
        private readonly Dictionary<int, Tourney> _tourneys = new Dictionary<int, Tourney>();
        private readonly Dictionary<long, HandRecord> _hands = new Dictionary<long, HandRecord>();
        private readonly Dictionary<long, string> _receipts = new Dictionary<long, string>();
        private readonly HashSet<Session> _lobbyWatchers = new HashSet<Session>();
        private readonly Timer _clock;
        private int _nextAccountId = 1000;
        private int _nextTableId;
        private long _nextChatId;
        private long _nextHandNumber = 1;
        private long _nextTransactionId;

        public Lobby(string dataFile)
        {
            Data = JsonConvert.DeserializeObject<LobbyData>(File.ReadAllText(dataFile));
            foreach (var (currency, limits) in Data.Cashier)
            {
                var known = CurrencyInfo.All.First(c => c.Currency == currency);
                var info = new CurrencyInfo(currency, known.Name, known.Symbol, known.SymbolAfter, known.Multiplier, known.NbDecimalVisible, known.Iso) { IsVisibleToClient = true };
                JsonConvert.PopulateObject(limits.ToString(), info);
                _currencies.Add(info);
            }
            foreach (var summary in Data.Tables)
            {
                _tables[summary.Id] = new RingTable(this, summary, null);
                _nextTableId = Math.Max(_nextTableId, summary.Id);
            }
            foreach (var tournament in Data.Tournaments)
            {
                tournament.Summary.DateStarting = DateTime.UtcNow.AddSeconds(tournament.Summary.StartIn);
                _tourneys[tournament.Summary.Id] = new Tourney(tournament.Summary, tournament.Blinds);
            }
            _clock = new Timer(_ => Run(StartTournaments), null, 1000, 1000);
        }

        public LobbyData Data { get; }

        /// <summary>The stand-in payment provider: it takes no payment, so it answers unpaid; only the tests set it.</summary>
        public bool PaymentsArePaid { get; set; }

        public static ServerMsg Err(Error error)
        {
            return new ServerMsg(ServerMsgType.Error, 0, (long)error) { ErrorCode = error };
        }

        public void Log(string text)
        {
            Console.WriteLine("[GameServer] " + text);
        }

        public void Run(Action action)
        {
            lock (_sync)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log(ex.ToString());
                }
            }
        }

        public void After(int seconds, Action action)
        {
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => Run(action));
        }

        public long NextHandNumber()
        {
            return _nextHandNumber++;
        }

        public void Record(HandRecord hand)
        {
            _hands[hand.Number] = hand;
        }

        /// <summary>Answers one message; most come as a ClientMsg, a few (the profile update) as the model they carry.</summary>
        public void Handle(Session session, ClientMsg msg, JObject json)
        {
            Run(() =>
            {
                var account = session.Account;
                if (account == null && msg.Type != ClientMsgType.Connect && msg.Type != ClientMsgType.Ping && msg.Type != ClientMsgType.Version)
                {
                    session.Send(Err(Error.NotConnected));
                    return;
                }

                switch (msg.Type)
                {
                    case ClientMsgType.Connect:
                        Login(session, msg);
                        break;

                    case ClientMsgType.Version:
                    case ClientMsgType.Disconnect:
                        break;

                    case ClientMsgType.Ping:
                        session.Send(new ServerMsg(ServerMsgType.Pong, 0, DateTime.UtcNow.Ticks, msg.Value2));
                        break;

                    case ClientMsgType.MemberProfile:
                        session.Send(CustomMessageType.MemberProfile, account.Profile);
                        break;

                    case ClientMsgType.UpdateMemberProfile:
                        UpdateProfile(account, json.ToObject<MemberProfile>());
                        break;

                    case ClientMsgType.AccountChangePassword:
                        ChangePassword(session, account, msg);
                        break;

                    case ClientMsgType.GetAuthToken:
                        var token = Guid.NewGuid().ToString("N");
                        _tokens[token] = account;
                        session.Send(new ServerMsg(ServerMsgType.AuthToken) { Text = token });
                        break;

                    case ClientMsgType.GetTables:
                        SendTables(session, account, msg);
                        break;

                    case ClientMsgType.SubscribeLiveLobby:
                        _lobbyWatchers.Add(session);
                        SendStats();
                        break;

                    case ClientMsgType.GetTableSummary:
                        if (_tables.TryGetValue((int)(msg.Value != 0 ? msg.Value : msg.IdTable), out var summarized))
                            session.Send(CustomMessageType.TableSummary, summarized.Summary);
                        break;

                    case ClientMsgType.SubscribeLiveLobbySelected:
                        if (_tables.TryGetValue(msg.IdTable, out var selected))
                            session.Send(CustomMessageType.LiveLobbyRingSelected, new LiveLobbyRingSelected
                            {
                                IdTable = selected.Id,
                                WaitingListName = new List<string>(),
                                Players = new ObservableCollection<SeatPlayerNameChips>(selected.Seats.Where(s => s != null)
                                    .Select(s => new SeatPlayerNameChips { Rank = (byte)s.Rank, Name = s.Account.Name, Money = s.Money, PlayerId = s.Account.Id }))
                            });
                        break;

                    case ClientMsgType.JoinTable:
                    case ClientMsgType.GetTableDetail:
                    case ClientMsgType.PrivateTablePassword:
                    case ClientMsgType.LeaveTable:
                    case ClientMsgType.TakeSeat:
                    case ClientMsgType.BuyChips:
                    case ClientMsgType.ChangeStatus:
                    case ClientMsgType.Bid:
                    case ClientMsgType.UseSpellRequest:
                        if (_tables.TryGetValue(msg.IdTable, out var table))
                            table.Handle(session, account, msg);
                        else
                            session.Send(Err(Error.TableDoesntExist));
                        break;

                    case ClientMsgType.Chat:
                        Chat(session, account, msg);
                        break;

                    case ClientMsgType.RequestMixedTablesDetails:
                        if (_tables.TryGetValue((int)msg.Value, out var mixed) && mixed.Mix != null)
                            session.Send(CustomMessageType.MixTablesDetails, mixed.Mix);
                        break;

                    case ClientMsgType.SetPlayerNotes:
                    case ClientMsgType.SetPlayerColor:
                        SetNote(account, msg);
                        break;

                    case ClientMsgType.GetTournamentSummary:
                    case ClientMsgType.MTTView:
                    case ClientMsgType.MTTRegister:
                    case ClientMsgType.RequestBlindSchedule:
                        Tournament(session, account, msg);
                        break;

                    case ClientMsgType.SetMTTAutoRebuy:
                        session.Send(new ServerMsg(ServerMsgType.SetMTTAutoRebuyReponse, 0, msg.Value));
                        break;

                    case ClientMsgType.SetMTTAutoAddOn:
                        session.Send(new ServerMsg(ServerMsgType.SetMTTAutoAddOnReponse, 0, msg.Value));
                        break;

                    case ClientMsgType.DepositInitiate:
                        Deposit(session, account, msg);
                        break;

                    case ClientMsgType.WithdrawalRequest:
                        Withdraw(session, account, msg);
                        break;

                    case ClientMsgType.WithdrawalCancel:
                        CancelWithdrawal(account, msg.Currency);
                        break;

                    case ClientMsgType.RequestTransactionHistory:
                        session.Send(CustomMessageType.TransactionsHistory, account.Transactions.Where(t => t.Currency == msg.Currency).ToList());
                        break;

                    case ClientMsgType.TransferMoney:
                        Transfer(session, account, msg);
                        break;

                    case ClientMsgType.GiftUnlock:
                        UnlockGift(session, account, msg);
                        break;

                    case ClientMsgType.HandHistory:
                        session.Send(CustomMessageType.HandHistory, new HandHistory { Hands = account.Hands, NearHandNumber = msg.Value });
                        break;

                    case ClientMsgType.HandReplay:
                    case ClientMsgType.HandReplay2:
                        Replay(session, account, msg);
                        break;

                    case ClientMsgType.ActiveCampaign:
                        // no mission campaign runs on the stand-in
                        session.Send(CustomMessageType.ActiveCampaign, null);
                        break;

                    case ClientMsgType.StartCampaign:
                        session.Send(Err(Error.CampaignNotFound));
                        break;

                    default:
                        Log("ignored " + msg);
                        break;
                }
            });
        }

        public void Disconnected(Session session)
        {
            Run(() =>
            {
                foreach (var table in _tables.Values)
                    table.Watchers.Remove(session);
                foreach (var tourney in _tourneys.Values)
                    tourney.Watchers.Remove(session);
                _lobbyWatchers.Remove(session);

                var account = session.Account;
                if (account == null)
                    return;
                account.Sessions.Remove(session);
                if (account.Sessions.Count == 0)
                {
                    foreach (var table in _tables.Values.Where(t => t.Tourney == null))
                        table.Leave(account);
                }
                SendStats();
            });
        }

        public bool IsToken(string token)
        {
            lock (_sync)
                return token != null && _tokens.ContainsKey(token);
        }

        public string Receipt(long id)
        {
            lock (_sync)
                return _receipts.GetValueOrDefault(id, "No such transaction.");
        }

        #region Login and account

        private void Login(Session session, ClientMsg msg)
        {
            var name = msg.Str1?.Trim();
            // an empty password creates no account; for an existing one it is a wrong password
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(msg.Str2) && !_accounts.ContainsKey(name))
            {
                session.Send(Err(Error.LoginUserNotFound));
                return;
            }

            if (!_accounts.TryGetValue(name, out var account))
            {
                account = new Account(new MemberProfile { Id = ++_nextAccountId, Username = name, ProfileForm = Data.ProfileForm }, msg.Str2);
                foreach (var balance in Data.StartingBalances)
                    account[balance.Currency, balance.Type] += balance.Amount;
                foreach (var gift in Data.Gifts)
                {
                    var copy = JObject.FromObject(gift).ToObject<Gift>();
                    copy.IdMember = account.Id;
                    copy.Date = DateTime.UtcNow;
                    copy.Expiration = DateTime.UtcNow.AddDays(30);
                    account.Gifts.Add(copy);
                }
                _accounts[name] = account;
            }
            else if (account.Password != msg.Str2)
            {
                session.Send(Err(Error.LoginWrongPassword));
                return;
            }

            session.Account?.Sessions.Remove(session);
            session.Account = account;
            account.Sessions.Add(session);

            // a setting may name a page of this server: {host} is the address the client reached it at
            session.Send(CustomMessageType.Settings, Data.Settings.ToDictionary(s => s.Key, s => s.Value.Replace("{host}", session.Host)));
            session.Send(CustomMessageType.SkinsInfo, Data.SkinsInfo);
            session.Send(CustomMessageType.CurrenciesInfo, _currencies);
            session.Send(CustomMessageType.GatewaysInfo, Data.Gateways);
            session.Send(CustomMessageType.Gifts, account.Gifts);
            session.Send(CustomMessageType.Tickets, account.Tickets);
            session.Send(account.BalanceKeys.Select(k => account.Balance(k.Item1, k.Item2)).ToArray());
            // the first profile a connection gets is what the client takes as logged in
            session.Send(CustomMessageType.MemberProfile, account.Profile);
            SendStats();
        }

        /// <summary>The account window sends the edited profile itself, its Type set to UpdateMemberProfile.</summary>
        private void UpdateProfile(Account account, MemberProfile update)
        {
            var profile = account.Profile;
            profile.FirstName = update.FirstName;
            profile.LastName = update.LastName;
            profile.Email = update.Email;
            profile.Address = update.Address;
            profile.City = update.City;
            profile.State = update.State;
            profile.Zip = update.Zip;
            profile.Country = update.Country;
            profile.Phone = update.Phone;
            profile.ProfileUpdated = true;
            account.Send(CustomMessageType.MemberProfile, profile);
        }

        /// <summary>A player's note or colour for another player; an empty one removes it.</summary>
        private static void SetNote(Account account, ClientMsg msg)
        {
            var preferences = account.Profile.Preferences;
            var notes = msg.Type == ClientMsgType.SetPlayerNotes ? preferences.PlayerNotes : preferences.PlayerColor;
            if (string.IsNullOrEmpty(msg.Str1))
                notes.Remove((int)msg.Value);
            else
                notes[(int)msg.Value] = msg.Str1;
            account.Send(CustomMessageType.MemberPreference, preferences);
        }

        private void ChangePassword(Session session, Account account, ClientMsg msg)
        {
            if (msg.Str2 != account.Password)
            {
                session.Send(Err(Error.ChangePasswordWrongOldPassword));
                return;
            }
            if (string.IsNullOrEmpty(msg.Str1))
            {
                session.Send(Err(Error.PasswordTooShort));
                return;
            }
            account.Password = msg.Str1;
            session.Send(new ServerMsg(ServerMsgType.AccountPasswordChangeResponse));
        }

        #endregion

        #region Lobby

        private void SendTables(Session session, Account account, ClientMsg msg)
        {
            // a request without filters (the lobby's first) lists every currency
            var currency = msg.Filters == null ? Currency.All : msg.Currency;
            var filters = msg.Filters ?? new ClientMsg.TableFilters();
            var type = filters.TableType == TableType.Undefined ? TableType.Ring : filters.TableType;
            if (type.HasFlag(TableType.Ring))
                session.Send(CustomMessageType.TableSummaries, _tables.Values
                    .Where(t => t.Tourney == null && Matches(t.Summary, currency, filters))
                    .Select(t => t.Summary).ToList());

            foreach (var (kind, reply) in new[] { (TableType.Tournament, CustomMessageType.TournamentsSummaries), (TableType.SitnGo, CustomMessageType.SitNGoSummaries), (TableType.SpinnGo, CustomMessageType.SpinNGoSummaries) })
            {
                if (type.HasFlag(kind))
                    session.Send(reply, _tourneys.Values
                        .Where(t => t.Summary.Type == kind && Matches(t.Summary, currency, filters))
                        .Select(t => t.SummaryFor(account)).ToList());
            }
        }

        private static bool Any<T>(List<T> wanted, T value)
        {
            return wanted == null || wanted.Count == 0 || wanted.Contains(value);
        }

        private bool Matches(TableSummary table, Currency currency, ClientMsg.TableFilters filters)
        {
            return (currency == Currency.All || table.Currency == currency)
                && Any(filters.Variants, table.Variant2)
                && Any(filters.Limits, table.Limit)
                && Any(filters.Speeds, table.Speed)
                && Any(filters.NbSeats, table.MaxPlayers)
                && Any(filters.Stakes, Stake(table))
                && !(filters.HideFull && table.PlayerCount >= table.MaxPlayers)
                && !(filters.HideEmpty && table.PlayerCount == 0)
                && (filters.ShowPrivate || !table.IsPrivate)
                && (!filters.ShowOnlyWithTip || table.CanTip);
        }

        private static bool Matches(TournamentSummary tournament, Currency currency, ClientMsg.TableFilters filters)
        {
            var status = tournament.Status2;
            return (currency == Currency.All || tournament.Currency == currency)
                && Any(filters.Variants, tournament.Variant2)
                && Any(filters.Limits, tournament.Limit)
                && Any(filters.Speeds, tournament.Speed)
                && (filters.ShowPrivate || !tournament.Private)
                && (!filters.FreerollOnly || tournament.Freeroll)
                && !(filters.HideFull && tournament.NbPlayerRegistered >= tournament.MaxPlayers)
                && (filters.Statuses == null || filters.Statuses.Count == 0 || filters.Statuses.Any(f => f switch
                {
                    TournamentStautsFilters.Completed => status == TournamentStatus2.Completed || status == TournamentStatus2.Canceled,
                    TournamentStautsFilters.Announced => status == TournamentStatus2.Announced,
                    TournamentStautsFilters.Registering => status == TournamentStatus2.RegistrationOpen,
                    TournamentStautsFilters.LateRegistration => status == TournamentStatus2.RunningWithLateRegistration,
                    TournamentStautsFilters.Running => status == TournamentStatus2.RunningWithLateRegistration || status == TournamentStatus2.RunningRegistrationClosed,
                    _ => true
                }));
        }

        /// <summary>Live lobby: a ring table's player count changed.</summary>
        public void LiveRing(RingTable table)
        {
            if (table.Tourney != null)
                return;
            foreach (var session in _lobbyWatchers)
                session.Send(CustomMessageType.LiveLobbyRing, new LiveLobbyRing { IdTable = table.Id, NbPlayers = table.Summary.PlayerCount });
            SendStats();
        }

        /// <summary>Players online: all, then seated at ring tables, seated in tournaments and only watching.</summary>
        private void SendStats()
        {
            var online = _accounts.Values.Where(a => a.Sessions.Count > 0).ToList();
            int ring = online.Count(a => _tables.Values.Any(t => t.Tourney == null && t.SeatOf(a) != null));
            int tournament = online.Count(a => _tables.Values.Any(t => t.Tourney != null && t.SeatOf(a) != null));
            var stats = new ServerMsg(ServerMsgType.StatsPlayerOnline, 0, online.Count) { Values = new List<long> { ring, tournament, online.Count - ring - tournament } };
            foreach (var session in _lobbyWatchers)
                session.Send(stats);
        }

        /// <summary>Stakes by the big blind in whole currency units: up to 0.10 micro, 1 low, 10 medium, above high.</summary>
        private StakeType Stake(TableSummary table)
        {
            decimal bigBlind = 2m * table.Blind / CurrencyInfo.All.First(c => c.Currency == table.Currency).Multiplier;
            return bigBlind <= 0.1m ? StakeType.Micro : bigBlind <= 1 ? StakeType.Low : bigBlind <= 10 ? StakeType.Med : StakeType.High;
        }

        private void Chat(Session session, Account account, ClientMsg msg)
        {
            // emoticons are not served by the stand-in
            if (string.IsNullOrEmpty(msg.Str1))
            {
                session.Send(Err(Error.ChatRejected));
                return;
            }

            var chat = new ServerMsg(ServerMsgType.Chat, account.Id, ++_nextChatId)
            {
                Text = msg.Str1,
                PlayerData = new Player { Id = account.Id, Name = account.Name, Avatar = account.Profile.Avatar }
            };
            if (msg.IdTable == 0)
            {
                foreach (var other in _accounts.Values)
                    other.Send(chat);
            }
            else if (_tables.TryGetValue(msg.IdTable, out var table))
                table.Broadcast(chat);
        }

        private void UnlockGift(Session session, Account account, ClientMsg msg)
        {
            var gift = account.Gifts.FirstOrDefault(g => g.Id == msg.Value);
            if (gift == null || account[gift.Currency, AccountType.PointsToUnlock] < gift.PointsRequired)
            {
                session.Send(Err(Error.GiftError));
                return;
            }

            account[gift.Currency, AccountType.PointsToUnlock] -= gift.PointsRequired;
            account[gift.Currency, AccountType.CashAvailable] += gift.AmountRemaining;
            account.Gifts.Remove(gift);
            account.Send(account.Balance(gift.Currency, AccountType.CashAvailable), account.Balance(gift.Currency, AccountType.PointsToUnlock));
            account.Send(CustomMessageType.GiftUnlocked, new GiftUnlock { Currency = gift.Currency, Amount = gift.AmountRemaining, GiftType = gift.Type, GiftId = gift.Id });
            account.Send(CustomMessageType.Gifts, account.Gifts);
        }

        private void Replay(Session session, Account account, ClientMsg msg)
        {
            var data = new HandReplayData { HandNumber = msg.Value };
            if (!_hands.TryGetValue(msg.Value, out var hand))
                data.Error = Error.HandNumberNotFound;
            else if (!hand.Players.Contains(account.Id))
                data.Error = Error.HandNumberAccessDenied;
            else
                data.Events = hand.EventsFor(account.Id);

            if (msg.Type == ClientMsgType.HandReplay)
                session.Send(new ServerMsg(ServerMsgType.HandReplay, 0, msg.Value) { Text = JToken.FromObject(data, Session.Json).ToString(Newtonsoft.Json.Formatting.None) });
            else
                session.Send(CustomMessageType.HandReplayData, data);
        }

        #endregion

        #region Tournaments

        private void Tournament(Session session, Account account, ClientMsg msg)
        {
            int id = msg.IdTournament != 0 ? msg.IdTournament : (int)msg.Value;
            if (!_tourneys.TryGetValue(id, out var tourney))
            {
                session.Send(Err(Error.TournamentDoNotExist));
                return;
            }

            switch (msg.Type)
            {
                case ClientMsgType.GetTournamentSummary:
                    session.Send(CustomMessageType.TournamentSummary, tourney.SummaryFor(account));
                    break;

                case ClientMsgType.MTTView:
                    if (msg.Value2 == 0)
                    {
                        tourney.Watchers.Remove(session);
                        break;
                    }
                    tourney.Watchers.Add(session);
                    session.Send(CustomMessageType.TournamentInformation, tourney.Information());
                    break;

                case ClientMsgType.RequestBlindSchedule:
                    session.Send(CustomMessageType.BlindInformation, new BlindInformation { IdTournament = id, Blinds = tourney.Blinds });
                    break;

                case ClientMsgType.MTTRegister:
                    var error = msg.Value2 != 0 ? tourney.Register(account) : tourney.Unregister(account);
                    if (error != Error.NoError)
                    {
                        var refusal = Err(error);
                        refusal.IdTournament = id;
                        session.Send(refusal);
                        break;
                    }
                    account.Send(account.Balance(tourney.Summary.Currency, AccountType.CashAvailable));
                    Inform(tourney, account);
                    break;
            }
        }

        /// <summary>Sends the tournament's players and summary to whoever watches it or is registered.</summary>
        public void Inform(Tourney tourney, Account also = null)
        {
            var info = tourney.Information();
            var sessions = tourney.Watchers.Concat(tourney.Registered.Concat(new[] { also }).Where(a => a != null).SelectMany(a => a.Sessions));
            foreach (var session in sessions.Distinct().Where(s => s.Account != null).ToList())
            {
                session.Send(CustomMessageType.TournamentInformation, info);
                session.Send(CustomMessageType.TournamentSummaryUpdated, new JObject { ["Summary"] = tourney.SummaryFor(session.Account) });
            }

            var summary = tourney.Summary;
            var live = new LiveLobbyTournament
            {
                IdTournament = summary.Id,
                Status2 = summary.Status2,
                NbPlayersRegistered = summary.NbPlayerRegistered,
                NbPlayersActive = summary.NbPlayersActive,
                StartIn = Math.Max(0, (int)(summary.DateStarting - DateTime.UtcNow).TotalSeconds),
                Blind = tourney.Blind,
                LevelNumber = tourney.Level,
                Summary = summary
            };
            foreach (var session in _lobbyWatchers)
                session.Send(CustomMessageType.LiveLobbyTournament, live);
        }

        private void StartTournaments()
        {
            foreach (var tourney in _tourneys.Values.Where(t => t.Summary.Status2 == TournamentStatus2.RegistrationOpen && t.Summary.DateStarting <= DateTime.UtcNow))
            {
                var summary = tourney.Summary;
                var players = tourney.Registered.ToList();
                if (players.Count < Math.Max(2, summary.MinPlayers))
                {
                    foreach (var account in players)
                    {
                        tourney.Refund(account);
                        account.Send(account.Balance(summary.Currency, AccountType.CashAvailable), new ServerMsg(ServerMsgType.TournamentCanceled) { IdTournament = summary.Id });
                    }
                    summary.Status2 = TournamentStatus2.Canceled;
                    Inform(tourney);
                    continue;
                }

                summary.Status2 = TournamentStatus2.RunningRegistrationClosed;
                summary.NbPlayersActive = players.Count;
                tourney.StartedAt = DateTime.UtcNow;
                var table = tourney.Table = new RingTable(this, new TableSummary
                {
                    Id = ++_nextTableId,
                    Name = summary.Name,
                    Type = summary.Type,
                    Currency = Currency.Tournament,
                    Blind = tourney.Blind,
                    Variant2 = summary.Variant2,
                    Limit = summary.Limit,
                    Speed = summary.Speed,
                    MaxPlayers = summary.TournamentNbSeatsPerTable
                }, tourney);
                _tables[table.Id] = table;
                for (int rank = 0; rank < players.Count; rank++)
                    table.SeatPlayer(players[rank], rank, summary.TournamentStartupChips);
                foreach (var account in players)
                    account.Send(
                        new ServerMsg(ServerMsgType.MTTStarting) { IdTournament = summary.Id },
                        new ServerMsg(ServerMsgType.GameStart, 0, players.Count, DateTimeOffset.UtcNow.ToUnixTimeSeconds()) { IdTournament = summary.Id },
                        new ServerMsg(ServerMsgType.MTTTableAssigned, account.Id, table.Id) { IdTournament = summary.Id });
                Inform(tourney);
                table.TryStartHand();
            }
        }

        #endregion

        #region Cashier

        private CurrencyInfo Limits(Currency currency)
        {
            return _currencies.FirstOrDefault(c => c.Currency == currency);
        }

        private static long Units(CurrencyInfo info, decimal amount)
        {
            return (long)(amount * info.Multiplier);
        }

        private long Record(Account account, TransactionLineType type, long amount, Currency currency, TransactionsHistoryStatus status, string extra)
        {
            long id = ++_nextTransactionId;
            account.Transactions.Add(new TransactionsHistory { Date = DateTime.UtcNow, Type = type, Amount = amount, Currency = currency, Status = status, ExtraInfo = extra });
            var info = CurrencyInfo.All.First(c => c.Currency == currency);
            _receipts[id] = $"{type} #{id} of {(decimal)amount / info.Multiplier} {info.Iso} for {account.Name}: {status}.";
            return id;
        }

        /// <summary>A deposit through a listed gateway is credited once the payment provider answers paid; till then it is pending.</summary>
        private void Deposit(Session session, Account account, ClientMsg msg)
        {
            var currency = (Currency)msg.Value3;
            var gateway = Data.Gateways.DepositResponse.DepositGateways.FirstOrDefault(g => g.Name == msg.Str2 && (g.CurrencyId == -1 || g.CurrencyId == (int)currency));
            var info = Limits(currency);
            var error = gateway == null || info == null ? Error.InvalidParameters
                : msg.Value2 < Units(info, info.DepositMin) ? Error.DepositRequestAmountTooSmall
                : info.DepositMax > 0 && msg.Value2 > Units(info, info.DepositMax) ? Error.DepositRequestAmountTooBig
                : Error.NoError;
            if (error != Error.NoError)
            {
                session.Send(new ServerMsg(ServerMsgType.DepositInitiateResponse, 0, (long)error) { ErrorCode = error });
                return;
            }

            if (!PaymentsArePaid)
            {
                long pending = Record(account, TransactionLineType.Deposit, msg.Value2, currency, TransactionsHistoryStatus.Pending, gateway.Name);
                _receipts[pending] += " It awaits its payment, and this stand-in payment provider takes none.";
                session.Send(new ServerMsg(ServerMsgType.DepositInitiateResponse) { Text = $"http://{session.Host}/cashier/{pending}" });
                return;
            }

            account[currency, AccountType.CashAvailable] += msg.Value2;
            long id = Record(account, TransactionLineType.Deposit, msg.Value2, currency, TransactionsHistoryStatus.Confirmed, gateway.Name);
            account.Send(account.Balance(currency, AccountType.CashAvailable));
            account.Send(CustomMessageType.DepositCompleted, new DepositOrWithdrawal(account.Id, msg.Value2, currency, id));
            session.Send(new ServerMsg(ServerMsgType.DepositInitiateResponse) { Text = $"http://{session.Host}/cashier/{id}" });
        }

        /// <summary>A withdrawal moves the amount to pending (on hold) until it is cancelled.</summary>
        private void Withdraw(Session session, Account account, ClientMsg msg)
        {
            var currency = msg.Currency;
            long amount = msg.Value2;
            var gateway = Data.Gateways.WithdrawResponse.WithdrawGateways.FirstOrDefault(g => g.Name == msg.Str2 && (g.CurrencyId == -1 || g.CurrencyId == (int)currency));
            var info = Limits(currency);
            var error = gateway == null || info == null ? Error.InvalidParameters
                : !account.Profile.IsCompleteForWithdrawal ? Error.DepositRequiresProfileUpdate
                : account.Transactions.Any(t => t.Type == TransactionLineType.Withdraw && t.Currency == currency && t.Status == TransactionsHistoryStatus.Pending) ? Error.WithdrawalInProgress
                : amount < Units(info, info.WithdrawMin) ? Error.WithdrawRequestAmountTooSmall
                : amount > account[currency, AccountType.CashAvailable] || info.WithdrawMax > 0 && amount > Units(info, info.WithdrawMax) ? Error.WithdrawRequestAmountTooBig
                : Error.NoError;
            if (error != Error.NoError)
            {
                var text = error switch
                {
                    Error.DepositRequiresProfileUpdate => "Please complete your profile first: first and last name, city, state and country.",
                    Error.WithdrawRequestAmountTooSmall => "The amount is below the minimum withdrawal.",
                    Error.WithdrawRequestAmountTooBig => "The amount is above the maximum withdrawal or your balance.",
                    _ => error.ToString()
                };
                session.Send(new ServerMsg(ServerMsgType.RequestWithdrawalResponse, 0, (long)error) { ErrorCode = error, Text = text });
                return;
            }

            account[currency, AccountType.CashAvailable] -= amount;
            account[currency, AccountType.CashOnHold] += amount;
            Record(account, TransactionLineType.Withdraw, amount, currency, TransactionsHistoryStatus.Pending, gateway.Name);
            account.Send(account.Balance(currency, AccountType.CashAvailable), account.Balance(currency, AccountType.CashOnHold));
            session.Send(new ServerMsg(ServerMsgType.RequestWithdrawalResponse));
        }

        private void CancelWithdrawal(Account account, Currency currency)
        {
            foreach (var pending in account.Transactions.Where(t => t.Type == TransactionLineType.Withdraw && t.Currency == currency && t.Status == TransactionsHistoryStatus.Pending))
            {
                pending.Status = TransactionsHistoryStatus.Canceled;
                account[currency, AccountType.CashOnHold] -= pending.Amount;
                account[currency, AccountType.CashAvailable] += pending.Amount;
            }
            account.Send(account.Balance(currency, AccountType.CashAvailable), account.Balance(currency, AccountType.CashOnHold));
            account.Send(CustomMessageType.TransactionsHistory, account.Transactions.Where(t => t.Currency == currency).ToList());
        }

        private void Transfer(Session session, Account account, ClientMsg msg)
        {
            var currency = (Currency)msg.Value2;
            long amount = msg.Value;
            _accounts.TryGetValue(msg.Str1?.Trim() ?? "", out var recipient);
            var error = recipient == null ? Error.NotFound
                : recipient == account || amount <= 0 ? Error.InvalidParameters
                : account[currency, AccountType.CashAvailable] < amount ? Error.InsuficientFunds
                : Error.NoError;
            if (error == Error.NoError)
            {
                account[currency, AccountType.CashAvailable] -= amount;
                recipient[currency, AccountType.CashAvailable] += amount;
                Record(account, TransactionLineType.Transfer, amount, currency, TransactionsHistoryStatus.Confirmed, recipient.Name + " " + msg.Str2);
                Record(recipient, TransactionLineType.TransferFrom, amount, currency, TransactionsHistoryStatus.Confirmed, account.Name + " " + msg.Str2);
                account.Send(account.Balance(currency, AccountType.CashAvailable));
                recipient.Send(recipient.Balance(currency, AccountType.CashAvailable));
            }

            var text = error switch
            {
                Error.NoError => null,
                Error.NotFound => $"There is no player named {msg.Str1}.",
                Error.InsuficientFunds => "Your balance is too low for this transfer.",
                _ => "This transfer is not possible."
            };
            session.Send(new ServerMsg(ServerMsgType.TransferMoneyResponse, 0, (long)error) { ErrorCode = error, Text = text });
        }

        /// <summary>Money on ring tables is the sum of the player's stacks there.</summary>
        public void SendTableBalances(Account account, Currency currency)
        {
            account[currency, AccountType.CashOnTable] = _tables.Values
                .Where(t => t.Tourney == null && t.Summary.Currency == currency)
                .Sum(t => t.SeatOf(account)?.Money ?? 0);
            account.Send(
                account.Balance(currency, AccountType.CashAvailable),
                account.Balance(currency, AccountType.CashOnTable),
                account.Balance(currency, AccountType.PointsToUnlock));
        }

        #endregion
    }
}
