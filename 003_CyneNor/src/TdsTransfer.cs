/*
 * Reads the current session's available cash balance in Indian rupees and in TDS. Each balance
 * comes from the shared OBROZO connection as a long.
 */
using System.Windows;
using CyneNor.Server;

namespace CyneNor
{
    public static class TdsTransfer
    {
        public static long GetBalanceRupees()
        {
            return OBROZO.Current.GetMoneyBalance(Currency.IndianRupee, AccountType.CashAvailable);
        }

        public static long GetBalanceTDS()
        {
            return OBROZO.Current.GetMoneyBalance(Currency.TDS, AccountType.CashAvailable);
        }
    }
}
