/*
 * Holds one player's per-table figures (chips, position, rebuys, add-ons, bounties and spells) as
 * bindable state. Each notifying setter writes its backing field and then raises PropertyChanged
 * through OnPropertyChanged, so a view bound to the instance redraws just that property. The class
 * computes nothing itself: callers set the previous values, the current values and the up/down
 * flags.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CyneNor.Models;

namespace CyneNor
{
    //Class used for storing player's chips and position changes during a hand
    //We need the previous values to know if we need to show + or - in front of the chips or position
    public class PositionPlayerChips : INotifyPropertyChanged
    {
        private long _chips;
        private bool _chipsUp, _chipsDown, _positionUp, _positionDown;
        private int _position;
        private string _positionText;
        private int _endingPosition;
        private int _nbRebuy;
        private int _nbAddOn;
        private bool _celebrityPlayer;
        private long _endingPrice;
        private long _bounty;
        private long _extraBounty;
        private long _bountyEarned;
        private ObservableCollection<PlayerSpell> _earnedSpells;
        private PlayerSpell _bountySpell;

        public int IdPlayer { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// PositionPrevious and ChipsPrevious are plain auto-properties that raise no
        /// PropertyChanged, so a view bound to them does not refresh when they are set.
        /// </summary>
        public int PositionPrevious { get; set; }
        public long ChipsPrevious { get; set; }

        public int IdTable { get; set; }

        /// <summary>
        /// EndingPosition, EndingPrice, Position and PositionText raise PropertyChanged on every
        /// set, even when the value is unchanged, unlike the guarded setters below.
        /// </summary>
        public int EndingPosition
        {
            get { return _endingPosition; }
            set { _endingPosition = value; OnPropertyChanged(nameof(EndingPosition)); }
        }
        public long EndingPrice
        {
            get { return _endingPrice; }
            set { _endingPrice = value; OnPropertyChanged(nameof(EndingPrice)); }
        }

        public int NbRebuy
        {
            get { return _nbRebuy; }
            set
            {
                // The equality guard suppresses the event when the same count is assigned again,
                // e.g. setting NbRebuy from 2 to 2 notifies nothing.
                if (_nbRebuy == value) return;
                _nbRebuy = value;
                OnPropertyChanged(nameof(NbRebuy));
            }
        }

        public int NbAddOn
        {
            get { return _nbAddOn; }
            set
            {
                if (_nbAddOn == value) return;
                _nbAddOn = value;
                OnPropertyChanged(nameof(NbAddOn));
            }
        }
        public int Position
        {
            get { return _position; }
            set { _position = value; OnPropertyChanged(nameof(Position)); }
        }
        /// <summary>
        /// The up/down flags notify only when set to true; assigning false just clears the field,
        /// so a binding keeps showing true until it reads the property again for another reason.
        /// </summary>
        public bool PositionUp
        {
            get { return _positionUp; }
            set { _positionUp = value; if (value) OnPropertyChanged(nameof(PositionUp)); }
        }
        public bool PositionDown
        {
            get { return _positionDown; }
            set { _positionDown = value; if (value) OnPropertyChanged(nameof(PositionDown)); }
        }
        public string PositionText
        {
            get { return _positionText; }
            set { _positionText = value; OnPropertyChanged(nameof(PositionText)); }
        }
        public long Chips
        {
            get { return _chips; }
            set
            {
                if (_chips == value) return;
                _chips = value;
                OnPropertyChanged(nameof(Chips));
            }
        }
        public bool ChipsUp
        {
            get { return _chipsUp; }
            set { _chipsUp = value; if (value) OnPropertyChanged(nameof(ChipsUp)); }
        }
        public bool ChipsDown
        {
            get { return _chipsDown; }
            set { _chipsDown = value; if (value) OnPropertyChanged(nameof(ChipsDown)); }
        }

        /// <summary>
        /// The literal "Bounty" equals nameof(Bounty); all three bounty setters skip the event when
        /// the value is unchanged.
        /// </summary>
        public long Bounty { get { return _bounty; } set { if (_bounty != value) { _bounty = value; OnPropertyChanged("Bounty"); } } }
        public long BountyEarned { get { return _bountyEarned; } set { if (_bountyEarned != value) { _bountyEarned = value; OnPropertyChanged(nameof(BountyEarned)); } } }
        public long ExtraBounty { get { return _extraBounty; } set { if (_extraBounty != value) { _extraBounty = value; OnPropertyChanged(nameof(ExtraBounty)); } } }

        public bool CelebrityPlayer
        {
            get { return _celebrityPlayer; }
            set
            {
                if (_celebrityPlayer == value) return;
                _celebrityPlayer = value;
                OnPropertyChanged(nameof(CelebrityPlayer));
            }
        }

        public PlayerSpell BountySpell
        {
            get { return _bountySpell; }
            set
            {
                // PlayerSpell values are compared with ==, so the event fires only when that
                // comparison reports a different spell.
                if (_bountySpell == value) return;
                _bountySpell = value;
                OnPropertyChanged(nameof(BountySpell));
            }
        }

        public ObservableCollection<PlayerSpell> EarnedSpells
        {
            get { return _earnedSpells; }
            set
            {
                // Only replacing the collection reference raises EarnedSpells here; adding or
                // removing spells inside the same collection is reported by that
                // ObservableCollection's own CollectionChanged.
                if (_earnedSpells == value) return;
                _earnedSpells = value;
                OnPropertyChanged(nameof(EarnedSpells));
            }
        }

        // This is needed to notify the listview's GridViewColumn if a property has changed
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call skips the event when nobody is subscribed; otherwise handlers
        /// run synchronously on the calling thread.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // For example, IdPlayer 12 at IdTable 3 with 1500 chips gives "Player #12 at table #3
            // with 1500 chips".
            return $"Player #{IdPlayer} at table #{IdTable} with {Chips} chips";
        }
    }
}
