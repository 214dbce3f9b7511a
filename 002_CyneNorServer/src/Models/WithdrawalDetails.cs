/*
 * Holds the bank and card fields a withdrawal can carry, all as optional strings. Every member has
 * EmitDefaultValue=false, so null fields are omitted when serialized and the output holds only the
 * fields that were set.
 */
using System.Runtime.Serialization;

namespace CyneNorServer.Models
{
    [DataContract]
    public class WithdrawalDetails
    {
        [DataMember(EmitDefaultValue = false)]
        public string BankAccountHolderNameFirst { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string BankAccountHolderNameLast { get; set; }
        /// <summary>
        /// The holder's name can be given as separate first and last parts or as this single full
        /// name; nothing in this class keeps them consistent.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string BankAccountHolderFullName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string BankAccountNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string BankCardNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string BankName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string BankAddress { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string BankAccountType { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string IFSCCode { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string ShebaNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string ShetabNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CPF { get; set; }

    }
}
