/*
 * Holds a member's account and contact details for data-contract serialization, where explicit
 * Order values fix element order regardless of declaration order. It also carries patterns for
 * email, username and IPv4 checks, converts between a bitcoin address and a derived email by
 * appending or stripping a fixed domain, and derives display names. Two Type members exist: the
 * serialized ClientMsgType property and the explicit ICustomMessage.Type, which always reports
 * MemberProfile.
 */
using System;
using System.Runtime.Serialization;

namespace CyneNorServer
{
  [Serializable]
  [DataContract]
  public class MemberProfile : ICustomMessage
  {
    [DataMember(Order = 1)]
    public int Id { get; set; }
    [DataMember(Order = 2)]
    public string Username { get; set; }
    [DataMember(Order = 3)]
    public string Avatar { get; set; }
    [DataMember(Order = 4)]
    public string FirstName { get; set; }
    [DataMember(Order = 5)]
    public string LastName { get; set; }
    [DataMember(Order = 6)]
    public string Email { get; set; }
    /// <summary>
    /// Serialized by Order value, so Address (18) comes after Zip (16) and Phone (17).
    /// </summary>
    [DataMember(Order = 18)]
    public string Address { get; set; }
    [DataMember(Order = 7)]
    public string State { get; set; }
    [DataMember(Order = 16)]
    public string Zip { get; set; }
    [DataMember(Order = 8)]
    public string City { get; set; }
    [DataMember(Order = 9)]
    public string Country { get; set; }
    [DataMember(Order = 17)]
    public string Phone { get; set; }
    [DataMember(Order = 27)]
    public PhoneStatus PhoneStatus { get; set; }
    [DataMember(Order = 10)]
    public int AgeGroup { get; set; }
    [DataMember(Order = 11)]
    public char Gender { get; set; }
    [DataMember(Order = 12)]
    public DateTime DateJoined { get; set; }
    [DataMember(Order = 13)]
    public string Password { get; set; }
    [DataMember(Order = 14)]
    public string ReferalCode { get; set; }
    [DataMember(Order = 15)]
    public decimal Percentage { get; set; }
    [DataMember(Order = 20)]
    public bool ChatBan { get; set; }
    /// <summary>
    /// Still serialized; the attribute only makes the compiler warn where the property is used.
    /// </summary>
    [Obsolete("This property should be stored online with MemberPreference")]
    [DataMember(Order = 21)]
    public bool RunItTwice { get; set; }
    [DataMember(Order = 22)]
    public DateTime DateBirth { get; set; }
    [DataMember(Order = 24)]
    public MemberStatus Status { get; set; }
    /// <summary>
    /// Left out of the serialized output when null.
    /// </summary>
    [DataMember(Order = 25, EmitDefaultValue = false)]
    public string GovernmentId { get; set; }
    [DataMember(Order = 28)]
    public bool IsVerified { get; set; }
    [DataMember(Order = 26)]
    public ClientMsgType Type { get; set; }
    [DataMember(Order = 29)]
    public int MemberType { get; set; }
    [DataMember(Order = 32)]
    public MemberPreference Preferences { get; set; }

    [DataMember(Order = 30)]
    public string RecaptchaResponse { get; set; }
    [DataMember(Order = 31)]
    public string PromoCode { get; set; }

    public const string EmailRegEx = @"^(([-._+0-9a-zA-Z'])+@(([0-9a-zA-Z])+([-0-9a-zA-Z])*\.)+[a-zA-Z]{2,9})$";
    /// <summary>
    /// An optional leading caret, then 3 to 20 word characters.
    /// </summary>
    public const string UsernameRegEx = @"^[\^]?[0-9\w]{3,20}$";
    public const string RegExIpV4 = @"^([0-9]{1,3}\.){3}[0-9]{1,3}$";

    public static string BitcoinAddressToEmail(string bitcoinAddress)
    {
      return bitcoinAddress + "@example.com";
    }

    /// <summary>
    /// All five fields must contain non-whitespace text; Address and Zip are not required.
    /// </summary>
    public bool IsCompleteForWithdrawal
    {
      get
      {
        bool result = (
          !string.IsNullOrWhiteSpace(FirstName) &&
          !string.IsNullOrWhiteSpace(LastName) &&
          !string.IsNullOrWhiteSpace(City) &&
          !string.IsNullOrWhiteSpace(State) &&
          !string.IsNullOrWhiteSpace(Country)
          );
        return result;
      }
    }

    public string Name
    {
      // Trim drops the separating space when one part is empty; both empty gives an empty string,
      // which NameOrUsername treats as absent.
      get { return string.Format("{0} {1}", FirstName, LastName).Trim(); }
      set
      {
        // FirstName, LastName may be passed in this format
        string[] parts = value.Split(new char[] { ' ' });
        if (parts.Length == 2)
        {
          FirstName = parts[0];
          LastName = parts[1];
        }
        else
          FirstName = value;
      }
    }

    /// <summary>
    /// use username if Name not available
    /// </summary>
    public string NameOrUsername
    {
      get
      {
        string v = Name;
        if (!string.IsNullOrEmpty(v))
          return v;
        return Username;
      }
    }

    public static string EmailToBitcoinAddress(string email)
    {
      // Keeps the text before the first '@'; without an '@', IndexOf returns -1 and Substring
      // throws ArgumentOutOfRangeException.
      return email.Substring(0, email.IndexOf('@'));
    }

    public override string ToString()
    {
      return string.Format("#{0} {1}", Id, Username);
    }

    CustomMessageType ICustomMessage.Type
    {
      get { return CustomMessageType.MemberProfile; }
    }

  }
}
