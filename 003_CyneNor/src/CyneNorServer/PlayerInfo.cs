/*
 * Data contract for one player's standing at a table or in a tournament: chips, finishing place
 * and prize, bounty amounts, celebrity flag, rebuy and add-on counts, and bounty spells.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace CyneNorServer
{
    [DataContract]
    public class PlayerInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int IdPlayer { get; set; }

        /// <summary>
        /// With EmitDefaultValue = false, the member is left out of the output when it holds its
        /// default (zero, false or null), so on reading, an absent value comes back as that
        /// default; Name, IdPlayer and IdTable are always written.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long NbChips { get; set; }

        /// <summary>Not valid in tournament for the moment</summary>
        [DataMember]
        public int IdTable { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int PositionEnded { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long EndingPrice { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long Bounty { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long ExtraBounty { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long BountyEarned { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool CelebrityPlayer { get; set; }

        /// <summary>Not valid in tournament for the moment</summary>
        [DataMember(EmitDefaultValue = false)]
        public int NbRebuy { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int NbAddOn { get; set; }

        /// <summary>Bounty spell.</summary>
        [DataMember(EmitDefaultValue = false)]
        public PlayerSpells PlayerSpells { get; set; }
    }
}
