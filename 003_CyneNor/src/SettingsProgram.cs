/*
 * Holds the client's site-wide configuration as static fields: server address and port, branding
 * strings, theme and table image lists, and default values for player and table options. Every
 * field except ThemeAssemblyName can be reassigned, without any locking. IsDemoServer is
 * recomputed from ServerIP on each read.
 */
using CyneNor;
using CyneNor.Server;
using System.Windows;


namespace CyneNor
{
    public static class SettingsProgram
    {
        #region site variables

        /// <summary>
        /// Private and only compared by IsDemoServer. ServerIP starts with this value, so an
        /// unchanged configuration counts as demo.
        /// </summary>
        private static string DemoServer = "testgame.cardroom.example";
        private static string LocalHostServer = "localhost";
        /// <summary>
        /// Read together with ServerIP by LoginConnectionFlow.EnsureServerConnectionAsync when
        /// connecting.
        /// </summary>
        public static int Port = 14445;
        public static string ServerIP = DemoServer;

        public static string Name = "WellaLix";
        public static string SkinId = "WellaLix";

        public static string DemoUrl = "http://demo.telvaro.example/html/";
        public static string WebSite = "http://wellalix.example";
        /// <summary>
        /// These three have no initializer and stay null unless assigned.
        /// </summary>
        public static string WebSiteRake;
        public static string WebSiteTermsAndCondition;
        public static string Email;

        public static string PointsName = "thun";

        public static string GameLanguage = "en";

        //assembly resource that has all images to 
        //display the different chip amounts
        public static string ChipsAssemblyName = "SharedTheme";

        public static string Referral = "TelvaRo";

        /// <summary>
        /// Parallel to the next array: entry i here pairs with entry i there, e.g. index 2 is
        /// "RedCarpet" and "Red Carpet". Both hold six entries and must stay in the same order.
        /// </summary>
        public static string[] TableBackgroundsFileName = { "Black", "Midnight", "RedCarpet", "Rocky", "Saloon", "Wooden" };
        public static string[] TableBackgroundsDescriptions = { "Black", "Midnight", "Red Carpet", "Rocky", "Saloon", "Wooden" };

        /// <summary>
        /// Same pairing as the background arrays, with ten entries each.
        /// </summary>
        public static string[] TableImagesFileName = { "ClassicBlack", "ClassicBlue", "ClassicGreen", "ClassicRed", "Flame", "Galaxy", "Glory", "Golden", "Immortal", "Wild" };
        public static string[] TableImagesDescriptions = { "Classic Black", "Classic Blue", "Classic Green", "Classic Red", "Flame", "Galaxy", "Glory", "Golden", "Immortal", "Wild" };

        /// <summary>
        /// Matches an entry in TableBackgroundsFileName, just as DefaultTable matches one in
        /// TableImagesFileName.
        /// </summary>
        public static string DefaultBackground = "RedCarpet";
        public static string DefaultTable = "Golden";

        /// <summary>
        /// Both gateway sets start empty, and as HashSets they ignore duplicate names.
        /// </summary>
        public static System.Collections.Generic.HashSet<string> DepositGateways = new System.Collections.Generic.HashSet<string>();

        public static System.Collections.Generic.HashSet<string> WithdrawalGateways = new System.Collections.Generic.HashSet<string>();
        #endregion

        #region Global Options, for all players
        /// <summary>
        /// A const is copied into every assembly that references it at compile time, so changing it
        /// means rebuilding those assemblies too.
        /// </summary>
        public const string ThemeAssemblyName = "Theme";
        public static string TableBgImageFormat = "jpg";


        public static bool CanChangeTableShape = true;
        public static bool CanChangeTableBackground = true;

        /// <summary>
        /// Compared by string value, so any ServerIP other than these two names is treated as a
        /// live server.
        /// </summary>
        public static bool IsDemoServer => ServerIP == DemoServer ||
                ServerIP == LocalHostServer;

        public static bool IsRacetrackTableDefault = true;
        public static bool ShowLogoOnTable = true;

        public static bool CanChangeCardTheme = true;
        public static bool CanChangeCardBack = true;
        public static int DefaultCardTheme = 1;
        public static int DefaultCardBack = 1;

        public static bool AlwaysDisplayReferalCode = false;
        public static bool ReferalCodeRequired = false;
        public static bool ChatAlwaysVisible = false;

        public static bool AutoMuckDefault = true;
        public static bool DisableBiddingHotkeys = true;
        public static bool HideFoldedCardsDefault = true;

        public static bool MuteAllSounds = false;
        public static bool MuteApplauseSoundDefault = false;
        public static bool MuteWinningSoundDefault = false;
        public static bool MuteBiddingVoiceSoundDefault = true;
        public static bool ShowWinningAnimation = true;
        public static bool ShowWinningLabel = true;
        public static bool AnimatedAmount = true;

        public static bool AskConfirmationBeforeAllIn = false;
        public static bool AskConfirmationBeforeTableClosing = true;
        public static bool AskConfirmationBeforeAppClosing = true;

        public static bool RunItTwice = true;

        //Plaza options
        public static int DefaultAutoRebuyTrigger = 0;
        public static int DefaultAddChipsTo = 2;
        public static bool IsAddChipsTextContent = false;
        public static bool IsGoToLobbyTextContent = false;
        public static bool AlwaysShowEmptySeats = false;
        public static bool AlwaysShowSitOutNextHand = true;
        public static bool StartLobbyMaximized = false;

        public static bool DisableAccountManagement = false;
        public static bool DisableCashier = false;

        public static bool DisableBuiltInAvatar = true;
        public static bool EnableAvatarCustom = true;
        public static bool ShowDefaultAvatar = true;
        public static bool ShowHandStrenght = true;
        public static bool DisplayPotWithRakeIncluded = false;
        public static int ChipMode = 2;
        public static int YourTurnCardsDisplayMode = 2;
        public static bool IsTip2StripAvailable = true;
        public static bool IsAnimatedDealerAvailable = false;

        public static bool PasswordProtectedTransferP2P = false;
        public static bool DisableCancelWithdrawalAction = false;

        //what table show on table
        //Depends on currency of table
        public static Currency FiatCurrency = Currency.PlayMoney; // Only PlayMoney, USD or CAD

        //if chip is displayed as Chips1, shows as fiatCurrency
        //if chip is displayed as Chips2, shows as this variable's value
        public static Currency ChipCurrencyDisplayAs = Currency.USD;
        public static bool UseColofulBidding = false;
        public static bool Is6hSeating = true;
        public static bool isVisibleCallAny = true;
        public static bool MoveTableWindowOnlyOnTitlebar = true;
        public static bool BotProtection = false;
        public static bool EnableCustomThemes = false;
        public static string CurrencySpacer = "";
        public static bool SameBackgroundForRTAndOval = false;
        public static bool OnlyPreviousHandButtonOnTable = false;
        public static bool AlwaysShowStandPat = true;
        public static bool ShowImagesOnTournamentLobby = true;
        public static bool IsBlinkingImBackButton = false;


        #endregion
    }
}
