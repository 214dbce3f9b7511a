/*
 * Picks the status icon for a tournament from DrawingImage resources in the application
 * dictionary. The images are read once, when the type is first used, so "imgAnnounced",
 * "imgRegistering", "imgHourglass", "imgRunning" and "imgComplete" must exist by then. A missing
 * key or a resource of another type leaves that icon null. Like the brush converter, it folds
 * Completed and Canceled into one icon and is reached through a single shared instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TourStatusToImageConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance handed to every XAML use by ProvideValue.
        /// </summary>
        private static readonly TourStatusToImageConverter _instance = new TourStatusToImageConverter();

        // Load resources directly from Application.Current
        private static readonly DrawingImage _announcedImage = Application.Current.Resources["imgAnnounced"] as DrawingImage;
        private static readonly DrawingImage _registeringImage = Application.Current.Resources["imgRegistering"] as DrawingImage;
        /// <summary>
        /// The hourglass resource is the icon shown for running tournaments that still accept late
        /// registration.
        /// </summary>
        private static readonly DrawingImage _lateRegistrationImage = Application.Current.Resources["imgHourglass"] as DrawingImage;
        private static readonly DrawingImage _runningImage = Application.Current.Resources["imgRunning"] as DrawingImage;
        private static readonly DrawingImage _completeImage = Application.Current.Resources["imgComplete"] as DrawingImage;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a TournamentStatus2, or a status not listed below, gives null,
            // so the Image shows nothing.
            if (!(value is TournamentStatus2))
                return null;

            TournamentStatus2 status = (TournamentStatus2)value;

            switch (status)
            {
                case TournamentStatus2.Announced:
                    return _announcedImage;

                case TournamentStatus2.RegistrationOpen:
                    return _registeringImage;

                case TournamentStatus2.RunningWithLateRegistration:
                    return _lateRegistrationImage;

                case TournamentStatus2.RunningRegistrationClosed:
                    return _runningImage;

                // Finished and cancelled tournaments show the same icon.
                case TournamentStatus2.Completed:
                case TournamentStatus2.Canceled:
                    return _completeImage;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Conversion runs only from status to image; write-back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
