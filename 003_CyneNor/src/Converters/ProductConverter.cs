/*
 * Holds three multi-value converters, each folding several bound values into one display string
 * for a tournament. TimeRemainingExConverter2 maps a time, a TournamentStatus2 and an optional
 * TournamentSummary to a status label or a remaining-time text. PrizeConverter formats a prize
 * amount and labels it as a token when it equals TokenValue. MttStatusConverter combines a state,
 * a prize token and a cash share into a player's result text. Currency and TokenValue have private
 * getters, so they are only set from outside, and Convert reads them on every call.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CyneNor.Controls;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TimeRemainingExConverter2 : IMultiValueConverter
    {
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An UnsetValue in any of the first three slots means a binding has no value yet, so
            // nothing is shown.
            if (values[0] == DependencyProperty.UnsetValue ||
                values[1] == DependencyProperty.UnsetValue ||
                values[2] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            var time = (DateTime)values[0];
            var status = (TournamentStatus2)values[1];
            var isSnGOrSpinnG = false;
            // The third value counts only when it is a TournamentSummary. Anything else leaves
            // isSnGOrSpinnG false.
            if (values.Length > 2 && values[2] is TournamentSummary s)
            {
                isSnGOrSpinnG = s.IsSnGOrSpinnG;
            }
            switch (status)
            {
                case TournamentStatus2.Announced: return "Announced";
                case TournamentStatus2.RegistrationOpen:
                    // When IsSnGOrSpinnG is set, an open registration shows an empty string.
                    // Otherwise it shows Util.TimeRemainingSinceDate of the bound time.
                    if (isSnGOrSpinnG)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return Util.TimeRemainingSinceDate(time);
                    }
                case TournamentStatus2.RunningWithLateRegistration: return "Late reg.";
                case TournamentStatus2.RunningRegistrationClosed: return "Running";
                case TournamentStatus2.Completed: return "Completed";
                case TournamentStatus2.Canceled: return "Canceled";
                // Any status without a label here shows its enum name.
                default: return status.ToString();
            }
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }


    public class PrizeConverter : IMultiValueConverter
    {
        public Currency Currency { private get; set; }

        public long TokenValue { private get; set; }

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value[0] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            var tmp = (long)value[0];
            var v = Formatting.FormatNumberWithUnit(tmp, Currency, FormatingMode.None);
            var state = value.Length > 1 && value[1] is int st ? st : 0;
            // A prize equal to TokenValue is wrapped as "Token (" plus the formatted amount plus
            // ")". Example: TokenValue 500 and a bound 500 gives the token form. A prize of 0 is
            // never labelled, even when TokenValue is 0.
            if (tmp == TokenValue && (tmp != 0))
            {
                v = $"Token ({v})";
            }
            return v;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class MttStatusConverter : IMultiValueConverter
    {
        public Currency Currency { private get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Each input counts as 0 while its binding is still unset, so text can be built before
            // all values arrive. Set values are cast directly: an int state, then two long
            // amounts.
            int state = values[0] == DependencyProperty.UnsetValue ? 0 : (int)values[0];
            long prizeToken = values[1] == DependencyProperty.UnsetValue ? 0 : (long)values[1];
            long cashShare = values[2] == DependencyProperty.UnsetValue ? 0 : (long)values[2];
            var prizeTokenStr = Formatting.FormatNumberWithUnit(prizeToken, Currency, FormatingMode.None);
            var shareYourCash = Formatting.FormatNumberWithUnit(cashShare, Currency, FormatingMode.None);
            // State 0 gives the TournamentPlayerActive text, followed by the cash share in
            // brackets when that share is non-zero.
            if (state == 0)
            {
                if (cashShare != 0)
                {
                    return Dic.Get("TournamentPlayerActive") + " (" + shareYourCash + ")";
                }
                return Dic.Get("TournamentPlayerActive") ?? "";
            }
            // For any other state a non-zero prize token replaces the finished text. Example:
            // state 2, prizeToken 0 and cashShare 300 skip this branch and give the
            // TournamentPlayerFinished text with the formatted 300 in brackets.
            if (prizeToken != 0)
            {
                if (cashShare != 0)
                {
                    return prizeTokenStr + " (" + shareYourCash + ")";
                }
                return prizeTokenStr ?? "";
            }
            if (cashShare != 0)
            {
                return Dic.Get("TournamentPlayerFinished") + " (" + shareYourCash + ")";
            }
            return Dic.Get("TournamentPlayerFinished") ?? "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
