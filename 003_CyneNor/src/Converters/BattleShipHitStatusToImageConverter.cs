/*
 * Turns a shot status string into the image for a battleship grid cell. "Hit" and "Miss" each map
 * to an embedded image, and anything else, including null or a non-string value, maps to null.
 * ProvideValue returns one static instance, so XAML can use the converter directly as a markup
 * extension without a resource entry.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class BattleShipHitStatusToImageConverter : MarkupExtension, IValueConverter
    {
        private static readonly BattleShipHitStatusToImageConverter _instance =
            new BattleShipHitStatusToImageConverter();

        /// <summary>
        /// Lazy defers loading until a cell first needs this image. After that, the one loaded
        /// ImageSource is reused by every binding.
        /// </summary>
        private static readonly Lazy<ImageSource> _hitImage =
            new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Battleships/bs_hit.png"));

        private static readonly Lazy<ImageSource> _missImage =
            new Lazy<ImageSource>(() => Util.LoadEmbededImage("/SharedTheme;component/Images/Battleships/bs_miss.png"));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string statusString = value as string;
            if (statusString == null)
            {
                return null;
            }

            switch (statusString)
            {
                case "Hit":
                    return _hitImage.Value;

                case "Miss":
                    return _missImage.Value;

                default:
                    // Return null for any other status. This hides the image.
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
