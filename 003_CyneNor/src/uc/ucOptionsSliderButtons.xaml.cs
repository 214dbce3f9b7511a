/*
 * A WPF user control that edits four shortcut slots in each of four groups: no-limit pre-flop,
 * no-limit post-flop, pot-limit pre-flop and pot-limit post-flop. The control is its own binding
 * source. Each slot's selection lives in a backing field. Each slot also exposes a list, rebuilt
 * on every read, that holds the group's master options minus whatever the other three slots in
 * that group hold, so a value picked in one slot drops out of its siblings' lists; post-flop
 * CustomPercent is the exception and stays offered everywhere. Setters raise change notifications
 * for the sibling lists so bound views reread them. The whole state can be read out as a
 * SliderShortcutButtons snapshot or loaded from one; a reset button restores defaults and a
 * text-input handler rejects non-digit text.
 */
using CyneNor.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneNor.uc
{
    public partial class ucOptionsSliderButtons : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsNoLimit; IsPotLimit is computed from it rather than stored, so the
        /// two can never disagree.
        /// </summary>
        private bool _isNoLimit;
        /// <summary>
        /// Backing fields for the four no-limit pre-flop slots; slot N is index N-1 in the option
        /// lists exchanged with SliderShortcutButtons.
        /// </summary>
        private PreFlopOption _selectedNLPreFlopItem1;
        private PreFlopOption _selectedNLPreFlopItem2;
        private PreFlopOption _selectedNLPreFlopItem3;
        private PreFlopOption _selectedNLPreFlopItem4;
        /// <summary>
        /// No-limit post-flop slots, indexed the same way as the pre-flop ones.
        /// </summary>
        private PostFlopOption _selectedNLPostFlopItem1;
        private PostFlopOption _selectedNLPostFlopItem2;
        private PostFlopOption _selectedNLPostFlopItem3;
        private PostFlopOption _selectedNLPostFlopItem4;
        /// <summary>
        /// Pot-limit pre-flop slots; this family shares no state with the no-limit fields above.
        /// </summary>
        private PreFlopOption _selectedPLPreFlopItem1;
        private PreFlopOption _selectedPLPreFlopItem2;
        private PreFlopOption _selectedPLPreFlopItem3;
        private PreFlopOption _selectedPLPreFlopItem4;
        /// <summary>
        /// Pot-limit post-flop slots, indexed 1 to 4 like the others.
        /// </summary>
        private PostFlopOption _selectedPLPostFlopItem1;
        private PostFlopOption _selectedPLPostFlopItem2;
        private PostFlopOption _selectedPLPostFlopItem3;
        private PostFlopOption _selectedPLPostFlopItem4;

        /// <summary>
        /// Master list for no-limit pre-flop slots. Its order is the order every
        /// AvailableNLPreFlopItems list keeps, because Except yields the surviving items in source
        /// order. It includes Pot, which the pot-limit pre-flop list lacks.
        /// </summary>
        private ObservableCollection<PreFlopOption> _allNLPreFlopItems = new ObservableCollection<PreFlopOption>
        {
            PreFlopOption.Disabled,
            PreFlopOption.BB2,
            PreFlopOption.BB3,
            PreFlopOption.BB4,
            PreFlopOption.BB5,
            PreFlopOption.BB10,
            PreFlopOption.AllIn,
            PreFlopOption.Pot
        };

        /// <summary>
        /// Master list for no-limit post-flop slots. CustomPercent is the one entry the Available
        /// lists never remove, so several slots may hold it at the same time.
        /// </summary>
        private ObservableCollection<PostFlopOption> _allNLPostFlopItems = new ObservableCollection<PostFlopOption>
        {
            PostFlopOption.Disabled,
            PostFlopOption.Pot14,
            PostFlopOption.Pot13,
            PostFlopOption.Pot12,
            PostFlopOption.Pot23,
            PostFlopOption.Pot34,
            PostFlopOption.AllIn,
            PostFlopOption.Pot,
            PostFlopOption.CustomPercent
        };

        /// <summary>
        /// Four percent values, each starting at 10, kept alongside the no-limit post-flop slots.
        /// This auto property raises no change notification, so code that swaps the list and wants
        /// the view updated must call OnPropertyChanged itself, as btnReset_Click does.
        /// </summary>
        public List<int> NLPostFlopCustomPercents { get; set; } = new List<int> { 10, 10, 10, 10 };

        /// <summary>
        /// Pot-limit pre-flop master list: the no-limit list without Pot, in the same order.
        /// </summary>
        private ObservableCollection<PreFlopOption> _allPLPreFlopItems = new ObservableCollection<PreFlopOption>
        {
            PreFlopOption.Disabled,
            PreFlopOption.BB2,
            PreFlopOption.BB3,
            PreFlopOption.BB4,
            PreFlopOption.BB5,
            PreFlopOption.BB10,
            PreFlopOption.AllIn
        };

        /// <summary>
        /// Pot-limit post-flop master list: the no-limit list without Pot, still ending in
        /// CustomPercent.
        /// </summary>
        private ObservableCollection<PostFlopOption> _allPLPostFlopItems = new ObservableCollection<PostFlopOption>
        {
            PostFlopOption.Disabled,
            PostFlopOption.Pot14,
            PostFlopOption.Pot13,
            PostFlopOption.Pot12,
            PostFlopOption.Pot23,
            PostFlopOption.Pot34,
            PostFlopOption.AllIn,
            PostFlopOption.CustomPercent
        };

        /// <summary>
        /// Pot-limit counterpart of NLPostFlopCustomPercents, with the same four-entry default; its
        /// setter also raises no notification.
        /// </summary>
        public List<int> PLPostFlopCustomPercents { get; set; } = new List<int> { 10, 10, 10, 10 };

        public ucOptionsSliderButtons()
        {
            InitializeComponent();
            // Points bindings at this instance, so XAML paths resolve directly against the
            // properties declared here.
            DataContext = this;
            // Fills every slot with its default; the reset button reuses this method. The percent
            // lists keep their field initializers.
            SetDefaultValues();
        }

        /// <summary>
        /// Changing the limit type re-announces every selection and every Available list in both
        /// families, not just the family for the new mode, so every binding that reads this control
        /// refreshes.
        /// </summary>
        public bool IsNoLimit
        {
            get { return _isNoLimit; }
            set
            {
                // Assigning the current value raises nothing. A config load that keeps the same
                // mode therefore triggers no mass refresh.
                if (_isNoLimit != value)
                {
                    _isNoLimit = value;
                    OnPropertyChanged(nameof(IsNoLimit));
                    OnPropertyChanged(nameof(IsPotLimit));
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem1));
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem2));
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem3));
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem4));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems3));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems4));
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem1));
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem2));
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem3));
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem4));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems3));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems4));
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem1));
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem2));
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem3));
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem4));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems3));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems4));
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem1));
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem2));
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem3));
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem4));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems3));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems4));
                }
            }
        }

        /// <summary>
        /// Has no setter or backing field; its only notification comes from the IsNoLimit setter.
        /// </summary>
        public bool IsPotLimit => !IsNoLimit;

        /// <summary>
        /// Each getter returns a new collection on every read: the master list minus the values
        /// held by the other three slots, in master-list order. Example: with slots 2–4 at BB3, BB4
        /// and AllIn, slot 1 offers Disabled, BB2, BB5, BB10 and Pot. A slot's own value is never
        /// excluded, so its current selection stays in its own list. Because a fresh instance is
        /// returned each time, the view sees a change only after PropertyChanged names the
        /// property.
        /// </summary>
        public ObservableCollection<PreFlopOption> AvailableNLPreFlopItems1 => new ObservableCollection<PreFlopOption>(_allNLPreFlopItems.Except(new[] { SelectedNLPreFlopItem2, SelectedNLPreFlopItem3, SelectedNLPreFlopItem4 }.OfType<PreFlopOption>()));
        public ObservableCollection<PreFlopOption> AvailableNLPreFlopItems2 => new ObservableCollection<PreFlopOption>(_allNLPreFlopItems.Except(new[] { SelectedNLPreFlopItem1, SelectedNLPreFlopItem3, SelectedNLPreFlopItem4 }.OfType<PreFlopOption>()));
        public ObservableCollection<PreFlopOption> AvailableNLPreFlopItems3 => new ObservableCollection<PreFlopOption>(_allNLPreFlopItems.Except(new[] { SelectedNLPreFlopItem1, SelectedNLPreFlopItem2, SelectedNLPreFlopItem4 }.OfType<PreFlopOption>()));
        public ObservableCollection<PreFlopOption> AvailableNLPreFlopItems4 => new ObservableCollection<PreFlopOption>(_allNLPreFlopItems.Except(new[] { SelectedNLPreFlopItem1, SelectedNLPreFlopItem2, SelectedNLPreFlopItem3 }.OfType<PreFlopOption>()));

        /// <summary>
        /// Setting slot 1 re-announces the lists of slots 2–4, which exclude this value. Slot 1's
        /// own list depends only on the other slots, so it is not re-announced. The setter accepts
        /// any value, including one another slot already holds.
        /// </summary>
        public PreFlopOption SelectedNLPreFlopItem1
        {
            get { return _selectedNLPreFlopItem1; }
            set
            {
                // Skips a no-op assignment, which would otherwise raise four notifications and
                // make three lists rebuild.
                if (_selectedNLPreFlopItem1 != value)
                {
                    _selectedNLPreFlopItem1 = value;
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem1));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems3));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems4));
                }
            }
        }

        /// <summary>
        /// Same pattern as slot 1: announces its own value and the lists of slots 1, 3 and 4.
        /// </summary>
        public PreFlopOption SelectedNLPreFlopItem2
        {
            get { return _selectedNLPreFlopItem2; }
            set
            {
                if (_selectedNLPreFlopItem2 != value)
                {
                    _selectedNLPreFlopItem2 = value;
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem2));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems3));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems4));
                }
            }
        }

        /// <summary>
        /// Announces its own value and the lists of slots 1, 2 and 4.
        /// </summary>
        public PreFlopOption SelectedNLPreFlopItem3
        {
            get { return _selectedNLPreFlopItem3; }
            set
            {
                if (_selectedNLPreFlopItem3 != value)
                {
                    _selectedNLPreFlopItem3 = value;
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem3));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems4));
                }
            }
        }

        /// <summary>
        /// Announces its own value and the lists of slots 1, 2 and 3.
        /// </summary>
        public PreFlopOption SelectedNLPreFlopItem4
        {
            get { return _selectedNLPreFlopItem4; }
            set
            {
                if (_selectedNLPreFlopItem4 != value)
                {
                    _selectedNLPreFlopItem4 = value;
                    OnPropertyChanged(nameof(SelectedNLPreFlopItem4));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPreFlopItems3));
                }
            }
        }

        /// <summary>
        /// Built like the pre-flop lists except that CustomPercent is filtered out of the exclusion
        /// set, so it is offered in every slot. Example: with the other slots at Pot12,
        /// CustomPercent and AllIn, slot 1 offers Disabled, Pot14, Pot13, Pot23, Pot34, Pot and
        /// CustomPercent.
        /// </summary>
        public ObservableCollection<PostFlopOption> AvailableNLPostFlopItems1 => new ObservableCollection<PostFlopOption>(_allNLPostFlopItems.Except(new[] { SelectedNLPostFlopItem2, SelectedNLPostFlopItem3, SelectedNLPostFlopItem4 }.Where(opt => opt != PostFlopOption.CustomPercent)));
        public ObservableCollection<PostFlopOption> AvailableNLPostFlopItems2 => new ObservableCollection<PostFlopOption>(_allNLPostFlopItems.Except(new[] { SelectedNLPostFlopItem1, SelectedNLPostFlopItem3, SelectedNLPostFlopItem4 }.Where(opt => opt != PostFlopOption.CustomPercent)));
        public ObservableCollection<PostFlopOption> AvailableNLPostFlopItems3 => new ObservableCollection<PostFlopOption>(_allNLPostFlopItems.Except(new[] { SelectedNLPostFlopItem1, SelectedNLPostFlopItem2, SelectedNLPostFlopItem4 }.Where(opt => opt != PostFlopOption.CustomPercent)));
        public ObservableCollection<PostFlopOption> AvailableNLPostFlopItems4 => new ObservableCollection<PostFlopOption>(_allNLPostFlopItems.Except(new[] { SelectedNLPostFlopItem1, SelectedNLPostFlopItem2, SelectedNLPostFlopItem3 }.Where(opt => opt != PostFlopOption.CustomPercent)));

        /// <summary>
        /// Announces the sibling post-flop lists. Choosing CustomPercent removes nothing from them,
        /// but the slot's previous value returns to them, so they still need rebuilding.
        /// </summary>
        public PostFlopOption SelectedNLPostFlopItem1
        {
            get { return _selectedNLPostFlopItem1; }
            set
            {
                if (_selectedNLPostFlopItem1 != value)
                {
                    _selectedNLPostFlopItem1 = value;
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem1));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems3));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems4));
                }
            }
        }

        /// <summary>
        /// Same pattern for slot 2: its own value plus the lists of slots 1, 3 and 4.
        /// </summary>
        public PostFlopOption SelectedNLPostFlopItem2
        {
            get { return _selectedNLPostFlopItem2; }
            set
            {
                if (_selectedNLPostFlopItem2 != value)
                {
                    _selectedNLPostFlopItem2 = value;
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem2));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems3));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 3: its own value plus the lists of slots 1, 2 and 4.
        /// </summary>
        public PostFlopOption SelectedNLPostFlopItem3
        {
            get { return _selectedNLPostFlopItem3; }
            set
            {
                if (_selectedNLPostFlopItem3 != value)
                {
                    _selectedNLPostFlopItem3 = value;
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem3));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 4: its own value plus the lists of slots 1, 2 and 3.
        /// </summary>
        public PostFlopOption SelectedNLPostFlopItem4
        {
            get { return _selectedNLPostFlopItem4; }
            set
            {
                if (_selectedNLPostFlopItem4 != value)
                {
                    _selectedNLPostFlopItem4 = value;
                    OnPropertyChanged(nameof(SelectedNLPostFlopItem4));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailableNLPostFlopItems3));
                }
            }
        }

        /// <summary>
        /// Pot-limit pre-flop lists, built the same way from _allPLPreFlopItems, which has no Pot.
        /// Example: with slots 2–4 at BB3, BB4 and AllIn, slot 1 offers Disabled, BB2, BB5 and
        /// BB10.
        /// </summary>
        public ObservableCollection<PreFlopOption> AvailablePLPreFlopItems1 => new ObservableCollection<PreFlopOption>(_allPLPreFlopItems.Except(new[] { SelectedPLPreFlopItem2, SelectedPLPreFlopItem3, SelectedPLPreFlopItem4 }.OfType<PreFlopOption>()));
        public ObservableCollection<PreFlopOption> AvailablePLPreFlopItems2 => new ObservableCollection<PreFlopOption>(_allPLPreFlopItems.Except(new[] { SelectedPLPreFlopItem1, SelectedPLPreFlopItem3, SelectedPLPreFlopItem4 }.OfType<PreFlopOption>()));
        public ObservableCollection<PreFlopOption> AvailablePLPreFlopItems3 => new ObservableCollection<PreFlopOption>(_allPLPreFlopItems.Except(new[] { SelectedPLPreFlopItem1, SelectedPLPreFlopItem2, SelectedPLPreFlopItem4 }.OfType<PreFlopOption>()));
        public ObservableCollection<PreFlopOption> AvailablePLPreFlopItems4 => new ObservableCollection<PreFlopOption>(_allPLPreFlopItems.Except(new[] { SelectedPLPreFlopItem1, SelectedPLPreFlopItem2, SelectedPLPreFlopItem3 }.OfType<PreFlopOption>()));

        /// <summary>
        /// Mirrors SelectedNLPreFlopItem1 for the pot-limit family; it notifies only pot-limit
        /// lists.
        /// </summary>
        public PreFlopOption SelectedPLPreFlopItem1
        {
            get { return _selectedPLPreFlopItem1; }
            set
            {
                if (_selectedPLPreFlopItem1 != value)
                {
                    _selectedPLPreFlopItem1 = value;
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem1));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems3));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 2: its own value plus the pot-limit lists of slots 1, 3 and 4.
        /// </summary>
        public PreFlopOption SelectedPLPreFlopItem2
        {
            get { return _selectedPLPreFlopItem2; }
            set
            {
                if (_selectedPLPreFlopItem2 != value)
                {
                    _selectedPLPreFlopItem2 = value;
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem2));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems3));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 3: its own value plus the pot-limit lists of slots 1, 2 and 4.
        /// </summary>
        public PreFlopOption SelectedPLPreFlopItem3
        {
            get { return _selectedPLPreFlopItem3; }
            set
            {
                if (_selectedPLPreFlopItem3 != value)
                {
                    _selectedPLPreFlopItem3 = value;
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem3));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 4: its own value plus the pot-limit lists of slots 1, 2 and 3.
        /// </summary>
        public PreFlopOption SelectedPLPreFlopItem4
        {
            get { return _selectedPLPreFlopItem4; }
            set
            {
                if (_selectedPLPreFlopItem4 != value)
                {
                    _selectedPLPreFlopItem4 = value;
                    OnPropertyChanged(nameof(SelectedPLPreFlopItem4));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPreFlopItems3));
                }
            }
        }

        /// <summary>
        /// Pot-limit post-flop lists: the same CustomPercent rule as the no-limit ones, applied to
        /// a master list without Pot.
        /// </summary>
        public ObservableCollection<PostFlopOption> AvailablePLPostFlopItems1 => new ObservableCollection<PostFlopOption>(_allPLPostFlopItems.Except(new[] { SelectedPLPostFlopItem2, SelectedPLPostFlopItem3, SelectedPLPostFlopItem4 }.Where(opt => opt != PostFlopOption.CustomPercent)));
        public ObservableCollection<PostFlopOption> AvailablePLPostFlopItems2 => new ObservableCollection<PostFlopOption>(_allPLPostFlopItems.Except(new[] { SelectedPLPostFlopItem1, SelectedPLPostFlopItem3, SelectedPLPostFlopItem4 }.Where(opt => opt != PostFlopOption.CustomPercent)));
        public ObservableCollection<PostFlopOption> AvailablePLPostFlopItems3 => new ObservableCollection<PostFlopOption>(_allPLPostFlopItems.Except(new[] { SelectedPLPostFlopItem1, SelectedPLPostFlopItem2, SelectedPLPostFlopItem4 }.Where(opt => opt != PostFlopOption.CustomPercent)));
        public ObservableCollection<PostFlopOption> AvailablePLPostFlopItems4 => new ObservableCollection<PostFlopOption>(_allPLPostFlopItems.Except(new[] { SelectedPLPostFlopItem1, SelectedPLPostFlopItem2, SelectedPLPostFlopItem3 }.Where(opt => opt != PostFlopOption.CustomPercent)));

        /// <summary>
        /// Mirrors SelectedNLPostFlopItem1 for the pot-limit family.
        /// </summary>
        public PostFlopOption SelectedPLPostFlopItem1
        {
            get { return _selectedPLPostFlopItem1; }
            set
            {
                if (_selectedPLPostFlopItem1 != value)
                {
                    _selectedPLPostFlopItem1 = value;
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem1));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems3));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 2: its own value plus the pot-limit post-flop lists of slots 1, 3 and 4.
        /// </summary>
        public PostFlopOption SelectedPLPostFlopItem2
        {
            get { return _selectedPLPostFlopItem2; }
            set
            {
                if (_selectedPLPostFlopItem2 != value)
                {
                    _selectedPLPostFlopItem2 = value;
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem2));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems3));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 3: its own value plus the pot-limit post-flop lists of slots 1, 2 and 4.
        /// </summary>
        public PostFlopOption SelectedPLPostFlopItem3
        {
            get { return _selectedPLPostFlopItem3; }
            set
            {
                if (_selectedPLPostFlopItem3 != value)
                {
                    _selectedPLPostFlopItem3 = value;
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem3));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems4));
                }
            }
        }

        /// <summary>
        /// Slot 4: its own value plus the pot-limit post-flop lists of slots 1, 2 and 3.
        /// </summary>
        public PostFlopOption SelectedPLPostFlopItem4
        {
            get { return _selectedPLPostFlopItem4; }
            set
            {
                if (_selectedPLPostFlopItem4 != value)
                {
                    _selectedPLPostFlopItem4 = value;
                    OnPropertyChanged(nameof(SelectedPLPostFlopItem4));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems1));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems2));
                    OnPropertyChanged(nameof(AvailablePLPostFlopItems3));
                }
            }
        }

        /// <summary>
        /// Returns the current preset as a SliderShortcutButtons object.
        /// </summary>
        /// <returns>A SliderShortcutButtons object containing the current preset.</returns>
        public SliderShortcutButtons GetSliderShortcutButtonsConfiguration()
        {
            // Reads all four families whatever IsNoLimit is, so both limit types' slots are
            // captured together, each list in slot order 1 to 4. The percent lists are copied, so
            // later edits to this control's lists do not show up in the returned object, and the
            // reverse holds too.
            return new SliderShortcutButtons
            {
                IsNoLimit = IsNoLimit,
                NLPreFlopOptions = new List<PreFlopOption>
        {
            SelectedNLPreFlopItem1,
            SelectedNLPreFlopItem2,
            SelectedNLPreFlopItem3,
            SelectedNLPreFlopItem4
        },
                NLPostFlopOptions = new List<PostFlopOption>
        {
            SelectedNLPostFlopItem1,
            SelectedNLPostFlopItem2,
            SelectedNLPostFlopItem3,
            SelectedNLPostFlopItem4
        },
                PLPreFlopOptions = new List<PreFlopOption>
        {
            SelectedPLPreFlopItem1,
            SelectedPLPreFlopItem2,
            SelectedPLPreFlopItem3,
            SelectedPLPreFlopItem4
        },
                PLPostFlopOptions = new List<PostFlopOption>
        {
            SelectedPLPostFlopItem1,
            SelectedPLPostFlopItem2,
            SelectedPLPostFlopItem3,
            SelectedPLPostFlopItem4
        },
                NLPostFlopCustomPercents = new List<int>(NLPostFlopCustomPercents),
                PLPostFlopCustomPercents = new List<int>(PLPostFlopCustomPercents)
            };
        }

        /// <summary>
        /// Sets the current preset from a SliderShortcutButtons object.
        /// </summary>
        /// <param name="config">The SliderShortcutButtons object to set the preset from.</param>
        public void SetSliderShortcutButtonsConfiguration(SliderShortcutButtons config)
        {
            // A null config throws here. The mode is applied first: if it changes, the setter
            // re-announces every property, and each slot assignment below then raises its own
            // notifications one at a time.
            IsNoLimit = config.IsNoLimit;

            // Each options list needs at least four entries or the indexing throws; entries after
            // the fourth are ignored. Values are taken as given, so a config that repeats an
            // option within a group puts the same value in two slots.
            SelectedNLPreFlopItem1 = config.NLPreFlopOptions[0];
            SelectedNLPreFlopItem2 = config.NLPreFlopOptions[1];
            SelectedNLPreFlopItem3 = config.NLPreFlopOptions[2];
            SelectedNLPreFlopItem4 = config.NLPreFlopOptions[3];

            // No-limit post-flop values load in slot order, under the same four-entry requirement.
            SelectedNLPostFlopItem1 = config.NLPostFlopOptions[0];
            SelectedNLPostFlopItem2 = config.NLPostFlopOptions[1];
            SelectedNLPostFlopItem3 = config.NLPostFlopOptions[2];
            SelectedNLPostFlopItem4 = config.NLPostFlopOptions[3];

            // Pot-limit pre-flop values load in slot order, under the same four-entry requirement.
            SelectedPLPreFlopItem1 = config.PLPreFlopOptions[0];
            SelectedPLPreFlopItem2 = config.PLPreFlopOptions[1];
            SelectedPLPreFlopItem3 = config.PLPreFlopOptions[2];
            SelectedPLPreFlopItem4 = config.PLPreFlopOptions[3];

            // Pot-limit post-flop values load in slot order, under the same four-entry
            // requirement.
            SelectedPLPostFlopItem1 = config.PLPostFlopOptions[0];
            SelectedPLPostFlopItem2 = config.PLPostFlopOptions[1];
            SelectedPLPostFlopItem3 = config.PLPostFlopOptions[2];
            SelectedPLPostFlopItem4 = config.PLPostFlopOptions[3];

            // A missing percent list falls back to four 10s, the same value the fields start with.
            // A present list is copied, so later edits to config do not reach this control.
            NLPostFlopCustomPercents = new List<int>(config.NLPostFlopCustomPercents ?? new List<int> { 10, 10, 10, 10 });
            PLPostFlopCustomPercents = new List<int>(config.PLPostFlopCustomPercents ?? new List<int> { 10, 10, 10, 10 });
        }

        /// <summary>
        /// Sets the mode to no-limit and gives both families the same slots: BB2, BB3, BB4 and
        /// AllIn before the flop; Pot13, Pot12, Pot23 and AllIn after it. Within each group the
        /// four values are distinct, so every slot's value is still in its own Available list. The
        /// percent lists are not touched here.
        /// </summary>
        private void SetDefaultValues()
        {
            // On a new control _isNoLimit starts false, so this assignment passes the equality
            // guard and raises the full refresh.
            IsNoLimit = true; // Default to NLH

            // No-Limit Defaults
            SelectedNLPreFlopItem1 = PreFlopOption.BB2;
            SelectedNLPreFlopItem2 = PreFlopOption.BB3;
            SelectedNLPreFlopItem3 = PreFlopOption.BB4;
            SelectedNLPreFlopItem4 = PreFlopOption.AllIn;

            SelectedNLPostFlopItem1 = PostFlopOption.Pot13;
            SelectedNLPostFlopItem2 = PostFlopOption.Pot12;
            SelectedNLPostFlopItem3 = PostFlopOption.Pot23;
            SelectedNLPostFlopItem4 = PostFlopOption.AllIn;

            // Pot-Limit Defaults
            SelectedPLPreFlopItem1 = PreFlopOption.BB2;
            SelectedPLPreFlopItem2 = PreFlopOption.BB3;
            SelectedPLPreFlopItem3 = PreFlopOption.BB4;
            SelectedPLPreFlopItem4 = PreFlopOption.AllIn;

            SelectedPLPostFlopItem1 = PostFlopOption.Pot13;
            SelectedPLPostFlopItem2 = PostFlopOption.Pot12;
            SelectedPLPostFlopItem3 = PostFlopOption.Pot23;
            SelectedPLPostFlopItem4 = PostFlopOption.AllIn;
        }

        /// <summary>
        /// Raised for every selection, list and mode change; WPF bindings to this control subscribe
        /// to it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every call in this control passes an explicit nameof; CallerMemberName supplies the name
        /// only when a caller leaves it out.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void btnReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Restores the slot defaults and the mode first; SetDefaultValues leaves the percent
            // lists alone.
            SetDefaultValues();
            // New list instances replace the old ones, so any list handed out earlier keeps its
            // own values.
            NLPostFlopCustomPercents = new List<int> { 10, 10, 10, 10 };
            PLPostFlopCustomPercents = new List<int> { 10, 10, 10, 10 };
            // Announced by name because the percent properties are plain auto properties and raise
            // nothing when assigned.
            OnPropertyChanged(nameof(NLPostFlopCustomPercents));
            OnPropertyChanged(nameof(PLPostFlopCustomPercents));
        }

        /// <summary>
        /// Screens each chunk of typed text before it reaches the control. An empty chunk passes
        /// because the loop never runs.
        /// </summary>
        private void NumberOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string input = e.Text;
            foreach (char c in input)
            {
                // char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
                if (!char.IsDigit(c))
                {
                    // Marking the event handled stops the whole chunk from being inserted, even if
                    // some of its characters are digits.
                    e.Handled = true;
                    return;
                }
            }
            // Leaves the event unhandled so an all-digit chunk is inserted normally.
            e.Handled = false;
        }
    }
}
