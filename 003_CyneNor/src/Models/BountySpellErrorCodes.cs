/*
 * Result codes for a bounty spell request start at NoError = 1, so a zero value names no member.
 */
namespace CyneNor.Models
{
    public enum BountySpellErrorCodes
    {
        /// <summary>
        /// Every other value names a reason the request was rejected or could not be handled.
        /// </summary>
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
        RejectedOtherPlayerActivatedSuddenDeath = 13
    }
}
