/*
 * Turns a signed amount into a text colour: negative amounts are red, zero or positive amounts are
 * green, and anything else is white. It accepts either a formatted string, judged only by a
 * leading minus sign, or a long. A single shared instance is handed to XAML, and both coloured
 * brushes are resolved once from application resources.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class NumberNegativePositiveToBrushConverter : MarkupExtension, IValueConverter
    {
        private static readonly NumberNegativePositiveToBrushConverter _instance = new NumberNegativePositiveToBrushConverter();
        /// <summary>
        /// Read from application resources once, on first use of the type; a missing key leaves the
        /// field null.
        /// </summary>
        private static readonly Brush _redBrush = Application.Current.Resources["RedTextBrush"] as Brush;
        private static readonly Brush _greenBrush = Application.Current.Resources["GreenTextBrush"] as Brush;
        private static readonly Brush _whiteBrush = Brushes.White;

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                var text = (string)value;
                // Only the first character decides the colour: "-0" is red, while " -5" (with a
                // leading space) and an empty string are green.
                if (text.StartsWith("-", StringComparison.Ordinal)) return _redBrush;
                else return _greenBrush;
            }
            else if (value is long)
            {
                var number = (long)value;
                if (number < 0) return _redBrush;
                else return _greenBrush;
            }
            return _whiteBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("ConvertBack is not supported.");
        }
    }
}
