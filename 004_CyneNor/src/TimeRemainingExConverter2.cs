/*
 * Binding converter that turns a tournament's start date and status into a short label. It shows a
 * countdown only while registration is open, fixed words for the other listed statuses, and the
 * enum name for any other status.
 */
using System;
using System.Windows.Data;
using CyneNor.Server;


namespace CyneNor
{
    public class TimeRemainingExConverter2 : IMultiValueConverter
    {
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // values[0] must be a boxed DateTime and values[1] a boxed TournamentStatus2; a wrong
            // type or a null makes these casts throw.
            var sd = (DateTime)values[0];
            var status = (TournamentStatus2)values[1];
            switch (status)
            {
                case TournamentStatus2.Announced:
                    return "Announced";
                case TournamentStatus2.RegistrationOpen:
                    // The start date is used only here; every other status ignores it.
                    return Util.TimeRemainingSinceDate(sd);
                case TournamentStatus2.RunningWithLateRegistration:
                    return "Late reg.";
                case TournamentStatus2.RunningRegistrationClosed:
                    return "Running";
                case TournamentStatus2.Completed:
                    return "Completed";
                case TournamentStatus2.Canceled:
                    return "Canceled";
                // Unlisted statuses show their enum name, so adding one to TournamentStatus2 needs
                // no change here.
                default:
                    return status.ToString();
            }
        }

        /// <summary>
        /// The binding is one-way, so nothing is converted back.
        /// </summary>
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
