namespace CyneNor.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds separate, settable game-variant filter lists for holdem, omaha and other games.
    /// </summary>
    public interface IGameFilters
    {
        List<GameVariant> HoldemFilter { get; set; }

        List<GameVariant> OmahaFilter { get; set; }

        List<GameVariant> OtherGameFilter { get; set; }
    }
}
