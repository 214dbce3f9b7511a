/*
 * Holds the client's fixed settings as constants and static fields that other code reads directly,
 * so nothing here is computed beyond one property and the initializers. Changing a const means
 * rebuilding the code that reads it.
 */
using System.Collections.Generic;
using CyneNorServer;

namespace CyneNor
{
    public class SettingsProgram
    {
        /// <summary>
        /// Both gateway sets start empty, so no gateway is enabled until code adds one at run time.
        /// Because the sets are static and mutable, every reader sees such additions, and
        /// duplicates are ignored.
        /// </summary>
        public static HashSet<GatewayName> DepositGateways = new HashSet<GatewayName>
        {
        };

        public static HashSet<GatewayName> WithdrawalGateways = new HashSet<GatewayName>
        {
        };

        public const string Name = "Larkspur";
        public const string ThemeAssemblyName = "Theme";
        
        private const string DemoServer = "testgame.gamehost.example";
        private const string LocalHostServer = "localhost";
        /// <summary>
        /// Always returns true, whatever ServerIP holds.
        /// </summary>
        public static bool IsDemoServer { get { return true; } }
        public const int Port = 14444;
        /// <summary>
        /// Choosing the local host instead means changing this const and rebuilding.
        /// </summary>
        public const string ServerIP = DemoServer; 

        public const string DemoUrl = "http://demo.gamehost.example/html/";
        public const string UrlLiveChat = "";
        public const string UrlTos = "";
        public const string Website = "http://larkspur.example";

        public const string PointsName = "lark";
        public const string Referal = "Larkspur";
        public const bool AlwaysDisplayReferalCode = false;
        public const bool ReferalCodeRequired = false;

        public const bool ChatAlwaysVisible = true;
        public const bool DefaultMuteWinningSound = true;
        public const bool DefaultMuteBiddingVoiceSound = false;
        
        /// <summary>
        /// Both defaults match entries in the file-name arrays below: "RedCarpet" is index 2 of
        /// TableBackgroundsFileName and "Golden" is index 7 of TableImagesFileName.
        /// </summary>
        public const string DefaultBackground = "RedCarpet";
        public const string DefaultTable = "Golden";
        public const bool IsRacetrackTableDefault = true;
        
        public const int DefaultCardTheme = 5;
        public const int DefaultCardBack = 2;
        public const bool AskConfirmationBeforeAllIn = false;
        public const bool RunItTwice = true;
        
        public const int DefaultAutoRebuyTrigger = 0;
        public const int DefaultAddChipsTo = 2;

        public const bool DisableAccountManagement = false;
        public const bool DisableCashier = true;

        public const bool DisableBuiltInAvatar = false;
        public const bool EnableAvatarCustom = false;

        /// <summary>
        /// Each file-name array pairs by index with its descriptions array, so both must keep the
        /// same length and order; index 2 gives file "RedCarpet", shown as "Red Carpet". readonly
        /// fixes the reference, not the elements.
        /// </summary>
        public readonly static string[] TableBackgroundsFileName = new string[]
        {
            "Black",
            "Midnight",
            "RedCarpet",
            "Rocky",
            "Saloon",
            "Wooden",
        };
        public readonly static string[] TableBackgroundsDescriptions = new string[]
        {
            "Black",
            "Midnight",
            "Red Carpet",
            "Rocky",
            "Saloon",
            "Wooden",
        };
        public readonly static string[] TableImagesFileName = new string[]
        {
            "ClassicBlack",
            "ClassicBlue",
            "ClassicGreen", 
            "ClassicRed",
            "Flame",
            "Galaxy",
            "Glory",
            "Golden",
            "Immortal",
            "Wild",
        };
        public readonly static string[] TableImagesDescriptions = new string[]
        {
            "Classic Black",
            "Classic Blue",
            "Classic Green",
            "Classic Red",
            "Flame",
            "Galaxy",
            "Glory",
            "Golden",
            "Immortal",
            "Wild",
        };
    }
}
