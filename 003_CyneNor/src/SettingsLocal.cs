/*
 * Keeps client settings from two sources in one object: members marked DataMember are read from
 * and written to a local JSON file, while the other members, many filled by Hydrate from the
 * server's key/value settings, live only in memory. Current loads the file on first access, falls
 * back to a new instance when the file is absent or unreadable, registers the result with
 * Formatting and caches it for later reads. Save writes the same instance back over the file.
 * Derived members such as RememberMe, the chat visibility flags and TimeToLocal read whatever Load
 * and Hydrate have set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Formatting = CyneNor.Server.Formatting;
using CyneNor.Server;
using CyneNor.Models;

namespace CyneNor
{
    [DataContract]
    public class SettingsLocal : IChipCurrencyConversion
    {
        /// <summary>
        /// One serializer shared by Load and Save; it reads and writes only the members marked
        /// DataMember, including the private ProtectedPassword.
        /// </summary>
        private static readonly DataContractJsonSerializer Serializer =
           new DataContractJsonSerializer(typeof(SettingsLocal));

        private static SettingsLocal _current;

        /// <summary>
        /// Club and the logo fields are plain public fields without DataMember, so they are never
        /// written to the settings file; Hydrate fills them from the server settings, with null for
        /// a missing key.
        /// </summary>
        public string Club;
        public string ClubDescription;

        public string LobbyClubLogo;
        public string TableClubLogo;

        /// <summary>
        /// DataContractJsonSerializer does not run this constructor when it deserializes, so the
        /// SettingsProgram default for IsLobbyMaximized applies only to the fresh instance Load
        /// builds when no file can be read.
        /// </summary>
        public SettingsLocal()
        {
            IsLobbyMaximized = SettingsProgram.StartLobbyMaximized;
        }

        [DataMember]
        public Currency? ChipCurrencyDisplayAs { get; set; }

        [DataMember]
        public decimal ChipExchangeRateEur { get; set; }

        [DataMember]
        public decimal ChipExchangeRateUsd { get; set; }

        [DataMember]
        public string Username { get; set; }

        /// <summary>Kept in the settings file encrypted for this Windows user (DPAPI).</summary>
        public string Password
        {
            get { return Unprotect(ProtectedPassword); }
            // Encrypts the UTF-8 bytes with DPAPI under the current Windows user and stores them
            // as Base64; null and empty strings are stored unchanged, so clearing the password
            // also clears the stored value.
            set { ProtectedPassword = string.IsNullOrEmpty(value) ? value : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)); }
        }

        /// <summary>
        /// Serialized under the name "Password", so the file keeps that key while holding the
        /// encrypted Base64 text rather than the readable password.
        /// </summary>
        [DataMember(Name = "Password")]
        private string ProtectedPassword { get; set; }

        /// <summary>
        /// Reverses the Password setter: Base64-decode, DPAPI-decrypt for the current user, then
        /// read as UTF-8. Text that is not Base64, or that DPAPI cannot decrypt (for instance a
        /// value written under another Windows account), comes back as the stored string itself.
        /// </summary>
        private static string Unprotect(string stored)
        {
            if (string.IsNullOrEmpty(stored))
                return stored;
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return stored; // a settings file saved before the encryption holds it plain
            }
        }

        [DataMember]
        public string SkinId { get; set; }

        [DataMember]
        public bool DontRememberMe { get; set; }

        /// <summary>
        /// The flag is stored inverted, so a new instance or a file without DontRememberMe reads as
        /// false, and RememberMe is on by default.
        /// </summary>
        public bool RememberMe => !DontRememberMe;

        [DataMember]
        public bool AutoLogin { get; set; }

        [DataMember]
        public bool AutoLogedOff { get; set; }

        [DataMember]
        public string DisconnectedReason { get; set; }

        [DataMember]
        public bool IsChatVisible { get; set; }

        [DataMember]
        public bool IsLobbyMaximized { get; set; }

        [DataMember]
        public bool IsMaximized { get; set; }

        [DataMember]
        public int TableWidth { get; set; }

        [DataMember]
        public int TableHeight { get; set; }

        [DataMember]
        public Version FailedUpdateVersion { get; set; }

        [DataMember]
        public Dictionary<int, Dictionary<int, bool>> AofPerPlayerAndTable { get; set; }

        public string RegistrationUrl { get; set; }

        public string SupportUrl { get; set; }

        /// <summary>Local clock minus the server's UTC clock, measured by the lobby's ping.</summary>
        public TimeSpan? ClockOffset { get; set; }

        public int PlayerTrustLevel { get; set; }

        public List<Currency> Currencies { get; private set; }

        public Currency RealMoney { get; set; }

        public long PlayMoneyGiven { get; private set; }

        public long SettingPointExchangeRatePoints { get; private set; }

        public long SettingPointExchangeRateValue { get; private set; }

        public string Banner1 { get; private set; }
        public string Banner2 { get; private set; }
        public string AddText { get; private set; }
        public string AddLink { get; private set; }


        public string AddTextTournaments { get; private set; }

        public string Welcome { get; private set; }

        public bool UseTrueRakeback { get; set; }

        public bool FirstDepositBonusUnlockWithTrb { get; set; }

        public decimal FirstDepositBonusTrbPercentage { get; set; }

        public string UrlResources { get; private set; }

        public string PopupTitle { get; set; }
        public string PopupBannerUrl { get; set; }
        public string PopupDescription { get; set; }
        public int PopupIdTournament { get; set; }

        public DateTime PopupExpiration { get; set; }

        public List<FeatureBannerExplainer> FeatureBanners { get; set; }

        /// <summary>
        /// Is the server setup to use SpectroCoin real money currencies?
        /// </summary>
        public bool EnableSpectroCoin { get; set; }


        [Obsolete("Use the new generic exchange rate class")]
        public decimal ExchangeRateUSD2TMN { get; set; }

        public bool ChatDisabled { get; set; }
        public bool ChatLobbyAdminOnly { get; set; }
        public bool ChatTextDisabled { get; set; }
        public bool ChatTextBubbleDisabled { get; set; }
        public bool ChatEmoticonsDisabled { get; set; }
        public bool ChatSitoutPlayerCanChat { get; set; }
        public bool ChatObserverCanChat { get; set; }
        public bool ChatLobbyEnable { get; set; }

        /// <summary>
        /// Should the display show as if table chats are enabled? 
        /// </summary>
        public bool IsTableChatVisible => SettingsProgram.ChatAlwaysVisible || (!ChatDisabled && !ChatTextDisabled);

        /// <summary>
        /// Unlike IsTableChatVisible, the bubble and emoticon flags ignore
        /// SettingsProgram.ChatAlwaysVisible: with ChatDisabled set they stay false.
        /// </summary>
        public bool IsTableChatTextBubbleVisible => !ChatDisabled && !ChatTextBubbleDisabled;

        public bool IsTableChatEmoticonsVisible => !ChatDisabled && !ChatEmoticonsDisabled;

        public bool IsCasinoEnabled { get; set; }

        public bool SelfExclusion { get; set; }

        public bool ShowPlayerTableSessionStats { get; set; }

        public bool HudEnabled { get; set; }

        /// <summary>
        /// Hydrate stores the server value times 1000, e.g. a setting of 5 gives 5000.
        /// </summary>
        public int EmoDelayPerPlayer { get; set; }

        public int BreakDuration { get; set; }

        public int BreakMinute { get; set; }
        public int AddOnBreakDuration { get; set; }

        public int PlayerLeaveTableNoMoneyAfterSeconds { get; set; }

        public int TimeToPlayNormal { get; set; }

        public int TimeToPlayFast { get; set; }
        public int TimeWaitWinnerOfPot { get; set; }
        public int TimeWaitMoveChipsToPot { get; set; }


        // Singleton
        public static SettingsLocal Current => _current ?? (_current = Load());

        public bool EmailMustBeVerified { get; set; }
        public string PlayerPasswordRegex { get; set; }
        public string PlayerPasswordRequirementsDescription { get; set; }
        public IDictionary<Currency, RakebackLevelStructure> RakebackLevelStructures { get; set; }
        public List<EnabledForCurrency> RAFEnabled { get; set; }
        public List<EnabledForCurrency> FDBEnabled { get; set; }
        public IDictionary<BountySpellVariant, BountySpellDescriptionModel> BountySpellDescriptionModel { get; set; }

        internal void Hydrate(Dictionary<string, string> settings)
        {
            // The Currencies key must be present, since Split is called on its value directly.
            // Each comma-separated name is parsed case-insensitively into Currency, so "playmoney"
            // gives Currency.PlayMoney, and an unknown name makes Enum.Parse throw.
            Currencies = GetSetting("Currencies", settings).Split(',')
                .Select(c => (Currency)Enum.Parse(typeof(Currency), c, true)).ToList();
            // Takes the first listed currency other than PlayMoney, so list order matters; when
            // PlayMoney is the only entry, RealMoney becomes default(Currency).
            RealMoney = Currencies.FirstOrDefault(c => c != Currency.PlayMoney);
            ChipExchangeRateUsd = GetSetting("ChipExchangeRateUsd", settings, true).StrToDecimal();
            ChipExchangeRateEur = GetSetting("ChipExchangeRateEur", settings, true).StrToDecimal();
            PlayMoneyGiven = GetSetting("PlayMoneyGiven", settings).StrToInt64();
            SettingPointExchangeRatePoints = GetSetting("PointExchangeRatePoints", settings).StrToInt64();
            SettingPointExchangeRateValue = GetSetting("PointExchangeRateValue", settings).StrToInt64();
            Banner1 = GetSetting("Banner1", settings);
            Banner2 = GetSetting("Banner2", settings);
            AddText = GetSetting("AddText", settings);
            AddLink = GetSetting("AddLink", settings);
            AddTextTournaments = GetSetting("AddTextTournaments", settings);
            Welcome = GetSetting("Welcome", settings);
            UseTrueRakeback = GetSetting("UseTrueRakeback", settings, true).StrToBool();
            FirstDepositBonusUnlockWithTrb = GetSetting("FirstDepositBonusUnlockWithTrb", settings, true).StrToBool();
            FirstDepositBonusTrbPercentage = GetSetting("FirstDepositBonusTrbPercentage", settings, true).StrToDecimal();


            RegistrationUrl = GetSetting("RegistrationUrl", settings);
            SupportUrl = GetSetting("SupportUrl", settings, true);
            UrlResources = GetSetting("EmailTemplates", settings);

            PopupTitle = GetSetting("PopupTitle", settings);
            PopupBannerUrl = GetSetting("PopupBannerUrl", settings);
            PopupDescription = GetSetting("PopupDescription", settings);
            PopupIdTournament = GetSetting("PopupIdTournament", settings).StrToInt(0);
            // The setting is read as a tick count for the DateTime constructor and marked UTC; 0
            // ticks gives DateTime.MinValue, and a count above DateTime.MaxValue.Ticks throws.
            PopupExpiration = new DateTime(GetSetting("PopupExpiration", settings).StrToInt64(), DateTimeKind.Utc);

            TimeToPlayNormal = GetSetting("TimeToPlayNormal", settings).StrToInt(0);
            TimeToPlayFast = GetSetting("TimeToPlayFast", settings).StrToInt(0);
            TimeWaitWinnerOfPot = GetSetting("TimeWaitWinnerOfPot", settings, true).StrToInt(4);
            TimeWaitMoveChipsToPot = GetSetting("TimeWaitMoveChipsToPot", settings, true).StrToInt(1);

            BreakDuration = GetSetting("BreakDuration", settings, true).StrToInt(3);
            BreakMinute = GetSetting("BreakMinute", settings, true).StrToInt(3);
            AddOnBreakDuration = GetSetting("AddOnBreakDuration", settings, true).StrToInt(3);
            PlayerLeaveTableNoMoneyAfterSeconds = GetSetting("PlayerLeaveTableNoMoneyAfterSeconds", settings, true).StrToInt(3);

            EnableSpectroCoin = GetSetting("SpectroCoin", settings, true).StrToBool();

            EmailMustBeVerified = GetSetting("EmailMustBeVerified", settings).StrToBool();

            ChatDisabled = GetSetting("ChatDisabled", settings, true).StrToBool();
            ChatLobbyAdminOnly = GetSetting("ChatLobbyAdminOnly", settings, true).StrToBool();
            ChatTextDisabled = GetSetting("ChatTextDisabled", settings, true).StrToBool();
            ChatTextBubbleDisabled = GetSetting("ChatTextBubbleDisabled", settings, true).StrToBool();
            ChatEmoticonsDisabled = GetSetting("ChatEmoticonsDisabled", settings, true).StrToBool();
            ChatSitoutPlayerCanChat = GetSetting("ChatSitoutPlayerCanChat", settings, true).StrToBool();
            ChatObserverCanChat = GetSetting("ChatObserverCanChat", settings, true).StrToBool();
            ChatLobbyEnable = GetSetting("ChatLobbyEnable", settings, true).StrToBool();
            IsCasinoEnabled = GetSetting("IsCasinoEnabled", settings, true).StrToBool();
            SelfExclusion = GetSetting("SelfExclusion", settings, true).StrToBool();
            ShowPlayerTableSessionStats = GetSetting("ShowPlayerTableSessionStats", settings, true).StrToBool();
            HudEnabled = GetSetting("HudEnabled", settings, true).StrToBool();

            // EmoDelayPerPlayer is used to prevent people from spamming emoticons and annoy other people.
            EmoDelayPerPlayer = GetSetting("EmoDelayPerPlayer", settings).StrToInt(3) * 1000;

            // This and the other JSON-valued keys below are deserialized with Json.NET only when
            // present. A missing key leaves the property at its current value, and malformed JSON
            // throws out of Hydrate before the remaining assignments run.
            var featureStr = GetSetting("FeatureBanners", settings, true);
            if (featureStr != null)
            {
                FeatureBanners = JsonConvert.DeserializeObject<List<FeatureBannerExplainer>>(featureStr);
            }

            Club = GetSetting("Club", settings, true);
            ClubDescription = GetSetting("ClubDescription", settings, true);
            LobbyClubLogo = GetSetting("LobbyClubLogo", settings, true);
            TableClubLogo = GetSetting("TableClubLogo", settings, true);

            PlayerPasswordRegex = GetSetting("PlayerPasswordRegex", settings);
            PlayerPasswordRequirementsDescription = GetSetting("PlayerPasswordRequirementsDescription", settings);

            // Json.NET converts each JSON property name into a Currency dictionary key.
            var rakistr = GetSetting("RakebackLevelStructures", settings, true);
            if (rakistr != null)
                RakebackLevelStructures = JsonConvert.DeserializeObject<IDictionary<Currency, RakebackLevelStructure>>(rakistr);

            var rafEnabled = GetSetting("RAFEnabled", settings, true);
            if (rafEnabled != null)
                RAFEnabled = JsonConvert.DeserializeObject<List<EnabledForCurrency>>(rafEnabled);

            var fdbEnabled = GetSetting("FDBEnabled", settings, true);
            if (fdbEnabled != null)
                FDBEnabled = JsonConvert.DeserializeObject<List<EnabledForCurrency>>(fdbEnabled);

            var bsirDescStr = GetSetting("BountySpellDescriptionModel", settings, true);
            if (bsirDescStr != null)
            {
                BountySpellDescriptionModel = JsonConvert.DeserializeObject<IDictionary<BountySpellVariant, BountySpellDescriptionModel>>(bsirDescStr);
            }
        }

        private static string GetSetting(string key, IDictionary<string, string> settings, bool optional = false)
        {
            // TryGetValue leaves value null when the key is absent, so callers receive null rather
            // than an exception for a missing setting.
            var ignore = settings.TryGetValue(key, out string value);
            return value;
        }

        // Stored in data/settings.txt
        private static SettingsLocal Load()
        {
            // Any failure while opening or parsing the file, not only a missing file, is logged
            // and leaves settings null. A corrupt file therefore yields defaults, which the next
            // Save writes over it.
            SettingsLocal settings = null;
            var filename = GetFilename();
            try
            {
                if (File.Exists(filename))
                {
                    using (var fs = File.OpenRead(filename))
                    {
                        settings = (SettingsLocal)Serializer.ReadObject(fs);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Cannot find setting file " + filename, ex, false);
            }

            if (settings == null)
                settings = new SettingsLocal();

            // Both the loaded instance and the default instance become Formatting's chip currency
            // conversion source as soon as Current is first read.
            Formatting.ChipCurrencyConversionSetting = settings;

            return settings;
        }

        /// <summary>A server (UTC) time on the local clock; before the first ping, by the time zone alone.</summary>
        public DateTime TimeToLocal(DateTime serverTime)
        {
            // DateTime.MinValue passes through unchanged, so an unset time stays recognisable and
            // adding a negative offset to it cannot underflow.
            if (serverTime == DateTime.MinValue)
                return serverTime;
            // Adds ClockOffset when a ping has measured it, otherwise the local time zone's
            // current offset. For example, server 12:00 with ClockOffset 02:00:05 gives 14:00:05;
            // with no offset in a UTC+1 zone it gives 13:00. The result is marked Local whatever
            // kind came in.
            return DateTime.SpecifyKind(serverTime + (ClockOffset ?? DateTime.Now - DateTime.UtcNow), DateTimeKind.Local);
        }

        public void Save()
        {
            var filename = GetFilename();
            // The folder is created first, since File.Create fails when the directory is missing.
            // File.Create then truncates any existing file, so the whole file is rewritten with
            // this instance's DataMember values.
            Utility.CreateFolderIfNeeded(filename);

            using (FileStream fs = File.Create(filename))
            {
                Serializer.WriteObject(fs, this);
            }
        }

        private static string GetFilename()
        {
            // Plain string concatenation, so Util.FolderData must already end with a path
            // separator.
            return Util.FolderData + "settings.txt";
        }
    }
}
