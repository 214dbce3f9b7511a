/*
 * Keeps a client-side model of one poker table and updates it from server messages; the table is
 * either a ring game built from a TableSummary or a tournament table built from a Tournament.
 * ProcessMessage does the updating. A message carrying a full TableInfo replaces the snapshot.
 * Per-type cases then adjust players, bets, pots, cards and turn deadlines under a lock, after
 * which OnTableInfo listeners and the OBROZO instance are notified. When a message names a player
 * the snapshot lacks, the table asks the server for full details and drops incremental messages
 * until the next full snapshot arrives. Seat helpers map server ranks to on-screen positions,
 * skipping disabled positions and rotating by the user's preferred seat.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CyneNor
{
    /// <summary>
    /// This is a snapshot of the data associated with an opened table
    /// </summary>
    public class Table : INotifyPropertyChanged
    {

        #region Fields
        /// <summary>
        /// Only the ring constructor creates a logger, so on tournament tables the _handLogger?.
        /// calls do nothing.
        /// </summary>
        private readonly HandLogger _handLogger;
        /// <summary>
        /// Players dealt into the current hand, in the order HandStartWithPlayers lists them.
        /// HandStartPlayerBalances relies on that order because it assigns balances by index.
        /// HandStart replaces the list with an empty one.
        /// </summary>
        private IList<Player> _playersPlayingHand;

        /// <summary>
        /// Null on tournament tables, which is why ring-or-tournament properties test Tour before
        /// reading it.
        /// </summary>
        private readonly TableSummary _ringSummary;
        /// <summary>
        /// Tournament blind set by the tournament constructor or BlindLevel messages; while it is
        /// zero, BlindCurrent falls back to the tournament's starting blind.
        /// </summary>
        long _Blind;
        /// <summary>
        /// Tournament ante from BlindLevel Value3; BlindStr adds an ante line only when this is
        /// nonzero.
        /// </summary>
        long _Ante;
        long _BringIn;

        /// <summary>
        /// Held while ProcessMessage applies a message and while PotsOnTable sums the pots, so the
        /// sum does not see a pot list that is being cleared or replaced.
        /// </summary>
        private readonly Object _syncObj = new Object();

        /// <summary>
        /// Backing delegate for the OnTableInfo event, whose add accessor refuses a handler that is
        /// already subscribed.
        /// </summary>
        private OnTableMsgHandler _onTableMsg;

        /// <summary>
        /// Set when a missing player triggers a GetTableDetail request. While set, ProcessMessage
        /// ignores every message without a full Info, and further resync requests are skipped. The
        /// next message carrying Info clears it.
        /// </summary>
        private bool _reSyncInProgress = false;

        /// <summary>
        /// Variant and limit reported by the server snapshot or by VariantChanged/LimitChanged
        /// messages; when non-null they take precedence over the summary values in Variant and
        /// Limit.
        /// </summary>
        private VariantType2? _variantOverride;
        private LimitType? _limitOverride;

        /// <summary>
        /// Supplies MyId and receives RaiseEvent for messages addressed to this table; outgoing
        /// requests go through OBROZO.Current instead.
        /// </summary>
        private OBROZO obrozo { get; set; }
        #endregion

        /// <summary>
        /// Handlers get the table, the message just applied, and Me, which is null when the local
        /// user has no seat.
        /// </summary>
        public delegate void OnTableMsgHandler(Table table, ServerMsg msg, Player me);

        /// <summary>
        /// Ring-table constructor: identity and seat count come from the lobby summary, and Tour
        /// stays null so IsTournament is false.
        /// </summary>
        public Table(TableSummary ringSummary, OBROZO obrozo)
        {
            _ringSummary = ringSummary;
            this.obrozo = obrozo;
            Id = ringSummary.Id;
            _handLogger = new HandLogger();
            PotDonation = 0;
        }

        /// <summary>
        /// Tournament-table constructor: _ringSummary stays null and no HandLogger is created.
        /// </summary>
        public Table(int idTable, Tournament mtt, OBROZO obrozo)
        {
            Id = idTable;
            Tour = mtt;
            this.obrozo = obrozo;
            // Goes through the BlindCurrent setter; no PropertyChanged handler can be attached
            // yet, so nothing is notified.
            BlindCurrent = mtt.Summary.Blind;
            _Ante = mtt.Summary.Ante;
            _BringIn = mtt.Summary.BringIn;
            PotDonation = 0;
        }

        #region Properties
        public Tournament Tour { get; private set; }
        public TableInfo Info { get; set; }

        public bool IsReplay { get; set; }

        /// <summary>
        /// Id de la table
        /// </summary>
        public int Id { get; set; }

        public bool IsRaceTrack { get; set; }

        /// <summary>
        /// Nombre de personnes qui joue au début de la main courante
        /// </summary>
        public int NbPlayersStartOfHand { get; set; }

        /// <summary>
        /// Nombre de personnes qui vont jouer la main courante
        /// </summary>
        public int NbPlayerPlayingTheHand { get; set; }

        /// <summary>
        /// Liste des joueurs mutés
        /// </summary>
        public List<long> MutedPlayers { get; set; }

        public int MyId { get { return obrozo.MyId; } }

        /// <summary>
        /// Is this table a Tournament ?
        /// Otherwise this is a Ring
        /// </summary>
        public bool IsTournament { get { return Tour != null; } }

        /// <summary>
        /// Is this table a Mighty Tournament ?
        /// Otherwise this is a Regular Tournament
        /// </summary>
        public bool IsMightyTournament { get { return (Tour?.Summary.BountySpellConfiguration?.IdBountySpellTemplate ?? -1) != -1; } }


        public Currency Currency { get { return Tour != null ? Tour.Summary.Currency : _ringSummary.Currency; } }

        public TableType Type { get { return Tour != null ? Tour.Summary.Type : _ringSummary.Type; } }
        /// <summary>
        /// Tournament tables report Currency.Tournament here, while Currency returns the tournament
        /// summary's currency.
        /// </summary>
        public Currency CurrencyPlay { get { return Tour != null ? Currency.Tournament : Currency; } }

        public bool IsFast { get { return Tour != null ? Tour.Summary.IsFast : _ringSummary.IsFast; } }

        /// <summary>
        /// Must be used only for design.
        /// </summary>
        public bool IsCap { get { return !IsTournament && SummaryRing != null && SummaryRing.Ext != null && SummaryRing.Ext.Cap != 0; } }

        public int TimeToPlay
        {
            get
            {
                // This setting is also the last fallback for the turn timer in PlayerTurnChange
                // when the server sends no usable time.
                if (IsFast) return SettingsLocal.Current.TimeToPlayFast;
                return SettingsLocal.Current.TimeToPlayNormal;
            }
        }
        public DateTime MyTurnDeadlineUtc { get; set; }
        public DateTime CurrentTurnDeadlineUtc { get; set; }

        /// <summary>
        /// Type de Limit utilisé sur la table (No, Spread ou Pot)
        /// </summary>
        public LimitType Limit
        {
            get
            {
                if (_limitOverride != null)
                {
                    return _limitOverride.Value;
                }
                return Tour?.Summary.Limit ?? SummaryRing.Limit;
            }
        }
        /// <summary>
        /// Type de variant utilisé sur la table 
        /// </summary>
        public VariantType2 Variant
        {
            get
            {
                if (_variantOverride != null)
                {
                    return _variantOverride.Value;
                }
                return Tour?.Summary.Variant2 ?? SummaryRing.Variant2;
            }
        }

        public int NbCards { get { return Variant.NbCards(); } }

        /// <summary>
        /// Nom de la table (Ring / Tournois)
        /// </summary>
        public String Name
        {
            get
            {
                if (Tour == null)
                {
                    return SummaryRing.Name;
                }
                return Tour.Summary.Name;
            }
        }

        public int NbSeats
        {
            get
            {
                if (IsTournament)
                {
                    // Ring tables read MaxPlayers, which HandStart can overwrite from
                    // msg.Values[1].
                    return Tour.Summary.TournamentNbSeatsPerTable;
                }
                return _ringSummary.MaxPlayers;
            }
        }

        /// <summary>
        /// Résumé du ring sur le lobby.
        /// </summary>
        public TableSummary SummaryRing
        {
            get { return _ringSummary; }
        }

        /// <summary>
        /// Blinde actuelle de la table
        /// </summary>
        public long BlindCurrent
        {
            get
            {
                if (IsTournament)
                {
                    // Example: a tournament with BlindStart 50 reports 50 until a BlindLevel
                    // message sets _Blind to 100. Ring tables always read the summary, and the
                    // setter's value only matters for tournaments.
                    return _Blind == 0 ? Tour.Summary.BlindStart : _Blind;
                }
                return SummaryRing.Blind;
            }
            set
            {
                // PropertyChanged fires only when the stored value changes, so repeating a
                // BlindLevel with the same blind raises no notification.
                if (_Blind != value)
                {
                    _Blind = value;
                    OnPropertyChanged("BlindCurrent");
                }
            }
        }

        public String BlindStr
        {
            get
            {
                String str = String.Empty;
                if (IsTournament)
                {
                    // The big blind is shown as twice BlindCurrent, e.g. 100 gives "100 / 200"
                    // before unit formatting.
                    str = Formatting.FormatNumberWithUnit(BlindCurrent, Currency.Tournament) + " / " + Formatting.FormatNumberWithUnit(BlindCurrent * 2, Currency.Tournament);
                    if (_Ante != 0)
                    {
                        str += "\n" + Dic.Get("GlobalAnte") + ": " + Formatting.FormatNumberWithUnit(_Ante, Currency.Tournament);
                    }
                    if (Tour?.Summary != null && Tour.Summary.BringIn != 0)
                    {
                        str += "\n" + Dic.Get("BiddingBringIn") + ": " + Formatting.FormatNumberWithUnit(Tour.Summary.BringIn, Currency.Tournament);
                    }
                }
                else
                {
                    str = SummaryRing.BlindsStr;
                }
                // Spaces become non-breaking so amounts never wrap inside themselves. ", " is then
                // turned back into a comma, a zero-width space and a normal space, so a line break
                // can occur only after a comma.
                return str.Replace(" ", "\u00a0").Replace(",\u00a0", ",\u200b ");
            }
        }



        /// <summary>
        /// Starting blind rather than the current level; GetRandomNumberOfChips scales by it.
        /// </summary>
        public long Blind => Tour == null ? SummaryRing.Blind : Tour.Summary.BlindStart;

        public bool IsHandCurrentlyPlaying => Info.Status == GameStatus.PreFlop
                                                    || Info.Status == GameStatus.Flop
                                                    || Info.Status == GameStatus.River
                                                    || Info.Status == GameStatus.Turn;

        /// <summary>
        /// Example: pots 300 and 120, players with 40 and 40 in front of them, donation 10: Total
        /// is 420 + 80 + 10 = 510.
        /// </summary>
        public long Total => PotsOnTable + RunningPot + PotDonation;

        public long PotBet => Info.PotBet;

        public long PotDonation { get; set; }
        /// <summary>
        ///     All finished pots (including advanced allin partial pots)
        /// </summary>
        public long PotsOnTable
        {
            get
            {
                if (Info == null) return 0;
                lock (_syncObj)
                {
                    // Reads the pots under the same lock ProcessMessage uses while it clears or
                    // replaces them.
                    return Info.PotsDetails.Sum(p => p.Amount);
                }
            }
        }

        /// <summary>
        ///     All actions that would generate a new partial pot if an allin action would happen
        /// </summary>
        public long RunningPot
        {
            get
            {
                long runningPot = 0;

                if (Info != null)
                {
                    // Sums MoneyBid over occupied seats only; MoveToPot moves these bids into
                    // MoneyBidTotal and zeroes them, so this drops to 0 after each betting round.
                    foreach (var player in Info.Players)
                    {
                        if (player != null) runningPot += player.MoneyBid;
                    }
                }
                return runningPot;
            }
        }

        public Player Me => FindPlayer(MyId);

        public event OnTableMsgHandler OnTableInfo
        {
            add
            {
                // Checking the invocation list keeps one handler from being added twice, so each
                // message reaches it once.
                if (_onTableMsg == null || !_onTableMsg.GetInvocationList().Contains(value))
                {
                    _onTableMsg += value;
                }
            }
            remove
            {
                if (_onTableMsg != null)
                {
                    _onTableMsg -= value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Any exception raised while handling is caught and logged inside ProcessMessage, so it
        /// does not reach the sender.
        /// </summary>
        internal void QueueMessage(ServerMsg msg, OBROZO sender)
        {
            //To allow several seating in the races, I call this code synchronously instead of queuing the event into the UI thread.
            ProcessMessage(msg, sender);
        }

        public void ProcessMessage(ServerMsg msg, OBROZO obrozo)
        {
            try
            {
                if (msg.Info != null)
                {
                    // A full snapshot ends any pending resync and replaces Info with its
                    // overrides. The in-hand count covers players who have not folded and hold at
                    // least one card.
                    _reSyncInProgress = false;
                    Info = msg.Info;
                    _variantOverride = Info.VariantOverride2;
                    _limitOverride = Info.LimitOverride;
                    NbPlayerPlayingTheHand = msg.Info.Players.Count(p2 => p2 != null && !p2.HasFold && p2.Cards?.Count > 0);
                }
                else if (_reSyncInProgress)
                {
                    return;
                }
                if (Info == null)
                    return;

                if (msg.Pots != null)
                {
                    // Copies the pot list so the message and Info do not share one list instance.
                    Info.PotsDetails = new List<PotDetail>(msg.Pots);
                }

                Player player = null;
                // The player lookup runs only for messages naming a player and addressed to this
                // table; for anything else, player stays null.
                if (msg.IdPlayer != 0 && msg.IdTable == Id)
                {
                    //find the player
                    player = FindPlayer(msg.IdPlayer);
                    if (player == null)
                    {
                        // These exemptions cover messages where the player is legitimately not
                        // seated yet or has just left, the local user, and replays. Any other
                        // unknown player makes the snapshot suspect, so a resync starts and the
                        // message is not applied or forwarded to listeners.
                        if (msg.Type != ServerMsgType.PlayerTakeSeat
                            && msg.Type != ServerMsgType.PlayerWaiting
                            && msg.Type != ServerMsgType.TournamentEndResult
                            && msg.Type != ServerMsgType.MTTTableAssigned
                            && msg.Type != ServerMsgType.TimeBankStatus
                            && msg.IdPlayer != OBROZO.Current.MyId
                            && msg.Type != ServerMsgType.PlayerLeave
                            && !IsReplay)
                        {
                            ReportMissingPlayerAndResyncTable(msg);
                            return;
                        }
                    }
                }
                // State changes happen under _syncObj, but listener and OBROZO notification after
                // the switch happens outside the lock.
                lock (_syncObj)
                {
                    switch (msg.Type)
                    {
                        case ServerMsgType.EndOfHand:
                            Info?.PotsDetails?.Clear();
                            break;
                        case ServerMsgType.BlindLevel:
                            BlindCurrent = msg.Value2;
                            _Ante = msg.Value3;
                            break;
                        case ServerMsgType.RunningTwice:
                            if (Info != null)
                            {
                                Info.RunningTwice = true;
                            }
                            break;
                        case ServerMsgType.VariantChanged:
                            // A nonzero Value2 is taken as the new variant directly; otherwise
                            // Value holds the legacy VariantType and is converted.
                            if (msg.Value2 != 0)
                            {
                                _variantOverride = (VariantType2)msg.Value2;
                            }
                            else
                            {
                                _variantOverride = VariantTypeUtil.LegacyConvertVariantToVariant2((VariantType)msg.Value);
                            }
                            break;
                        case ServerMsgType.LimitChanged:
                            _limitOverride = (LimitType)msg.Value;
                            break;
                        case ServerMsgType.PlayerSetRunItTwice:
                            if (player != null)
                            {
                                player.RunItTwice = (int)msg.Value;
                            }
                            break;
                        case ServerMsgType.TimeBankStatus:
                            if (player != null)
                            {
                                player.TimeBank = (int)msg.Value;
                            }
                            break;
                        case ServerMsgType.MTTTableAssigned:
                            if (player != null && FindPlayer(player.Id) != null)
                            {
                                break;
                            }
                            break;
                        case ServerMsgType.GameStart:
                            if (Type == TableType.Ring)
                            {
                                SummaryRing.Started = true;
                            }
                            break;
                        case ServerMsgType.HandStart:
                            // A fresh list so the following HandStartWithPlayers and
                            // HandStartPlayerBalances messages fill it for this hand.
                            _playersPlayingHand = new List<Player>();

                            Info.Status = GameStatus.PreFlop;
                            Info.PublicCards.Clear();
                            Info.PotsDetails.Clear();
                            Info.HandNumber = (int)msg.Value;
                            Info.CurrentPlayerTurn = 0;
                            Info.RunningTwice = false;
                            MyTurnDeadlineUtc = default(DateTime);
                            CurrentTurnDeadlineUtc = default(DateTime);
                            if (!IsTournament && msg.Values != null && msg.Values.Count >= 2)
                            {
                                // For ring tables with at least two Values, the second value
                                // updates the seat count, which changes NbSeats and the
                                // seat-position mapping.
                                SummaryRing.MaxPlayers = (int)msg.Values[1];
                            }

                            // Value2 is the number of players starting the hand; Fold messages
                            // count NbPlayerPlayingTheHand down from here.
                            NbPlayerPlayingTheHand = NbPlayersStartOfHand = (int)msg.Value2;
                            foreach (var p in Info.Players)
                            {
                                if (p != null)
                                {
                                    p.MoneyBid = 0;
                                    p.MoneyBidTotal = 0;
                                    p.HasFold = false;
                                    p.Cards = null;
                                }
                            }
                            break;

                        case ServerMsgType.CommunityCards:
                            Info.PublicCards.Clear();
                            AddPublicCards(msg);
                            break;

                        case ServerMsgType.GameStatusChanged:
                            Info.Status = (GameStatus)msg.Value;
                            // Returning to WaitingPlayers clears the board and each player's bid,
                            // fold flag and cards, but keeps MoneyBidTotal, which only HandStart
                            // resets.
                            if (Info.Status == GameStatus.WaitingPlayers)
                            {
                                Info.PublicCards.Clear();
                                foreach (var p in Info.Players)
                                {
                                    if (p != null)
                                    {
                                        p.MoneyBid = 0;
                                        p.HasFold = false;
                                        p.Cards = null;
                                    }
                                }
                            }
                            AddPublicCards(msg);
                            break;

                        case ServerMsgType.HandStartWithPlayers:
                            // Appends ids in message order. Ids not found are logged and skipped,
                            // which shifts later players' indexes relative to the balance list.
                            foreach (var value in msg.Values)
                            {
                                int idPlayer = (int)value;
                                var p = FindPlayer(idPlayer);
                                if (p != null)
                                {
                                    _playersPlayingHand.Add(p);
                                }
                                else
                                {
                                    HandLogger.LogError($"Missing player #{idPlayer} on hand start!", Info);
                                }
                            }
                            break;

                        case ServerMsgType.HandStartPlayerBalances:
                            for (int i = 0; i < msg.Values.Count; ++i)
                            {
                                long playerMoney = msg.Values[i];
                                // Balance i goes to the i-th player of _playersPlayingHand. Extra
                                // balances are ignored, e.g. three balances for two listed players
                                // leave the third unused.
                                if (i < _playersPlayingHand.Count)
                                    _playersPlayingHand[i].Money = playerMoney;
                            }
                            break;

                        case ServerMsgType.Fold:
                            if (player == null)
                            {
                                HandLogger.LogError($"Missing player '{msg.PlayerData?.Name ?? "???"}' #{msg.IdPlayer}", Info);
                                // Returns without notifying listeners or OBROZO, unlike the cases
                                // that break.
                                return;
                            }

                            player.HasFold = true;
                            player.Cards = null;
                            NbPlayerPlayingTheHand--;

                            if (msg.IdPlayer == MyId)
                            {
                                MyTurnDeadlineUtc = default(DateTime);
                            }
                            // Folded players leave _playersPlayingHand only when hand logging is
                            // on, the only time that list is passed to LogHand.
                            if (HandLogger.EnableHandLogging && _playersPlayingHand != null && _playersPlayingHand.Contains(player))
                                _playersPlayingHand.Remove(player);
                            break;

                        //all bids
                        case ServerMsgType.BidAnte:
                        case ServerMsgType.BidSmallBlind:
                        case ServerMsgType.BidBigBlind:
                        case ServerMsgType.BidCheck:
                        case ServerMsgType.BidBet:
                        case ServerMsgType.BidCall:
                        case ServerMsgType.BidRaise:
                        case ServerMsgType.BidAllIn:
                        case ServerMsgType.BidRock:
                        case ServerMsgType.BidStraddle:
                            if (player == null)
                            {
                                ReportMissingPlayerAndResyncTable(msg);
                                break;
                            }
                            // Value is the player's total bid in this round, not an increment, and
                            // Value2 the remaining stack. Setting the turn to -1 means no one is
                            // to act until the next PlayerTurnChange.
                            player.MoneyBid = msg.Value;
                            player.Money = msg.Value2;
                            Info.CurrentPlayerTurn = -1;

                            if (msg.IdPlayer == MyId)
                            {
                                MyTurnDeadlineUtc = default(DateTime);
                            }

                            // Exactly one seated player ends up flagged as big blind, and likewise
                            // for rock below, clearing the previous holder.
                            if (msg.Type == ServerMsgType.BidBigBlind)
                            {
                                foreach (var p2 in Info.Players)
                                {
                                    if (p2 != null)
                                    {
                                        p2.IsBigBlind = p2.Id == msg.IdPlayer;
                                    }
                                }
                            }

                            if (msg.Type == ServerMsgType.BidRock)
                            {
                                foreach (var p2 in Info.Players)
                                {
                                    if (p2 != null)
                                    {
                                        p2.IsRock = p2.Id == msg.IdPlayer;
                                    }
                                }
                            }
                            break;

                        case ServerMsgType.BountyRingCollect:
                            if (player == null)
                            {
                                ReportMissingPlayerAndResyncTable(msg);
                            }
                            else
                            {
                                player.Money = msg.Value2;
                            }
                            break;

                        case ServerMsgType.BountyRingAward:
                            if (player == null)
                            {
                                ReportMissingPlayerAndResyncTable(msg);
                            }
                            else
                            {
                                player.Money = msg.Value2;
                            }
                            break;

                        case ServerMsgType.Dealer:
                            foreach (var p3 in Info.Players)
                            {
                                if (p3 != null)
                                {
                                    p3.IsDealer = p3.Id == msg.IdPlayer;
                                }
                            }
                            break;

                        //turn
                        case ServerMsgType.PlayerTurnChange:
                            {
                                Info.CurrentPlayerTurn = msg.IdPlayer;
                                Info.MinimunBid = msg.Value;
                                Info.MinimunRaise = msg.Value2;
                                Info.MaximumBid = msg.Value3;
                                // Values[3] is read unconditionally, so this message needs at
                                // least four Values; fewer throw, which the outer catch logs, and
                                // no listeners run.
                                Info.PotBet = msg.Values[3];
                                if (msg.Values.Count >= 5)
                                {
                                    Info.HighestBet = msg.Values[4];
                                }

                                // Time limits come first from Values[8], then Values[5], then the
                                // local TimeToPlay setting. Example: 6 values with Values[5] = 20
                                // give a deadline 20 seconds from now.
                                int timeToPlay = msg.Values.Count >= 6 ? (int)msg.Values[5] : 0;
                                int timeBankThinkTime = msg.Values.Count >= 9 ? (int)msg.Values[8] : 0;

                                if (timeBankThinkTime <= 0)
                                {
                                    timeBankThinkTime = timeToPlay;
                                }
                                if (timeBankThinkTime <= 0)
                                {
                                    timeBankThinkTime = TimeToPlay;
                                }

                                CurrentTurnDeadlineUtc = DateTime.UtcNow.AddSeconds(timeBankThinkTime);

                                // Only the local player's turn sets MyTurnDeadlineUtc; anyone
                                // else's turn clears it.
                                if (msg.IdPlayer == MyId)
                                {
                                    MyTurnDeadlineUtc = CurrentTurnDeadlineUtc;
                                }
                                else
                                {
                                    MyTurnDeadlineUtc = default(DateTime);
                                }
                                if (msg.IdPlayer != 0)
                                {
                                    if (player == null)
                                    {
                                        ReportMissingPlayerAndResyncTable(msg);
                                        break;
                                    }

                                    // Values[0] and [1] carry the acting player's stack and
                                    // current bid.
                                    player.Money = msg.Values[0];
                                    player.MoneyBid = msg.Values[1];
                                }

                                if (HandLogger.EnableHandLogging)
                                {
                                    _handLogger?.LogHand(this, msg, obrozo, _playersPlayingHand);
                                }
                                break;
                            }
                        // cards
                        case ServerMsgType.SendCardHidden:
                            if (player == null)
                            {
                                ReportMissingPlayerAndResyncTable(msg);
                                break;
                            }

                            if (player.Cards == null)
                            {
                                player.Cards = new List<Card>();
                            }
                            player.Cards = msg.Cards;
                            player.CardsR2T = msg.CardsR2T;
                            if (msg.AllCards != null)
                            {
                                // When AllCards is present it replaces the hidden cards just
                                // assigned, copied into a new list.
                                player.Cards = new List<Card>(msg.AllCards);
                            }
                            break;
                        //return money
                        case ServerMsgType.ReturnBackMoney:
                            if (player != null)
                            {
                                player.Money = msg.Value2;
                                // Value is the uncalled amount returned and Value2 the resulting
                                // stack. Example: bid 500, 200 returned: MoneyBid becomes 300.
                                player.MoneyBid -= msg.Value;
                            }
                            break;
                        //betting round complete,move chips to pot
                        case ServerMsgType.MoveToPot:
                            Info.CurrentPlayerTurn = -1; //no one turn
                            foreach (var p4 in Info.Players)
                            {
                                if (p4 != null)
                                {
                                    // Example: a player with 50 bid this round and 100 earlier
                                    // ends with MoneyBidTotal 150 and MoneyBid 0. The donation is
                                    // also reset here, so Total no longer counts it once chips
                                    // reach the pots.
                                    p4.MoneyBidTotal += p4.MoneyBid;
                                    p4.MoneyBid = 0;
                                }
                            }
                            PotDonation = 0;
                            break;

                        //show the pot result
                        case ServerMsgType.PotResult:
                            // Winnings are added to each winner's stack. Winners not found on the
                            // table are skipped.
                            foreach (var playerHand in msg.Pot.Winners)
                            {
                                Player p5 = FindPlayer(playerHand.IdPlayer);
                                if (p5 != null)
                                {
                                    p5.Money += playerHand.MoneyWin;
                                }
                            }
                            break;

                        case ServerMsgType.PlayerTakeSeat:
                            // The seat slot is the player's Rank, so Players is indexed by rank;
                            // GetPlayerAtPosition reads it the same way.
                            Info.Players[msg.PlayerData.Rank] = msg.PlayerData;
                            if (msg.IdPlayer == MyId)
                            {
                                SendAutoReloadPreference();
                            }
                            break;

                        case ServerMsgType.PlayerLeave:
                            if (player != null)
                            {
                                Info.Players[player.Rank] = null;
                                // When the local user leaves, the hand log for this table is
                                // deleted.
                                if (player.Id == obrozo.MyId)
                                {
                                    _handLogger?.DeleteLog();
                                }
                            }
                            break;

                        case ServerMsgType.ReturnRock:
                            if (player != null)
                            {
                                player.Money -= msg.Value;
                            }
                            break;

                        case ServerMsgType.PotDonation:
                            PotDonation = msg.Value;
                            break;

                        case ServerMsgType.PlayerStatus:
                            if (player == null)
                            {
                                ReportMissingPlayerAndResyncTable(msg);
                                break;
                            }
                            player.Status = (PlayerStatus)msg.Value;
                            break;

                        case ServerMsgType.PlayerBuyChips:
                            if (player == null)
                            {
                                ReportMissingPlayerAndResyncTable(msg);
                                break;
                            }
                            player.Money = msg.Value;
                            break;

                        case ServerMsgType.PlayerWaiting:
                            ProcessPlayerWaiting(msg);
                            break;

                        case ServerMsgType.RevealCard:
                            if (player == null)
                            {
                                ReportMissingPlayerAndResyncTable(msg);
                                break;
                            }
                            player.Cards = msg.Cards;
                            player.CardsR2T = msg.CardsR2T;
                            break;

                        case ServerMsgType.GameEnd:
                            break;
                    }
                }

                // Listeners see Me after this message has been applied. OBROZO is notified only
                // for messages whose IdTable matches this table.
                _onTableMsg?.Invoke(this, msg, Me);
                if (msg.IdTable == Id)
                {
                    obrozo.RaiseEvent(msg);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any case are logged here and not rethrown, so one bad message
                // does not stop later ones.
                Logger.Log($"ProcessMessage {msg}", ex);
            }
        }

        public void SendAutoReloadPreference()
        {
            // Sent only when both auto-rebuy choices are set; the trigger goes in Value2 and the
            // add-chips choice in Value3.
            if (SettingsUser.Current.AutoRebuyTriggerChoice != null && SettingsUser.Current.AutoRebuyAddChipsToChoice != null)
            {
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.SetAutoReload,
                    IdTable = Id,
                    Value2 = (int)SettingsUser.Current.AutoRebuyTriggerChoice,
                    Value3 = (int)SettingsUser.Current.AutoRebuyAddChipsToChoice
                });
            }
        }

        /// <summary>
        /// Disabled on-screen positions 0 to 9 per seat count, indexed by NbSeats - 2. Example: 4
        /// seats pick index 2, {1,3,4,6,7,9}, leaving positions 0, 2, 5 and 8 usable. Each set
        /// leaves exactly NbSeats positions enabled.
        /// </summary>
        private static readonly HashSet<int>[] DisabledSeatOval =
        {
            new HashSet<int>{1,2,3,4,6,7,8,9},
            new HashSet<int>{0,1,3,4,6,7,9},
            new HashSet<int>{1,3,4,6,7,9},
            new HashSet<int>{0,1,4,6,9},
            new HashSet<int>{1,4,6,9},
            new HashSet<int>{0,4,6},
            new HashSet<int>{3,7},
            new HashSet<int>{0},
            new HashSet<int>{}
        };

        /// <summary>
        /// Selected instead of DisabledSeatOval when IsRaceTrack is true; it uses the same indexing
        /// by NbSeats - 2.
        /// </summary>
        private static readonly HashSet<int>[] DisabledSeatRacetrack =
        {
            new HashSet<int>{1,2,3,4,6,7,8,9},
            new HashSet<int>{0,1,3,4,6,7,9},
            new HashSet<int>{1,3,4,6,7,9},
            new HashSet<int>{0,1,4,6,9},
            new HashSet<int>{1,4,6,9},
            new HashSet<int>{0,4,6},
            new HashSet<int>{3,7},
            new HashSet<int>{0},
            new HashSet<int>{}
        };

        private HashSet<int> DisabledSeats
        {
            // Valid for 2 to 10 seats; other counts fall outside the arrays.
            get { return (IsRaceTrack ? DisabledSeatRacetrack : DisabledSeatOval)[NbSeats - 2]; }
        }

        public bool IsSeatDisable(int position)
        {
            // Ten seats use every position, so nothing is disabled.
            if (NbSeats == 10)
            {
                return false;
            }
            return DisabledSeats.Contains(position);
        }

        public Player FindPlayer(int idPlayer)
        {
            if (Info == null)
            {
                return null;
            }
            // Linear search over seat slots skipping empty ones; returns null when no snapshot has
            // arrived yet.
            return Info.Players.Find(p => p != null && p.Id == idPlayer);
        }

        public string FindPlayerName(int idPlayer)
        {
            Player p = FindPlayer(idPlayer);
            if (p != null)
            {
                return p.Name;
            }
            // Unknown players are shown as "#" plus their id, e.g. "#42".
            return "#" + idPlayer;
        }

        /// <summary>
        /// Position is the physical position of the seat on the graphic perspective. 
        /// Rank is the player state. 
        /// It can change. 
        /// Example, change one of the active player seat. 
        /// The player move to the disabled seat and will move to thie next seat.
        /// </summary>
        public int GetPositionFromRank(int rank)
        {
            // Subtracting the preferred-seat offset rotates ranks so the local player appears at
            // the preferred place. The loop then returns the position of the (rank+1)-th enabled
            // slot. Example: 4 seats, no offset, rank 2: enabled positions are 0, 2, 5 and 8, so
            // it returns 5.
            rank = (rank - SeatRankOffsetBecauseOfPreferedSeat() + NbSeats) % NbSeats;
            HashSet<int> disabledSeats = DisabledSeats;
            for (int i = 0; i < 10; ++i)
            {
                if (!disabledSeats.Contains(i))
                {
                    --rank;
                }
                if (rank < 0)
                {
                    return i;
                }
            }
            throw new Exception("Doesn't make sense");
        }

        /// <summary>
        /// The offset is zero when no preferred seat is set for this seat count or the user is not
        /// seated. Example: Me.Rank 4 and preference 1 give 3, so rank 4 maps like rank 1.
        /// </summary>
        private int SeatRankOffsetBecauseOfPreferedSeat()
        {
            int? pref = SettingsUser.Current.GetPreferredSeat(NbSeats);
            if (pref == null || Me == null) return 0;
            return Me.Rank - pref.Value;
        }

        /// <summary>
        /// Inverse of GetPositionFromRank. It counts enabled positions before this one, adds the
        /// preferred-seat offset, and wraps into 0..NbSeats-1. Example: 4 seats, position 5, offset
        /// 0: positions 0 and 2 come before it, giving rank 2. Disabled positions return -1.
        /// </summary>
        public int GetRankFromPosition(int position, bool adjustWithPreferedSeat = true)
        {
            if (IsSeatDisable(position))
            {
                return -1;
            }
            HashSet<int> disabledSeats = DisabledSeats;
            int rank = 0;
            for (int i = 0; i < position; ++i)
            {
                if (!disabledSeats.Contains(i))
                {
                    ++rank;
                }
            }

            if (adjustWithPreferedSeat)
            {
                rank += SeatRankOffsetBecauseOfPreferedSeat();
            }
            return (rank + NbSeats) % NbSeats;
        }

        /// <summary>
        /// Returns null for disabled positions as well as empty seats, since Info.Players holds
        /// null there.
        /// </summary>
        public Player GetPlayerAtPosition(int position)
        {
            int rank = GetRankFromPosition(position);
            if (rank == -1)
            {
                return null;
            }
            return Info.Players[rank];
        }

        /// <summary>
        /// Walks every position and rank through both mapping methods. The rank loop reaches
        /// GetPositionFromRank's exception for any rank without an enabled position.
        /// </summary>
        public void Test()
        {
            for (int i = 0; i < 10; ++i)
            {
                int r = GetRankFromPosition(i);
                if (r != -1)
                {
                    GetPositionFromRank(r);
                }
            }
            for (int i = 0; i < NbSeats; ++i)
            {
                GetPositionFromRank(i);
            }
        }

        #region Change events
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        public bool IsFillTable { get; set; }

        /// <summary>
        /// For dev only;
        /// </summary>
        public void DebugFillTableWithAnything()
        {
            // Fills every seat up to NbSeats with a placeholder player when empty. It then gives
            // each player a random bid and cards up to NbCards, tops the board up to five cards,
            // and ensures at least three pots with 5% rake.
            IsFillTable = true;

            for (int i = 0; i < NbSeats; ++i)
            {
                var p = Info.Players[i];
                if (p == null)
                {
                    p = new Player();
                    p.Id = i;
                    p.Rank = (byte)i;
                    p.Name = "Fill Player #" + p.Id;
                    p.Avatar = Avatar.GetRandomAvatar();

                    Info.Players[i] = p;
                }

                p.MoneyBid = GetRandomNumberOfChips();

                if (p.Cards == null)
                {
                    p.Cards = new List<Card>();
                }
                for (int j = p.Cards.Count; j < NbCards; ++j)
                {
                    // Next(12) added to Two gives 12 distinct faces, and Next(4) picks one of four
                    // suits.
                    p.Cards.Add(new Card(Util.Rnd.Next(12) + (int)CardFace.Two, (CardSuit)Util.Rnd.Next(4), true));
                }
            }
            if (Info.PublicCards == null)
            {
                Info.PublicCards = new List<Card>();
            }
            for (int i = Info.PublicCards.Count; i < 5; ++i)
            {
                Info.PublicCards.Add(new Card(Util.Rnd.Next(12) + (int)CardFace.Two, (CardSuit)Util.Rnd.Next(4), true));
            }

            if (Info.PotsDetails == null)
            {
                Info.PotsDetails = new List<PotDetail>();
            }

            for (int i = 0; i < Info.PotsDetails.Count; ++i)
            {
                long chips = GetRandomNumberOfChips();
                Info.PotsDetails[i].Amount = chips;
                Info.PotsDetails[i].AmountRake = (long)(chips * 0.05);
            }
            for (int i = Info.PotsDetails.Count; i < 3; ++i)
            {
                long chips = GetRandomNumberOfChips();
                Info.PotsDetails.Add(new PotDetail() { Amount = chips, AmountRake = (long)(chips * 0.05) });
            }
        }

        private long GetRandomNumberOfChips()
        {
            // Builds a number of two to four digits, each 1 to 9, then multiplies it by Blind.
            // Example: digits 3 and 7 with no extra digit give 37, and with Blind 20 the result is
            // 740.
            decimal countOfBlind = 0;
            const int minimumNumberOfFigures = 2;
            Random rnd = Util.Rnd;
            for (int i = 0; i < minimumNumberOfFigures; ++i)
            {
                countOfBlind *= 10;
                countOfBlind += rnd.Next(9) + 1;
            }
            if (rnd.NextDouble() < 0.5)
            {
                countOfBlind *= 10;
                countOfBlind += rnd.Next(9) + 1;
            }
            if (rnd.NextDouble() < 0.5)
            {
                countOfBlind *= 10;
                countOfBlind += rnd.Next(9) + 1;
            }
            return (long)(countOfBlind * Blind);
        }

        //PlayerWaiting
        private void ProcessPlayerWaiting(ServerMsg msg)
        {
            // Value 1 adds the player to the waiting list and any other value removes them. A
            // duplicate add leaves two entries, and a remove takes out one.
            if (Info.IdPlayersWaiting == null)
            {
                Info.IdPlayersWaiting = new List<int>();
            }
            if (msg.Value == 1)
            {
                Info.IdPlayersWaiting.Add(msg.IdPlayer);
            }
            else
            {
                Info.IdPlayersWaiting.Remove(msg.IdPlayer);
            }

            if (SummaryRing != null)
            {
                SummaryRing.WaitingList = Info.IdPlayersWaiting.Count;
                // Names come from the comma-separated Text; an empty waiting list or blank text
                // clears them.
                if (SummaryRing.WaitingList != 0 && !String.IsNullOrWhiteSpace(msg.Text))
                {
                    SummaryRing.WaitingListName = new List<String>(msg.Text.Split(','));
                }
                else
                {
                    SummaryRing.WaitingListName = null;
                }
            }
        }

        private void ReportMissingPlayerAndResyncTable(ServerMsg msg)
        {
            // Only the first missing player triggers a request. Later ones are ignored until a
            // message with Info clears the flag in ProcessMessage.
            if (_reSyncInProgress)
                return;

            String log_message = String.Format("Missing player '{0}' #{1} on {2}", msg.PlayerData?.Name ?? "???", msg.IdPlayer, msg);

            // The flag is set before sending so that messages handled meanwhile are dropped
            // instead of requesting again.
            _reSyncInProgress = true;
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.GetTableDetail,
                IdTable = Id
            });

            HandLogger.LogError(log_message, Info);
        }

        private void AddPublicCards(ServerMsg msg)
        {
            List<Card> cards = msg.Cards;
            // Messages without cards leave the board unchanged; callers clear PublicCards first
            // when the message replaces the board.
            if (cards == null) return;

            Info.PublicCards.AddRange(cards);
        }
    }
}
