/*
 * Compile-time constants and two read-only arrays giving the client's identity, server connection,
 * feature switches and table backgrounds.
 */
namespace CyneNor
{
    public class SettingsProgram
    {
        /// <summary>
        /// Const values are copied into every assembly that uses them, so changing one needs those
        /// assemblies rebuilt.
        /// </summary>
        public const string Name = "Thunder Poker";
        public const string ThemeAssemblyName = "ThemeThunder";
        public const int Port = 10123;
        public const string ServerIP = "game-server.example";

        /// <summary>
        /// Null means no referral value is set.
        /// </summary>
        public const string Referal = null;
        public const bool AlwaysDisplayReferalCode = false;
        public const long RingBuyInDefaultBb = 70;

        public const bool DisableAccountManagement = true;
        public const bool DisableCashier = true;
        
        public const bool DisableBuiltInAvatar = false;
        public const bool EnableAvatarCustom = false;
        
        
        /// <summary>
        /// Parallel to TableBackgroundsDescriptions: both arrays need the same order and twelve
        /// entries.
        /// </summary>
        public static readonly string[] TableBackgroundsFileName = { "GoldenOval", "GoldenRT", "MarbleOval", "MarbleRT", "StadiumOval", "StadiumRT", 
            "StoneOval", "StoneRT", "WesternOval", "WesternRT", "BlueRT", "WoodRT" };

        /// <summary>
        /// For example, index 0 pairs "Golden - Oval" with "GoldenOval".
        /// </summary>
        public static readonly string[] TableBackgroundsDescriptions = { "Golden - Oval", "Golden - Racetrack", "Marble - Oval", "Marble - Racetrack", "Stadium - Oval", "Stadium - Racetrack", 
            "Stone - Oval", "Stone - Racetrack", "Western - Oval", "Western - Racetrack", "Bluish - Racetrack", "Wooden - Racetrack" };
    }
}
