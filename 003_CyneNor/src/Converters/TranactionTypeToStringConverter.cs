/*
 * Builds display text for a WPF multi-binding from a transaction type and a second bound string.
 * It looks up a label with Dic.Get and, for transfers, appends that string after a space.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CyneNor.Server.Models;

namespace CyneNor.Converters
{
    public class TranactionTypeToStringConverter : IMultiValueConverter
    {
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture )
        {
            var result = string.Empty;

            // Both inputs are required even for deposits and withdrawals, which never use the
            // second value; if either is missing, the result is an empty string.
            if ( values[ 0 ] == null || string.IsNullOrEmpty( values[ 1 ] as string ) )
                return result;

            // values[0] must be a boxed TransactionType for this cast; any other enum member falls
            // through and returns empty.
            switch ( (TransactionType)values[ 0 ] )
            {
                case TransactionType.Deposit:
                    result = Dic.Get( "TransactionDeposit" );
                    break;

                case TransactionType.Withdrawal:
                    result = Dic.Get( "TransactionWithdrawal" );
                    break;

                case TransactionType.TransferIn:
                    // The result is the label, a space, then the second value, e.g. "<label>
                    // Alice".
                    result = Dic.Get( "TransactionReceivedMoney" ) + " " + values[ 1 ];
                    break;

                case TransactionType.TransferOut:
                    result = Dic.Get( "TransactionSentMoney" ) + " " + values[ 1 ];
                    break;
            }

            return result;
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            // One-way only: bound text cannot be parsed back.
            throw new NotSupportedException();
        }
    }
}
