using Newtonsoft.Json;
using CyneNorServer;

namespace CyneNor.Server.Models
{
    /// <summary>
    /// Player involved in executing a spell
    /// </summary>
    public class BountySpellPlayerModel
    {
        /// <summary>Id of the player</summary>
        public int IdPlayer { get; set; }

        /// <summary>Is player affected by the spell</summary>
        public bool Affected { get; set; }

        /// <summary>Player invoked the spell.</summary>
        public bool InvolvedInSpellExecution { get; set; }

        /// <summary>Player used immunity spell.</summary>
        public bool UsedImmunity { get; set; }

        /// <summary>Name of the player</summary>
        public string Name { get; set; }

        /// <summary>Chips of the player</summary>
        public long Chips { get; set; }

        /// <summary>Avatar URL of the player</summary>
        public string AvatarURL { get; set; }

        /// <summary>All spells of the player.</summary>
        public PlayerSpells PlayerSpells { get; set; }
    }
}
