/*
 * Carries one player's data-contract record: name, id, chip count, table, finish position and
 * bounty amounts. Optional members marked EmitDefaultValue=false are dropped from serialized
 * output while zero, so only Name, IdPlayer and IdTable always appear.
 */
using System.Runtime.Serialization;

namespace CyneNorServer.Models
{
    [DataContract]
    public class PlayerInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int IdPlayer { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long NbChips { get; set; }
        [DataMember]
        public int IdTable { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int PositionEnded { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long EndingPrice { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long Bounty { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public long BountyEarned { get; set; }
    }
}
