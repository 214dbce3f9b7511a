/*
 * Extension methods that decide whether the local player may register for or unregister from a
 * tournament, based on its registration flag, freeroll flag and status. CanRegister relies on
 * CanRegisterAt for when the window opens and on CanRegisterUtil for the late-registration
 * deadline.
 */
using System;

namespace CyneNor.Server
{
    public static class TournamentSummaryExtention
    {
        public static bool CanRegister(this TournamentSummary summary)
        {
            if (summary.ImRegistered)
            {
                return false;
            }

            // Freerolls skip every time check: only the open status matters.
            if (summary.Freeroll)
            {
                return summary.Status2 == TournamentStatus2.RegistrationOpen;
            }

            switch (summary.Status2)
            {
                case TournamentStatus2.RegistrationOpen:
                    return summary.CanRegisterAt() <= DateTime.UtcNow;

                case TournamentStatus2.RunningWithLateRegistration:
                    // CanRegisterUtil gives DateTime.MinValue when LateRegistrationPeriod is 0, so
                    // this comparison is then false.
                    return summary.CanRegisterUtil() > DateTime.Now;
            }
            return false;
        }

        public static bool CanUnRegister(this TournamentSummary summary)
        {
            return summary.ImRegistered && summary.Status2 == TournamentStatus2.RegistrationOpen;
        }

        public static DateTime CanRegisterAt(this TournamentSummary summary)
        {
            // With DateStarting 20:00 and TimeBeforeRegistration 2, registration opens at 18:00.
            return summary.DateStarting.Subtract(TimeSpan.FromHours(summary.TimeBeforeRegistration));
        }

        public static DateTime CanRegisterUtil(this TournamentSummary summary)
        {
            switch (summary.Status2)
            {
                case TournamentStatus2.RegistrationOpen:
                    // Converted with TimeToLocal, unlike the late-registration branch, which
                    // returns DateRegisterUntil as stored.
                    return CyneNor.SettingsLocal.Current.TimeToLocal(summary.DateStarting);

                case TournamentStatus2.RunningWithLateRegistration:
                    if (summary.LateRegistrationPeriod != 0)
                    {
                        return summary.DateRegisterUntil;
                    }

                    break;
            }

            return DateTime.MinValue;
        }
    }
}
