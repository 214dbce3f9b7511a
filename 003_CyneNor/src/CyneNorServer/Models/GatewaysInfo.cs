using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNorServer.Models
{
    /// <summary> DepositInfo response </summary>
    [DataContract]
    public class GatewaysInfo
    {
        /// <summary><see cref="DepositResponse"/></summary>
        [DataMember(Order = 1)]
        public DepositResponse DepositResponse { get; set; }
        /// <summary> Withdraw Responce holds <see cref="WithdrawResponse"/> </summary>
        [DataMember(Order = 2)]
        public WithdrawResponse WithdrawResponse { get; set; }
    }

    /// <summary> Deposit response </summary>
    public class DepositResponse
    {
        /// <summary> list of gatewayResponse objects that are Deposit gateways</summary>
        public List<GatewayResponse> DepositGateways { get; set; }
    }

    /// <summary> Withdraw response </summary>
    public class WithdrawResponse
    {
        /// <summary> list of gatewayResponse objects that are Withdraw gateways</summary>
        public List<GatewayResponse> WithdrawGateways { get; set; }
    }

    /// <summary> Individual Gateway response </summary>
    public class GatewayResponse
    {
        /// <summary> Gateway name </summary>
        public string Name { get; set; }
        /// <summary> List that holds display names in <see cref="DisplayName"/></summary>
        public List<DisplayName> DisplayName { get; set; }
        /// <summary> List that holds <see cref="Description"/></summary>
        public List<Description> Description { get; set; }
        /// <summary> AmountField  Hint list holds <see cref="AmountFieldHint"/></summary>
        public List<AmountFieldHint> AmountFieldHint { get; set; }
        /// <summary> Currency ID </summary>
        public int CurrencyId { get; set; }
        /// <summary> Gateway trust level</summary>
        public int TrustLevel { get; set; }
        /// <summary> Some Gateways only allow if Account is verified</summary>
        public bool OnlyVerified { get; set; }
        /// <summary> Amount can be empty sometimes amount must be specified </summary>
        public bool ShowAmountField { get; set; }
        /// <summary> Show submit button, certain Gateways do not need this action </summary>
        public bool ShowSubmit { get; set; }
        /// <summary> Gateway Logo</summary>
        public string Logo { get; set; }
        /// <summary> List holding <see cref="Field"/></summary>
        public List<Field> Fields { get; set; }
    }

    /// <summary> Display name object</summary>
    public class DisplayName
    {
        /// <summary> LangId</summary>
        public string LangId { get; set; }
        /// <summary> Value</summary>
        public string Value { get; set; }
    }

    /// <summary> Description object </summary>
    public class Description
    {
        /// <summary> LangId </summary>
        public string LangId { get; set; }
        /// <summary> Description object</summary>
        public string Value { get; set; }
    }

    /// <summary> Amount field hint </summary>
    public class AmountFieldHint
    {
        /// <summary> LangID </summary>
        public string LangId { get; set; }
        /// <summary> Value</summary>
        public string Value { get; set; }
    }

    /// <summary> Field hint</summary>
    public class Hint
    {
        /// <summary> Language ID</summary>
        public string LangId { get; set; }
        /// <summary> Value of hint</summary>
        public string Value { get; set; }
    }

    /// <summary> Fields response</summary>
    public class Field
    {
        /// <summary> Field Name</summary>
        public string FieldName { get; set; }
        /// <summary> Field Hint <see cref="Hint"/></summary>
        public List<Hint> Hint { get; set; }
        /// <summary> Field type of view e.g. text box, combo ...</summary>
        public string TypeOfView { get; set; }
        /// <summary> Field Regex</summary>
        public string Regex { get; set; }
        /// <summary> Caching option Field</summary>
        public bool ShouldCacheIt { get; set; }
        /// <summary> If Required vor further action</summary>
        public bool Required { get; set; }
        /// <summary> If field is amount </summary>
        public bool IsAmountField { get; set; }
        /// <summary> Values </summary>
        public List<string> Values { get; set; }
        /// <summary> Input type</summary>
        public string InputType { get; set; }
    }

    /// <summary> Tags </summary>
    public class Tags
    {
        /// <summary> If Required by further action </summary>
        public bool Required { get; set; }
        /// <summary> caching mechanism in Field </summary>
        public bool ShouldCacheIt { get; set; }
        /// <summary> If amount is filled </summary>
        public bool IsAmountField { get; set; }
    }
}
