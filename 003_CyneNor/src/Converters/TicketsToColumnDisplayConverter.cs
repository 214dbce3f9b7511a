/*
 * Formats a ticket as its name, a colon and its amount, formatted with this instance's Currency;
 * any value that is not a TicketsStruct gives an empty string.
 */
using System;
using System.Windows.Data;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TicketsToColumnDisplayConverter : IValueConverter
    {
        /// <summary>
        /// Applies to every value this instance converts, so all tickets bound through it are
        /// formatted in one currency.
        /// </summary>
        public Currency Currency { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var ticket = value as TicketsStruct;
            if (ticket != null)
            {
                return ticket.Name + ": " + Formatting.FormatNumberWithUnit(ticket.Amount, Currency, FormatingMode.None);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
