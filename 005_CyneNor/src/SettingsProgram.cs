/*
 * Holds the client's fixed configuration as constants and static fields on one class, with no
 * methods. Public const values are copied into the code that uses them when that code is compiled,
 * so changing one means rebuilding the code that reads it. The static fields are GameLanguage, the
 * gateway sets and the image arrays. They are single shared instances for the whole process. The
 * default background and table names point into the matching file-name arrays further down.
 */
using System.Collections.Generic;
using CyneNorServer;

namespace CyneNor
{
    public class SettingsProgram
    {
        // ↓ 应用配置项开始
        // 基本配置
        public const string Name = "WellaLix";
        public const string ThemeAssemblyName = "Theme";

        // 服务器配置
        const string DemoServer = "testgame.telvaro.example"; //игровой сервер
        /// <summary>
        /// LocalHostServer is the other host string defined here; ServerIP is the constant that
        /// actually selects a host.
        /// </summary>
        const string LocalHostServer = "localhost";
        public const int Port = 14444;
        /// <summary>
        /// As a const, ServerIP takes DemoServer's value when compiled, so repointing the client
        /// means editing this line and rebuilding.
        /// </summary>
        public const string ServerIP = DemoServer;
        /// <summary>
        /// The getter returns true on every read and does not look at ServerIP.
        /// </summary>
        public static bool IsDemoServer => true;

        /// <summary>
        /// Адрес демо-режима
        /// </summary>
        public const string DemoUrl = "http://demo.telvaro.example/html/";

        // 国际化配置
        public static string GameLanguage = "en";

        //live support
        public const string UrlLiveChat = "";

        //urls
        public const string UrlTos = "";

        public const string Website = "http://wellalix.example";

        // 货币系统
        public const string PointsName = "thun";

        // 推荐码系统
        public const string Referal = "WellaLix";
        /// <summary>
        /// Both referral switches are off, so the referral code is neither always shown nor
        /// required.
        /// </summary>
        public const bool AlwaysDisplayReferalCode = false;
        public const bool ReferalCodeRequired = false;

        // 游戏功能
        public const bool ChatAlwaysVisible = true;
        public const bool AutoMuckDefault = true;
        public const bool HideFoldedCardsDefault = true;
        public const bool MuteApplauseSoundDefault = true;
        public const bool MuteWinningSoundDefault = true;
        public const bool MuteBiddingVoiceSoundDefault = false;
        public const bool ShowWinningAnimation = true;
        /// <summary>
        /// This has to match an entry in TableBackgroundsFileName, such as "RedCarpet", not the
        /// spaced description "Red Carpet". Each file-name array is paired by index with its
        /// descriptions array, so both must keep the same length and order.
        /// </summary>
        public const string DefaultBackground = "RedCarpet";
        /// <summary>
        /// "Golden" is the eighth entry (index 7) of TableImagesFileName.
        /// </summary>
        public const string DefaultTable = "Golden";
        public const bool IsRacetrackTableDefault = true;
        public const int DefaultCardTheme = 5;
        public const int DefaultCardBack = 2;
        public const bool AskConfirmationBeforeAllIn = false;
        public const bool AskConfirmationBeforeTableClosing = false;
        public const bool AskConfirmationBeforeAppClosing = false;

        public const bool RunItTwice = true;

        // 筹码补充配置
        public const int DefaultAutoRebuyTrigger = 0;

        public const int DefaultAddChipsTo = 2;

        // 网关配置
        public static HashSet<GatewayName> DepositGateways = new();
        /// <summary>
        /// Both gateway sets start empty and stay mutable, so any code can fill them; as HashSets,
        /// adding the same gateway twice keeps one entry.
        /// </summary>
        public static HashSet<GatewayName> WithdrawalGateways = new();

        // 资源配置
        /// <summary>
        /// Список доступных арен 
        /// </summary>
        public static readonly string[] TableBackgroundsFileName =
        {
            "Black",
            "Midnight",
            "RedCarpet",
            "Rocky",
            "Saloon",
            "Wooden"
        };

        /// <summary>
        /// Список названий доступных арен 
        /// </summary>
        public static readonly string[] TableBackgroundsDescriptions =
        {
            "Black",
            "Midnight",
            "Red Carpet",
            "Rocky",
            "Saloon",
            "Wooden"
        };

        /// <summary>
        /// Список доступных столов 
        /// </summary>
        public static readonly string[] TableImagesFileName =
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
            "Wild"
        };

        /// <summary>
        /// Список названий доступных столов 
        /// </summary>
        public static readonly string[] TableImagesDescriptions =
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
            "Wild"
        };

        // 账户管理配置
        public const bool DisableAccountManagement = true;

        /// <summary>
        /// The account management and cashier switches are both set to disable those features,
        /// while the built-in avatar stays enabled.
        /// </summary>
        public const bool DisableCashier = true;
        public const bool DisableBuiltInAvatar = false;
        public const bool EnableAvatarCustom = false;

        public const bool DisplayPotWithRakeIncluded = true;

        // UI显示模式
        public const int ChipMode = 2;
        // ↑ 应用配置项结束
    }
}
