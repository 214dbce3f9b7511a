/*
 * Picks a brush for a blinds-level text: gold when it matches the running tournament's current
 * blinds, the normal text brush otherwise. It is a multi-binding converter that expects a
 * TournamentSummary first and the level string second, and it serves one shared instance through
 * ProvideValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;
using System.Windows;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class CurrentBlindsToBrushConverter : MarkupExtension, IMultiValueConverter
    {
        private static readonly CurrentBlindsToBrushConverter _instance = new CurrentBlindsToBrushConverter();

        /// <summary>
        /// Both brushes are read from application resources once, when the type initializes, so
        /// Application.Current must already hold these keys.
        /// </summary>
        private static readonly Brush _textBrush = Application.Current.Resources["TextBrush"] as Brush;

        private static readonly Brush _goldBrush = Application.Current.Resources["GoldBrush"] as Brush;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                return _textBrush;
            }

            TournamentSummary tour = values[0] as TournamentSummary;
            string currentBlinds = values[1] as string;
            if (tour != null && tour.IsRunning() && currentBlinds != null)
            {
                long blind = tour.Blind;
                // Builds the small/big pair, e.g. Blind 50 gives "50/100", which is compared with
                // the bound text ignoring case.
                string tourCurrentBlind = blind + "/" + blind * 2;
                if (string.Equals(currentBlinds, tourCurrentBlind, StringComparison.OrdinalIgnoreCase))
                {
                    return _goldBrush;
                }
            }

            return _textBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
