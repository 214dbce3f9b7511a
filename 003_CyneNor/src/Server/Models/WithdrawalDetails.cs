/*
 * Data contract for the payout target of a withdrawal: bank holder names, account and card
 * numbers, bank name, address and account type, regional bank codes, and a bitcoin address. Every
 * member is an optional string.
 */
using System.Runtime.Serialization;
using CyneNor.Server.Models;

namespace CyneNor.Server.Models
{
    [DataContract]
    public class WithdrawalDetails
    {
        /// <summary>
        /// EmitDefaultValue false drops each null member from the payload, so a request carries
        /// only the fields its payout method fills. All values stay unparsed strings with no format
        /// checks here.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string BankAccountHolderNameFirst { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string BankAccountHolderNameLast { get; set; }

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
        public string ShetabNumber { get; set; } // co ir

        [DataMember(EmitDefaultValue = false)]
        public string CPF { get; set; } // br

        [DataMember(EmitDefaultValue = false)]
        public string BitCoinAddress { get; set; }
    }
}
