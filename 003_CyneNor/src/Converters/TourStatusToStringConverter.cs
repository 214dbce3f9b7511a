/*
 * Turns a TournamentStatus2 into a translated lobby label through Dic.Get, using the shared
 * instance from ProvideValue. Unlike the brush and image converters, it gives Completed and
 * Canceled separate labels. Non-status input or an unlisted enum value falls back to an empty
 * string instead of null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TourStatusToStringConverter : MarkupExtension, IValueConverter
    {
        private static readonly TourStatusToStringConverter _instance = new TourStatusToStringConverter();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TournamentStatus2))
                return string.Empty;

            TournamentStatus2 status = (TournamentStatus2)value;

            switch (status)
            {
                case TournamentStatus2.Announced:
                    return Dic.Get("LobbyAnnounced");

                case TournamentStatus2.RegistrationOpen:
                    return Dic.Get("LobbyRegistering");

                case TournamentStatus2.RunningWithLateRegistration:
                    // The late-registration label joins two dictionary entries with a space,
                    // lower-casing the second one with the current culture.
                    return Dic.Get("LobbyRegistrationLate") + " " + Dic.Get("LobbyRegistration").ToLower();

                case TournamentStatus2.RunningRegistrationClosed:
                    return Dic.Get("LobbyRegistrationRunning");

                case TournamentStatus2.Completed:
                    return Dic.Get("LobbyRegistrationCompleted");

                case TournamentStatus2.Canceled:
                    return Dic.Get("LobbyRegistrationCanceled");

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Writing back is not supported, so bindings using this converter must stay one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
