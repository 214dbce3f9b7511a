/*
 * Transaction statuses; NotDefined is 0, the value of any unset field of this enum.
 */
namespace CyneNorServer.Models
{
    public enum TransactionsHistoryStatus
    {
        NotDefined = 0,
        Confirmed = 1,
        Pending = 2,
        Canceled = 3
    }
}
