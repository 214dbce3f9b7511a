using System;
using System.Globalization;
using System.Windows.Data;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class VariantTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is VariantType2 variant ? variant.TypeToString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
