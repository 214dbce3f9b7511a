/*
 * Turns tournament registration failures from the server into modal message boxes. TryHandle casts
 * msg.Value to Error and returns false for codes outside the registration set. For registration
 * codes it asks TournamentRegistrationRequestTracker whether this request source owns the pending
 * request for that tournament; if not, it returns true without showing anything. Otherwise it
 * shows the matching dialog, marks the message handled, and clears the tracker entry.
 */
using System;
using System.Windows;
using CyneNor.Server;

namespace CyneNor
{
    public static class TournamentRegistrationErrorHandler
    {
        /// <summary>
        /// The return value says whether the code is a registration error, not whether a dialog
        /// appeared.
        /// </summary>
        public static bool TryHandle(Window owner, ServerMsg msg, TournamentSummary summary, TournamentRegistrationRequestSource source)
        {
            var error = (Error)msg.Value;
            if (!IsTournamentRegistrationError(error))
                return false;

            // Another source owns the pending request for this tournament. Returning true here
            // stops this caller from treating the code as a general error, while only the owning
            // source shows the dialog.
            if (!TournamentRegistrationRequestTracker.ShouldHandle(msg.IdTournament, source))
                return true;

            switch (error)
            {
                case Error.SameComputer:
                    msg.Handled();
                    WPFMessageBox.Show(owner, Dic.Get("ErrorSameComputer"), Dic.Get("GlobalError"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    break;

                case Error.TournamentRegistrationPrivate:
                    msg.Handled();
                    WPFMessageBox.Show(owner, Dic.Get("LobbyPrivate"), GetTournamentTitle(summary), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;

                case Error.TournamentRegistrationNotEnoughFund:
                    msg.Handled();
                    WPFMessageBox.Show(owner, "Not enough funds.", GetTournamentTitle(summary), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;

                case Error.TournamentRegistrationRequireTicket:
                    msg.Handled();
                    WPFMessageBox.Show(owner, Dic.Get("TournamentRegistrationRequireTicket"), GetTournamentTitle(summary), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;

                case Error.TournamentRegistrationRequestDeposit:
                    msg.Handled();
                    WPFMessageBox.Show(owner, Dic.Get("LobbyPlayersWithDepositOnly"), GetTournamentTitle(summary), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;

                case Error.TournamentRegistrationRequireRakeback:
                    msg.Handled();
                    // Value2 is formatted as the amount already raked and Value3 as the amount
                    // required. Both use the tournament's currency, or RealMoney when no summary
                    // is given, and DisplayZero keeps a zero amount visible.
                    var currency = summary == null ? SettingsLocal.Current.RealMoney : summary.Currency;
                    string sMemberRake = Formatting.FormatNumberWithUnit(msg.Value2, currency, FormatingMode.DisplayZero);
                    string sMemberRakeNeeded = Formatting.FormatNumberWithUnit(msg.Value3, currency, FormatingMode.DisplayZero);
                    string suffx = "\n\n" + Dic.Get("GlobalMin") + " " + Dic.Get("GlobalRequired").ToLower() + ": " + sMemberRakeNeeded + "\n" + Dic.Get("GlobalRaked") + ": " + sMemberRake;
                    WPFMessageBox.Show(owner, Dic.Get("LobbyPlayersWithRakebackOnly") + suffx, GetTournamentTitle(summary), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;

                case Error.TournamentRegistrationFull:
                    msg.Handled();
                    WPFMessageBox.Show(owner, "Tournament has reach the maximum number of players.", GetTournamentTitle(summary), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;

                case Error.TournamentRegistrationClose:
                    msg.Handled();
                    WPFMessageBox.Show(owner, "Tournament registrations are closed", GetTournamentTitle(summary), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;
                // Recognized but silent: nothing is shown and the message is not marked handled
                // here, so the tracker entry is kept.
                case Error.TournamentRegistrationNotStartedYet:
                    break;
            }

            // The pending request is cleared only once an error has been shown for it, so a silent
            // code leaves it pending.
            if (msg.IsHandled())
                TournamentRegistrationRequestTracker.ClearIfMatch(msg.IdTournament);

            return true;
        }

        /// <summary>
        /// The range test relies on the numeric order of Error between
        /// TournamentRegistrationPrivate and TournamentRegistrationRequireRakeback. Reordering or
        /// inserting enum members changes which codes count. A code in that range with no case
        /// above returns true without a dialog.
        /// </summary>
        private static bool IsTournamentRegistrationError(Error err)
        {
            if (err == Error.TournamentRegistrationNotStartedYet ||
                (err >= Error.TournamentRegistrationPrivate && err <= Error.TournamentRegistrationRequireRakeback) ||
                err == Error.SameComputer ||
                err == Error.TournamentRegistrationRequireTicket ||
                err == Error.TournamentRegistrationRequestDeposit ||
                err == Error.TournamentRegistrationFull ||
                err == Error.TournamentRegistrationClose)
                return true;

            return false;
        }

        /// <summary>
        /// For example, a summary named "Sunday" gives the localized tournament word followed by "
        /// Sunday"; a null summary gives the word alone.
        /// </summary>
        private static string GetTournamentTitle(TournamentSummary summary)
        {
            return summary == null ? Dic.Get("GlobalTournament") : Dic.Get("GlobalTournament") + " " + summary.Name;
        }
    }
}
