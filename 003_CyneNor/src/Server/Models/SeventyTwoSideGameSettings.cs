namespace CyneNor.Server.Models
{
    /// <summary>Seventy two sidegame settings</summary>
    public class SeventyTwoSideGameSettings
    {
        /// <summary>Is seventytwo enabled</summary>
        public bool SeventyTwoSideGameEnabled { get; set; }

        /// <summary>SeventyTwo is triggered if hands has a hand value below multiplier * Big blind</summary>
        public decimal BigBlindMultiplier { get; set; }

        /// <summary>If offsuit cards only (2 cards different suits)</summary>
        public bool OffsuitOnly { get; set; }

        /// <summary>If SeventyTwo bonus is excluded in the case that a SeventyTwo player won through show down.</summary>
        public bool ExcludeShowdownsWins { get; set; }

        /// <summary>Exclude SeventyTwo for winner prior flop.</summary>
        public bool ExcludePreFlopWins { get; set; }
    }
}
