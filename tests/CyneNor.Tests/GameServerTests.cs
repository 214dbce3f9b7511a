using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using CyneNor.GameServer;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using CyneNor.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Formatting = CyneNor.Server.Formatting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyneNor.Tests
{
    /// <summary>The stand-in game server, started once in-process on a free port of 127.0.0.1.</summary>
    public sealed class GameServerFixture : IDisposable
    {
        private readonly WebApplication _app;

        public GameServerFixture()
        {
            int port = FreePort();
            _app = Program.Start(port);
            Lobby = _app.Services.GetRequiredService<Lobby>();
            SettingsProgram.ServerIP = "localhost";
            SettingsProgram.Port = port;
        }

        public static Lobby Lobby { get; private set; }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            _app.StopAsync().Wait();
        }
    }

    [CollectionDefinition("GameServer")]
    public class GameServerCollection : ICollectionFixture<GameServerFixture>
    {
    }

    /// <summary>
    /// A player connected through the client's own WebsocketConnection. The ServerMsgs it receives are
    /// routed the way OBROZO routes them (Info fixed up, table messages to the open Table, OBROZO's OnServerMsg raised), because
    /// OBROZO's own receive handler needs WPF and can't run here.
    /// </summary>
    public sealed class Client
    {
        private readonly BlockingCollection<(CustomMessageType Type, JToken Data)> _frames = new BlockingCollection<(CustomMessageType, JToken)>();
        private readonly Queue<ServerMsg> _msgs = new Queue<ServerMsg>();
        private readonly Dictionary<CustomMessageType, JToken> _last = new Dictionary<CustomMessageType, JToken>();
        private readonly Dictionary<(Currency, AccountType), long> _balances = new Dictionary<(Currency, AccountType), long>();
        private Table _table;

        private Client(WebsocketConnection connection)
        {
            Connection = connection;
            // the test's handler runs first: OBROZO's own handler, where there is one, fails to JIT without WPF
            var field = typeof(WebsocketConnection).GetField(nameof(WebsocketConnection.OnDataReceive), BindingFlags.NonPublic | BindingFlags.Instance);
            WebsocketConnection.OnDataTransferHandler listen = (type, data) => _frames.Add((type, data));
            field.SetValue(connection, Delegate.Combine(listen, (Delegate)field.GetValue(connection)));
        }

        public WebsocketConnection Connection { get; }

        public MemberProfile Profile { get; private set; }

        public int Id => Profile.Id;

        /// <summary>The client's context for its tables and tournaments: an OBROZO holding this player's profile.</summary>
        public OBROZO Context { get; } = new OBROZO(false);

        public static async Task<Client> LoginAsync(string user, string password = "secret", int port = 0)
        {
            var client = new Client(new WebsocketConnection());
            await client.Connection.ConnectAsync("localhost", port == 0 ? SettingsProgram.Port : port, true);
            client.Connection.Send(new ClientMsg { Type = ClientMsgType.Connect, Str1 = user, Str2 = password });
            client.AwaitLogin();
            return client;
        }

        /// <summary>The login window's path: LoginConnectionFlow connects OBROZO to SettingsProgram.ServerIP:Port, then OBROZO.Connect.</summary>
        public static async Task<Client> LoginThroughFlowAsync(string user, string password)
        {
            var flow = new LoginConnectionFlow(new OBROZO(false));
            await flow.PrepareObrozoForLoginAsync();
            var client = new Client(flow.CurrentObrozo);
            Assert.True(await flow.EnsureServerConnectionAsync());
            flow.CurrentObrozo.Connect(user, password, SettingsProgram.Name, SettingsProgram.SkinId);
            client.AwaitLogin();
            return client;
        }

        private void AwaitLogin()
        {
            while (Profile == null)
            {
                var frame = Take();
                if (frame.Type == CustomMessageType.MemberProfile)
                    Profile = frame.Data.ToObject<MemberProfile>();
                else if (frame.Type == CustomMessageType.ServerMsg && _msgs.Any(m => m.Type == ServerMsgType.Error))
                    return;
            }
            _msgs.Clear();
            Context.Profile = Profile;
            OBROZO.ChangeCurrent(Context);
        }

        public T Last<T>(CustomMessageType type) => _last[type].ToObject<T>();

        public long Balance(Currency currency, AccountType type = AccountType.CashAvailable) => _balances.GetValueOrDefault((currency, type));

        public void Send(ClientMsg msg) => Connection.Send(msg);

        public Table Open(Table table)
        {
            _table = table;
            Send(ClientMsg.JoinTable(table.Id));
            Next(ServerMsgType.Info);
            return table;
        }

        public T Next<T>(CustomMessageType type)
        {
            while (true)
            {
                var frame = Take();
                if (frame.Type == type)
                    return frame.Data.ToObject<T>();
            }
        }

        public ServerMsg Next(ServerMsgType type, int idPlayer = 0)
        {
            return Next(m => m.Type == type && (idPlayer == 0 || m.IdPlayer == idPlayer));
        }

        public ServerMsg Next(Func<ServerMsg, bool> match)
        {
            while (true)
            {
                while (_msgs.Count > 0)
                {
                    var msg = _msgs.Dequeue();
                    if (match(msg))
                        return msg;
                }
                Take();
            }
        }

        private (CustomMessageType Type, JToken Data) Take()
        {
            if (!_frames.TryTake(out var frame, 10000))
                throw new TimeoutException("the server sent nothing more");
            _last[frame.Type] = frame.Data;
            if (frame.Type == CustomMessageType.ServerMsg)
            {
                foreach (var msg in frame.Data.ToObject<List<ServerMsg>>())
                {
                    if (msg.Type == ServerMsgType.Info)
                        msg.Info.FixMe();
                    if (msg.Type == ServerMsgType.PlayerBalance)
                        _balances[((Currency)msg.Value2, (AccountType)msg.Values[0])] = msg.Value;
                    if (_table != null && msg.IdTable == _table.Id)
                        _table.ProcessMessage(msg, Context);
                    if (Connection is OBROZO obrozo)
                        (typeof(OBROZO).GetField(nameof(OBROZO.OnServerMsg), BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obrozo) as OBROZO.OnServerMsgHandler)?.Invoke(obrozo, msg);
                    _msgs.Enqueue(msg);
                }
            }
            return frame;
        }

        public Task CloseAsync() => Connection.DisconnectAsync();
    }

    internal static class Names
    {
        public static string New(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    internal static class Payments
    {
        /// <summary>A deposit as the cashier sends it, through the client's one gateway.</summary>
        public static ClientMsg Deposit(Client client, string amount) => new ClientMsg
        {
            Type = ClientMsgType.DepositInitiate,
            Str2 = client.Last<GatewaysInfo>(CustomMessageType.GatewaysInfo).DepositResponse.DepositGateways.Single().Name,
            Value2 = Formatting.ParseNumber(amount, Currency.USD),
            Value3 = (int)Currency.USD,
            Str1 = string.Empty
        };

        /// <summary>Real money the one allowed way: the test sets the stand-in payment provider to paid for one deposit.</summary>
        public static void Fund(Client client, string amount, Lobby lobby = null)
        {
            lobby ??= GameServerFixture.Lobby;
            lobby.PaymentsArePaid = true;
            try
            {
                client.Send(Deposit(client, amount));
                Assert.Equal(Error.NoError, client.Next(ServerMsgType.DepositInitiateResponse).ErrorCode);
            }
            finally
            {
                lobby.PaymentsArePaid = false;
            }
        }
    }

    [Collection("GameServer")]
    public class GameServerLoginTests
    {
        [Fact]
        public async Task LoginThroughTheLoginFlowListsRingTablesAndOpensOne()
        {
            string name = Names.New("ann");
            var ann = await Client.LoginThroughFlowAsync(name, "secret");
            Assert.Equal(name, ann.Profile?.Username);
            Assert.Equal((0L, 100000000L), (ann.Balance(Currency.USD), ann.Balance(Currency.PlayMoney)));

            ((OBROZO)ann.Connection).RefreshTables(Currency.USD, new ClientMsg.TableFilters { TableType = TableType.Ring });
            var tables = ann.Next<List<TableSummary>>(CustomMessageType.TableSummaries);
            Assert.Contains(tables, t => t.Name == "Oak" && t.Blind == 500 && t.MaxPlayers == 6 && t.Variant2 == VariantType2.TexasHoldem);
            Assert.All(tables, t => Assert.Equal(Currency.USD, t.Currency));

            var table = ann.Open(ann.Context.JoinTable(tables.First(t => t.Name == "Oak")));
            Assert.Equal((table.Id, GameStatus.WaitingPlayers), (table.Info.Id, table.Info.Status));
            Assert.Equal(10, table.Info.Players.Count);
            await ann.CloseAsync();
        }

        [Fact]
        public async Task WrongPasswordIsRefusedWithTheLoginError()
        {
            string name = Names.New("bea");
            await (await Client.LoginAsync(name, "right")).CloseAsync();

            var bea = await Client.LoginThroughFlowAsync(name, "wrong");
            Assert.Null(bea.Profile);
            // the code the login window turns into its text
            Assert.Equal(Error.LoginWrongPassword, (Error)bea.Next(ServerMsgType.Error).Value);
            await bea.CloseAsync();
        }

        [Fact]
        public async Task TheGatewaysListedAtLoginShowTheLobbysDepositAndWithdrawalEntries()
        {
            var cid = await Client.LoginAsync(Names.New("cid"));
            // as OBROZO hands on the GatewaysInfo that comes before the lobby is built
            cid.Context.HandleGatewaysInfo(cid.Last<GatewaysInfo>(CustomMessageType.GatewaysInfo));
            Assert.Equal("StandInCard", cid.Context.Gateways.DepositResponse.DepositGateways.Single().Name);
            Assert.Contains("StandInCard", SettingsProgram.DepositGateways);
            Assert.Contains("StandInBank", SettingsProgram.WithdrawalGateways);
            await cid.CloseAsync();
        }
    }

    [Collection("GameServer")]
    public class GameServerCashierTests
    {
        [Fact]
        public async Task DepositWithdrawalAndCancelMoveTheBalance()
        {
            var dee = await Client.LoginAsync(Names.New("dee"));
            var gateways = dee.Last<GatewaysInfo>(CustomMessageType.GatewaysInfo);

            // the provider answers unpaid: the deposit waits for its payment and credits nothing
            dee.Send(Payments.Deposit(dee, "25"));
            Assert.Equal(Error.NoError, dee.Next(ServerMsgType.DepositInitiateResponse).ErrorCode);
            dee.Send(new ClientMsg { Type = ClientMsgType.RequestTransactionHistory, Currency = Currency.USD });
            Assert.Equal(TransactionsHistoryStatus.Pending, dee.Next<List<TransactionsHistory>>(CustomMessageType.TransactionsHistory).Single().Status);
            Assert.Equal(0L, dee.Balance(Currency.USD));

            Payments.Fund(dee, "50");
            Assert.Equal(500000L, dee.Balance(Currency.USD));

            var withdrawal = new ClientMsg
            {
                Type = ClientMsgType.WithdrawalRequest,
                Str2 = gateways.WithdrawResponse.WithdrawGateways.Single().Name,
                Value2 = Formatting.ParseNumber("30", Currency.USD),
                Currency = Currency.USD,
                Str1 = JsonConvert.SerializeObject(new WithdrawalDetails())
            };
            dee.Send(withdrawal);
            Assert.Equal(Error.DepositRequiresProfileUpdate, dee.Next(ServerMsgType.RequestWithdrawalResponse).ErrorCode);

            // the account window's fields, built from the profile form the server sends, checked and saved as the window does
            var fields = ProfileFormField.FromProfile(dee.Profile);
            Assert.Equal(new[] { "FirstName", "LastName", "Email", "Address", "City", "State", "Zip", "Country", "Phone" }, fields.Select(f => f.Element.Name));
            Assert.Equal(new[] { "FirstName", "LastName", "City", "State", "Country" }, fields.Where(f => !f.IsValid).Select(f => f.Element.Name));
            foreach (var (name, value) in new[] { ("FirstName", "Dee"), ("LastName", "Dunn"), ("City", "Oslo"), ("State", "Oslo"), ("Country", "NOR") })
                fields.Single(f => f.Element.Name == name).Value = value;
            Assert.All(fields, f => Assert.True(f.IsValid));
            var profile = JObject.FromObject(dee.Profile).ToObject<MemberProfile>();
            fields.ForEach(f => f.ApplyTo(profile));
            profile.Type = ClientMsgType.UpdateMemberProfile;
            await dee.Connection.SendAsync(profile, ClientMsgType.UpdateMemberProfile);
            Assert.True(dee.Next<MemberProfile>(CustomMessageType.MemberProfile).IsCompleteForWithdrawal);

            dee.Send(withdrawal);
            Assert.Equal(Error.NoError, dee.Next(ServerMsgType.RequestWithdrawalResponse).ErrorCode);
            Assert.Equal((200000L, 300000L), (dee.Balance(Currency.USD), dee.Balance(Currency.USD, AccountType.CashOnHold)));

            dee.Send(new ClientMsg { Type = ClientMsgType.WithdrawalCancel, Currency = Currency.USD });
            var history = dee.Next<List<TransactionsHistory>>(CustomMessageType.TransactionsHistory);
            Assert.Equal(TransactionsHistoryStatus.Canceled, history.Single(t => t.Type == TransactionLineType.Withdraw).Status);
            Assert.Equal((500000L, 0L), (dee.Balance(Currency.USD), dee.Balance(Currency.USD, AccountType.CashOnHold)));
            await dee.CloseAsync();
        }

        [Fact]
        public async Task DepositBelowTheGatewayMinimumIsRefused()
        {
            var dan = await Client.LoginAsync(Names.New("dan"));
            var minimum = dan.Last<List<CurrencyInfo>>(CustomMessageType.CurrenciesInfo).Single(c => c.Currency == Currency.USD).DepositMin;

            dan.Send(Payments.Deposit(dan, (minimum - 1).ToString()));
            Assert.Equal(Error.DepositRequestAmountTooSmall, dan.Next(ServerMsgType.DepositInitiateResponse).ErrorCode);
            await dan.CloseAsync();
        }
    }

    [Collection("GameServer")]
    public class GameServerTableTests
    {
        private static List<TableSummary> RingTables(Client client)
        {
            client.Send(new ClientMsg { Type = ClientMsgType.GetTables, Currency = Currency.USD, Filters = new ClientMsg.TableFilters { TableType = TableType.Ring } });
            return client.Next<List<TableSummary>>(CustomMessageType.TableSummaries);
        }

        [Fact]
        public async Task AFullHandFromTakingASeatToLeaving()
        {
            var ann = await Client.LoginAsync(Names.New("ann"));
            var bob = await Client.LoginAsync(Names.New("bob"));
            Payments.Fund(ann, "10");
            Payments.Fund(bob, "10");
            long start = ann.Balance(Currency.USD);
            var oak = RingTables(ann).Single(t => t.Name == "Oak");
            long buyIn = oak.BB * oak.TakeSeatDefault;
            var table = ann.Open(ann.Context.JoinTable(oak));
            bob.Send(ClientMsg.JoinTable(oak.Id));

            ann.Send(ClientMsg.TakeSeat(oak.Id, 0));
            ann.Send(ClientMsg.BuyChips(oak.Id, buyIn));
            ann.Next(ServerMsgType.PlayerBuyChips, ann.Id);
            bob.Send(ClientMsg.TakeSeat(oak.Id, 1));
            bob.Send(ClientMsg.BuyChips(oak.Id, buyIn));
            ann.Next(ServerMsgType.PlayerBuyChips, bob.Id);
            Assert.Equal((2, buyIn), (table.Info.Players.Count(p => p != null), table.Me.Money));
            Assert.Equal(start - buyIn, ann.Balance(Currency.USD));

            ann.Send(ClientMsg.Chat(oak.Id, "good luck"));
            var chat = bob.Next(ServerMsgType.Chat, ann.Id);
            Assert.Equal(("good luck", ann.Profile.Username), (chat.Text, chat.PlayerData.Name));

            // heads-up the first dealer, ann, posts the small blind; both only check or call to the showdown
            var msg = ann.Next(ServerMsgType.PlayerTurnChange);
            long handNumber = table.Info.HandNumber;
            Assert.Equal((GameStatus.PreFlop, ann.Id, buyIn - oak.Blind), (table.Info.Status, msg.IdPlayer, table.Me.Money));
            Assert.True(table.FindPlayer(bob.Id).IsBigBlind);
            Assert.Equal(2, table.Me.Cards.Count(c => !c.IsHidden && c.IsValid));
            Assert.All(table.FindPlayer(bob.Id).Cards, c => Assert.True(c.IsHidden));

            var pots = new List<PotResult>();
            for (; msg.Type != ServerMsgType.EndOfHand; msg = ann.Next(m => m.Type == ServerMsgType.PlayerTurnChange || m.Type == ServerMsgType.PotResult || m.Type == ServerMsgType.EndOfHand))
            {
                if (msg.Type == ServerMsgType.PotResult)
                {
                    Assert.Equal(msg.Pot.Amount, table.PotsOnTable);
                    pots.Add(msg.Pot);
                }
                else if (msg.IdPlayer == ann.Id)
                    ann.Send(ClientMsg.Bid(oak.Id, table.Info.HandNumber, table.Info.MinimunBid));
                else
                    bob.Send(ClientMsg.Bid(oak.Id, handNumber, msg.Value));
            }

            // the pot goes to the best hand, as the client's own Hand ranks the cards shown
            var pot = Assert.Single(pots);
            Assert.Equal(4 * oak.Blind, pot.Amount);
            Assert.Equal(5, table.Info.PublicCards.Count);
            var hands = table.Info.Players.Where(p => p != null).Select(p =>
            {
                var hand = new Hand(oak.Variant2) { PlayerCards = p.Cards.ToList(), PublicCards = table.Info.PublicCards.ToList(), Player = p };
                hand.Analyse();
                return hand;
            }).ToList();
            Assert.Equal(Hand.FindBestHands(hands).Select(h => h.Player.Id).OrderBy(id => id), pot.Winners.Select(w => w.IdPlayer).OrderBy(id => id));
            long stack = buyIn - 2 * oak.Blind + pot.Winners.Where(w => w.IdPlayer == ann.Id).Sum(w => w.MoneyWin);
            Assert.Equal((stack, 2 * buyIn), (table.Me.Money, table.Me.Money + table.FindPlayer(bob.Id).Money));

            ann.Send(ClientMsg.LeaveTable(oak.Id));
            ann.Next(ServerMsgType.PlayerLeave, ann.Id);
            Assert.Null(table.Me);
            ann.Next(ServerMsgType.PlayerBalance);
            Assert.Equal(start - buyIn + stack, ann.Balance(Currency.USD));

            // the hand is in the player's recent hands and replays from the server's record
            ann.Send(new ClientMsg { Type = ClientMsgType.HandHistory });
            Assert.Equal(handNumber, ann.Next<HandHistory>(CustomMessageType.HandHistory).Hands.First().HandNumber);
            ann.Send(new ClientMsg { Type = ClientMsgType.HandReplay2, Value = handNumber });
            var replay = ann.Next<HandReplayData>(CustomMessageType.HandReplayData);
            Assert.Equal(Error.NoError, replay.Error);
            Assert.Equal(new[] { ServerMsgType.InfoCurrency, ServerMsgType.EndOfHand }, new[] { replay.Events.First().Type, replay.Events.Last().Type });
            await ann.CloseAsync();
            await bob.CloseAsync();
        }

        [Fact]
        public async Task AMixedTableSendsItsVariantsAndChangesVariantAfterItsHands()
        {
            var kit = await Client.LoginAsync(Names.New("kit"));
            var lee = await Client.LoginAsync(Names.New("lee"));
            kit.Send(new ClientMsg { Type = ClientMsgType.GetTables, Currency = Currency.PlayMoney, Filters = new ClientMsg.TableFilters { TableType = TableType.Ring } });
            var maple = kit.Next<List<TableSummary>>(CustomMessageType.TableSummaries).Single(t => t.IsMixTable);
            var table = kit.Open(kit.Context.JoinTable(maple));
            kit.Send(new ClientMsg { Type = ClientMsgType.RequestMixedTablesDetails, Value = maple.Id });
            // the details WinTable hands to MixTableDetailsViewModel, whose limit names need WPF
            var reply = kit.Next<MixTableVariantDetails>(CustomMessageType.MixTablesDetails);
            Assert.Equal((maple.Id, 2, reply.Tables[0].Variant), (reply.IdTable, reply.Tables.Count, table.Variant));

            // both fold every hand; after RotateEvery hands the table plays the next variant
            kit.Send(ClientMsg.TakeSeat(maple.Id, 0));
            kit.Send(ClientMsg.BuyChips(maple.Id, maple.BB * maple.TakeSeatMin));
            lee.Send(ClientMsg.TakeSeat(maple.Id, 1));
            lee.Send(ClientMsg.BuyChips(maple.Id, maple.BB * maple.TakeSeatMin));
            ServerMsg msg;
            while ((msg = kit.Next(m => m.Type == ServerMsgType.PlayerTurnChange || m.Type == ServerMsgType.VariantChanged)).Type == ServerMsgType.PlayerTurnChange)
                (msg.IdPlayer == kit.Id ? kit : lee).Send(ClientMsg.Bid(maple.Id, table.Info.HandNumber, -1));
            kit.Next(ServerMsgType.LimitChanged);
            Assert.Equal((reply.Tables[1].Variant, reply.Tables[1].Limit), (table.Variant, table.Limit));
            var update = kit.Next<MixTableVariantUpdate>(CustomMessageType.MixTableVariantUpdate);
            Assert.Equal((1, 1, table.Variant), (update.RotateIndex, update.HandNumber, update.CurrentVariant));
            await kit.CloseAsync();
            await lee.CloseAsync();
        }

        [Fact]
        public async Task BuyInAboveTheTableMaximumOrBeyondTheBalanceIsRefused()
        {
            // the codes WinTable hands to TableErrorMessageHandler, whose message control needs WPF
            var cy = await Client.LoginAsync(Names.New("cy"));
            var tables = RingTables(cy);
            var cedar = tables.Single(t => t.Name == "Cedar");
            cy.Open(cy.Context.JoinTable(cedar));
            cy.Send(ClientMsg.TakeSeat(cedar.Id, 0));
            cy.Send(ClientMsg.BuyChips(cedar.Id, cedar.BB * cedar.TakeSeatMax + 1));
            var over = cy.Next(ServerMsgType.Error);
            Assert.Equal((cedar.Id, Error.BuyChipsOverMaximumBuyIn), (over.IdTable, (Error)over.Value));

            var redwood = tables.Single(t => t.Name == "Redwood");
            cy.Open(cy.Context.JoinTable(redwood));
            cy.Send(ClientMsg.TakeSeat(redwood.Id, 0));
            cy.Send(ClientMsg.BuyChips(redwood.Id, redwood.BB * redwood.TakeSeatMin));
            var poor = cy.Next(ServerMsgType.Error);
            Assert.Equal((redwood.Id, Error.BuyChipsInsuficientFunds), (poor.IdTable, (Error)poor.Value));
            await cy.CloseAsync();
        }
    }

    [Collection("GameServer")]
    public class GameServerTournamentTests
    {
        private static TournamentSummary Tournament(Client client, string name, Currency currency = Currency.USD)
        {
            client.Send(new ClientMsg { Type = ClientMsgType.GetTables, Currency = currency, Filters = new ClientMsg.TableFilters { TableType = TableType.Tournament } });
            return client.Next<List<TournamentSummary>>(CustomMessageType.TournamentsSummaries).Single(t => t.Name == name);
        }

        /// <summary>As OBROZO passes TournamentInformation on; the collection notice at its end needs WPF, and OBROZO catches that too.</summary>
        private static void Process(Tournament tournament, TournamentInformation info)
        {
            try
            {
                tournament.ProcessTournamentInformation(info);
            }
            catch (FileNotFoundException)
            {
            }
        }

        [Fact]
        public async Task RegisterAndUnregisterMoveTheBuyIn()
        {
            var eve = await Client.LoginAsync(Names.New("eve"));
            Payments.Fund(eve, "10");
            long start = eve.Balance(Currency.USD);
            var tournament = eve.Context.GetTournament(Tournament(eve, "Hold'em Ten"));
            eve.Send(ClientMsg.MTTView(tournament.Id, true));
            Process(tournament, eve.Next<TournamentInformation>(CustomMessageType.TournamentInformation));
            Assert.False(tournament.Summary.ImRegistered);

            eve.Send(ClientMsg.MTTRegister(tournament.Id, true));
            Process(tournament, eve.Next<TournamentInformation>(CustomMessageType.TournamentInformation));
            Assert.True(tournament.Summary.ImRegistered);
            Assert.Equal(start - tournament.Summary.EntryFeeWithHouseFee, eve.Balance(Currency.USD));
            eve.Send(ClientMsg.GetTournamentSummary(tournament.Id));
            Assert.True(eve.Next<TournamentSummary>(CustomMessageType.TournamentSummary).ImRegistered);

            eve.Send(ClientMsg.MTTRegister(tournament.Id, false));
            Process(tournament, eve.Next<TournamentInformation>(CustomMessageType.TournamentInformation));
            Assert.False(tournament.Summary.ImRegistered);
            Assert.Equal(start, eve.Balance(Currency.USD));
            await eve.CloseAsync();
        }

        [Fact]
        public async Task RegisteringInThePlayMoneyTournamentThroughTheClientThenUnregistering()
        {
            var ivy = await Client.LoginThroughFlowAsync(Names.New("ivy"), "secret");
            Assert.Empty(ivy.Last<List<TicketInfo>>(CustomMessageType.Tickets));
            OBROZO.ChangeCurrent((OBROZO)ivy.Connection);
            long start = ivy.Balance(Currency.PlayMoney);
            var summary = Tournament(ivy, "Play Money Freezeout", Currency.PlayMoney);
            Assert.True(summary.CanRegister());
            var tournament = ivy.Context.GetTournament(summary);

            OBROZO.TournamentRegister(tournament.Id, true);
            Process(tournament, ivy.Next<TournamentInformation>(CustomMessageType.TournamentInformation));
            Assert.True(tournament.Summary.CanUnRegister());
            Assert.Equal(start - tournament.Summary.EntryFeeWithHouseFee, ivy.Balance(Currency.PlayMoney));

            OBROZO.TournamentRegister(tournament.Id, false);
            Process(tournament, ivy.Next<TournamentInformation>(CustomMessageType.TournamentInformation));
            Assert.True(tournament.Summary.CanRegister());
            Assert.Equal(start, ivy.Balance(Currency.PlayMoney));
            await ivy.CloseAsync();
        }

        /// <summary>A server of its own whose tournament of that name starts two seconds after it.</summary>
        private static (WebApplication App, int Port) StartsSoon(string tournament)
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "lobby.json")));
            data["Tournaments"].Single(t => (string)t["Summary"]["Name"] == tournament)["Summary"]["StartIn"] = 2;
            string file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());
            int port = GameServerFixture.FreePort();
            var app = Program.Start(port, file);
            File.Delete(file);
            return (app, port);
        }

        [Fact]
        public async Task AtStartTimeTheRegisteredPlayersSitAtATournamentTable()
        {
            var (app, port) = StartsSoon("Hold'em Ten");
            var kim = await Client.LoginAsync(Names.New("kim"), port: port);
            var lou = await Client.LoginAsync(Names.New("lou"), port: port);
            Payments.Fund(kim, "10", app.Services.GetRequiredService<Lobby>());
            Payments.Fund(lou, "10", app.Services.GetRequiredService<Lobby>());
            var tournament = lou.Context.GetTournament(Tournament(lou, "Hold'em Ten"));
            kim.Send(ClientMsg.MTTRegister(tournament.Id, true));
            lou.Send(ClientMsg.MTTRegister(tournament.Id, true));

            var assigned = lou.Next(ServerMsgType.MTTTableAssigned, lou.Id);
            Assert.Equal(tournament.Id, assigned.IdTournament);
            var table = lou.Open(lou.Context.JoinTableInTournament((int)assigned.Value, tournament));
            Assert.True(table.IsTournament);
            Assert.Equal(new[] { kim.Id, lou.Id }, table.Info.Players.Where(p => p != null).Select(p => p.Id).OrderBy(id => id));
            Assert.Equal(2 * tournament.Summary.TournamentStartupChips, table.Info.Players.Where(p => p != null).Sum(p => p.Money + p.MoneyBid));

            if (table.Info.HandNumber == 0)
                lou.Next(ServerMsgType.HandStart);
            Assert.Equal((tournament.Id, GameStatus.PreFlop), (table.Info.IdTournament, table.Info.Status));
            await kim.CloseAsync();
            await lou.CloseAsync();
            await app.StopAsync();
        }

        [Fact]
        public async Task ARotateSeatsSpellSwapsTheTwoPlayersSeatsOnce()
        {
            var (app, port) = StartsSoon("Spell Bounty");
            var max = await Client.LoginAsync(Names.New("max"), port: port);
            var ned = await Client.LoginAsync(Names.New("ned"), port: port);
            var tournament = ned.Context.GetTournament(Tournament(ned, "Spell Bounty", Currency.PlayMoney));
            max.Send(ClientMsg.MTTRegister(tournament.Id, true));
            ned.Send(ClientMsg.MTTRegister(tournament.Id, true));
            var table = ned.Open(ned.Context.JoinTableInTournament((int)ned.Next(ServerMsgType.MTTTableAssigned, ned.Id).Value, tournament));
            Assert.Equal(new[] { max.Id, ned.Id }, table.Info.Players.Where(p => p != null).Select(p => p.Id).OrderBy(id => id));
            // what ucMySpells shows
            Assert.Equal((BountySpellVariant.RotateSeats, SpellStatus.NotActivated), (table.Me.PlayerSpells.BountySpell.SpellVariant, table.Me.PlayerSpells.BountySpell.Status));
            var ranks = (max: table.FindPlayer(max.Id).Rank, ned: table.Me.Rank);

            // max picks ned, as WinTable.OnBountyPlayerSelected sends it
            var cast = new ClientMsg { Type = ClientMsgType.UseSpellRequest, IdTable = table.Id, Value = 5, Value2 = ned.Id };
            max.Send(cast);
            Assert.Equal(BountySpellErrorCodes.NoError, (BountySpellErrorCodes)max.Next(ServerMsgType.UseSpellResponse).Value2);
            var executed = ned.Next<BountySpellExecutedModel>(CustomMessageType.BountySpellExecuted);
            Assert.Equal((max.Id, ned.Id), (executed.InitiatorPlayer.IdPlayer, executed.AffectedPlayers.Single().IdPlayer));
            max.Send(cast);
            Assert.Equal(BountySpellErrorCodes.PlayerHasNoSpell, (BountySpellErrorCodes)max.Next(ServerMsgType.UseSpellResponse).Value2);

            // the seats swap once no hand runs: whoever is to act in a running hand folds
            ServerMsg msg;
            while ((msg = ned.Next(m => m.Type == ServerMsgType.PlayerTurnChange || m.Type == ServerMsgType.Info)).Type == ServerMsgType.PlayerTurnChange)
                (msg.IdPlayer == max.Id ? max : ned).Send(ClientMsg.Bid(table.Id, table.Info.HandNumber, -1));
            Assert.Equal((ranks.ned, ranks.max), (table.FindPlayer(max.Id).Rank, table.Me.Rank));
            await max.CloseAsync();
            await ned.CloseAsync();
            await app.StopAsync();
        }

        [Fact]
        public async Task ASecondRegistrationOrTooLittleBalanceIsRefused()
        {
            // the codes TournamentRegistrationErrorHandler turns into its messages; its message box needs WPF
            var fay = await Client.LoginAsync(Names.New("fay"));
            Payments.Fund(fay, "10");
            var open = Tournament(fay, "Hold'em Ten");
            fay.Send(ClientMsg.MTTRegister(open.Id, true));
            fay.Send(ClientMsg.MTTRegister(open.Id, true));
            var again = fay.Next(ServerMsgType.Error);
            Assert.Equal((open.Id, Error.SameComputer), (again.IdTournament, (Error)again.Value));

            var dear = Tournament(fay, "High Roller");
            fay.Send(ClientMsg.MTTRegister(dear.Id, true));
            var poor = fay.Next(ServerMsgType.Error);
            Assert.Equal((dear.Id, Error.TournamentRegistrationNotEnoughFund), (poor.IdTournament, (Error)poor.Value));
            fay.Send(ClientMsg.MTTRegister(open.Id, false));
            await fay.CloseAsync();
        }
    }

    [Collection("GameServer")]
    public class GameServerLobbyTests
    {
        [Fact]
        public async Task TheFilteredTableListHoldsOnlyMatchingTables()
        {
            var gil = await Client.LoginAsync(Names.New("gil"));
            gil.Send(new ClientMsg { Type = ClientMsgType.GetTables, Currency = Currency.USD, Filters = new ClientMsg.TableFilters { TableType = TableType.Ring, Limits = new List<LimitType> { LimitType.PotLimit } } });
            var tables = gil.Next<List<TableSummary>>(CustomMessageType.TableSummaries);
            Assert.NotEmpty(tables);
            Assert.All(tables, t => Assert.Equal((LimitType.PotLimit, Currency.USD), (t.Limit, t.Currency)));

            gil.Send(new ClientMsg { Type = ClientMsgType.GetTables, Currency = Currency.USD, Filters = new ClientMsg.TableFilters { TableType = TableType.Ring } });
            Assert.Contains(gil.Next<List<TableSummary>>(CustomMessageType.TableSummaries), t => t.Limit != LimitType.PotLimit);
            await gil.CloseAsync();
        }

        [Fact]
        public async Task ATransferMovesMoneyAndIsRefusedForAnUnknownPlayer()
        {
            var hal = await Client.LoginAsync(Names.New("hal"));
            var ida = await Client.LoginAsync(Names.New("ida"));
            Payments.Fund(hal, "20");
            long amount = Formatting.ParseNumber("10", Currency.USD);
            ClientMsg Transfer(string to, long value) => new ClientMsg { Type = ClientMsgType.TransferMoney, Value = value, Value2 = (long)Currency.USD, Str1 = to, Str2 = "thanks" };

            hal.Send(Transfer(ida.Profile.Username, amount));
            Assert.Equal(Error.NoError, (Error)hal.Next(ServerMsgType.TransferMoneyResponse).Value);
            Assert.Equal(amount, hal.Balance(Currency.USD));
            ida.Next(ServerMsgType.PlayerBalance);
            Assert.Equal(amount, ida.Balance(Currency.USD));

            hal.Send(Transfer(Names.New("nobody"), amount));
            Assert.Equal(Error.NotFound, (Error)hal.Next(ServerMsgType.TransferMoneyResponse).Value);
            hal.Send(Transfer(ida.Profile.Username, 2 * amount));
            Assert.Equal(Error.InsuficientFunds, (Error)hal.Next(ServerMsgType.TransferMoneyResponse).Value);
            Assert.Equal(amount, hal.Balance(Currency.USD));
            await hal.CloseAsync();
            await ida.CloseAsync();
        }

        [Fact]
        public async Task APasswordChangeChecksTheOldPassword()
        {
            string name = Names.New("jo");
            var jo = await Client.LoginAsync(name);
            jo.Send(ClientMsg.AccountChangePassword("renewed", "guessed"));
            Assert.Equal(Error.ChangePasswordWrongOldPassword, (Error)jo.Next(ServerMsgType.Error).Value);
            jo.Send(ClientMsg.AccountChangePassword("renewed", "secret"));
            jo.Next(ServerMsgType.AccountPasswordChangeResponse);
            await jo.CloseAsync();

            var again = await Client.LoginAsync(name, "renewed");
            Assert.Equal(name, again.Profile?.Username);
            await again.CloseAsync();
        }

        [Fact]
        public async Task TheCasinoListsItsGamesAndOpensAGamesPage()
        {
            var kay = await Client.LoginThroughFlowAsync(Names.New("kay"), "secret");
            OBROZO.ChangeCurrent((OBROZO)kay.Connection);
            // the calls ucCasino makes (SettingsLocal's real money, which needs WPF, is the stand-in's USD);
            // a first call, or one answered 404, asks the server for the auth token over the connection
            Task<T> Get<T>(string path, string gameCode = null) => RestApiClientService.Current.GetAsyncRaw<T>(path, gameCode == null
                ? new Dictionary<string, string> { { "casinoName", "Hub88" }, { "limit", "0" } }
                : new Dictionary<string, string> { { "casinoName", "Hub88" }, { "gameCode", gameCode }, { "currency", Currency.USD.ToString() }, { "isMobile", "false" } }, true);
            // CasinoCategory holds a WPF view, so the list is read as JSON
            var pending = Get<JObject>("v1/casino/games");
            kay.Next(ServerMsgType.AuthToken);
            var categories = (await pending)["CategoriesWithGames"];
            var expected = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "lobby.json")))["Casino"]["CategoriesWithGames"];
            Assert.Equal(expected.Select(c => (string)c["CategoryName"]), categories.Select(c => (string)c["CategoryName"]));
            var games = categories.SelectMany(c => c["Games"].ToObject<List<CasinoGame>>()).ToList();
            Assert.Equal(expected.SelectMany(c => c["Games"]).Select(g => (string)g["GameCode"]), games.Select(g => g.GameCode));

            var launch = await Get<CasinoGameLaunchUrl>("v1/casino/games/launchUrl", games[0].GameCode);
            using (var http = new HttpClient())
                Assert.StartsWith(games[0].Name + ":", await http.GetStringAsync(launch.Url));

            var unknown = Get<CasinoGameLaunchUrl>("v1/casino/games/launchUrl", "no-such-game");
            kay.Next(ServerMsgType.AuthToken);
            Assert.Null(await unknown);
            await kay.CloseAsync();
        }
    }
}
