using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNorServer.Models
{
    /// <summary> SkinsInfo response </summary>
    [DataContract]
    public class SkinsInfo
    {
        /// <summary> Get or set <see cref="Models.SkinSettings"/> </summary>
        [DataMember(Order = 1)]
        public SkinSettings SkinSettings { get; set; }
    }

    /// <summary> SkinSettings response </summary>
    public class SkinSettings
    {
        /// <summary> According to parameter shows 'Limited access.' </summary>
        public bool accessLimitedTablesOnTop { get; set; }
        /// <summary> According to parameter shop Dialog is enabled </summary>
        public bool isShopDialogEnabled { get; set; }
        /// <summary> According to parameter logout logic is triggered after period of inactivity </summary>
        public bool isEnableLogoutAfterInactivity { get; set; }
        /// <summary> Logout after period of inactivity measured in minutes </summary>
        public int logoutInactivityTimeMinutes { get; set; }
        /// <summary> According to parameter hides currency symbol </summary>
        public bool shouldHideCurrencySymbol { get; set; }
        /// <summary> According to parameter Club activities are enabled</summary>
        public bool isClubEnabled { get; set; }
        /// <summary>
        /// According to parameter CurrencyIcon is shown next to the chips /
        /// CurrencyIcon is not shown next to the chips
        /// </summary>
        public bool showCurrencyIcon { get; set; }
        /// <summary>
        /// According to parameter  big numbers is formated in human readable format  /
        /// big numbers are shown in full formated
        /// </summary>
        public bool shouldShortenNumbers { get; set; }
        /// <summary>
        /// According to parameter verified status for players is shown in lobby, players wallet and
        /// in cashier / verified status is not shown
        /// </summary>
        public bool shouldShowVerifiedStatus { get; set; }
        /// <summary> Set default language that will be used if there is no language cookie otherwise use languageCookie</summary>
        public string defaultLanguage { get; set; }
        /// <summary> According to parameter show beta version</summary>
        public bool isVersionBeta { get; set; }
        /// <summary> According to parameter show terms and conditions link </summary>
        public bool showTermsAndConditions { get; set; }
        /// <summary> Link to terms and conditions</summary>
        public string termsAndConditionsLink { get; set; }
        /// <summary> According to parameter  show forgot password button </summary>
        public bool shouldShowForgotPassword { get; set; }
        /// <summary> According to parameter  show Sign Up button </summary>
        public bool shouldShowSignUp { get; set; }
        /// <summary> Url of registration process under the 'New to club?' in Login form </summary>
        public string webSignUpUrl { get; set; }
        /// <summary> According to parameter show fingerprint reader button</summary>
        public bool useBiometrics { get; set; }
        /// <summary> According to parameter  Hole cards are next to each other/ hole cards left and right from center</summary>
        public bool shouldHoldemCardsBeNextToEachOther { get; set; }
        /// <summary> According to parameter  show alternative input for keyboard </summary>
        public bool enableBidKeyboard { get; set; }
        /// <summary> According to parameter  hide or show BigChipTable </summary>
        public bool isBigChipTableEnabled { get; set; }
        /// <summary> According to parameter Show pot rake/ show only pot amount </summary>
        public bool showPotWithRakeAmount { get; set; }
        /// <summary> According to parameter show information about table (blinds, currency, rake, limits)</summary>
        public bool showTableInfo { get; set; }
        /// <summary> According to parameter should show every hand strength to dealer, show only winner hand strength</summary>
        public bool shouldShowEveryHandStrength { get; set; }
        /// <summary> Set in milliseconds how often lobby shold be refreshed</summary>
        public int lobbyTablesRefreshRate { get; set; }
        /// <summary> According to parameter  lobby tab name is shown in portrait mode</summary>
        public bool showLobbyTabTitlePortrait { get; set; }
        /// <summary> According to parameter  lobby tab name is shown in landscape mode</summary>
        public bool showLobbyTabTitleLandscape { get; set; }
        /// <summary> According to parameter  show ring tables</summary>
        public bool shouldHaveRing { get; set; }
        /// <summary> According to parameter  show sit & go tables</summary>
        public bool shouldHaveSitNGo { get; set; }
        /// <summary> According to parameter  show spin & go tables</summary>
        public bool shouldHaveSpinNGo { get; set; }
        /// <summary> According to parameter  show multi table tournaments</summary>
        public bool shouldHaveTournament { get; set; }
        /// <summary> According to parameter  tournament tab name is shown in portrait mode</summary>
        public bool showTournamentTabTitlePortrait { get; set; }
        /// <summary> According to parameter  tournament tab name is shown in landscape mode</summary>
        public bool showTournamentTabTitleLandscape { get; set; }
        /// <summary> According to parameter  show tournament info </summary>
        public bool shouldHaveTournamentInfoTab { get; set; }
        /// <summary> According to parameter  show tournament players and prizes</summary>
        public bool shouldHavePlayersAndPrizesTab { get; set; }
        /// <summary> According to parameter  show tournament tables</summary>
        public bool shouldHaveTournamentTablesTab { get; set; }
        /// <summary> According to parameter  show tournament structure</summary>
        public bool shouldHaveTournamentStructureTab { get; set; }
        /// <summary> According to parameter  cashier tab name is shown in portrait mode</summary>
        public bool showCashierTabTitlePortrait { get; set; }
        /// <summary> According to parameter  cashier tab name is shown in landscape mode</summary>
        public bool showCashierTabTitleLandscape { get; set; }
        /// <summary>
        /// According to parameter withdraw urls are opened in new browser window rather then in webview when
        /// gateway is a url/ withdraw urls are opened in webview
        /// </summary>
        public bool shouldOpenWithdrawalURL { get; set; }
        /// <summary> According to parameter  show deposit options</summary>
        public bool shouldHaveDeposit { get; set; }
        /// <summary> According to parameter  show withdraw options</summary>
        public bool shouldHaveWithdraw { get; set; }
        /// <summary> According to parameter  show transfer options</summary>
        public bool shouldHaveTransfer { get; set; }
        /// <summary> According to parameter  show history options</summary>
        public bool shouldHaveHistory { get; set; }
        /// <summary> According to parameter  show  verify options </summary>
        public bool shouldHaveVerify { get; set; }
        /// <summary> According to parameter  gifts tab name is shown in portrait mode</summary>
        public bool showGiftsTabTitlePortrait { get; set; }
        /// <summary> According to parameter  gifts tab name is shown in landscape mode</summary>
        public bool showGiftsTabTitleLandscape { get; set; }
        /// <summary> According to parameter  show rake back items</summary>
        public bool shouldHaveGiftsRakeBackTab { get; set; }
        /// <summary> According to parameter  show bonus items</summary>
        public bool shouldHaveGiftsBonusesTab { get; set; }
        /// <summary> According to parameter  show tickets items</summary>
        public bool shouldHaveGiftsTicketsTab { get; set; }
        /// <summary> set number of player avatars that the client will have default</summary>
        public int avatarCount { get; set; }
        /// <summary> According to parameter  player can upload avatar on hard drive</summary>
        public bool useLocalAvatarUpload { get; set; }
        /// <summary> According to parameter try to download avatar from server first</summary>
        public bool useServerAvatar { get; set; }
        /// <summary> According to parameter  show skin changer </summary>
        public bool showChangeSkin { get; set; }
        /// <summary> According to parameter  show about dialog </summary>
        public bool showAbout { get; set; }
        /// <summary> According to parameter  show table count information</summary>
        public bool enableTableCount { get; set; }
        /// <summary> According to parameter  show ring count information</summary>
        public bool enableRingCount { get; set; }
        /// <summary> According to parameter  show tournament count information </summary>
        public bool enableTournamentCount { get; set; }
        /// <summary> Enable idle players count</summary>
        public bool enableIdlePlayersCount { get; set; }
        /// <summary> Enable onlin players count</summary>
        public bool enableOnlinePlayersCount { get; set; }
        /// <summary> According to parameter Rakeback is enabled in skin </summary>
        public bool rakebackEnabled { get; set; }
        /// <summary> According to parameter show link to leaderboard </summary>
        public bool showLeaderboard { get; set; }
        /// <summary> Link that points to leaderboard</summary>
        public string leaderboardLink { get; set; }
        /// <summary> Disable buying emoticons for skint</summary>
        public bool chatEmoticonsDisabled { get; set; }
        /// <summary> Disable text bubble displayed for icon </summary>
        public bool chatTextBubbleDisabled { get; set; }
        /// <summary> Show privacy filter button Login screen </summary>
        public bool showPrivacyFilter { get; set; }
        /// <summary> Show contact us button Login screen </summary>
        public bool showContactUs { get; set; }
        /// <summary> Point to actual Contact us links</summary>
        public List<Contact> contacts { get; set; }
    }

    /// <summary> List of contacts </summary>
    public class Contact
    {
        /// <summary> Contact Id </summary>
        public int contactId { get; set; }
        /// <summary> Name of contact </summary>
        public string contactName { get; set; }
        /// <summary> Url </summary>
        public string contactUrl { get; set; }
        /// <summary> Image </summary>
        public string contactImage { get; set; }
    }
}
