/*
 * Holds the bet-size presets offered after the flop and before the flop.
 */
namespace CyneNor.Models
{
    public enum PostFlopOption
    {
        Disabled = 0,
        AllIn = 1,
        /// <summary>
        /// Pot is -1 and Disabled is 0, so neither collides with the positive preset numbers.
        /// </summary>
        Pot = -1,
        Pot14 = 2,
        Pot13 = 3,
        Pot12 = 4,
        Pot23 = 5,
        Pot34 = 6,
        CustomPercent = 100
    }

    public enum PreFlopOption
    {
        Disabled = 0,
        AllIn = 1,
        /// <summary>
        /// As with post-flop options, Pot takes -1 to stay clear of the positive presets.
        /// </summary>
        Pot = -1,
        BB2 = 2,
        BB3 = 3,
        BB4 = 4,
        BB5 = 5,
        BB10 = 10
    }
}
