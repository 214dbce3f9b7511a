/*
 * Names game variants in two schemes: an obsolete bit-style enum and its replacement,
 * VariantType2, whose explicit numbers are plain identifiers rather than flags.
 */
using System;

namespace CyneNor.Server
{
    [Obsolete("Replaced with VariantType2")]
    public enum VariantType
    {
        /// <summary>
        /// All is -1, every bit set; TexasHoldEm is 0, so a bitwise AND test never finds it and
        /// only equality matches.
        /// </summary>
        All          = -1,
        TexasHoldEm  = 0,
        Omaha        = 1<<0,
        Omaha5       = 1<<1,
        SevenStud    = 1<<2,
        TriOmaha     = 1<<3,
        Omaha6       = 1<<4,
        TexasHoldEmRock        = 1<<5,
        TripleDraw   = 1<<6,
        Badugi	     = 1<<7,
        MixTable     = 1<<8,
        Badeucey     = 1<<9
    }

    /// <summary>
    /// Numbers are explicit and out of order, Omaha3 is 9 before Omaha at 10, so a new variant
    /// needs an unused number; no member is 0.
    /// </summary>
    public enum VariantType2
    {
        TexasHoldem = 1,
        TexasHoldemRock = 2,
        CapTexasHoldem = 3,
        Poker3X4 = 4,

        Omaha = 10,
        OmahaHiLo = 11,
        Omaha3 = 9,
        Omaha5 = 12,
        Omaha5HiLo = 13,
        Omaha6 = 14,
        Omaha7 = 24,

        TriOmaha = 15,

        CapOmaha = 16,
        CapOmaha5 = 22,
        CapOmaha6 = 23,
        CapOmaha7 = 27,

        TripleDraw = 17,
        SingleDraw = 29,
        Badugi = 18,
        Badeucey = 19,

        SevenStud = 20,
        SevenStudHiLo = 21,

        Razz = 25,
        FiveCardDraw = 26,
        SixPlusHoldem = 28,

        CapOmaha5HiLo = 30,
        CapSingleDraw = 31,
        A5TripleDraw = 32,
        Badacey = 33,
        TwoSevenRazz = 34,
        Dramaha = 35,
        TwoSevenDramaha = 36,
        Dramadugi = 37,
        CapDramaha  = 38,
        CapTwoSevenDramaha = 39,
        CapDramadugi = 40,

        MixTable = 100
    }
}
