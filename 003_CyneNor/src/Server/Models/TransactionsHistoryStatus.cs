/*
 * Transaction history states; NotDefined, being first, is 0 and thus the default.
 */
namespace CyneNor.Server.Models
{
    public enum TransactionsHistoryStatus
    {
        NotDefined,
        Confirmed,
        Pending,
        Canceled
    }
}
