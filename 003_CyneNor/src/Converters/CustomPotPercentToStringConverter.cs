/*
 * Converts a pot percentage between int and text for an editable field, clamping the user's input
 * to the range 10 to 90.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace CyneNor.Converters
{
    public class CustomPotPercentToStringConverter : MarkupExtension, IValueConverter
    {
        private static readonly CustomPotPercentToStringConverter _instance = new CustomPotPercentToStringConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-int source value shows as the default "10".
            if (value is int)
            {
                return ((int)value).ToString();
            }

            return "10";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sValue = value as string;
            if (string.IsNullOrWhiteSpace(sValue))
            {
                return 10;
            }

            int pValue;
            // Examples: "95" becomes 90 and "5" becomes 10, while blank or unparseable text such
            // as "abc" falls back to 10.
            if (int.TryParse(sValue, out pValue))
            {
                if (pValue < 10)
                {
                    return 10;
                }

                if (pValue > 90)
                {
                    return 90;
                }

                return pValue;
            }

            return 10;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
