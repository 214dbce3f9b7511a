using System.Runtime.Serialization;

namespace CyneNor.Server.Models
{
    /// <summary>
    /// Bounty spell configuration.
    /// </summary>
    public class BountySpellConfiguration
    {
        /// <summary>Bounty spell template Id</summary>
        [DataMember]
        public int IdBountySpellTemplate { get; set; }

        /// <summary>Minimum number of players to be at the table to be able to use the spell</summary>
        [DataMember]
        public int MinPlayersRequredToActivateSpell { get; set; }

        /// <summary>Is re-buy enabled</summary>
        [DataMember]
        public bool EnableSpellWithRebuy { get; set; }
    }
}
