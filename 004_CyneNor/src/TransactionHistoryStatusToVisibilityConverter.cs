/*
 * Binding converter that makes an element visible only when the bound transaction status matches
 * the status named in ConverterParameter, and Collapsed otherwise. For example, value Pending with
 * parameter "Pending" gives Visible, while the same value with parameter "Confirmed" gives
 * Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CyneNor.Server.Models;

namespace CyneNor
{
    [ValueConversion(typeof(TransactionsHistoryStatus), typeof(Visibility))]
    public class TransactionHistoryStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value, a null parameter or a value that is not a TransactionsHistoryStatus
            // falls through to Collapsed.
            if (value != null && parameter != null && value is TransactionsHistoryStatus)
            {
                // The parameter's Equals decides the match; for a string parameter that is a
                // case-sensitive ordinal comparison, so "canceled" never matches.
                if((TransactionsHistoryStatus) value == TransactionsHistoryStatus.Canceled && parameter.Equals("Canceled"))
                {
                    return Visibility.Visible;
                }else if ((TransactionsHistoryStatus)value == TransactionsHistoryStatus.Confirmed && parameter.Equals("Confirmed"))
                {
                    return Visibility.Visible;
                }else if ((TransactionsHistoryStatus)value == TransactionsHistoryStatus.NotDefined && parameter.Equals("NotDefined"))
                {
                    return Visibility.Visible;
                }else if ((TransactionsHistoryStatus)value == TransactionsHistoryStatus.Pending && parameter.Equals("Pending"))
                {
                    return Visibility.Visible;
                }
            }
            // Reached on any mismatch and for statuses other than the four checked above.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// The converter is one-way and throws if a binding tries to write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
