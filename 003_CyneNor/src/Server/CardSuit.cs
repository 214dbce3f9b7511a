/*
 * Unknown takes -1, so Heart takes 0 and is the default suit.
 */
namespace CyneNor.Server
{
    public enum CardSuit
    {
        Unknown = -1,
        Heart,
        Diamond,
        Club,
        Spade
    }
}
