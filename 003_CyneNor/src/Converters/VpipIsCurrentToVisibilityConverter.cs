/*
 * Multi-binding converter that shows an element only when the bound integer falls inside a
 * PayoutSchedule's Min–Max range, so the lobby can highlight the matching payout band.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Models;

namespace CyneNor.Converters
{
    public class VpipIsCurrentToVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        private static readonly VpipIsCurrentToVisibilityConverter _instance = new VpipIsCurrentToVisibilityConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding order matters: the first value must be the PayoutSchedule and the second an
            // int, and any other shape collapses the element.
            if (values.Length == 0 || !(values[0] is CyneNor.Models.PayoutSchedule) ||
                !(values[1] is int))
                return Visibility.Collapsed;

            var schedule = values[0] as CyneNor.Models.PayoutSchedule;
            var vpip = (int)values[1];

            var min = (decimal)schedule.Min;
            var max = (decimal)schedule.Max;

            // Both bounds are inclusive: with Min 10 and Max 20, the values 10 and 20 show the
            // element, and 21 collapses it.
            return (vpip >= min && vpip <= max) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
