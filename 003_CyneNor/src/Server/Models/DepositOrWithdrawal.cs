/*
 * Plain holder for one money movement of a member: amount, currency and transaction id, set either
 * field by field or all at once through the four-argument constructor.
 */
using CyneNor.Server.Models;

namespace CyneNor.Server.Models
{
    public class DepositOrWithdrawal
    {
        public int IdMember { get; set; }
        public long Amount { get; set; }
        public Currency Currency { get; set; }

        public long IdTransaction { get; set; }

        public DepositOrWithdrawal()
        {
        }

        public DepositOrWithdrawal(int idMember, long amount, Currency currency, long idTransaction)
        {
            IdMember = idMember;
            Amount = amount;
            this.Currency = currency;
            IdTransaction = idTransaction;
        }
    }
}
