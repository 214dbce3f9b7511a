using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CyneNor.Models;

namespace CyneNor.Server
{
    /// <summary>
    /// Represent the profile of a player
    /// </summary>
    [Serializable]
    [DataContract]
    public class MemberProfile : ICustomMessage
    {
        #region Constants

        public const string EmailRegEx = "^(([-._+0-9a-zA-Z'])+@(([0-9a-zA-Z])+([-0-9a-zA-Z])*\\.)+[a-zA-Z]{2,9})$";
        public const string UsernameRegEx = @"^[\^]?[0-9\w]{3,20}$";
        public const string RegExIpV4 = "^([0-9]{1,3}\\.){3}[0-9]{1,3}$";

        #endregion

        /// <summary>
        /// Id of the player
        /// </summary>
        [DataMember(Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// Username (nickname displayed in public)
        /// </summary>
        [DataMember(Order=2)]
        public string Username { get; set; }

        /// <summary>
        /// Contains the url + "/" + the image name (not the whole path)
        /// </summary>
        [DataMember(Order = 3)]
        public string Avatar { get; set; }

        /// <summary>
        /// Contains the whole path (not the url) of the avatar on the disk
        /// Eg.: "~/Storage/avatars/0/1.jpg"
        /// </summary>
        [DataMember]
        public string NewAvatar { get; set; }

        /// <summary>
        /// Define wether the upload of a new avatar succeeded or not and for what reason
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public NewAvatarUploadStatus NewAvatarUploadStatus { get; set; }

        /// <summary>
        /// Used to indicate if the player changed his trust level
        /// </summary>
        [DataMember]
        public bool ProfileUpdated { get; set; }

        /// <summary>
        /// First name of the member
        /// </summary>
        [DataMember(Order = 4)]
        public string FirstName { get; set; }

        /// <summary>
        /// Last name of the member
        /// </summary>
        [DataMember(Order = 5)]
        public string LastName { get; set; }

        /// <summary>
        /// Email of the member
        /// </summary>
        [DataMember(Order = 6)]
        public string Email { get; set; }

        /// <summary>
        /// Address of the member
        /// </summary>
        [DataMember(Order = 18)]
        public string Address { get; set; }

        /// <summary>
        /// State of the member (local dependency)
        /// </summary>
        [DataMember(Order = 7)]
        public string State { get; set; }

        /// <summary>
        /// Zip code of the member
        /// </summary>
        [DataMember(Order = 16)]
        public string Zip { get; set; }

        /// <summary>
        /// City of the member
        /// </summary>
        [DataMember(Order = 8)]
        public string City { get; set; }

        /// <summary>
        /// Country of the member (3 alpha chars)
        /// Eg.: BEL = Belgium
        /// </summary>
        [DataMember(Order = 9)]
        public string Country { get; set; }

        /// <summary>
        /// Phone number of the member
        /// </summary>
        [DataMember(Order = 17)]
        public string Phone { get; set; }

        /// <summary>
        /// Indicated if the phone number of the member has been verified (via authy code)
        /// </summary>
        [DataMember(Order = 27)]
        public PhoneStatus PhoneStatus { get; set; }

        /// <summary>
        /// Age group of the member
        /// </summary>
        [DataMember(Order = 10)]
        public int AgeGroup { get; set; }

        /// <summary>
        /// Gender of the member
        /// </summary>
        [DataMember(Order = 11)]
        public char Gender { get; set; }

        /// <summary>
        /// Date when the member joined the poker site
        /// </summary>
        [DataMember(Order = 12)]
        public DateTime DateJoined { get; set; }

        /// <summary>
        /// Password of the member (can be null when using API call)
        /// </summary>
        [DataMember(Order  = 13)]
        public string Password { get; set; }

        /// <summary>
        /// Referal code used to connect the member
        /// </summary>
        [DataMember(Order = 14)]
        public string ReferalCode { get; set; }

        /// <summary>
        /// Id of the user who refer this player
        /// </summary>
        [DataMember(Order = 33)]
        public string ReferralId { get; set; }

        /// <summary>
        /// Percentage the member won with the referal code
        /// </summary>
        [DataMember(Order = 15)]
        public decimal Percentage { get; set; }

        /// <summary>
        /// If set to true, the member must change his password before continuing
        /// </summary>
        [DataMember(Order = 19)]
        public bool ForceChangePassword { get; set; }

        /// <summary>
        /// Is the player ban for chat
        /// </summary>
        [DataMember(Order = 20)]
        public bool ChatBan { get; set; }

        /// <summary>
        /// Birthday of the member
        /// </summary>
        [DataMember(Order = 22)]
        public DateTime DateBirth { get; set; }

        /// <summary>
        /// Trust level of the player
        /// </summary>
        [DataMember(Order = 34)]
        public int TrustLevel;

        /// <summary>
        /// Status of the member
        /// </summary>
        [DataMember(Order = 24)]
        public MemberStatus Status { get; set; }

        /// <summary>
        /// Government id of the player
        /// </summary>
        [DataMember(Order = 25, EmitDefaultValue = false)]
        public string GovernmentId { get; set; }

        /// <summary>
        /// Indicate if the government id has been verified
        /// </summary>
        [DataMember(Order = 28)]
        public bool IsVerified { get; set; }

        /// <summary>
        /// Type of Message
        /// </summary>
        [DataMember(Order = 26)]
        public ClientMsgType Type { get; set; }

        /// <summary>
        /// Indicate if the player is a VIP member (when the value is >0) or regular
        /// Deprecated: should be handle via the PromoCode
        /// </summary>
        [DataMember(Order = 29)]
        public int MemberType { get; set; }

        /// <summary>
        /// Collection of user preferences
        /// </summary>
        [DataMember(Order = 32)]
        public MemberPreference Preferences { get; set; }

        /// <summary>
        /// List of profile form fields that player should fill in for withdrawal
        /// </summary>
        [DataMember(Order = 35)]
        public List<ProfileFormElement> ProfileForm { get; set; }

        /// <summary>
        /// Gets/sets Bug reporting status of the member
        /// </summary>
        [DataMember]
        public BugReportingStatus BugReportingStatus { get; set; }

        /// <summary>
        /// Google Recaptcha response
        /// </summary>
        [DataMember(Order = 30)]
        public string RecaptchaResponse { get; set; }
        
        /// <summary>
        /// The promotional code used to obtain this account 
        /// </summary>
        [DataMember(Order = 31)] 
        public string PromoCode { get; set; }

        /// <summary>
        /// Indicated if the profile is complete to allow to withdraw
        /// </summary>
        public bool IsCompleteForWithdrawal => !string.IsNullOrWhiteSpace(FirstName)
                                               && !string.IsNullOrWhiteSpace(LastName)
                                               && !string.IsNullOrWhiteSpace(City)
                                               && !string.IsNullOrWhiteSpace(State)
                                               && !string.IsNullOrWhiteSpace(Country);

        #region Name Related Things
        
        /// <summary>
        /// Return the full name of the player (first + " " + last name)
        /// </summary>
        public string Name
        {
            get { return (FirstName + " " + LastName).Trim(); }
            set
            {
                var name = value.Split(' ');
                if (name.Length == 2)
                {
                    FirstName = name[0];
                    LastName = name[1];
                }
                else
                {
                    FirstName = value;
                    LastName = null;
                }
            }
        }
        /// <summary>
        /// Either the full name, either his username
        /// </summary>
        public string NameOrUsername
        {
            get
            {
                var name = Name;
                return string.IsNullOrEmpty(name) ? Username : name;
            }
        }
        #endregion
        CustomMessageType ICustomMessage.Type => CustomMessageType.MemberProfile;
        
        /// <summary>
        /// Generate an fake email based on a bitcoin address (legacy email only)
        /// </summary>
        /// <param name="bitcoinAddress"></param>
        /// <returns></returns>
        public static string BitcoinAddressToEmail(string bitcoinAddress)
        {
            return bitcoinAddress + "@example.com";
        }

        public override string ToString()
        {
            return string.Format("#{0} {1}", Id, Username);
        }

        /// <summary>
        /// Extract the bitcoin address from a fake email (legacy email only)
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static string EmailToBitcoinAddress(string email)
        {
            return email.Substring(0, email.IndexOf('@'));
        }
    }
}
