/*
 * Lists the cynenor variants, each pinned to an explicit integer code.
 */
namespace CyneNorServer
{
    public enum VariantType2
    {
        TexasHoldEm = 1,
        TexasHoldEmRock = 2,
        CapTexasHoldEm = 3,
        Poker3X4 = 4,
        Omaha = 10,
        OmahaHiLo = 11,
        Omaha5 = 12,
        Omaha5HiLo = 13,
        Omaha6 = 14,
        TriOmaha = 15,
        CapOmaha = 16,
        /// <summary>
        /// Codes are not in declaration order: CapOmaha5 and CapOmaha6 take 22 and 23, after
        /// SevenStudHiLo's 21.
        /// </summary>
        CapOmaha5 = 22,
        CapOmaha6 = 23,
        TripleDraw = 17,
        Badugi = 18,
        Badeucey = 19,
        SevenStud = 20,
        SevenStudHiLo = 21,
        MixTable = 100
    }
}
