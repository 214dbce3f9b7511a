/*
 * One entry of a transaction history: date, type, amount, currency, status and free-form extra
 * text.
 */
using System;

namespace CyneNorServer.Models
{
    public class TransactionsHistory
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// Any use of Deposit draws a compiler warning that points to Type instead.
        /// </summary>
        [Obsolete("Use `Type` to support player to player transfer")]
        public bool Deposit { get; set; }
        public TransactionType Type { get; set; }
        public long Amount { get; set; }
        public Currency Currency { get; set; }
        public TransactionsHistoryStatus Status { get; set; }
        public string ExtraInfo { get; set; }

    }


}
