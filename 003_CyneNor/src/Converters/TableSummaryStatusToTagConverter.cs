/*
 * Turns table summary fields into small tags, chosen by the parameter string. A limit type becomes
 * a colour brush or a long or short text; a dealer bounty count becomes a label or a tooltip; a
 * speed flag becomes a fast icon. Each parameter expects its own boxed value type, and any case
 * that is not handled returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TableSummaryStatusToTagConverter : MarkupExtension, IValueConverter
    {
        private static readonly TableSummaryStatusToTagConverter _instance = new TableSummaryStatusToTagConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value, or a parameter that is not a string, returns null.
            if (value != null && parameter is string)
            {
                // Equals compares string contents. A limit value outside the four listed cases
                // does not return here; it falls through the later checks and ends as null.
                if (parameter.Equals("limit"))
                {
                    // The unboxing cast requires a boxed LimitType; any other type throws.
                    var limit = (LimitType)value;
                    switch (limit)
                    {
                        case LimitType.Undefined:
                            return System.Windows.Media.Brushes.Transparent;
                        case LimitType.NoLimit:
                            return System.Windows.Media.Brushes.White;
                        case LimitType.PotLimit:
                            return System.Windows.Media.Brushes.DodgerBlue;
                        case LimitType.FixedLimit:
                            return System.Windows.Media.Brushes.Red;
                    }
                }
                if (parameter.Equals("limitstr"))
                {
                    var limit = (LimitType)value;
                    return Util.GetLimitString(limit);
                }
                if (parameter.Equals("limitstrShort"))
                {
                    var limit = (LimitType)value;
                    return Util.GetShortLimitString(limit);
                }
                if (parameter.Equals("dealerBounty"))
                {
                    // Only 0, 1 and 2 are handled: 0 gives an empty string rather than null, and 3
                    // or more returns null.
                    var amount = (int)value;
                    switch (amount)
                    {
                        case 0:
                            return "";
                        case 1:
                            return "1xBB";
                        case 2:
                            return "2xBB";
                    }
                }
                if (parameter.Equals("dealerBounyTooltip"))
                {
                    var amount = (int)value;
                    switch (amount)
                    {
                        case 0:
                            return "";
                        case 1:
                            return "1xBB dealer bounty";
                        case 2:
                            return "2xBB dealer bounty";
                    }
                }
                if (parameter.Equals("speed"))
                {
                    // A false (slow) value returns null, so no icon is shown.
                    var fast = (bool)value;
                    if (fast)
                    {
                        // The pack URI loads an image from the SharedTheme assembly's resources,
                        // creating a new bitmap on every call.
                        var bitmapImage = Util.SafeCreateBitmapImage(new Uri("pack://application:,,,/SharedTheme;component/Images/Tags/fast.png"));
                        return bitmapImage;
                    }
                }

            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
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
