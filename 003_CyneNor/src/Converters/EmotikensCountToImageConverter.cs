/*
 * Chooses a shop icon for an EmotikensPackageClient by the number of items in the package. The
 * static ShopCurrency property overrides the choice: while it is zero, every package shows the
 * diamonds icon. Otherwise a count of exactly one shows the coin balance icon, and other counts
 * fall into six size tiers, each mapped to an offer image. It is not a markup extension, so XAML
 * must create it as an ordinary resource instance.
 */
using System;
using System.Windows.Data;
using CyneNor.Models;
using System.Windows.Media;
using CyneNor.Common;
using CyneNor.Server;
using System.Globalization;

namespace CyneNor.Converters
{
    public class EmotikensCountToImageConverter : IValueConverter
    {
        /// <summary>
        /// Static, so one setting applies to every instance and to every binding that converts
        /// after it is set.
        /// </summary>
        public static long ShopCurrency { get; set; }

        /// <summary>
        /// Each image is loaded through Util.LoadEmbededImage only on its first use and is then
        /// reused.
        /// </summary>
        private static readonly Lazy<ImageSource> _imgDiamonds = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/shop_icon_diamonds.png"));

        private static readonly Lazy<ImageSource> _imgCoinBalance = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/coin_ballance.png"));

        private static readonly Lazy<ImageSource> _imgOffer1 = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/offer_1.png"));

        private static readonly Lazy<ImageSource> _imgOffer2 = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/offer_2.png"));

        private static readonly Lazy<ImageSource> _imgOffer3 = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/offer_3.png"));

        private static readonly Lazy<ImageSource> _imgOffer4 = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/offer_4.png"));

        private static readonly Lazy<ImageSource> _imgOffer5 = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/offer_5.png"));

        private static readonly Lazy<ImageSource> _imgOffer6 = new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/offer_6.png"));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EmotikensPackageClient package = value as EmotikensPackageClient;
            if (package == null)
            {
                return null;
            }

            if (ShopCurrency == 0)
            {
                return _imgDiamonds.Value;
            }

            int count = package.EmoticensCount;

            int rate = 1;
            // Counts of ten or less, including zero, land in tier 1. For example, 40 falls in the
            // range 26 to 75, which gives rate 3 and offer_3.
            if (count == 1)
            {
                return _imgCoinBalance.Value;
            }
            else if (count <= 10)
            {
                rate = 1;
            }
            else if (count > 10 && count <= 25)
            {
                rate = 2;
            }
            else if (count > 25 && count <= 75)
            {
                rate = 3;
            }
            else if (count > 75 && count <= 150)
            {
                rate = 4;
            }
            else if (count > 150 && count <= 300)
            {
                rate = 5;
            }
            else if (count > 300 && count <= 750)
            {
                rate = 6;
            }
            else if (count > 750)
            {
                rate = 6;
            }

            // Tier 6 covers every count above 300 and is reached through the default case.
            switch (rate)
            {
                case 1:
                    return _imgOffer1.Value;
                case 2:
                    return _imgOffer2.Value;
                case 3:
                    return _imgOffer3.Value;
                case 4:
                    return _imgOffer4.Value;
                case 5:
                    return _imgOffer5.Value;
                default:
                    return _imgOffer6.Value;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
