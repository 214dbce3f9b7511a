/*
 * Holds a skin's client configuration as a flat set of public fields plus a few properties. It
 * covers feature switches for lobby tabs, tournaments, cashier, gifts, shop, chat and counters,
 * along with URLs, languages, contacts and some numeric settings. It has no logic, so unset values
 * keep the C# defaults of false, 0 and null, and any list may be null.
 */
using CyneNor.Server;
using System.Collections.Generic;

namespace CyneNor.Models
{
	public class SkinSettings
	{
		/// <summary>
		/// Only this flag and the three legal link strings are properties; everything else is a
		/// public field. WPF bindings can target properties but not fields.
		/// </summary>
		public bool shouldShowLegalUrlsInDrawer { get; set; }

		public bool accessLimitedTablesOnTop;

		public bool isEnableLogoutAfterInactivity;

		/// <summary>
		/// A plain int with no range check; nothing here ties it to isEnableLogoutAfterInactivity.
		/// </summary>
		public int logoutInactivityTimeMinutes;

		public bool shouldHideCurrencySymbol;

		public bool isClubEnabled;

		public bool showCurrencyIcon;

		public bool shouldShortenNumbers;

		public bool shouldShowVerifiedStatus;

		public bool isShopDialogEnabled;

		public bool showBuyTickets;

		public bool showBuyRingChips;

		public bool showBuyVirtualCurrency;

		public bool showBuyEmoticons;

		public bool showBuyChatBubbles;

		public int emoticonImage;

		/// <summary>
		/// Each entry pairs a display label with a URL; the list may be null.
		/// </summary>
		public List<EmoticonRedirectButton> emoticonRedirectionButtons;

		public string defaultLanguage;

		public bool isVersionBeta;

		public bool shouldShowForgotPassword;

		public bool shouldShowSignUp;

		public string webSignUpUrl;

		public bool useBiometrics;

		public bool shouldShowChangePassword;

		public bool showLauncherLogo;

		/// <summary>
		/// Each Language entry carries its own visible flag, so hidden languages stay in the list.
		/// </summary>
		public List<Language> languages;

		public bool shouldHoldemCardsBeNextToEachOther;

		public bool enableBidKeyboard;

		public bool isBigChipTableEnabled;

		public bool showPotWithRakeAmount;

		public bool showTableInfo;

		public bool shouldShowEveryHandStrength;

		/// <summary>
		/// A plain int with no unit or range check in this class.
		/// </summary>
		public int lobbyTablesRefreshRate;

		public bool cardSortingEnabled;

		public int cardSortType;

		public bool showLobbyTabTitlePortrait;

		public bool showLobbyTabTitleLandscape;

		public bool isTileLobbyEnabled;

		public bool shouldHaveRing;

		public bool playNow;

		public bool shouldHaveSitNGo;

		public bool shouldHaveSpinNGo;

		public bool shouldHaveTournament;

		public bool showTournamentTabTitlePortrait;

		public bool showTournamentTabTitleLandscape;

		public bool shouldHaveTournamentInfoTab;

		public bool shouldHavePlayersAndPrizesTab;

		public bool shouldHaveTournamentTablesTab;

		public bool shouldHaveTournamentStructureTab;

		public bool showCashierTabTitlePortrait;

		public bool showCashierTabTitleLandscape;

		public bool shouldOpenWithdrawalURL;

		public bool shouldHaveDeposit;

		public bool shouldHaveWithdraw;

		public bool shouldHaveTransfer;

		public bool shouldHaveHistory;

		public bool shouldHaveVerify;

		public bool showGiftsTabTitlePortrait;

		public bool showGiftsTabTitleLandscape;

		public bool shouldHaveGiftsRakeBackTab;

		public bool shouldHaveGiftsBonusesTab;

		public bool shouldHaveGiftsTicketsTab;

		public bool shouldHaveGiftsReferBonusTab;

		public int avatarCount;

		public bool useLocalAvatarUpload;

		public bool useServerAvatar;

		public bool showChangeSkin;

		public bool showAbout;

		public bool enableTableCount;

		public bool enableRingCount;

		public bool enableTournamentCount;

		public bool enableIdlePlayersCount;

		public bool enableOnlinePlayersCount;

		public bool rakebackEnabled;

		public bool showLeaderboard;

		public bool showLoyaltyPoints;

		public string leaderboardLink;

		public bool showCashier;

		public bool chatEmoticonsDisabled;

		public bool chatTextBubbleDisabled;

		public string privacyPolicyUrl { get; set; }

		public string responsibleGamingUrl { get; set; }

		public string termsAndConditionsLink { get; set; }

		public bool showPrivacyFilter;

		public bool showContactUs;

		public List<Contact> contacts;

		public bool showTermsAndConditions;

		/// <summary>
		/// Uses RakebackLevelStructure from the CyneNor.Server namespace imported above.
		/// </summary>
		public List<RakebackLevelStructure> rackebackLevelStructures;

		/// <summary>
		/// Pairs a button's display text with its target URL.
		/// </summary>
		public class EmoticonRedirectButton
		{
			public string displayValue;

			public string url;
		}

		public class Language
		{
			public string languageId;

			public string languageName;

			public bool visible;
		}

		/// <summary>
		/// One contact entry with an id, name, URL and image, all stored as given.
		/// </summary>
		public class Contact
		{
			public int contactId;

			public string contactName;

			public string contactUrl;

			public string contactImage;
		}
	}
}
