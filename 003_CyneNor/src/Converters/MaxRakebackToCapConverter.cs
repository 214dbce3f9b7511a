/*
 * Picks a display value from three bound inputs (a rakeback amount, a maximum amount and an
 * integer cap) after deciding whether the cap is in force, meaning it is nonzero and smaller than
 * the maximum. The parameter string selects the output: a brush, a visibility, an inverted
 * visibility, or the number to show when the parameter is missing or unrecognised. Missing or
 * mistyped inputs go through a fallback that returns a value suited to the requested target.
 */
using CyneNor.Server;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class MaxRakebackToCapConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// ProvideValue returns this one shared instance for every XAML use, so the converter must
        /// keep no per-use state.
        /// </summary>
        private static readonly MaxRakebackToCapConverter _instance = new MaxRakebackToCapConverter();
        /// <summary>
        /// These brushes are read from Application.Current resources once, when the type is first
        /// used, so the resource keys must already be loaded by then; a missing key leaves the
        /// field null.
        /// </summary>
        private static readonly Brush _goldBrush = Application.Current.Resources["GoldBrush"] as Brush;
        private static readonly Brush _whiteBrush = Application.Current.Resources["WhiteBrush"] as Brush;
        private static readonly Visibility _visible = Visibility.Visible;
        private static readonly Visibility _collapsed = Visibility.Collapsed;

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 3) return GetFallbackValue(targetType, parameter);
            if (!(values[0] is decimal)) return GetFallbackValue(targetType, parameter);
            var myRakebackCents = (decimal)values[0];
            if (!(values[1] is decimal)) return GetFallbackValue(targetType, parameter);
            var maxAmount = (decimal)values[1];
            if (!(values[2] is int)) return GetFallbackValue(targetType, parameter);
            var cap = (int)values[2];
            // Example: maxAmount 500 and cap 300 give true. A cap of 0 means there is no cap, so
            // the result is false whatever the maximum.
            var rakeBelowCap = maxAmount > cap && cap != 0;
            if (parameter is string strParam)
            {
                switch (strParam)
                {
                    case "brush":
                        return rakeBelowCap ? _goldBrush : _whiteBrush;
                    case "visibility":
                        return rakeBelowCap ? _visible : _collapsed;
                    // Collapsed only when the cap applies and the rakeback has reached it (for
                    // example maxAmount 500, cap 300, rakeback 300); in every other case it stays
                    // visible.
                    case "inverted_visibility":
                        return rakeBelowCap
                            && myRakebackCents >= cap
                            ? _collapsed : _visible;
                }
            }
            // With no recognised parameter, the cap is shown as a boxed int when it applies;
            // otherwise the maximum is shown as a boxed decimal.
            return rakeBelowCap
                ? cap : maxAmount;
        }
        /// <summary>
        /// The parameter names are checked as well as targetType, so a binding whose target type is
        /// object still gets a value of the right kind.
        /// </summary>
        static object GetFallbackValue(Type targetType, object parameter)
        {
            var strParam = parameter as string;
            if (targetType == typeof(Visibility)
                || strParam == "visibility"
                || strParam == "inverted_visibility") return _collapsed;
            if (targetType == typeof(Brush) || strParam == "brush")
            {
                return _whiteBrush;
            }
            // Binding.DoNothing leaves the target property's current value unchanged.
            return Binding.DoNothing;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
