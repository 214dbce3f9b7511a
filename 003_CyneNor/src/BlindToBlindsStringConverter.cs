using System;
using System.Globalization;
using System.Windows.Data;
using CyneNor.Server;

namespace CyneNor
{
    /// <summary>
    /// Shows a blind level's small blind as "small / big".
    /// </summary>
    public class BlindToBlindsStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var blind = System.Convert.ToInt64(value);
            return Formatting.FormatNumberWithUnit(blind, Currency.Tournament, FormatingMode.SkipDecimalIfZero) + " / " +
                Formatting.FormatNumberWithUnit(blind * 2, Currency.Tournament, FormatingMode.SkipDecimalIfZero);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
