/*
 * Builds the label of one transaction-history line from two bound values. The first, a
 * TransactionLineType, is mapped to a label through Dic.Get keys, a fixed text or the enum name.
 * The second is appended after a space.
 */
using System;
using System.Windows.Data;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TransactionTypeToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string transactionType = string.Empty;
            // Fewer than two values, or a first value that is null or not yet set, gives an empty
            // string.
            if (values.Length < 2 || values[0] == null || values[0] == System.Windows.DependencyProperty.UnsetValue)
            {
                return transactionType;
            }

            // Past the check above, the first value is cast directly to TransactionLineType.
            var transLineType = (TransactionLineType)values[0];

            switch (transLineType)
            {
                case TransactionLineType.Deposit:
                    transactionType = Dic.Get("TransactionDeposit");
                    break;
                case TransactionLineType.Withdraw:
                    transactionType = Dic.Get("TransactionWithdrawal");
                    break;
                case TransactionLineType.Transfer:
                    transactionType = Dic.Get("TransactionSentMoney");
                    break;
                case TransactionLineType.TransferFrom:
                    transactionType = Dic.Get("TransactionReceivedMoney");
                    break;
                case TransactionLineType.GiftDepositBonus:
                    transactionType = Dic.Get("CashierGiftDepositBonus");
                    break;
                case TransactionLineType.GiftRakeBackBonus:
                    transactionType = Dic.Get("CashierRakebackReward");
                    break;
                case TransactionLineType.WithdrawCanceled:
                    // Adds a period and a space to the label. With the separating space added at
                    // the end, the text reads as label, period, two spaces, then the second value.
                    transactionType = Dic.Get("CashierWithdrawalCanceled") + ". ";
                    break;
                case TransactionLineType.IncomePayout:
                    // IncomePayout uses fixed English text instead of a Dic.Get key.
                    transactionType = "Income release";
                    break;
                case TransactionLineType.RabbitHunting:
                    transactionType = Dic.Get("TableRabbitHunting");
                    break;
                default:
                    // Types without a case here show their enum name.
                    transactionType = transLineType.ToString();
                    break;
            }

            // The second value is formatted with its ToString. A null second value leaves the
            // label followed by one trailing space.
            return $"{transactionType} {values[1]}";
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
