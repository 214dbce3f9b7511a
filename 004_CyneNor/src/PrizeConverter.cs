/*
 * Binding converter that formats a prize amount in the configured Currency and labels it as a
 * token when it equals TokenValue.
 */
using System;
using System.Windows.Data;
using CyneNor.Server;

namespace CyneNor
{
    public class PrizeConverter : IMultiValueConverter
    {
        public Currency Currency { private get; set; }
        public long TokenValue { private get; set; } 

        /// <summary>
        /// values[0] must be a boxed Int64 and values[1] a boxed int, or the casts throw.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var prizeAmount = (Int64)value[0];
            var place = (int)value[1];
            var answer = Formatting.FormatNumberWithUnit(prizeAmount, Currency, FormatingMode.Normal);
            // With TokenValue at 5000, a prize of 5000 returns "Token (…)" around the formatted
            // amount, and any other amount is returned plain.
            if (prizeAmount == TokenValue)
            {
                answer = String.Format("Token ({0})", answer);
            }
            return answer;
        }

        /// <summary>
        /// The binding is one-way, so nothing is converted back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
