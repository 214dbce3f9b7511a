/*
 * A plain property bag: a theme id and name, eleven int properties named as percentages, and a
 * total hand count. It has no logic or validation, so values are stored exactly as given;
 * PlayerHudStatistic derives from it to add a player id.
 */
namespace CyneNor.Models
{
    public class HudStatistic 
    {
        public int HudThemeId { get; set; }
        public string HudThemeName { get; set; }
        public int VpipPercentage { get; set; }
        public int PrfPercentage { get; set; }
        public int ThreeBetPercentage { get; set; }
        public int FoldThreeBetPercentage { get; set; }
        public int FourBetPercentage { get; set; }
        public int StealPercentage { get; set; }
        public int CheckRaisePercentage { get; set; }
        public int CBetPercentage { get; set; }
        public int FoldToCBetPercentage { get; set; }
        public int WsdPercentage { get; set; }
        public int WtsdPercentage { get; set; }
        public int TotalHands { get; set; }
    }
}
