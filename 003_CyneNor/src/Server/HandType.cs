/*
 * Hand ranks are ordered from High up to StraightFlush at 9, with Hidden as 0.
 */
namespace CyneNor.Server
{
    public enum HandType
    {
        Hidden,
        High,
        Pair,
        TwoPair,
        Tripple,
        Straight,
        Flush,
        FullHouse,
        FourOfaKind,
        StraightFlush = 9,
        /// <summary>
        /// Badugi ranks start at 100 and HiLoWin sits at 200, apart from the standard ranks.
        /// </summary>
        OneCardBadugi = 100,
        TwoCardsBadugi = 101,
        ThreeCardsBadugi = 102,
        FourCardsBadugi = 103,
        HiLoWin = 200
    }
}
