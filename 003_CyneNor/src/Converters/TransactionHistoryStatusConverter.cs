/*
 * Two one-way converters turn a TransactionsHistoryStatus into UI output by testing whether the
 * bound status is the one named by the converter parameter. The Visibility converter returns
 * Visible on a match and Collapsed otherwise. Several elements, each bound with its own parameter,
 * therefore show only the one that matches. The string converter returns the Dic.Get text for the
 * matching status and an empty string otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CyneNor.Server;
using CyneNor.Server.Models;

namespace CyneNor.Converters
{
    [ValueConversion(typeof(TransactionsHistoryStatus), typeof(Visibility))]
    public class TransactionHistoryStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Equals is called on the parameter, so a string parameter must be the status name
            // exactly as spelled and cased below. A null value, a null parameter or a value of
            // another type gives Collapsed.
            if (value != null && parameter != null && value is TransactionsHistoryStatus status)
            {
                if (status == TransactionsHistoryStatus.Canceled && parameter.Equals("Canceled"))
                {
                    return Visibility.Visible;
                }
                else if (status == TransactionsHistoryStatus.Confirmed && parameter.Equals("Confirmed"))
                {
                    return Visibility.Visible;
                }
                else if (status == TransactionsHistoryStatus.NotDefined && parameter.Equals("NotDefined"))
                {
                    return Visibility.Visible;
                }
                else if (status == TransactionsHistoryStatus.Pending && parameter.Equals("Pending"))
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(TransactionsHistoryStatus), typeof(string))]
    public class TransactionHistoryStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same matching rule as the Visibility converter. Example: status Pending with
            // parameter "Confirmed" matches nothing and yields an empty string.
            if (value != null && parameter != null && value is TransactionsHistoryStatus status)
            {
                if (status == TransactionsHistoryStatus.Canceled && parameter.Equals("Canceled"))
                {
                    return Dic.Get("TransactionCanceled");
                }
                else if (status == TransactionsHistoryStatus.Confirmed && parameter.Equals("Confirmed"))
                {
                    // Confirmed is shown with the TransactionProcessed text.
                    return Dic.Get("TransactionProcessed");
                }
                else if (status == TransactionsHistoryStatus.NotDefined && parameter.Equals("NotDefined"))
                {
                    // NotDefined is shown with the TransactionRejected text.
                    return Dic.Get("TransactionRejected");
                }
                else if (status == TransactionsHistoryStatus.Pending && parameter.Equals("Pending"))
                {
                    return Dic.Get("TransactionPending");
                }
            }
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
