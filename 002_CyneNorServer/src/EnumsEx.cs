using System;

namespace CyneNorServer
{
    public enum CustomMessageType
    {
        Generic = 0,            // can be used with client to send generic purpose custom data, information is specific betwen application "CUSTOM_GENERIC"

        ServerMsg = 1,
        MemberProfile = 3,

        TableSummaries = 4,
        TableSummary,
        SitNGoSummaries= 8,
        TournamentsSummaries=9,
        TournamentSummary=10,

        /// <summary>
        /// Gifts is 11 and the following members count up to FindPlayerResult at 25;
        /// MemberPreference is pinned to 26 so it does not depend on that count.
        /// </summary>
        Gifts,
        Settings,
        TransactionsHistory,
        TournamentInformation,
        HandReplayData,
        HandHistory,
        LiveLobbyRing,
        LiveLobbyRingSelected,
        LiveLobbyTournament,
        BlindInformation,
        Tickets,
        PlayerLevelStatus,
        HandStrengthResponse,
        AvatarUploadResponse,
        FindPlayerResult,

        MemberPreference=26,
        Warning,
        CurrenciesInfo
    }

    public interface ICustomMessage
    {
        CustomMessageType Type { get; }
    }

    /// <summary>
    /// Interface to gives access to currenceConverstion (for use in display debug)
    /// </summary>
    public interface IChipCurrencyConversion
    {
        /// <summary>
        /// When null, no override of the display currency is set.
        /// </summary>
        Currency? ChipCurrencyDisplayAs { get; set; }

        decimal ChipExchangeRateUsd { get; set; }

        decimal ChipExchangeRateEur { get; set; }
    }

    public static class SettingsTag
    {
        public const string Currencies = "Currencies";
        public const string PlayMoneyGiven = "PlayMoneyGiven";

        public const string PointExchangeRatePoints = "PointExchangeRatePoints";

        public const string PointExchangeRateValue = "PointExchangeRateValue";

        // This string param that contains HTML code and it's used in the home page
        public const string Banner1 = "Banner1";
        // This string param that contains HTML code and it's used in the home page
        public const string Banner2 = "Banner2";

        // This string contains 3 dash separated values = add chips, button label, link url
        public const string AddText = "AddText";
        public const string AddLink = "AddLink";
        public const string AddTextTournaments = "AddTextTournaments";

        // This string param that contains HTML code and it's used in welcome message popup
        public const string Welcome = "Welcome";

        public const string EmailTemplates = "EmailTemplates";

        // Information that will be shown in popup 
        public const string PopupTitle = "PopupTitle";
        public const string PopupBannerUrl = "PopupBannerUrl";
        public const string PopupDescription = "PopupDescription";
        public const string PopupIdTournament = "PopupIdTournament";
        public const string PopupExpiration = "PopupExpiration";


        public const string TimeToPlayFast = "TimeToPlayFast";
        public const string TimeToPlayNormal = "TimeToPlayNormal";

        public const string ExchangeRateUSD2TMN = "ExchangeRateUSD2TMN";
    }

    [Flags]
    public enum FormatingMode
    {
        None = 0,
        SkipDecimalIfZero = 0x01,
        DisplayZero = 0x04,
        Pad = 0x08,
        DoNotDisplayFraction = 0x010
    }
}
