/*
 * Data contract for a tournament: registration, rebuy and addon counts, prize pool, prize list,
 * players, board info and an optional mystery bounty list. Each MysteryBountyListItem gives a
 * bounty amount and count, with optional left and available counts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyneNor.Models;
using CyneNor.Server.Models;

namespace CyneNor.Server.Models
{
    [DataContract]
    public class TournamentInformation
    {
        [DataMember]
        public int IdTournament { get; set; }

        [DataMember]
        public int NbPlayerRegistered { get; set; }

        [DataMember]
        public int NbRebuyUsed { get; set; }

        [DataMember]
        public int NbAddonUsed { get; set; }

        [DataMember]
        public long TotalPrizePool { get; set; }

        /// <summary>
        /// Left out of the payload when null; filling both Prizes and Prizes2 sends both.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [System.Obsolete("use Prizes2")]
        public List<PayoutStructure> Prizes { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<Prize> Prizes2 { get; set; }

        [DataMember]
        public List<PlayerInfo> Players { get; set; }
        [DataMember]
        public BattleShipBoardInfo BattleShipBoardInfo { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<MysteryBountyListItem> MysteryBountyList {get; set;}
    }

    [DataContract]
    public class MysteryBountyListItem
    {
        [DataMember]
        public long Amount {get; set;}

        [DataMember]
        public int Count {get; set;}

        /// <summary>
        /// Nullable so that unknown differs from zero: null is omitted from the payload, while 0 is
        /// still written because it is not the default of int?.
        /// </summary>
        [DataMember(EmitDefaultValue=false)]
        public int? Left {get; set;}

        [DataMember(EmitDefaultValue=false)]
        public int? Available {get; set;}
    
    }
}
