/*
 * Chooses between two bound images using a flag: when the third value is true the first image is
 * returned, otherwise the second. One shared instance serves every XAML use.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class TableImageVariantConverter : MarkupExtension, IMultiValueConverter
    {
        private static readonly TableImageVariantConverter _instance = new TableImageVariantConverter();

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than three values returns null.
            if (values == null || values.Length < 3) return null;
            // A value that is not an ImageSource becomes null here, and that null is what gets
            // returned if this slot is chosen.
            var imageA = values[0] as ImageSource;
            var imageB = values[1] as ImageSource;
            var isA = false;
            // A missing or non-bool flag counts as false, so the second image is shown.
            if (values[2] is bool ) isA = (bool)values[2];
            if (!isA) return imageB;
            return imageA;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
