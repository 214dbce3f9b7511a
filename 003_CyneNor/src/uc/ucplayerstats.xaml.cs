/*
 * Shows a live, editable table of per-player results for one game table. Init copies the incoming
 * PlayStatistic records into PlayerStatistic rows. It builds a new ObservableCollection on the
 * first call and updates rows in place on later calls. The control is its own DataContext, and the
 * XAML binds to Statistics. Each row raises PropertyChanged per field, so a changed value
 * refreshes only its own cell and the list is not rebuilt.
 */
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    public partial class ucPlayerStats : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until the first Init; Init uses that null to choose between building the list
        /// and merging into it.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PlayerStatistic> _statistics;

        public ucPlayerStats()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties, such as
            // Statistics.
            DataContext = this;
        }

        public System.Collections.ObjectModel.ObservableCollection<PlayerStatistic> Statistics
        {
            get => _statistics;
            set
            {
                // This is a reference comparison, so assigning the same collection instance raises
                // no notification.
                if (_statistics == value) return;
                _statistics = value;
                OnPropertyChanged(nameof(Statistics));
            }
        }

        /// <summary>
        /// The currency is pushed into the MoneyConverter resource before any row changes, so cells
        /// that refresh as a result are formatted in that currency. A null playerStatisticsForTable
        /// throws in both branches.
        /// </summary>
        public void Init(Currency currency, int myPlayerId, List<PlayStatistic> playerStatisticsForTable)
        {
            (Resources["MoneyConverter"] as MoneyConverter).Currency = currency;

            if (Statistics == null)
            {
                // On the first call, every record becomes a row, in list order, including any
                // duplicate player names.
                Statistics = new System.Collections.ObjectModel.ObservableCollection<PlayerStatistic>(
                    playerStatisticsForTable.Select(stat => new PlayerStatistic
                    {
                        Player = stat.Player,
                        HandsPlayed = stat.NbHandsPlayed,
                        Gain = stat.Gain,
                        AverageGain = stat.AverageGain
                    })
                );
            }
            else
            {
                // On later calls, rows are matched by the Player string. Rows whose player is
                // missing from the new list are kept with their old values, and nothing is
                // removed.
                foreach (var stat in playerStatisticsForTable)
                {
                    // Only the first row with an equal name is updated. For example, two rows for
                    // one name would leave the second unchanged.
                    var p = Statistics.FirstOrDefault(item => item.Player == stat.Player);
                    if (p != null)
                    {
                        p.HandsPlayed = stat.NbHandsPlayed;
                        p.Gain = stat.Gain;
                        p.AverageGain = stat.AverageGain;
                    }
                    else
                    {
                        // A player seen for the first time is appended at the end, so the existing
                        // rows keep their order.
                        Statistics.Add(new PlayerStatistic
                        {
                            Player = stat.Player,
                            HandsPlayed = stat.NbHandsPlayed,
                            Gain = stat.Gain,
                            AverageGain = stat.AverageGain
                        });
                    }
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Holds one row of the statistics grid. Each setter raises PropertyChanged only when the value
    /// really changes.
    /// </summary>
    public class PlayerStatistic : INotifyPropertyChanged
    {
        private string _player;
        private int _handsPlayed;
        private long _gain;
        private long _averageGain;

        public string Player
        {
            get => _player;
            set
            {
                if (_player == value) return;
                _player = value;
                OnPropertyChanged(nameof(Player));
            }
        }

        public int HandsPlayed
        {
            get => _handsPlayed;
            set
            {
                if (_handsPlayed == value) return;
                _handsPlayed = value;
                OnPropertyChanged(nameof(HandsPlayed));
            }
        }

        public long Gain
        {
            get => _gain;
            set
            {
                if (_gain == value) return;
                _gain = value;
                OnPropertyChanged(nameof(Gain));
            }
        }

        public long AverageGain
        {
            get => _averageGain;
            set
            {
                if (_averageGain == value) return;
                _averageGain = value;
                OnPropertyChanged(nameof(AverageGain));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
