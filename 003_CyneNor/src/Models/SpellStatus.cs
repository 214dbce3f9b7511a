namespace CyneNor.Models
{
    // This enum is used instead of the generic enum 'PlayerStatus' in order to protect sensitive information to players
    public enum SpellStatus
    {
        /// <summary>
        /// Entire hand is not covered
        /// </summary>
        NotActivated = 1,

        /// <summary>
        /// Entire hand is covered
        /// </summary>
        Activated = 2,

        /// <summary>
        /// The player uses the spell (case of someone using spell on us to cover our hand)
        /// </summary>
        Used = 3,

        /// <summary>
        /// The spell is taken away from the player because he lost the hand or fold
        /// </summary>
        TakenAway = 4,

        Wasted = 5,

        /// <summary>
        /// The spell is Used because you are the big blind
        /// </summary>
        UsedBigBlind = 6,

        /// <summary>
        /// The spell is Used because you are the small blind
        /// </summary>
        UsedSmallBlind = 7,

        /// <summary>
        /// The server disables the use of the spell for 4 hands so players can't use immunity spell to much 
        /// </summary>
        Disabled = 8
    };
}
