/*
 * Turns a bound amount, maximum and integer cap into either a display value, a brush or a
 * Visibility for WPF multi-bindings. The converter parameter string picks which output is
 * produced, and all branches share one flag that is true when the maximum exceeds a nonzero cap.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;


namespace CyneNor.Converters
{
    public class MaxRakebackToCapCoverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0)
                return null;

            // Fewer than three values, or a non-decimal amount or maximum, yields UnsetValue so
            // the binding uses its fallback.
            if (values.Length < 3 || !(values[0] is decimal) || !(values[1] is decimal))
                return DependencyProperty.UnsetValue;

            decimal amount = (decimal)values[0];
            decimal maxAmount = (decimal)values[1];
            // A non-int cap becomes 0, which keeps the flag false.
            int capPercentage = values[2] is int ? (int)values[2] : 0;

            bool rakeBelowCap = maxAmount > capPercentage && capPercentage !=  0;

            if (parameter != null && parameter.Equals("brush"))
            {
                if (!rakeBelowCap)
                    return Application.Current.Resources["WhiteBrush"];
                else
                    return Application.Current.Resources["GreenRealMoney"];
            }
            else if (parameter != null && parameter.Equals("visibility"))
            {

                return rakeBelowCap ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (parameter != null && parameter.Equals("inverted_visibility"))
            {

                // Collapsed only when the cap is exceeded and the amount also reaches it; cap 100,
                // maximum 150, amount 120 gives Collapsed.
                return rakeBelowCap && amount >= capPercentage ? Visibility.Collapsed : Visibility.Visible;
            }

            // Maximum 150 with cap 100 returns 100; cap 0 returns 150.
            return rakeBelowCap ? capPercentage : maxAmount;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returning a new instance lets XAML use the converter inline without a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new MaxRakebackToCapCoverter();
        }


    }
}
