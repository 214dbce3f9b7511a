/*
 * Two bounty tournament kinds, numbered from 1, so 0 names none.
 */
namespace CyneNor.Models
{
    public enum MysteryBountyType
    {
        MysteryBounty = 1,
        MysteryBountyWithBattleShips = 2
    }
}
