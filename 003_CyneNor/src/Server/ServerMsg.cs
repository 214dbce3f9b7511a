using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using CyneNor.Models;

namespace CyneNor.Server
{
    /// <summary>
    /// Under data contract rules, members without an Order are written first, in alphabetical
    /// order, and the ordered members follow. Date, MsgTypeLog, Text and the list fields without an
    /// Order therefore come before Id in the output.
    /// </summary>
    [DataContract]
    public class ServerMsg
    {
        [DataMember(EmitDefaultValue = false)]
        public string Date { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 1)]
        public int Id { get; set; }

        //PUBLIC API PARAMETERS
        [DataMember(EmitDefaultValue = false, Order = 2)]
        public int IdTable { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 3)]
        public int IdTournament { get; set; }

        /// <summary>
        /// Type is not a data member. It travels only as its integer through MsgType, whose setter
        /// casts the integer back, so a number with no matching enum name still round-trips as an
        /// unnamed enum value.
        /// </summary>
        public ServerMsgType Type { get; set; }

        /// <summary>
        /// MsgType has no EmitDefaultValue = false, so it is written even when Type is the zero
        /// value.
        /// </summary>
        [DataMember(Order = 4)]
        public int MsgType { get { return (int)Type; } set { Type = (ServerMsgType)value; } }

        /// <summary>
        /// MsgTypeLog is computed from Type on every read and has no setter, so a received value
        /// never changes Type.
        /// </summary>
        [DataMember]
        public string MsgTypeLog { get { return Type.ToString(); } }

        //BACKWORD COMPATIBILITY
        [DataMember(EmitDefaultValue = false)]
        public bool IsPrivate { get; set; }


        //PUBLIC API PARAMETERS
        [DataMember(EmitDefaultValue = false, Order = 5)]
        public int IdPlayer { get; set; }
        /// <summary>
        /// Value, Value2 and Value3 are read according to Type. A zero is omitted from the output
        /// and also skipped by ToString, so a real zero looks the same as an unset value to the
        /// receiver.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 6)]
        public long Value { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 7)]
        public long Value2 { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 8)]
        public long Value3 { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Text { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 9)]
        public List<long> Values { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 10)]
        public List<Card> Cards { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 11)]
        public List<Card> CardsR2T { get; set; }
        /// <summary>
        /// These public fields, like Pots and the package lists below, carry DataMember, so they
        /// are serialized just as the properties are.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 15)]
        public List<Card> CommunityCardsR2T1;
        [DataMember(EmitDefaultValue = false, Order = 16)]
        public List<Card> CommunityCardsR2T2;
        [DataMember(EmitDefaultValue = false, Order = 13)]
        public List<Card> AllCards { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<PotDetail> Pots;

        [DataMember(EmitDefaultValue = false)]
        public Player PlayerData { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public List<EmotikensPackageClient> EmoticensPackages;
        [DataMember(EmitDefaultValue = false)]
        public List<CyneNor.Model.CurrencyPackage> CurrencyPackages;
        [DataMember(EmitDefaultValue = false)]
        public List<Server.Models.TicketInfo> Tickets;
        [DataMember(EmitDefaultValue = false)]
        public List<JackPotWinner> JackPotWinnersTable;
        [DataMember(EmitDefaultValue = false, Order = 19)]
        public PotResult Pot { get; set; }

        //SYSTEM
        [DataMember(EmitDefaultValue = false, Order = 14)]
        public TableInfo Info { get; set; }
        [DataMember(EmitDefaultValue = false, Order = 17)]
        public string Text2 { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<SeventyTwoInfo> SeventyTwoInfo { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 18)]
        public Error ErrorCode { get; set; }

        public ServerMsg()
        {
        }

        /// <summary>
        /// Id, IdTable and IdTournament stay 0 and all lists stay null. For example, new
        /// ServerMsg(t, 12) sets IdPlayer to 12, and on serialization emits only IdPlayer, MsgType
        /// and MsgTypeLog.
        /// </summary>
        public ServerMsg(ServerMsgType type, int idPlayer = 0, long value = 0, long value2 = 0, long value3 = 0)
        {
            this.Type = type;
            this.IdPlayer = idPlayer;
            this.Value = value;
            this.Value2 = value2;
            this.Value3 = value3;
        }

        public override string ToString()
        {
            // Id is padded on the right to width 3. For example, Id 7 with Type X starts the text
            // as "#7   Type:X ".
            StringBuilder b = new StringBuilder(string.Format("#{1} Type:{0} ", this.Type, this.Id.ToString().PadRight(3)));
            // Each later field is appended, followed by a space, only when it is nonzero or not
            // null. PlayerData adds only its Name, and Cards comes last, joined by spaces.
            if (this.IdPlayer != 0)
            {
                b.AppendFormat("idPlayer: {0} ", this.IdPlayer);
            }
            if (this.IdTable != 0)
            {
                b.AppendFormat("IdTable: {0} ", this.IdTable);
            }
            if (this.IdTournament != 0)
            {
                b.AppendFormat("IdTournament: {0} ", this.IdTournament);
            }
            if (this.PlayerData != null)
            {
                b.AppendFormat("Name: {0} ", this.PlayerData.Name);
            }
            if (this.Value != 0)
            {
                b.AppendFormat("Value: {0} ", this.Value);
            }
            if (this.Value2 != 0)
            {
                b.AppendFormat("Value2: {0} ", this.Value2);
            }
            if (this.Value3 != 0)
            {
                b.AppendFormat("Value3: {0} ", this.Value3);
            }
            if (this.Values != null)
            {
                b.AppendFormat("Values: {0} ", string.Join(",", this.Values));
            }
            if (this.Cards != null)
            {
                b.AppendFormat(" {0}", string.Join(" ", this.Cards));
            }

            return b.ToString();
        }

    }

    /// <summary>
    /// TableInfo is also [Serializable], so binary serialization can carry it as well. RunningTwice
    /// has no DataMember and stays out of the data contract.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TableInfo
    {
        [DataMember(EmitDefaultValue = false)]
        public long HandNumber { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int Id { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int IdTournament { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<Player> Players { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<Card> CommunityCardsR2T1;

        [DataMember(EmitDefaultValue = false)]
        public List<Card> CommunityCardsR2T2;

        [DataMember(EmitDefaultValue = false)]
        public int CurrentPlayerTurn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<Card> PublicCards { get; set; }

        /// <summary>
        /// Pots is still a data member, so it is written whenever set. PotsDetails holds the
        /// per-pot detail.
        /// </summary>
        [Obsolete("Use PotsDetails")]
        [DataMember(EmitDefaultValue = false)]
        public List<long> Pots { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<PotDetail> PotsDetails { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long BountyPotRing { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public GameStatus Status { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long MinimunBid { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long MinimunRaise { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long MaximumBid { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long PotBet { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long HighestBet { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<int> IdPlayersWaiting { get; set; }
        [Obsolete("Use BreakEndIn")]
        [DataMember(EmitDefaultValue = false)]
        public long PauseUntil { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int BreakEndIn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool CanMakeDeal;
        [DataMember(EmitDefaultValue = false)]
        public int BlindLevel;
        [DataMember(EmitDefaultValue = false)]
        public long SmallBlind;

        [DataMember(EmitDefaultValue = false)]
        public long Ante;

        [DataMember(EmitDefaultValue = false)]
        public long JackPotPrize;

        [DataMember(EmitDefaultValue = false)]
        public VariantType2? VariantOverride2;

        /// <summary>
        /// VariantOverride is null while VariantOverride2 is null; otherwise it is the legacy
        /// conversion of VariantOverride2, with the conversion's out flag discarded. It has no
        /// setter.
        /// </summary>
        [Obsolete("Use VariantOverride2, keep for compatibility (2020-6-25)")]
        [DataMember(EmitDefaultValue = false)]
        public VariantType? VariantOverride
        {
            get
            {
                if(VariantOverride2 != null)
                {
                    bool _;
                    return VariantTypeUtil.LegacyConvertVariant2ToVariant(VariantOverride2.Value, out _);
                }
                return null;
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public LimitType? LimitOverride;

        public bool RunningTwice { get; set; }


        public override string ToString()
        {
            return $"TableInfo #{Id} hand #{HandNumber}";
        }

        public void FixMe()
        {
            var originalPlayers = Players;
            Players = new List<Player>(10);
            while (Players.Count < 10)
                Players.Add(null);

            if (originalPlayers != null)
            {
                foreach (var player in originalPlayers)
                {
                    // Null entries and players with Id 0 are dropped. A later player with the same
                    // Rank overwrites an earlier one. A Rank outside 0 to 9 makes the list indexer
                    // throw ArgumentOutOfRangeException.
                    if (player != null && player.Id != 0)
                    {
                        Players[player.Rank] = player;
                    }
                }
            }


            // Only PotsDetails and PublicCards are given empty lists when null. The community card
            // lists are left as they are.
            if (PotsDetails == null)
            {
                PotsDetails = new List<PotDetail>();
            }

            if (PublicCards == null)
            {
                PublicCards = new List<Card>();
            }

        }
    }
}
