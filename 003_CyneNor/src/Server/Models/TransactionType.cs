namespace CyneNor.Server.Models
{
    /// <summary>
    /// 교환 종류
    /// </summary>
    public enum TransactionType
    {
        /// <summary>
        /// 입금
        /// </summary>
        Deposit = 1,

        /// <summary>
        /// 출금
        /// </summary>
        Withdrawal = 2,

        /// <summary>
        /// 이체(입금)
        /// </summary>
        TransferIn = 3,

        /// <summary>
        /// 이체(출금)
        /// </summary>
        TransferOut = 4
    }
}
