/*
 * Groups per-player HUD statistics under one table id; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace CyneNor.Models
{
    public class TableHudStatistic
    {
        public int TableId { get; set; }
        public List<PlayerHudStatistic> HudStatsPerPlayers { get; set; } = new List<PlayerHudStatistic>();
    }
}
