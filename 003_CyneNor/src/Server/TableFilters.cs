/*
 * Holds a lobby table-filter selection split by game type. Ring, spin-and-go, sit-and-go, play-now
 * and tournament tables each get their own object, with the same three variant lists for Hold'em,
 * Omaha and other games. One currency covers them all. The classes are plain property bags with no
 * logic.
 */
using CyneNorServer;
using System.Collections.Generic;

namespace CyneNor.Server
{
    public class TableFilters
    {
        /// <summary>
        /// None of the filter objects or lists has an initializer, so each stays null until it is
        /// set, and readers must allow for null.
        /// </summary>
        public RingFilters RingFilters { get; set; }
        public SpinNGoFilters SpinNGoFilters { get; set; }
        public SitNGoFilters SitNGoFilters { get; set; }
        public PlayNowFilters PlayNowFilters { get; set; }
        public TournamentFilters TournamentFilters { get; set; }
        public Currency Currency { get; set; }
    }

    public class RingFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }
        public List<GameVariant> OmahaFilter { get; set; }
        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class SpinNGoFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }
        public List<GameVariant> OmahaFilter { get; set; }
        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class SitNGoFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }
        public List<GameVariant> OmahaFilter { get; set; }
        public List<GameVariant> OtherGameFilter { get; set; }
    }
    
    public class PlayNowFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }
        public List<GameVariant> OmahaFilter { get; set; }
        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class TournamentFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }
        public List<GameVariant> OmahaFilter { get; set; }
        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class GameVariant
    {
        public string Variant { get; set; }
    }
}
