/*
 * One line of a member's transaction history: date, type, amount, currency, status and free-text
 * extra info.
 */
using System;
using CyneNor.Server.Models;

namespace CyneNor.Server.Models
{
    public class TransactionsHistory
    {
        public DateTime Date { get; set; }

        /// <summary>
        /// Nothing here keeps Deposit consistent with Type when both are set.
        /// </summary>
        [Obsolete("Use `Type` to support player to player transfer")]
        public bool Deposit { get; set; } // deposit to you account or withdrawal

        public TransactionLineType Type { get; set; }

        public long Amount { get; set; }

        public Currency Currency { get; set; }

        public TransactionsHistoryStatus Status { get; set; }

        public string ExtraInfo { get; set; }
    }
}
