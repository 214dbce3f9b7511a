/*
 * Maps a tournament's TournamentStatus2 to a brush for lobby bindings. The brushes are looked up
 * once, by key, in the application resources when the type is first used. Application.Current must
 * therefore already hold "Announced", "Registering", "LateRegistration", "Running" and "Complete"
 * by then. A missing key or a non-Brush value leaves that field null. ProvideValue hands out one
 * shared instance, so every XAML use of the extension reuses the same converter and the same
 * cached brushes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TourStatusToBrushConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Single instance returned by ProvideValue; the converter keeps no per-binding state, so
        /// one object serves every binding.
        /// </summary>
        private static readonly TourStatusToBrushConverter _instance = new TourStatusToBrushConverter();

        // Load resources directly from Application.Current
        private static readonly Brush _announcedBrush = Application.Current.Resources["Announced"] as Brush;
        private static readonly Brush _registeringBrush = Application.Current.Resources["Registering"] as Brush;
        private static readonly Brush _lateRegistrationBrush = Application.Current.Resources["LateRegistration"] as Brush;
        private static readonly Brush _runningBrush = Application.Current.Resources["Running"] as Brush;
        private static readonly Brush _completeBrush = Application.Current.Resources["Complete"] as Brush;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boxed TournamentStatus2, null included, yields null and
            // leaves the target without a brush.
            if (!(value is TournamentStatus2))
                return null;

            TournamentStatus2 status = (TournamentStatus2)value;

            switch (status)
            {
                case TournamentStatus2.Announced:
                    return _announcedBrush;

                case TournamentStatus2.RegistrationOpen:
                    return _registeringBrush;

                case TournamentStatus2.RunningWithLateRegistration:
                    return _lateRegistrationBrush;

                case TournamentStatus2.RunningRegistrationClosed:
                    return _runningBrush;

                // Completed and Canceled share one brush; only the text converter tells these two
                // states apart.
                case TournamentStatus2.Completed:
                case TournamentStatus2.Canceled:
                    return _completeBrush;

                default:
                    return null;
            }
        }

        /// <summary>
        /// One-way only: a binding that writes back through this converter throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
