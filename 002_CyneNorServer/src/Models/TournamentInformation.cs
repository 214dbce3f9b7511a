/*
 * Snapshot of one tournament: registration count, rebuy and addon usage, total prize pool, payout
 * list and the registered players as PlayerInfo records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNorServer.Models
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
        /// Left out of serialized output while null, unlike Players, which is always written.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public List<PayoutStructure> Prizes { get; set; }
        [DataMember]
        public List<PlayerInfo> Players { get; set; }
    }
}
