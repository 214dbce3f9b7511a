/*
 * Carries one spell execution: the tournament, the spell kind, the casting player and the players
 * it touched, each described by a BountySpellPlayerModel.
 */
using System.Collections.Generic;

namespace CyneNor.Server.Models
{
    /// <summary>
    /// A bounty spell has been executed / invoked
    /// </summary>
    public class BountySpellExecutedModel
    {
        /// <summary>Id of the tournament where spell has been executed</summary>
        public int IdTournament { get; set; }

        /// <summary>Spell that has been executed</summary>
        public BountySpellVariant Spell { get; set; }

        /// <summary>Player that invoked the spell</summary>
        public BountySpellPlayerModel InitiatorPlayer { get; set; }

        /// <summary>
        /// Players that are affected by the spell
        /// </summary>
        public List<BountySpellPlayerModel> AffectedPlayers { get; set; }

        public long Chips { get; set; }

        public long Value { get; set; }

        public string Text { get; set; }
    }
}
