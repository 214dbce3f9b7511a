using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyneNor.Server;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyneNor.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public async Task ReceivePathSplitsFramesIntoMessagesAndParsesServerMsgs()
        {
            using var server = new TestSocketServer();
            var connection = new WebsocketConnection();
            var received = new BlockingCollection<(CustomMessageType, JToken)>();
            connection.OnDataReceive += (type, data) => received.Add((type, data));

            await connection.ConnectAsync("localhost", server.Port, true);
            Assert.True(connection.IsConnected, connection.LastError);

            // one message cut over two frames, then two messages in one frame
            await server.SendAsync("{\"Response\":\"ServerMsg\",\"ServerMsg\":[{\"IdTable\":3,\"MsgType\":");
            await server.SendAsync($"{(int)ServerMsgType.BidCall},\"IdPlayer\":7,\"Value\":200,\"Text\":\"a {{brace}}\"}}]}}" +
                "{\"Response\":\"Settings\",\"Settings\":{}}{\"Response\":\"NoSuchType\",\"NoSuchType\":1}");

            Assert.True(received.TryTake(out var first, 5000));
            Assert.Equal(CustomMessageType.ServerMsg, first.Item1);
            var msg = first.Item2.ToObject<List<ServerMsg>>().Single();
            Assert.Equal((ServerMsgType.BidCall, 3, 7, 200L, "a {brace}"), (msg.Type, msg.IdTable, msg.IdPlayer, msg.Value, msg.Text));

            Assert.True(received.TryTake(out var second, 5000));
            Assert.Equal(CustomMessageType.Settings, second.Item1);
            Assert.False(received.TryTake(out _, 300));

            // a lone brace inside a text, and a two-byte letter cut in two by the client's 4096-byte receive buffer
            var head = $"{{\"Response\":\"ServerMsg\",\"ServerMsg\":[{{\"IdTable\":3,\"MsgType\":{(int)ServerMsgType.BidCall},\"Text\":\"";
            var text = new string('x', 4095 - head.Length) + "é {";
            await server.SendAsync(head + text + "\"}]}");
            Assert.True(received.TryTake(out var third, 5000));
            Assert.Equal(text, third.Item2.ToObject<List<ServerMsg>>().Single().Text);
            await connection.DisconnectAsync();
        }
    }

    public class DicTests
    {
        [Fact]
        public void TranslationFileWithOverrideAndEnglishFallback()
        {
            try
            {
                Dic.LangOverided = "en";
                Assert.Equal("Deposit", Dic.Get("LobbyDeposit"));
                Assert.Equal("Quit", Dic.Get("LobbyExit")); // the override file wins
                Assert.Equal("*** NOT FOUND NoSuchCode ***", Dic.Get("NoSuchCode"));
                Assert.Equal("fallback", Dic.Get("NoSuchCode", "fallback"));

                Dic.LangOverided = "fr";
                Assert.Equal("Bonjour", Dic.Get("TestOnlyFrench"));
                Assert.Equal("Deposit", Dic.Get("LobbyDeposit")); // blank French cell takes the English text

                Dic.LangOverided = "xx";
                Assert.Equal("LobbyDeposit", Dic.Get("LobbyDeposit")); // a language with no column shows the code
            }
            finally
            {
                Dic.LangOverided = null;
            }
        }
    }

    public class FormattingTests
    {
        [Fact]
        public void AmountsFollowTheirCurrency()
        {
            Assert.Equal("$1.50", 15000L.FormatNumberWithUnit(Currency.USD));
            Assert.Equal("-€12.00", (-120000L).FormatNumberWithUnit(Currency.Euro));
            Assert.Equal("2.5 μBTC", 250L.FormatNumberWithUnit(Currency.Bitcoin));
            Assert.Equal("1,234", 1234L.FormatNumberWithUnit(Currency.Tournament));
            Assert.Null(0L.FormatNumberWithUnit(Currency.USD));
            Assert.Equal("$0.00", 0L.FormatNumberWithUnit(Currency.USD, FormatingMode.DisplayZero));
            Assert.Equal(15000L, Formatting.ParseNumber("1.5", Currency.USD));
            Assert.Equal(Currency.Euro, Formatting.IsoCodeToCurrency("Euro"));
            Assert.Equal(Currency.Invalid, Formatting.IsoCodeToCurrency("XYZ"));
        }

        [Fact]
        public void ChipsInThousandsOnlyWhenAskedAndOnlyForChips()
        {
            Assert.Equal("15.5K", Formatting.FormatNumber(15500m, Currency.Tournament, FormatingMode.ChipInK));
            Assert.Equal("999", Formatting.FormatNumber(999m, Currency.Tournament, FormatingMode.ChipInK));
            Assert.Equal("15,500.00", Formatting.FormatNumber(15500m, Currency.USD, FormatingMode.ChipInK));
        }
    }

    public class HandTests
    {
        private static Hand Analysed(VariantType2 variant, string player, string board)
        {
            var hand = new Hand(variant) { PlayerCards = Card.ParseCards(player), PublicCards = Card.ParseCards(board) };
            hand.Analyse();
            return hand;
        }

        [Fact]
        public void HoldemRanksFlushOverStraight()
        {
            var flush = Analysed(VariantType2.TexasHoldem, "2h9h", "AhKh5h7c8d");
            var straight = Analysed(VariantType2.TexasHoldem, "6c9d", "AhKh5h7c8d");
            Assert.Equal(HandType.Flush, flush.Type);
            Assert.Equal(HandType.Straight, straight.Type);
            Assert.Same(flush, Hand.FindBestHand(new[] { straight, flush }));
        }

        [Fact]
        public void OmahaUsesExactlyTwoHoleCards()
        {
            // four hearts in hand but one on the board: no flush in Omaha
            var hand = Analysed(VariantType2.Omaha, "2h3h4h9h", "AhKs5c7d8s");
            Assert.NotEqual(HandType.Flush, hand.Type);
        }

        [Fact]
        public void VariantClassification()
        {
            Assert.Equal((2, 4, 5, 7), (VariantType2.TexasHoldem.NbCards(), VariantType2.Omaha.NbCards(), VariantType2.TripleDraw.NbCards(), VariantType2.SevenStud.NbCards()));
            Assert.True(VariantType2.OmahaHiLo.IsHiLo() && !VariantType2.Omaha.IsHiLo());
            Assert.True(new Hand(VariantType2.CapOmaha5HiLo).IsHiLo);
            Assert.True(VariantType2.Badugi.IsDrawVariant() && VariantType2.Dramaha.IsDrawVariant() && !VariantType2.Razz.IsDrawVariant());
            Assert.True(VariantType2.Razz.IsSevenStudVariant());
            Assert.True(VariantTypeUtil.IsDrawVariantWithOnly1Draw(VariantType2.SingleDraw) && !VariantTypeUtil.isDramaDrawGame(VariantType2.SingleDraw));
            Assert.Equal("Omaha Hi/Lo, DB", VariantType2.OmahaHiLo.TypeToString(", DB"));
            Assert.Equal(VariantType.Omaha, VariantTypeUtil.LegacyConvertVariant2ToVariant(VariantType2.OmahaHiLo, out bool hiLo));
            Assert.True(hiLo);
            Assert.Equal(VariantType2.TexasHoldemRock, VariantTypeUtil.LegacyConvertVariantToVariant2(VariantType.TexasHoldEmRock));
        }
    }

    public class TableTests
    {
        [Fact]
        public void TableFollowsSeatBetPotAndWinner()
        {
            OBROZO.Current.Profile = new MemberProfile { Id = 7 };
            var table = new Table(new TableSummary { Id = 3, Currency = Currency.USD, Variant2 = VariantType2.TexasHoldem }, OBROZO.Current);
            ServerMsg Msg(ServerMsgType type, int idPlayer = 0, long value = 0, long value2 = 0) =>
                new ServerMsg(type, idPlayer, value, value2) { IdTable = 3 };

            var info = new TableInfo { Id = 3, Players = Enumerable.Repeat<Player>(null, 9).ToList(), PublicCards = new List<Card>(), PotsDetails = new List<PotDetail>() };
            table.ProcessMessage(new ServerMsg { Type = ServerMsgType.Info, IdTable = 3, Info = info }, OBROZO.Current);
            table.ProcessMessage(new ServerMsg(ServerMsgType.PlayerTakeSeat, 7) { IdTable = 3, PlayerData = new Player { Id = 7, Name = "me", Rank = 2, Money = 1000 } }, OBROZO.Current);
            table.ProcessMessage(new ServerMsg(ServerMsgType.PlayerTakeSeat, 8) { IdTable = 3, PlayerData = new Player { Id = 8, Name = "you", Rank = 5, Money = 1000 } }, OBROZO.Current);
            Assert.Equal("me", table.Me.Name);
            Assert.Equal(2, table.Info.Players.Count(p => p != null));

            table.ProcessMessage(Msg(ServerMsgType.HandStart, 0, 42, 2), OBROZO.Current);
            table.ProcessMessage(Msg(ServerMsgType.BidSmallBlind, 7, 5, 995), OBROZO.Current);
            table.ProcessMessage(Msg(ServerMsgType.BidBigBlind, 8, 10, 990), OBROZO.Current);
            Assert.Equal(GameStatus.PreFlop, table.Info.Status);
            Assert.True(table.FindPlayer(8).IsBigBlind);
            Assert.Equal(995, table.Me.Money);

            table.ProcessMessage(Msg(ServerMsgType.Fold, 7), OBROZO.Current);
            table.ProcessMessage(Msg(ServerMsgType.MoveToPot), OBROZO.Current);
            Assert.Equal((0L, 10L), (table.FindPlayer(8).MoneyBid, table.FindPlayer(8).MoneyBidTotal));
            Assert.Equal(1, table.NbPlayerPlayingTheHand);

            var pot = new PotResult { Winners = new List<PlayerHand> { new PlayerHand(null) { IdPlayer = 8, MoneyWin = 15 } } };
            table.ProcessMessage(new ServerMsg(ServerMsgType.PotResult) { IdTable = 3, Pot = pot }, OBROZO.Current);
            Assert.Equal(1005, table.FindPlayer(8).Money);

            table.ProcessMessage(Msg(ServerMsgType.PlayerLeave, 8), OBROZO.Current);
            Assert.Null(table.FindPlayer(8));
        }
    }
}
