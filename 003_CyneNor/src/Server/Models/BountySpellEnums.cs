/*
 * Defines the spell kinds, the states of a spell a player holds, and the result codes of a spell
 * request. HiddenSpell and NoSpell are negative and DoNotUse is zero, so real spells are exactly
 * the values from one upward.
 */
namespace CyneNor.Server.Models
{
    public enum BountySpellVariant
    {
        HiddenSpell = -2,
        NoSpell = -1,
        DoNotUse = 0,
        SuddenDeath = 1,
        RobAPlayer = 2,
        Resurrection = 3,
        SkipBlindOnce = 4,
        RotateSeats = 5,
        Immunity = 6,
        ScanSpells = 7
    }

    public enum SpellStatus
    {
        /// <summary>
        /// Status values start at one, so a default zero is not a named state.
        /// </summary>
        NotActivated = 1,
        Activated = 2,
        Used = 3,
        TakenAway = 4,
        Wasted = 5,
        UsedBigBlind = 6,
        UsedSmallBlind = 7,
        Disabled = 8
    }

    public enum BountySpellErrorCodes
    {
        NoError = 1,
        TableTypeIsNotTournament = 2,
        UnknownPlayer = 3,
        PlayerHasNoSpell = 4,
        RejectedBuyNumberOfActivePlayers = 5,
        RejectedOtherPlayerRequestedFirst = 6,
        RotationRejectedPlayerDoesntExist = 7,
        UnknownSpellVariant = 8,
        UnsupportedSpell = 9,
        RejectedByImmunitySpell = 10,
        RejectedSameSpellTypeAlreadyActivated = 11,
        RejectedOtherPlayerActivatedRobAPlayer = 12,
        RejectedOtherPlayerActivatedSuddenDeath = 13,
    }
}
