/*
 * Tournament change kinds, where Chips is 1 and NbRebuy is 3, leaving 2 unnamed.
 */
namespace CyneNor
{
    public enum TournamentChange
    {
        Chips = 1,
        NbRebuy = 3
    }
}
