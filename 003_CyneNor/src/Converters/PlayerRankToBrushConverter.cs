/*
 * Maps a rank number from 0 to 5 to a brush, running from iron through bronze, silver, gold and
 * platinum to all stars. Any other number, or a value that is not an int, returns null, which
 * gives the target property no brush. The brushes are looked up once, and one shared instance
 * serves every XAML use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class PlayerRankToBrushConverter : MarkupExtension, IValueConverter
    {
        private static readonly PlayerRankToBrushConverter _instance = new PlayerRankToBrushConverter();
        /// <summary>
        /// Each rank brush is resolved once from application resources on first use of the type; a
        /// missing key leaves that field null.
        /// </summary>
        private static readonly Brush _rankIronBrush = Application.Current.Resources["RankIron"] as Brush;
        private static readonly Brush _rankBronzeBrush = Application.Current.Resources["RankBronze"] as Brush;
        private static readonly Brush _rankSilverBrush = Application.Current.Resources["RankSilver"] as Brush;
        private static readonly Brush _rankGoldBrush = Application.Current.Resources["RankGold"] as Brush;
        private static readonly Brush _rankPlatinumBrush = Application.Current.Resources["RankPlatinum"] as Brush;
        private static readonly Brush _rankAllStarsBrush = Application.Current.Resources["RankAllStars"] as Brush;

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int i;
            // Only a boxed int is accepted; any other type returns null rather than throwing.
            if (value is int) i = (int)value;
            else return null;
            switch (i)
            {
                case 0: return _rankIronBrush;
                case 1: return _rankBronzeBrush;
                case 2: return _rankSilverBrush;
                case 3: return _rankGoldBrush;
                case 4: return _rankPlatinumBrush;
                case 5: return _rankAllStarsBrush;
                // Values outside 0 to 5, such as -1 or 6, also return null.
                default: return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
