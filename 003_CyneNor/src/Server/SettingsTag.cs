/*
 * Gathers the text keys for named settings as string constants, so code refers to each key by one
 * shared name instead of repeating the literal.
 */
namespace CyneNor.Server
{
	/// <summary>
	/// Because the members are const, each value is copied into the code that uses it when that
	/// code is built; changing a value needs those users rebuilt, and changing the text changes the
	/// key looked up.
	/// </summary>
	public static class SettingsTag
	{
		public const string Currencies = "Currencies";
		public const string PlayMoneyGiven = "PlayMoneyGiven";
		public const string PointExchangeRatePoints = "PointExchangeRatePoints";
		public const string PointExchangeRateValue = "PointExchangeRateValue";
		public const string Banner1 = "Banner1";
		public const string Banner2= "Banner2";
		public const string AddText = "AddText";
		public const string AddLink = "AddLink";
		public const string AddTextTournaments = "AddTextTournaments";
		public const string Welcome = "Welcome";
        public const string EmailTemplates = "EmailTemplates";

        public const string PopupTitle = "PopupTitle";
        public const string PopupBannerUrl = "PopupBannerUrl";
        public const string PopupDescription = "PopupDescription";
        public const string PopupIdTournament = "PopupIdTournament";
        public const string PopupExpiration = "PopupExpiration";
		public const string TimeToPlayFast = "TimeToPlayFast";
		public const string TimeToPlayNormal = "TimeToPlayNormal";
		public const string EmoDelayPerPlayer = "EmoDelayPerPlayer";
	}
}
