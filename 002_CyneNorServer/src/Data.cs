/*
 * Card suits run from 0 to 3, and hand categories rise from High (1) to StraightFlush (9), with
 * Hidden as 0.
 */
namespace CyneNorServer
{
    public enum CardSuit
    {
        Heart=0,
        Diamond,
        Club,
        Spade
    }

    public enum HandType
    {
        Hidden=0,
        High=1,
        Pair=2,
        TwoPair=3,
        Tripple=4,
        Straight=5,
        Flush=6,
        FullHouse=7,
        FourOfaKind=8,
        StraightFlush=9        
    }

}
