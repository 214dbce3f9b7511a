using System;

namespace CyneNor.Server
{
#pragma warning disable 618 // VariantType is the legacy form that the conversions read and write
    public static class VariantTypeUtil
    {
        public static string TypeToString(this VariantType2 variant, string suffix = null)
        {
            string name;
            switch (variant)
            {
                case VariantType2.TexasHoldem: name = "Texas Hold'em"; break;
                case VariantType2.TexasHoldemRock: name = "Texas Hold'em Rock"; break;
                case VariantType2.CapTexasHoldem: name = "Cap Texas Hold'em"; break;
                case VariantType2.SixPlusHoldem: name = "6+ Hold'em"; break;
                case VariantType2.Poker3X4: name = "Poker 3x4"; break;
                case VariantType2.Omaha3: name = "Omaha 3"; break;
                case VariantType2.Omaha: name = "Omaha"; break;
                case VariantType2.OmahaHiLo: name = "Omaha Hi/Lo"; break;
                case VariantType2.Omaha5: name = "Omaha 5"; break;
                case VariantType2.Omaha5HiLo: name = "Omaha 5 Hi/Lo"; break;
                case VariantType2.Omaha6: name = "Omaha 6"; break;
                case VariantType2.Omaha7: name = "Omaha 7"; break;
                case VariantType2.TriOmaha: name = "Tri Omaha"; break;
                case VariantType2.CapOmaha: name = "Cap Omaha"; break;
                case VariantType2.CapOmaha5: name = "Cap Omaha 5"; break;
                case VariantType2.CapOmaha5HiLo: name = "Cap Omaha 5 Hi/Lo"; break;
                case VariantType2.CapOmaha6: name = "Cap Omaha 6"; break;
                case VariantType2.CapOmaha7: name = "Cap Omaha 7"; break;
                case VariantType2.TripleDraw: name = "2-7 Triple Draw"; break;
                case VariantType2.A5TripleDraw: name = "A-5 Triple Draw"; break;
                case VariantType2.SingleDraw: name = "2-7 Single Draw"; break;
                case VariantType2.CapSingleDraw: name = "Cap 2-7 Single Draw"; break;
                case VariantType2.FiveCardDraw: name = "Five Card Draw"; break;
                case VariantType2.Badugi: name = "Badugi"; break;
                case VariantType2.Badeucey: name = "Badeucey"; break;
                case VariantType2.Badacey: name = "Badacey"; break;
                case VariantType2.SevenStud: name = "7 Card Stud"; break;
                case VariantType2.SevenStudHiLo: name = "7 Card Stud Hi/Lo"; break;
                case VariantType2.Razz: name = "Razz"; break;
                case VariantType2.TwoSevenRazz: name = "2-7 Razz"; break;
                case VariantType2.Dramaha: name = "Dramaha"; break;
                case VariantType2.TwoSevenDramaha: name = "2-7 Dramaha"; break;
                case VariantType2.Dramadugi: name = "Dramadugi"; break;
                case VariantType2.CapDramaha: name = "Cap Dramaha"; break;
                case VariantType2.CapTwoSevenDramaha: name = "Cap 2-7 Dramaha"; break;
                case VariantType2.CapDramadugi: name = "Cap Dramadugi"; break;
                case VariantType2.MixTable: name = "Mixed"; break;
                default: name = variant.ToString(); break;
            }
            return name + suffix;
        }

        /// <summary>Number of cards dealt to each player.</summary>
        public static int NbCards(this VariantType2 variant)
        {
            switch (variant)
            {
                case VariantType2.Poker3X4:
                case VariantType2.Omaha3:
                case VariantType2.TriOmaha:
                    return 3;
                case VariantType2.Omaha:
                case VariantType2.OmahaHiLo:
                case VariantType2.CapOmaha:
                case VariantType2.Badugi:
                case VariantType2.Dramadugi:
                case VariantType2.CapDramadugi:
                    return 4;
                case VariantType2.Omaha5:
                case VariantType2.Omaha5HiLo:
                case VariantType2.CapOmaha5:
                case VariantType2.CapOmaha5HiLo:
                case VariantType2.TripleDraw:
                case VariantType2.A5TripleDraw:
                case VariantType2.SingleDraw:
                case VariantType2.CapSingleDraw:
                case VariantType2.FiveCardDraw:
                case VariantType2.Badeucey:
                case VariantType2.Badacey:
                case VariantType2.Dramaha:
                case VariantType2.TwoSevenDramaha:
                case VariantType2.CapDramaha:
                case VariantType2.CapTwoSevenDramaha:
                    return 5;
                case VariantType2.Omaha6:
                case VariantType2.CapOmaha6:
                    return 6;
                case VariantType2.Omaha7:
                case VariantType2.CapOmaha7:
                case VariantType2.SevenStud:
                case VariantType2.SevenStudHiLo:
                case VariantType2.Razz:
                case VariantType2.TwoSevenRazz:
                    return 7;
                default:
                    return 2;
            }
        }

        public static bool IsHiLo(this VariantType2 variant)
        {
            return variant == VariantType2.OmahaHiLo || variant == VariantType2.Omaha5HiLo ||
                variant == VariantType2.CapOmaha5HiLo || variant == VariantType2.SevenStudHiLo;
        }

        public static bool IsHoldemVariant(this VariantType2 variant)
        {
            return variant == VariantType2.TexasHoldem || variant == VariantType2.TexasHoldemRock ||
                variant == VariantType2.CapTexasHoldem || variant == VariantType2.SixPlusHoldem;
        }

        public static bool IsOmahaVariant(this VariantType2 variant)
        {
            switch (variant)
            {
                case VariantType2.Omaha3:
                case VariantType2.Omaha:
                case VariantType2.OmahaHiLo:
                case VariantType2.Omaha5:
                case VariantType2.Omaha5HiLo:
                case VariantType2.Omaha6:
                case VariantType2.Omaha7:
                case VariantType2.TriOmaha:
                case VariantType2.CapOmaha:
                case VariantType2.CapOmaha5:
                case VariantType2.CapOmaha5HiLo:
                case VariantType2.CapOmaha6:
                case VariantType2.CapOmaha7:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsSevenStudVariant(this VariantType2 variant)
        {
            return variant == VariantType2.SevenStud || variant == VariantType2.SevenStudHiLo ||
                variant == VariantType2.Razz || variant == VariantType2.TwoSevenRazz;
        }

        /// <summary>Draw games with one board and a draw: the Dramaha family.</summary>
        public static bool isDramaDrawGame(this VariantType2 variant)
        {
            return variant == VariantType2.Dramaha || variant == VariantType2.TwoSevenDramaha || variant == VariantType2.Dramadugi ||
                variant == VariantType2.CapDramaha || variant == VariantType2.CapTwoSevenDramaha || variant == VariantType2.CapDramadugi;
        }

        public static bool IsDrawVariantWithOnly1Draw(this VariantType2 variant)
        {
            return variant == VariantType2.SingleDraw || variant == VariantType2.CapSingleDraw || variant == VariantType2.FiveCardDraw;
        }

        public static bool IsDrawVariant(this VariantType2 variant)
        {
            return variant == VariantType2.TripleDraw || variant == VariantType2.A5TripleDraw || variant == VariantType2.Badugi ||
                variant == VariantType2.Badeucey || variant == VariantType2.Badacey ||
                IsDrawVariantWithOnly1Draw(variant) || isDramaDrawGame(variant);
        }

        public static VariantType2 LegacyConvertVariantToVariant2(VariantType variant)
        {
            switch (variant)
            {
                case VariantType.Omaha: return VariantType2.Omaha;
                case VariantType.Omaha5: return VariantType2.Omaha5;
                case VariantType.Omaha6: return VariantType2.Omaha6;
                case VariantType.SevenStud: return VariantType2.SevenStud;
                case VariantType.TriOmaha: return VariantType2.TriOmaha;
                case VariantType.TexasHoldEmRock: return VariantType2.TexasHoldemRock;
                case VariantType.TripleDraw: return VariantType2.TripleDraw;
                case VariantType.Badugi: return VariantType2.Badugi;
                case VariantType.Badeucey: return VariantType2.Badeucey;
                case VariantType.MixTable: return VariantType2.MixTable;
                default: return VariantType2.TexasHoldem;
            }
        }

        public static VariantType LegacyConvertVariant2ToVariant(VariantType2 variant, out bool isHiLo)
        {
            isHiLo = IsHiLo(variant);
            switch (variant)
            {
                case VariantType2.Omaha:
                case VariantType2.OmahaHiLo:
                case VariantType2.CapOmaha:
                    return VariantType.Omaha;
                case VariantType2.Omaha5:
                case VariantType2.Omaha5HiLo:
                case VariantType2.CapOmaha5:
                case VariantType2.CapOmaha5HiLo:
                    return VariantType.Omaha5;
                case VariantType2.Omaha6:
                case VariantType2.CapOmaha6:
                    return VariantType.Omaha6;
                case VariantType2.SevenStud:
                case VariantType2.SevenStudHiLo:
                    return VariantType.SevenStud;
                case VariantType2.TriOmaha: return VariantType.TriOmaha;
                case VariantType2.TexasHoldemRock: return VariantType.TexasHoldEmRock;
                case VariantType2.TripleDraw: return VariantType.TripleDraw;
                case VariantType2.Badugi: return VariantType.Badugi;
                case VariantType2.Badeucey: return VariantType.Badeucey;
                case VariantType2.MixTable: return VariantType.MixTable;
                default: return VariantType.TexasHoldEm;
            }
        }
    }
#pragma warning restore 618
}
