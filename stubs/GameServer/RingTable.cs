using System;
using System.Collections.Generic;
using System.Linq;
using CyneNor.Models;
using CyneNor.Server;
using Newtonsoft.Json.Linq;

namespace CyneNor.GameServer
{
    /// <summary>One seat of a table: who sits there and the chips of the current hand.</summary>
    public sealed class Seat
    {
        public Seat(Account account, int rank, long money)
        {
            Account = account;
            Rank = rank;
            Money = money;
        }

        public Account Account { get; }

        public int Rank { get; set; }

        public long Money { get; set; }

        public long MoneyAtStart { get; set; }

        /// <summary>Bet in the current betting round.</summary>
        public long Bid { get; set; }

        /// <summary>Bets of the previous rounds of the hand, already in the pot.</summary>
        public long Total { get; set; }

        public bool InHand { get; set; }

        public bool Folded { get; set; }

        public bool AllIn { get; set; }

        public bool Acted { get; set; }

        public bool Leaving { get; set; }

        public PlayerStatus Status { get; set; } = PlayerStatus.Ready;

        public List<Card> Cards { get; set; }

        public PlayerSpells Spells { get; set; }

        public Player ToPlayer(bool showCards, bool isDealer)
        {
            return new Player
            {
                Id = Account.Id,
                Name = Account.Name,
                Avatar = Account.Profile.Avatar,
                Rank = (byte)Rank,
                Status = Status,
                Money = Money,
                MoneyBid = Bid,
                MoneyBidTotal = Total,
                HasFold = Folded,
                IsDealer = isDealer,
                PlayerSpells = Spells,
                Cards = Cards == null ? null : showCards ? Cards : HandRecord.Hidden(Cards.Count)
            };
        }
    }

    /// <summary>
    /// A table and the hands dealt at it, in the simplest form the client's Table accepts: blinds, random
    /// hole cards, one betting round per street, the board, then each pot to the best hand of the players
    /// still in it, ranked with the client's own Hand. Board games only (hold'em and omaha variants).
    /// </summary>
    public sealed class RingTable
    {
        private const int SecondsToBuyChips = 60;

        private readonly Lobby _lobby;
        private readonly List<Card> _board = new List<Card>();
        private readonly List<(Seat, Seat)> _rotations = new List<(Seat, Seat)>();
        private List<Card> _deck;
        private HandRecord _hand;
        private GameStatus _status = GameStatus.WaitingPlayers;
        private int _dealer = -1;
        private int _turn = -1;
        private int _action;
        private long _blind;
        private long _highest;
        private long _minRaise;
        private bool _starting;

        public RingTable(Lobby lobby, TableSummary summary, Tourney tourney)
        {
            _lobby = lobby;
            Summary = summary;
            Tourney = tourney;
            Seats = new Seat[summary.MaxPlayers];
            Mix = lobby.Data.MixTables?.GetValueOrDefault(summary.Id);
            if (Mix != null)
            {
                Mix.IdTable = Id;
                Mix.NumberOfTableInRotation = Mix.Tables.Count;
                SetMixVariant(0);
            }
        }

        public TableSummary Summary { get; }

        public Tourney Tourney { get; }

        public Seat[] Seats { get; }

        public HashSet<Session> Watchers { get; } = new HashSet<Session>();

        /// <summary>A mixed table's variants and the one it plays now; null for other tables.</summary>
        public MixTableVariantDetails Mix { get; }

        public int Id => Summary.Id;

        private VariantType2 Variant => Mix?.CurrentVariant ?? Summary.Variant2;

        private LimitType Limit => Mix?.Limit ?? Summary.Limit;

        public Currency Chips => Tourney == null ? Summary.Currency : Currency.Tournament;

        private IEnumerable<Seat> Seated => Seats.Where(s => s != null);

        private IEnumerable<Seat> InHand => Seated.Where(s => s.InHand);

        public Seat SeatOf(Account account)
        {
            return Seated.FirstOrDefault(s => s.Account == account);
        }

        public void Handle(Session session, Account account, ClientMsg msg)
        {
            var seat = SeatOf(account);
            switch (msg.Type)
            {
                case ClientMsgType.PrivateTablePassword:
                    session.Send(new ServerMsg(ServerMsgType.PrivateTablePasswordResponse, 0, Summary.CheckPassword(account.Id, msg.Str1) ? 1 : 0));
                    break;

                case ClientMsgType.JoinTable:
                    if (!Summary.CheckPassword(account.Id, msg.Str1))
                    {
                        session.Send(Lobby.Err(Error.PasswordMismatch));
                        break;
                    }
                    Watchers.Add(session);
                    session.Send(Info(account));
                    break;

                case ClientMsgType.GetTableDetail:
                    session.Send(Info(account));
                    break;

                case ClientMsgType.LeaveTable:
                    if (Tourney == null)
                        Leave(account);
                    Watchers.Remove(session);
                    break;

                case ClientMsgType.TakeSeat:
                    TakeSeat(session, account, (int)msg.Value2);
                    break;

                case ClientMsgType.BuyChips:
                    BuyChips(session, account, seat, msg.Value2);
                    break;

                case ClientMsgType.ChangeStatus:
                    if (seat == null)
                        break;
                    seat.Status = (PlayerStatus)msg.Value2;
                    Broadcast(new ServerMsg(ServerMsgType.PlayerStatus, account.Id, (long)seat.Status));
                    if (seat.Status == PlayerStatus.LeaveSeat && Tourney == null)
                        Leave(account);
                    else
                        TryStartHand();
                    break;

                case ClientMsgType.Bid:
                    if (seat != null && _hand != null && seat.Rank == _turn && msg.HandNumber == _hand.Number)
                        Act(seat, msg.Value2);
                    break;

                case ClientMsgType.UseSpellRequest:
                    CastSpell(session, seat, msg);
                    break;
            }
        }

        public void Broadcast(ServerMsg msg)
        {
            Tag(msg);
            if (msg.Type != ServerMsgType.Chat)
                _hand?.Events.Add(msg);
            foreach (var session in Watchers)
                session.Send(msg);
        }

        public void SeatPlayer(Account account, int rank, long chips)
        {
            Seats[rank] = new Seat(account, rank, chips) { Spells = Tourney?.Spells.GetValueOrDefault(account.Id) };
            Summary.PlayerCount = Seated.Count();
            _lobby.LiveRing(this);
        }

        public void Leave(Account account)
        {
            var seat = SeatOf(account);
            if (seat == null)
                return;

            if (seat.InHand)
            {
                seat.Leaving = true;
                if (seat.Rank == _turn)
                    Act(seat, -1);
                return;
            }

            Seats[seat.Rank] = null;
            Summary.PlayerCount = Seated.Count();
            _lobby.LiveRing(this);
            account[Chips, AccountType.CashAvailable] += seat.Money;
            Broadcast(new ServerMsg(ServerMsgType.PlayerLeave, account.Id));
            _lobby.SendTableBalances(account, Chips);
        }

        private ServerMsg Tag(ServerMsg msg)
        {
            msg.IdTable = Id;
            msg.IdTournament = Tourney?.Summary.Id ?? 0;
            return msg;
        }

        private ServerMsg Info(Account viewer)
        {
            var info = new TableInfo
            {
                Id = Id,
                IdTournament = Tourney?.Summary.Id ?? 0,
                HandNumber = _hand?.Number ?? 0,
                Status = _status,
                Players = Seated.Select(s => s.ToPlayer(s.Account == viewer, s.Rank == _dealer)).ToList(),
                PublicCards = _board.ToList(),
                PotsDetails = Pots(),
                CurrentPlayerTurn = _turn >= 0 ? Seats[_turn].Account.Id : 0,
                HighestBet = _highest,
                SmallBlind = _hand != null ? _blind : Tourney?.Blind ?? Summary.Blind,
                BlindLevel = Tourney?.Level ?? 0,
                VariantOverride2 = Mix?.CurrentVariant,
                LimitOverride = Mix?.Limit
            };
            return Tag(new ServerMsg(ServerMsgType.Info) { Info = info });
        }

        private List<PotDetail> Pots()
        {
            long pot = InHand.Sum(s => s.Total);
            return pot == 0 ? new List<PotDetail>() : new List<PotDetail> { new PotDetail { Amount = pot } };
        }

        private void TakeSeat(Session session, Account account, int rank)
        {
            var error = Tourney != null ? Error.TakeSeatNotAvailable
                : SeatOf(account) != null ? Error.JoinTableRejectedAlreadySit
                : rank < 0 || rank >= Seats.Length ? Error.TakeSeatInvalidPosition
                : Seats[rank] != null ? Error.TakeSeatAlreadyTaken
                : Error.NoError;
            if (error != Error.NoError)
            {
                session.Send(Tag(Lobby.Err(error)));
                return;
            }

            SeatPlayer(account, rank, 0);
            var seat = Seats[rank];
            Watchers.Add(session);
            Broadcast(new ServerMsg(ServerMsgType.PlayerTakeSeat, account.Id, rank, SecondsToBuyChips) { PlayerData = seat.ToPlayer(true, false) });
            _lobby.After(SecondsToBuyChips, () =>
            {
                if (Seats[rank] == seat && seat.Money == 0)
                    Leave(account);
            });
        }

        private void BuyChips(Session session, Account account, Seat seat, long amount)
        {
            long bigBlind = Summary.Blind * 2;
            var error = seat == null ? Error.TakeSeatNotAvailable
                : Tourney != null ? Error.BuyChipsTournamentStarted
                : seat.InHand ? Error.BuyChipsWhilePlaying
                : seat.Money + amount > bigBlind * Summary.TakeSeatMax ? Error.BuyChipsOverMaximumBuyIn
                : amount <= 0 || seat.Money + amount < bigBlind * Summary.TakeSeatMin ? Error.BuyChipsUnderMinimumBuyIn
                : account[Chips, AccountType.CashAvailable] < amount ? Error.BuyChipsInsuficientFunds
                : Error.NoError;
            if (error != Error.NoError)
            {
                session.Send(Tag(Lobby.Err(error)));
                return;
            }

            account[Chips, AccountType.CashAvailable] -= amount;
            seat.Money += amount;
            Broadcast(new ServerMsg(ServerMsgType.PlayerBuyChips, account.Id, seat.Money));
            _lobby.SendTableBalances(account, Chips);
            TryStartHand();
        }

        public void TryStartHand()
        {
            if (_hand != null || _starting || Ready().Count < 2)
                return;

            _starting = true;
            _lobby.After(_lobby.Data.HandDelaySeconds, () =>
            {
                _starting = false;
                StartHand();
            });
        }

        private List<Seat> Ready()
        {
            return Seated.Where(s => s.Money > 0 && !s.Leaving && (Tourney != null || s.Status == PlayerStatus.Ready)).ToList();
        }

        private void StartHand()
        {
            var ready = Ready();
            if (_hand != null || ready.Count < 2)
                return;

            _dealer = (ready.FirstOrDefault(s => s.Rank > _dealer) ?? ready[0]).Rank;
            // from the seat after the dealer round to the dealer
            var order = ready.OrderBy(s => (s.Rank - _dealer - 1 + Seats.Length) % Seats.Length).ToList();
            if (Mix != null)
                NextMixHand();
            _hand = new HandRecord { Number = _lobby.NextHandNumber() };
            foreach (var seat in Seated)
            {
                seat.InHand = ready.Contains(seat);
                seat.Bid = seat.Total = 0;
                seat.Folded = seat.AllIn = seat.Acted = false;
                seat.Cards = null;
                seat.MoneyAtStart = seat.Money;
            }
            foreach (var seat in order)
                _hand.Players.Add(seat.Account.Id);

            _board.Clear();
            _deck = (from number in Enumerable.Range(2, 13)
                     from suit in new[] { CardSuit.Heart, CardSuit.Diamond, CardSuit.Club, CardSuit.Spade }
                     orderby Random.Shared.Next()
                     select new Card(number, suit, false)).ToList();
            _status = GameStatus.PreFlop;
            if (Tourney != null && Tourney.Blind != _blind)
                Broadcast(new ServerMsg(ServerMsgType.BlindLevel, 0, Tourney.Level, Tourney.Blind));
            _blind = Tourney?.Blind ?? Mix?.Blind ?? Summary.Blind;
            _highest = 0;

            // the header a replay starts from
            _hand.Events.Add(Tag(new ServerMsg(ServerMsgType.InfoCurrency, 0, (long)Chips)));
            _hand.Events.Add(Tag(new ServerMsg(Tourney == null ? ServerMsgType.InfoTable : ServerMsgType.InfoTournament, 0, 0, 0, (long)Variant) { Text = Summary.Name }));
            foreach (var seat in order)
                _hand.Events.Add(Tag(new ServerMsg(ServerMsgType.InfoPlayer, seat.Account.Id) { PlayerData = seat.ToPlayer(false, seat.Rank == _dealer) }));

            Broadcast(new ServerMsg(ServerMsgType.HandStart, 0, _hand.Number, order.Count) { Values = new List<long> { 0, Seats.Length, 0, 0, 0, 0 } });
            Broadcast(new ServerMsg(ServerMsgType.HandStartWithPlayers) { Values = order.Select(s => (long)s.Account.Id).ToList() });
            Broadcast(new ServerMsg(ServerMsgType.HandStartPlayerBalances) { Values = order.Select(s => s.Money).ToList() });
            Broadcast(new ServerMsg(ServerMsgType.Dealer, Seats[_dealer].Account.Id));

            // heads-up the dealer posts the small blind
            var small = order.Count == 2 ? order[1] : order[0];
            var big = order.Count == 2 ? order[0] : order[1];
            Post(small, _blind, ServerMsgType.BidSmallBlind);
            Post(big, 2 * _blind, ServerMsgType.BidBigBlind);
            _minRaise = _highest + 2 * _blind;

            foreach (var seat in order)
            {
                seat.Cards = Draw(Variant.NbCards());
                Deal(seat);
            }

            var first = NextToAct(big.Rank);
            if (first == null)
                NextStreet();
            else
                GiveTurn(first);
        }

        private List<Card> Draw(int count)
        {
            var cards = _deck.Take(count).ToList();
            _deck.RemoveRange(0, count);
            return cards;
        }

        private void Post(Seat seat, long amount, ServerMsgType type)
        {
            amount = Math.Min(amount, seat.Money);
            seat.Money -= amount;
            seat.Bid = amount;
            seat.AllIn = seat.Money == 0;
            _highest = Math.Max(_highest, amount);
            Broadcast(new ServerMsg(type, seat.Account.Id, seat.Bid, seat.Money));
        }

        private void Deal(Seat seat)
        {
            var own = Tag(new ServerMsg(ServerMsgType.SendCardHidden, seat.Account.Id) { Cards = seat.Cards, AllCards = seat.Cards });
            var hidden = HandRecord.Hidden(seat.Cards.Count);
            var others = Tag(new ServerMsg(ServerMsgType.SendCardHidden, seat.Account.Id) { Cards = hidden, AllCards = hidden });
            _hand.Events.Add(own);
            foreach (var session in Watchers)
                session.Send(session.Account == seat.Account ? own : others);
        }

        private Seat NextToAct(int fromRank)
        {
            for (int i = 1; i <= Seats.Length; i++)
            {
                var seat = Seats[(fromRank + i) % Seats.Length];
                if (seat != null && seat.InHand && !seat.Folded && !seat.AllIn && (!seat.Acted || seat.Bid < _highest))
                    return seat;
            }
            return null;
        }

        private long PotRaise(Seat seat)
        {
            return _highest + InHand.Sum(s => s.Total + s.Bid) + (_highest - seat.Bid);
        }

        private long MaxBid(Seat seat)
        {
            long all = seat.Money + seat.Bid;
            return Limit == LimitType.PotLimit ? Math.Min(all, PotRaise(seat)) : all;
        }

        private void GiveTurn(Seat seat)
        {
            _turn = seat.Rank;
            int action = ++_action;
            long max = MaxBid(seat);
            Broadcast(new ServerMsg(ServerMsgType.PlayerTurnChange, seat.Account.Id, Math.Min(_highest, max), Math.Min(_minRaise, max), max)
            {
                Values = new List<long> { seat.Money, seat.Bid, 0, Math.Min(PotRaise(seat), max), _highest, _lobby.Data.TurnSeconds }
            });

            if (seat.Leaving)
            {
                Act(seat, -1);
                return;
            }
            _lobby.After(_lobby.Data.TurnSeconds, () =>
            {
                if (_action == action)
                    Act(seat, seat.Bid == _highest ? _highest : -1);
            });
        }

        /// <summary>A bid is the player's whole bet of the round: -1 folds, up to the highest bet checks or calls, more raises.</summary>
        private void Act(Seat seat, long amount)
        {
            _action++;
            if (amount < 0)
            {
                seat.Folded = true;
                Broadcast(new ServerMsg(ServerMsgType.Fold, seat.Account.Id));
            }
            else
            {
                long max = MaxBid(seat);
                amount = amount <= _highest ? Math.Min(_highest, max) : Math.Min(Math.Max(amount, _minRaise), max);
                var type = amount == seat.Money + seat.Bid ? ServerMsgType.BidAllIn
                    : amount == seat.Bid ? ServerMsgType.BidCheck
                    : amount == _highest ? ServerMsgType.BidCall
                    : _highest == 0 ? ServerMsgType.BidBet
                    : ServerMsgType.BidRaise;
                if (amount > _highest)
                {
                    _minRaise = amount + Math.Max(amount - _highest, 2 * _blind);
                    _highest = amount;
                    foreach (var other in InHand)
                        other.Acted = false;
                }
                seat.Money -= amount - seat.Bid;
                seat.Bid = amount;
                seat.AllIn = seat.Money == 0;
                Broadcast(new ServerMsg(type, seat.Account.Id, seat.Bid, seat.Money));
            }
            seat.Acted = true;

            var live = InHand.Where(s => !s.Folded).ToList();
            if (live.Count == 1)
            {
                CollectBets();
                WinByFold(live[0]);
                return;
            }
            var next = NextToAct(seat.Rank);
            if (next != null)
                GiveTurn(next);
            else
                NextStreet();
        }

        private void CollectBets()
        {
            foreach (var seat in InHand)
            {
                seat.Total += seat.Bid;
                seat.Bid = 0;
                seat.Acted = false;
            }
            _highest = 0;
            _minRaise = 2 * _blind;
            _turn = -1;
            Broadcast(new ServerMsg(ServerMsgType.MoveToPot) { Pots = Pots() });
        }

        private void NextStreet()
        {
            CollectBets();
            if (_status == GameStatus.River)
            {
                Showdown();
                return;
            }

            _status = _status == GameStatus.PreFlop ? GameStatus.Flop : _status == GameStatus.Flop ? GameStatus.Turn : GameStatus.River;
            var cards = Draw(_status == GameStatus.Flop ? 3 : 1);
            cards.ForEach(c => c.IsPublic = true);
            _board.AddRange(cards);
            Broadcast(new ServerMsg(ServerMsgType.GameStatusChanged, 0, (long)_status) { Cards = cards });

            // no betting once fewer than two players can still bet: the board is dealt out
            var next = NextToAct(_dealer);
            if (next == null || InHand.Count(s => !s.Folded && !s.AllIn) < 2)
                NextStreet();
            else
                GiveTurn(next);
        }

        private void WinByFold(Seat winner)
        {
            long pot = InHand.Sum(s => s.Total);
            winner.Money += pot;
            Broadcast(new ServerMsg(ServerMsgType.WinnerByFold, winner.Account.Id, pot));
            var result = new PotResult { Amount = pot, NbPlayer = 1 };
            result.Winners.Add(new PlayerHand(null) { IdPlayer = winner.Account.Id, MoneyWin = pot });
            Broadcast(new ServerMsg(ServerMsgType.PotResult) { Pot = result });
            EndHand();
        }

        private void Showdown()
        {
            var live = InHand.Where(s => !s.Folded).ToList();
            var hands = new Dictionary<Seat, Hand>();
            foreach (var seat in live)
            {
                Broadcast(new ServerMsg(ServerMsgType.RevealCard, seat.Account.Id) { Cards = seat.Cards });
                var hand = new Hand(Variant) { PlayerCards = seat.Cards.ToList(), PublicCards = _board.ToList(), Player = seat.ToPlayer(true, false) };
                hand.Analyse();
                hands[seat] = hand;
            }

            // one pot per all-in level, each for the players who put that much in
            var pots = new List<(long Amount, List<Seat> Eligible)>();
            long level = 0;
            foreach (var top in InHand.Select(s => s.Total).Where(t => t > 0).Distinct().OrderBy(t => t))
            {
                long amount = InHand.Sum(s => Math.Min(s.Total, top) - Math.Min(s.Total, level));
                var eligible = live.Where(s => s.Total >= top).ToList();
                if (eligible.Count == 0)
                    eligible = live;
                if (pots.Count > 0 && pots[^1].Eligible.Count == eligible.Count)
                    pots[^1] = (pots[^1].Amount + amount, eligible);
                else
                    pots.Add((amount, eligible));
                level = top;
            }

            for (int index = 0; index < pots.Count; index++)
            {
                var (amount, eligible) = pots[index];
                var best = Hand.FindBestHands(eligible.Select(s => hands[s]));
                long share = amount / best.Count, rest = amount - share * best.Count;
                var result = new PotResult { IndexPot = (byte)index, Amount = amount, NbPlayer = (byte)eligible.Count };
                foreach (var hand in best)
                {
                    long win = share + rest;
                    rest = 0;
                    live.First(s => hands[s] == hand).Money += win;
                    result.Winners.Add(new PlayerHand(hand) { MoneyWin = win });
                }
                result.Loosers.AddRange(eligible.Where(s => !best.Contains(hands[s])).Select(s => new PlayerHand(hands[s])));
                Broadcast(new ServerMsg(ServerMsgType.PotResult) { Pot = result });
            }
            EndHand();
        }

        private void EndHand()
        {
            Broadcast(new ServerMsg(ServerMsgType.EndOfHand));
            var hand = _hand;
            _hand = null;
            _turn = -1;
            _status = GameStatus.WaitingPlayers;
            _action++;
            _lobby.Record(hand);

            var players = InHand.ToList();
            foreach (var seat in players)
            {
                seat.InHand = false;
                var account = seat.Account;
                account.Hands.Insert(0, new HandPlayed
                {
                    HandNumber = hand.Number,
                    Date = hand.Date,
                    Variant = Variant,
                    TableName = Summary.Name,
                    TournamentName = Tourney?.Summary.Name,
                    IdTable = Id,
                    Cards = seat.Cards,
                    NbPlayers = players.Count,
                    AmountBet = seat.Total,
                    AmountWon = seat.Money - seat.MoneyAtStart + seat.Total,
                    Blind = _blind
                });
                if (account.Hands.Count > 20)
                    account.Hands.RemoveAt(20);
                if (Tourney == null)
                {
                    account[Chips, AccountType.PointsToUnlock]++;
                    _lobby.SendTableBalances(account, Chips);
                }
            }

            foreach (var seat in players.Where(s => s.Leaving))
                Leave(seat.Account);
            RotateSeats();
            if (Tourney != null)
                Eliminate(players);
            TryStartHand();
        }

        /// <summary>A mixed table plays each of its variants for RotateEvery hands, in turn.</summary>
        private void NextMixHand()
        {
            if (Mix.HandNumber == Mix.RotateEvery)
            {
                Mix.HandNumber = 0;
                SetMixVariant((Mix.RotateIndex + 1) % Mix.Tables.Count);
                Broadcast(new ServerMsg(ServerMsgType.VariantChanged, 0, 0, (long)Mix.CurrentVariant));
                Broadcast(new ServerMsg(ServerMsgType.LimitChanged, 0, (long)Mix.Limit));
            }
            Mix.HandNumber++;
            var update = JObject.FromObject(Mix).ToObject<MixTableVariantUpdate>();
            foreach (var session in Watchers)
                session.Send(CustomMessageType.MixTableVariantUpdate, update);
        }

        private void SetMixVariant(int index)
        {
            var variant = Mix.Tables[index];
            Mix.RotateIndex = index;
            (Mix.CurrentVariant, Mix.Limit, Mix.Blind) = (variant.Variant, variant.Limit, variant.Blind);
        }

        /// <summary>The rotate-seats bounty spell: the caster and the chosen player swap seats once no hand runs.</summary>
        private void CastSpell(Session session, Seat seat, ClientMsg msg)
        {
            var spell = seat?.Spells?.BountySpell;
            var target = Seated.FirstOrDefault(s => s.Account.Id == msg.Value2 && s != seat);
            var error = Tourney == null ? BountySpellErrorCodes.TableTypeIsNotTournament
                : spell == null || spell.SpellVariant != (BountySpellVariant)msg.Value || spell.Status != SpellStatus.NotActivated ? BountySpellErrorCodes.PlayerHasNoSpell
                : spell.SpellVariant != BountySpellVariant.RotateSeats ? BountySpellErrorCodes.UnsupportedSpell
                : target == null ? BountySpellErrorCodes.RotationRejectedPlayerDoesntExist
                : Seated.Count() < Tourney.Summary.BountySpellConfiguration.MinPlayersRequredToActivateSpell ? BountySpellErrorCodes.RejectedBuyNumberOfActivePlayers
                : BountySpellErrorCodes.NoError;
            session.Send(new ServerMsg(ServerMsgType.UseSpellResponse, 0, msg.Value, (long)error));
            if (error != BountySpellErrorCodes.NoError)
                return;

            spell.Status = SpellStatus.Used;
            _rotations.Add((seat, target));
            if (_hand == null)
                RotateSeats();
            BountySpellPlayerModel Model(Seat s) => new BountySpellPlayerModel { IdPlayer = s.Account.Id, Name = s.Account.Name, Chips = s.Money, AvatarURL = s.Account.Profile.Avatar, PlayerSpells = s.Spells };
            var affected = Model(target);
            affected.Affected = affected.InvolvedInSpellExecution = true;
            _lobby.Inform(Tourney);
            var executed = new BountySpellExecutedModel { IdTournament = Tourney.Summary.Id, Spell = BountySpellVariant.RotateSeats, InitiatorPlayer = Model(seat), AffectedPlayers = new List<BountySpellPlayerModel> { affected } };
            foreach (var watcher in Watchers)
                watcher.Send(CustomMessageType.BountySpellExecuted, executed);
        }

        private void RotateSeats()
        {
            foreach (var (a, b) in _rotations.Where(r => Seats[r.Item1.Rank] == r.Item1 && Seats[r.Item2.Rank] == r.Item2))
            {
                (a.Rank, b.Rank) = (b.Rank, a.Rank);
                Seats[a.Rank] = a;
                Seats[b.Rank] = b;
                foreach (var session in Watchers)
                    session.Send(Info(session.Account));
            }
            _rotations.Clear();
        }

        /// <summary>Players out of chips leave the tournament; the last one left wins the prize pool.</summary>
        private void Eliminate(List<Seat> players)
        {
            int left = Seated.Count();
            foreach (var seat in players.Where(s => s.Money == 0).OrderBy(s => s.MoneyAtStart))
            {
                Tourney.Positions[seat.Account.Id] = left;
                Broadcast(new ServerMsg(ServerMsgType.TournamentEndResult, seat.Account.Id, left--));
                Seats[seat.Rank] = null;
                Broadcast(new ServerMsg(ServerMsgType.PlayerLeave, seat.Account.Id));
            }

            var summary = Tourney.Summary;
            if (Seated.Count() == 1 && summary.Status2 != TournamentStatus2.Completed)
            {
                var winner = Seated.Single().Account;
                long prize = Tourney.Pool;
                Tourney.Positions[winner.Id] = 1;
                winner[summary.Currency, AccountType.CashAvailable] += prize;
                winner.Send(winner.Balance(summary.Currency, AccountType.CashAvailable));
                Broadcast(new ServerMsg(ServerMsgType.TournamentEndResult, winner.Id, 1, prize));
                Broadcast(new ServerMsg(ServerMsgType.GameEnd));
                summary.Status2 = TournamentStatus2.Completed;
            }
            summary.NbPlayersActive = Seated.Count();
            _lobby.Inform(Tourney);
        }
    }
}
