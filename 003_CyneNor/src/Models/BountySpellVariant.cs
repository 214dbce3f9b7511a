/*
 * Identifies bounty spell kinds, where negative values mark a hidden spell or no spell and
 * DoNotUse holds 0.
 */
namespace CyneNor.Models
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
}
