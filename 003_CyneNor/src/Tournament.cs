/*
 * Tracks one tournament's player standings and routes its server messages.
 * ProcessTournamentInformation merges server player lists into _ppc, keyed by player id, and
 * copies bounty and spell data into the Player objects cached in _Players. It then updates
 * Summary, reranks everyone through RecalculatePosition and raises a Reset collection change.
 * ProcessMessage applies game-start and blind-level messages, then forwards each message either to
 * every table in use or to the one table it names, and caches the players that table reports. The
 * standings can be enumerated and observed by WPF bindings. MTTTableSummary and TableChips hold
 * per-table chip data.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Annotations;
using CyneNor.Server.Models;

namespace CyneNor
{
    /// <summary>
    /// Enumerating a Tournament yields the _ppc values in no particular order; ranking lives in
    /// each entry's Position, not in the enumeration order.
    /// </summary>
    public class Tournament : INotifyPropertyChanged, IEnumerable<PositionPlayerChips>, INotifyCollectionChanged
    {
        public delegate void OnDataChangeHandler(Tournament sender, TournamentChange change);

        /// <summary>
        /// Raised at the end of every RecalculatePosition, always with TournamentChange.Chips.
        /// </summary>
        public event OnDataChangeHandler OnDataChange;

        /// <summary>
        /// One entry per player id. IdTable 0 means not seated and Chips 0 means no chips left;
        /// GetTablesChips, GetPlayersAtTable and the active count all rely on these two meanings.
        /// </summary>
        private readonly ConcurrentDictionary<int, PositionPlayerChips> _ppc = new ConcurrentDictionary<int, PositionPlayerChips>();
        /// <summary>
        /// Filled from table data in ProcessMessage; ProcessTournamentInformation only updates
        /// players already cached here and never adds new ones.
        /// </summary>
        private readonly ConcurrentDictionary<int, Player> _Players = new ConcurrentDictionary<int, Player>();
        private int _tableCount;



        public Tournament(TournamentSummary summary, int myId)
        {
            Summary = summary;
            MyId = myId;
        }

        
        public int Id
        {
            get { return Summary.Id; }
        }

        public int MyId { get; set; } //id que le server donne pour le tournoi

        public TournamentSummary Summary { get; set; }

        [CanBeNull]
        [Obsolete("use Prizes2")]
        public List<PayoutStructure> Prizes { get; set; }

        private int _myPosition;
        private List<Prize> _prizes2;
        [CanBeNull]
        public List<Prize> Prizes2
        {
            get => _prizes2;
            set
            {
                if (_prizes2 == value)
                    return;

                _prizes2 = value;
                OnPropertyChanged(nameof(Prizes2));
            }
        }

        public bool CanTakeRebuy { get; set; }

        // [Mt 238]: Tokens given when first busting out (these may differ from the PrizeTicketValue after late registration)
        public int NbTokensGiven =>
            Prizes2?.Count(p => p.Chips != null && p.Chips.Amount == Summary.PrizeTicketValue) ?? 0;

        public int MyPosition
        {
            get { return _myPosition; }
            // Only RecalculatePosition sets this, using the Position computed for the entry whose
            // IdPlayer equals MyId.
            private set
            {
                if (_myPosition != value)
                {
                    _myPosition = value;
                    OnPropertyChanged("MyPosition");
                }
            }
        }

        public int TableCount
        {
            get { return _tableCount; }
            set
            {
                if (_tableCount != value)
                {
                    _tableCount = value;
                    OnPropertyChanged("TableCount");
                }
            }
        }

        


        /// <summary>
        /// Sorting by IdTable groups each table's entries together, so a new TableChips starts
        /// whenever the id changes. LowestChips starts at int.MaxValue so the first Min takes that
        /// player's chips, while HighestChips starts at 0. Example: table 3 with players on 500 and
        /// 1200 gives Lowest 500, Highest 1200 and NbPlayers 2.
        /// </summary>
        public List<TableChips> GetTablesChips()
        {
            List<TableChips> tables = new List<TableChips>();
            TableChips prevTable = null;
            foreach (PositionPlayerChips ppc in _ppc.Values.OrderBy(p => p.IdTable))
            {
                if (ppc.IdTable == 0 || ppc.Chips == 0)
                    continue; //not playing or eliminated

                if (prevTable == null || ppc.IdTable != prevTable.IdTable)
                {
                    prevTable = new TableChips {IdTable = ppc.IdTable, LowestChips = int.MaxValue};
                    tables.Add(prevTable);
                }

                prevTable.HighestChips = Math.Max(prevTable.HighestChips, ppc.Chips);
                prevTable.LowestChips = Math.Min(prevTable.LowestChips, ppc.Chips);
                prevTable.NbPlayers++;
            }

            return tables;
        }

        /// <summary>
        /// Builds a new collection on each call, so later changes to _ppc do not add or remove
        /// items in it. The items themselves are shared objects, and players with no chips are left
        /// out.
        /// </summary>
        public MTObservableCollection<PositionPlayerChips> GetPlayersAtTable(int idTable)
        {
            MTObservableCollection<PositionPlayerChips> list = new MTObservableCollection<PositionPlayerChips>();
            foreach (PositionPlayerChips ppc in _ppc.Values.Where(p => p.IdTable == idTable && p.Chips > 0))
            {
                list.Add(ppc);
            }

            return list;
        }

        /// <summary>
        /// An unknown member and a member who is not seated both give 0.
        /// </summary>
        public int GetIdTableOf(int idMember)
        {
            if (_ppc.TryGetValue(idMember, out PositionPlayerChips ppc))
                return ppc.IdTable;
            return 0; //not at a table
        }

        /// <summary>
        /// are they still in the tournament?
        /// </summary>
        public bool IsPlayerPlaying(int idMember)
        {
            // EndingPosition 0 means the player has not finished yet; an unknown id gives false.
            return _ppc.TryGetValue(idMember, out PositionPlayerChips ppc) && ppc.EndingPosition == 0;
        }

        public void ProcessTournamentInformation(TournamentInformation info)
        {
            if (info.Players != null)
            {
                // Only a complete list replaces _ppc. A partial list is merged into the existing
                // entries, and players absent from it keep their old values.
                if (info.NbPlayerRegistered == info.Players.Count)
                {
                    //clear every time the list is complete (the list is not always complete after cancel bust)

                    _ppc.Clear();
                }

                foreach (PlayerInfo pi in info.Players)
                {
                    // New entries start with just name and id; the fields below are then
                    // overwritten for both new and existing entries.
                    if (!_ppc.TryGetValue(pi.IdPlayer, out PositionPlayerChips ppc))
                    {
                        ppc = new PositionPlayerChips
                            {Name = pi.Name, IdPlayer = pi.IdPlayer};
                        _ppc[pi.IdPlayer] = ppc;
                    }


                    ppc.Chips = pi.NbChips;
                    ppc.IdTable = pi.IdTable;
                    ppc.EndingPosition = pi.PositionEnded;
                    ppc.EndingPrice = pi.EndingPrice;
                    ppc.CelebrityPlayer = pi.CelebrityPlayer;
                    ppc.ExtraBounty = pi.ExtraBounty;
                    ppc.Bounty = pi.Bounty;
                    ppc.BountyEarned = pi.BountyEarned;

                    if (pi.PlayerSpells != null)
                    {
                        // [Mt 188]: Keep the Spell information requested,
                        //           so it can be properly accessed later
                        ppc.BountySpell = pi.PlayerSpells.BountySpell;
                        // Earned spells are reordered by the rank Util.spellOrderPlayer gives each
                        // spell's Status before being stored.
                        ppc.EarnedSpells = new ObservableCollection<PlayerSpell>(
                            pi.PlayerSpells.EarnedSpells.OrderBy(x => Util.spellOrderPlayer[x.Status])
                        );
                    }

                    ppc.NbAddOn = pi.NbAddOn;
                    ppc.NbRebuy = pi.NbRebuy;

                    // Bounty and spell data reach a Player only if ProcessMessage has already
                    // cached that player from a table.
                    if (_Players.TryGetValue(ppc.IdPlayer, out Player player))
                    {
                        player.Bounty = pi.Bounty;
                        player.ExtraBounty = pi.ExtraBounty;
                        player.CelebrityPlayer = pi.CelebrityPlayer;
                        // [Mt 188]: Keep the Spell information requested,
                        //           so it can be properly accessed later
                        player.PlayerSpells = pi.PlayerSpells;

                        if (pi.MysteryBountyToken != null)
                        {
                            player.BountyToken = pi.MysteryBountyToken.BountyToken;
                            player.EarnedTokens = pi.MysteryBountyToken.EarnedTokens;
                        }
                    }
                }
            }

            if (info.Prizes2 != null)
            {
                Prizes2 = info.Prizes2;
                // The payout text joins each prize amount, formatted in the tournament currency,
                // with "/"; a prize with null Chips counts as 0. Example: prizes of 100 and 50
                // become "100/50" plus unit formatting.
                Summary.PayoutsStr = string.Join("/",
                    Prizes2.Select(p => Formatting.FormatNumberWithUnit(p.Chips != null ? p.Chips.Amount : 0,
                        Summary.Currency, FormatingMode.SkipDecimalIfZero)));
            }

            // The prize table keeps the server's order. Each prize text is the count over
            // Available, falling back to Left and then to 0, so a count of 2 with only Left = 5
            // gives "2/5".
            if (info.MysteryBountyList != null)
            {
                // [Mt 187]: Update MB Prize list, the info comes from MysteryBountyList, not the
                //           order must be mantained
                Summary.MysteryBountyPrizeTable = new MysteryBountyPrizeTable()
                {
                    IdTournament = info.IdTournament,
                    PrizeTable = info.MysteryBountyList.Select(mbl => new MysteryBountyPrize
                    {
                        Count = $"{mbl.Count}x",
                        Percent = Formatting.FormatNumberWithUnit(mbl.Amount, Summary.Currency,
                            FormatingMode.SkipDecimalIfZero),
                        Prize = $"{mbl.Count}/{mbl.Available ?? mbl.Left ?? 0}"
                    }).ToList()
                };
            }

            Summary.NbPlayerRegistered = info.NbPlayerRegistered;
            Summary.NbRebuyUsed = info.NbRebuyUsed;
            Summary.NbAddonUsed = info.NbAddonUsed;
            // This is true only if MyId appears in _ppc, so it reflects whatever list (complete or
            // merged) is held now.
            Summary.ImRegistered = _ppc.ContainsKey(MyId);
            Summary.NbPlayersActive = _ppc.Values.Count(p => p.Chips > 0);
            // Ranking has to come after all chip and ending data is merged, and the Reset
            // afterwards lets bound views re-read the whole set.
            RecalculatePosition();
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }


        /// <summary>
        /// The message is processed at once on the caller's thread; nothing is queued.
        /// </summary>
        public void QueueMessage(ServerMsg msg, OBROZO sender)
        {
            ProcessMessage(msg, sender);
        }

        private void ProcessMessage(ServerMsg msg, OBROZO sender)
        {
            try
            {
                switch (msg.Type)
                {
                    case ServerMsgType.GameStart:
                        // For GameStart, Value carries the active player count and Value2 a Unix
                        // time for the start date.
                        Summary.NbPlayersActive = (int) msg.Value;
                        Summary.DateStarting = Utility.UnixTimeToDateTime(msg.Value2);
                        RecalculatePosition();
                        OnPropertyChanged("Started");
                        sender.RaiseEvent(msg); //send event to the item
                        break;
                    case ServerMsgType.BlindLevel:
                        Summary.BlindLevel = (byte) msg.Value;
                        break;
                }

                // IdTable 0 marks a tournament-wide message. It goes to each distinct table id
                // found in _ppc, which can include 0 for unseated players; the ?. skips ids for
                // which GetTable returns null.
                if (msg.IdTable == 0)
                {
                    //forward to table
                    foreach (int idTable in _ppc.Values.Select(p => p.IdTable).Distinct())
                    {
                        sender.GetTable(idTable)?.ProcessMessage(msg, sender);
                    }

                    sender.RaiseEvent(msg); //send event to the item
                }
                else
                {
                    // A message for a specific table goes only to that table if it is known;
                    // otherwise it is raised as an event instead.
                    Table table = sender.GetTable(msg.IdTable);
                    if (table != null)
                    {
                        table.ProcessMessage(msg, sender);
                        if (table.Info?.Players != null)
                        {
                            foreach (Player player in table.Info?.Players)
                            {
                                if (player != null)
                                {
                                    // Players are cached by id after the table has processed the
                                    // message, so a later ProcessTournamentInformation can update
                                    // their bounty and spell fields.
                                    _Players[player.Id] =
                                        player; //I could request a player even if not ask for, this can happen
                                }
                            }
                        }
                    }
                    else
                        sender.RaiseEvent(msg); //send event to the item
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so one bad message does not stop later
                // ones.
                Logger.Log(string.Format("error while processing message {0}", msg), ex, false);
            }
        }

        /// <summary>
        /// Sorts by chips (highest first), then by EndingPosition, and hands out 1, 2, 3 in order.
        /// Finished players take their EndingPosition instead. Players tied on a non-zero chip
        /// count share the position of the first one with that count, while the counter still
        /// advances. Example: 900, 500, 500, 200 gives 1, 2, 2, 4. Players on 0 chips with no
        /// EndingPosition never tie, because lastChips 0 is excluded.
        /// </summary>
        private void RecalculatePosition()
        {
            int lastPosition = 1;
            int position = 0;
            long lastChips = 0;
            bool imEliminated = false;
            foreach (PositionPlayerChips ppc in _ppc.Values.OrderByDescending(ppc => ppc.Chips)
                         .ThenBy(ppc => ppc.EndingPosition))
            {
                ppc.Position = lastPosition++;
                if (ppc.EndingPosition != 0) //can be not provided
                {
                    ppc.Position = ppc.EndingPosition;
                    if (ppc.IdPlayer == MyId)
                        imEliminated = true;
                }
                else if (ppc.Chips == lastChips && lastChips != 0)
                    ppc.Position = position;
                else
                {
                    position = ppc.Position;
                    lastChips = ppc.Chips;
                }

                if (ppc.IdPlayer == MyId)
                    MyPosition = ppc.Position;

                // A positive variation means the player moved up to a smaller number. Example:
                // previous 5, now 3 gives "3 (▲2)". A PositionPrevious of 0 means no earlier
                // ranking, so only the number is shown.
                int variation = ppc.PositionPrevious - ppc.Position;
                if (variation == 0 || ppc.PositionPrevious == 0)
                    ppc.PositionText = ppc.Position.ToString();
                else
                    ppc.PositionText = string.Format("{0} ({1}{2})", ppc.Position, variation > 0 ? "▲" : "▼",
                        Math.Abs(variation));


                ppc.PositionDown = ppc.Position > ppc.PositionPrevious;
                ppc.PositionUp = ppc.Position < ppc.PositionPrevious;
                // The previous values are stored only after the comparisons, so the Up/Down flags
                // describe the change since the last recalculation.
                ppc.PositionPrevious = ppc.Position;

                ppc.ChipsUp = ppc.Chips > ppc.ChipsPrevious;
                ppc.ChipsDown = ppc.Chips < ppc.ChipsPrevious;
                ppc.ChipsPrevious = ppc.Chips;
            }

            Summary.ImEliminated = imEliminated;

            OnDataChange?.Invoke(this, TournamentChange.Chips); //atm only Chips change
        }

        #region observable for the viewmodel

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region enumerator of PositionPlayerChips

        IEnumerator<PositionPlayerChips> IEnumerable<PositionPlayerChips>.GetEnumerator()
        {
            return _ppc.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _ppc.Values.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction action)
        {
            // The action passed in is ignored; listeners always receive Reset.
            action = NotifyCollectionChangedAction.Reset; //force all

            if (CollectionChanged != null)
            {
                //this is fix for performance problem

                //the observer might be asleep
                var possibleDispatcher = CollectionChanged.GetInvocationList()
                    .Cast<NotifyCollectionChangedEventHandler>()
                    .Select(nh => new {handler = nh, dpo = nh.Target as DispatcherObject})
                    .Where(a => a.dpo != null)
                    .Select(a => a.dpo.Dispatcher)
                    .FirstOrDefault();
                if (possibleDispatcher != null && possibleDispatcher.CheckAccess() == false)
                {
                    possibleDispatcher.Invoke(DispatcherPriority.DataBind,
                         () => OnCollectionChanged(action));
                    return;
                }

                foreach (NotifyCollectionChangedEventHandler handler in CollectionChanged.GetInvocationList())
                {
                    // Each handler gets its own event args object.
                    handler(this, new NotifyCollectionChangedEventArgs(action));
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// table in a mtt
    /// 
    /// notes:
    /// idmtt and idtable is required to identify the table
    /// players must be loged, i cant inject fallow server messages
    /// </summary>
    public class MTTTableSummary
    {
        public MTObservableCollection<PositionPlayerChips> Players = new MTObservableCollection<PositionPlayerChips>();

        /// <summary>
        /// Players starts empty; the constructor only records the table id and instance.
        /// </summary>
        public MTTTableSummary(int idTable, int instance)
        {
            IdTable = idTable;
            Instance = instance;
        }

        public int IdTable { get; set; }
        public int Instance { get; set; }


        /// <summary>
        /// Returns 0 when the member is not in Players, the same as a player with no chips.
        /// </summary>
        public long NbChips(int idMember)
        {
            PositionPlayerChips p = Players.FirstOrDefault(x => x.IdPlayer == idMember);
            if (p == null)
                return 0;
            return p.Chips;
        }

        #region observable for the viewmodel

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Built only by GetTablesChips; Instance simply mirrors IdTable.
    /// </summary>
    public class TableChips
    {
        public int Instance => IdTable;

        public long LowestChips { get; set; }

        public long HighestChips { get; set; }

        public int NbPlayers { get; set; }
        public int IdTable { get; set; }
    }
}
