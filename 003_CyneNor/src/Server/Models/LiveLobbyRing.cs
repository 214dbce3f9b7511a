/*
 * Lobby rows for cash tables. LiveLobbyRing carries one table's live counts and statistics, plus
 * removal and new-table flags. LiveLobbyRingSelected carries the waiting-list names and seated
 * players of one table. SeatPlayerNameChips is one seated player's rank, name, chips and id.
 */
using System.ComponentModel;

namespace CyneNor.Server.Models
{
    public class LiveLobbyRing
    {
        public int IdTable { get; set; } // identité de la table

        /// <summary>
        /// DefaultValue only records a default for tools and serializers that read it; it never
        /// assigns the property, whose CLR default is already 0.
        /// </summary>
        [DefaultValue(0)]
        public int NbPlayers { get; set; } // nombre de joueurs de la table

        [DefaultValue(0)]
        public long AveragePot { get; set; } // AveragePot (au flop) (les 200 dernières mains), Hover : montrer AveragePot la veille, les 50 dernières mains

        [DefaultValue(0)]
        public int PlayerFlop { get; set; } // Pourcent de joueurs (au flop) (les 200 dernières mains), montrer pourcent la veille, Hover : montrer pourcent la veille, les 50 dernières mains

        [DefaultValue(0)]
        public int HandPerHour { get; set; } // Estimation des mains jouées par heures, montrer Estimation de la veille, Hover : montrer MPH de la veille, les 50 dernières mains

        [DefaultValue(0)]
        public int WaitingList { get; set; } // nb de joieurs dans la salle d'attente

        [DefaultValue(false)]
        public bool Removed { get; set; }

        [DefaultValue(false)]
        public bool IsNewTable { get; set; }

        /// <summary>
        /// Summary has no default, so it stays null unless it is assigned.
        /// </summary>
        public TableSummary Summary { get; set; }
    }

    public class LiveLobbyRingSelected
    {
        [DefaultValue(0)]
        public int IdTable { get; set; } // identité de la table

        public System.Collections.Generic.List<string> WaitingListName { get; set; } // nb de joieurs dans la salle d'attente
        public System.Collections.ObjectModel.ObservableCollection<SeatPlayerNameChips> Players { get; set; }
    }

    public class SeatPlayerNameChips
    {
        public byte Rank { get; set; }
        public string Name { get; set; }
        public long Money { get; set; }
        public int PlayerId { get; set; }
    }
}
