/*
 * Formats a bound long amount as text with a currency unit through Formatting.FormatNumberWithUnit
 * in DisplayZero mode. A converter parameter that parses as a Currency name, ignoring case, takes
 * precedence over the Currency property.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;

namespace CyneNor.Converters
{
    [ValueConversion(typeof(long), typeof(string))]
    public class MoneyConverter : IValueConverter
    {
        public Currency Currency { private get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is turned into text first, so a null parameter becomes an empty
            // string, fails to parse and leaves the property's Currency in use.
            if (Enum.TryParse($"{parameter}", true, out Currency currency))
            {
                return Formatting.FormatNumberWithUnit((long)value, currency, FormatingMode.DisplayZero);
            }
            return Formatting.FormatNumberWithUnit((long)value, Currency, FormatingMode.DisplayZero);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
