/*
 * Live lobby update for one tournament: status, player counts, current and next blind and ante,
 * the next variant rotation, level numbers, and a set of countdowns for start, registration,
 * blinds, breaks, end and rebuy. The Summary reference carries the tournament description beside
 * these changing values.
 */
using System.ComponentModel;
using CyneNor.Server.Models;

namespace CyneNor.Server.Models
{
    public class LiveLobbyTournament
    {
        public int IdTournament { get; set; }
        public TournamentStatus Status { get; set; }
        public TournamentStatus2 Status2 { get; set; }
        public int NbPlayersRegistered { get; set; }
        public int NbPlayersActive { get; set; }
        public long Blind { get; set; }//200/400
        public long Ante { get; set; }//0/0
        public long NextBlind { get; set; }
        public long NextAnte { get; set; }
        public int NextRotationIn { get; set; } // Ensuite : Holdem  dans 14 mn
        public VariantType2 NextVariant { get; set; }
        public int LevelNumber { get; set; }// Level :
        public int FallGuysCurrentLevel { get; set; }   // Level FallGuys : 1
        public int FallGuysTotalLevels { get; set; }    // Level FallGuys : 1
        public int FallGuysNextLevelStartsWith { get; set; } // level to which player will go if he survives
        public int StartIn { get; set; } //démarre dans
        public int RegistrationsStartIn { get; set; }  // inscriptions à partir de
        public int RegistrationEndIn { get; set; } //clôture des inscriptions
        public int BlindIncreaseIn { get; set; }
        public int BreakIn { get; set; }
        public int BreakEndIn { get; set; }
        public int EndedSince { get; set; }
        public int ReBuyEndIn { get; set; } // si != -1 => level auquel on peut acheter du réachat
        /// <summary>
        /// Only IsNewTournament carries a DefaultValue marker; the attribute is metadata and does
        /// not set the value.
        /// </summary>
        [DefaultValue(false)]
        public bool IsNewTournament { get; set; }

        /// <summary>
        /// Null unless assigned.
        /// </summary>
        public TournamentSummary Summary { get; set; }
    }
}
