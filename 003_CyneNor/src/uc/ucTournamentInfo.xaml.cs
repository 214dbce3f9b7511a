/*
 * Shows live tournament status: the player's position, how many players are still in, countdowns
 * to the next blind level, break and game-variant change, and the mystery-bounty mode with its
 * prize structure. SetMtt stores the tournament, subscribes to its change events and fills each
 * section. Later changes arrive through the two PropertyChanged handlers, which choose what to
 * redraw by property name. SetNextBlindTime copies the target times and starts a one-second
 * DispatcherTimer whose tick rewrites the countdown texts. Most updates are queued with
 * Dispatcher.BeginInvoke, and the queued code reads _mtt, so SetMtt must run first.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CyneNor.Models;
using CyneNor.Server;
namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucTournamentInfo.xaml
    /// </summary>
    public partial class ucTournamentInfo : UserControl
    {
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the tick handler writes labels directly
        /// without BeginInvoke.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// DateTime.MinValue marks a time as unknown. The tick handler skips it, and the visibility
        /// checks treat it as absent.
        /// </summary>
        private DateTime _dateNextBlind = DateTime.MinValue;
        private DateTime _dateNextBreak = DateTime.MinValue;
        private DateTime _dateNextVariantChange = DateTime.MinValue;
        private Tournament _mtt;

        public ucTournamentInfo()
        {
            InitializeComponent();

            this._timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Tick += _timerNextBlind_Tick;

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }

        /// <summary>
        /// Detaches the tick handler and both handlers added in SetMtt. The timer itself is not
        /// stopped here.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this._timer.Tick -= _timerNextBlind_Tick;

            // _mtt is still null if SetMtt was never called.
            if (this._mtt != null)
            {
                this._mtt.PropertyChanged -= Tournament_PropertyChanged;
                this._mtt.Summary.PropertyChanged -= Summary_PropertyChanged;
            }
        }

        private void Translate()
        {
            lblBountyMode.Text = Dic.Get("BountyMode") + ":";
            txtStructure.Text = Dic.Get("GlobalStructure") + ":";

            SetDefaultStructureHeaders();
        }

        private void SetDefaultStructureHeaders()
        {
            colNoPlayers.Text = Dic.Get("GlobalNoPlayers");
            colBounty.Text = Dic.Get("TournamentBounty");
            colPrize.Text = Dic.Get("TournamentPrize");
        }

        /// <summary>
        /// Used when bounties are randomized. The same three header cells are relabelled bounty,
        /// prizes and available, instead of players, bounty and prize.
        /// </summary>
        private void SetRandomizedStructureHeaders()
        {
            colNoPlayers.Text = Dic.Get("TournamentBounty");
            colBounty.Text = Dic.Get("TournamentPrizes");
            colPrize.Text = Dic.Get("GlobalAvailable");
        }

        private void SetPosition()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The position is written only for a registered player. For anyone else,
                    // SetMtt collapses the label.
                    if (this._mtt.Summary.ImRegistered)
                    {
                        this.lblYourPosition.Text = Dic.Get("TournamentYourPosition") + string.Format(": {0}", this._mtt.MyPosition);
                    }

                    // Shows active players over registered players; 37 left of 120 reads ":
                    // 37/120".
                    this.lblOtherPlayers.Text = Dic.Get("TournamentStillIn") + string.Format(": {0}/{1}", this._mtt.Summary.NbPlayersActive, this._mtt.Summary.NbPlayerRegistered);
                }));
        }

        private void UpdateNextBlindsDisplay()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null or empty string hides the label rather than showing an empty value.
                if (!string.IsNullOrEmpty(this._mtt.Summary.NextBlindStr))
                {
                    this.lblNextBlinds.Text = Dic.Get("TableNextBlinds") + ": " + this._mtt.Summary.NextBlindStr;
                    Util.SetVisible(this.lblNextBlinds, true);
                }
                else
                {
                    Util.SetVisible(this.lblNextBlinds, false);
                }
            }));
        }

        private void UpdateNextVariantDisplay()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The enum's default value means no next variant, and the text is cleared.
                if (this._mtt.Summary.NextVariant != default(VariantType2))
                {
                    this.lblNextGameVariant.Text = Dic.Get("TournamentNextGameVariant") + ": " + VariantTypeUtil.TypeToString(this._mtt.Summary.NextVariant);
                }
                else
                {
                    this.lblNextGameVariant.Text = string.Empty;
                }
            }));
        }

        public void SetNextBlindTime(Tournament tour, bool isPause = false)
        {
            // While the tournament is not running, nothing changes and the timer is not started.
            if (!tour.Summary.IsRunning()) return;

            this._dateNextBlind = tour.Summary.DateNextBlindChange;
            this._dateNextBreak = tour.Summary.DateNextPause;
            this._dateNextVariantChange = tour.Summary.DateNextVariantChange;

            this._timer.Start();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The blind countdown shows in three cases. In the first, the blind change comes
                // before a known break. In the second, the break time has passed but the blind
                // change is still ahead. In the third, a blind change is known and no break is.
                // Example: blind in 2 minutes and break in 10 gives the first case, so both the
                // blind and break labels show. isPause hides all three elements regardless.
                bool displayBlindIncreases = (this._dateNextBlind < this._dateNextBreak) && (this._dateNextBlind != DateTime.MinValue);
                bool displayBreakIsBlindNextUp = (this._dateNextBlind > DateTime.Now) && (this._dateNextBreak < DateTime.Now) && (this._dateNextBreak != DateTime.MinValue);
                bool displayBreakIsNoBlinds = (this._dateNextBlind != DateTime.MinValue) && (this._dateNextBreak == DateTime.MinValue);
                Util.SetVisible(this.lblBlindIncrease, (displayBlindIncreases || displayBreakIsBlindNextUp || displayBreakIsNoBlinds) && !isPause);
                Util.SetVisible(this.lblBreak, this._dateNextBreak > DateTime.Now && !isPause);
                Util.SetVisible(this.spNextGameMix, this._dateNextVariantChange > DateTime.Now && !isPause);
                // The text is rewritten only for a future change with a known variant. Otherwise
                // it keeps its last value.
                if (this._dateNextVariantChange > DateTime.Now && tour.Summary.NextVariant != default(VariantType2))
                {
                    this.lblNextGameVariant.Text = Dic.Get("TournamentNextGameVariant") + ": " + VariantTypeUtil.TypeToString(tour.Summary.NextVariant);
                }
            }));
        }

        private void _timerNextBlind_Tick(object sender, EventArgs e)
        {
            if (_dateNextBlind != DateTime.MinValue)
            {
                // Minutes are whole total minutes and seconds are padded to two digits. So 125
                // seconds left reads "2:05" and 3725 reads "62:05". Once the time has passed, the
                // label shows the next-hand text until new dates arrive.
                TimeSpan delta = _dateNextBlind.Subtract(DateTime.Now);

                if (delta.TotalSeconds < 0)
                {
                    lblBlindIncrease.Text = Dic.Get("TournamentBlindIncreaseNextHand");
                }
                else
                {
                    lblBlindIncrease.Text = Dic.Get("TournamentBlindIncreaseIn") + string.Format(" {0}:{1}", (int)delta.TotalMinutes, delta.Seconds.ToString().PadLeft(2, '0'));
                }
            }

            if (_dateNextBreak != DateTime.MinValue)
            {
                TimeSpan delta = _dateNextBreak.Subtract(DateTime.Now);

                if (delta.TotalSeconds < 0)
                {
                    lblBreak.Text = Dic.Get("TournamentGameBreakNextHand");
                }
                else
                {
                    lblBreak.Text = Dic.Get("TournamentGameBreakIn") + string.Format(" {0}:{1}", (int)delta.TotalMinutes, delta.Seconds.ToString().PadLeft(2, '0'));
                }
            }

            if (_dateNextVariantChange != DateTime.MinValue)
            {
                TimeSpan delta = _dateNextVariantChange.Subtract(DateTime.Now);

                if (delta.TotalSeconds < 0)
                {
                    lblNextGameIn.Text = Dic.Get("TournamentNextGameNextHand");
                }
                else
                {
                    lblNextGameIn.Text = Dic.Get("TournamentNextGameIn") + string.Format(" {0}:{1}", (int)delta.TotalMinutes, delta.Seconds.ToString().PadLeft(2, '0'));
                }
            }
        }

        /// <summary>
        /// Handlers are attached inside the queued action on the UI thread. Unloaded detaches them
        /// only from the tournament stored last.
        /// </summary>
        public void SetMtt(Tournament mtt)
        {
            this._mtt = mtt;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                mtt.PropertyChanged += Tournament_PropertyChanged;
                mtt.Summary.PropertyChanged += Summary_PropertyChanged;
                this.SetPosition();
                this.RefreshMysteryBountyInfo();
                this.UpdateNextBlindsDisplay();
                this.UpdateNextVariantDisplay();

                if (!mtt.Summary.ImRegistered)
                {
                    this.lblYourPosition.Visibility = Visibility.Collapsed;
                }
                // The no-spell-zone line is visible only when the spell template id is positive.
                // It shows the minimum number of players needed before spells activate.
                if (mtt.Summary.BountySpellConfiguration != null)
                {
                    Util.SetVisible(this.lblNoSpellZone, mtt.Summary.BountySpellConfiguration.IdBountySpellTemplate > 0);
                    this.lblNoSpellZone.Text = string.Format("{0}: {1} {2}", Dic.Get("GlobalNoSpellZone"), mtt.Summary.BountySpellConfiguration.MinPlayersRequredToActivateSpell, Dic.Get("GlobalPlayers"));
                }
            }));
        }

        private void Summary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Position and counts are refreshed on every summary change, whatever the property
            // name.
            this.SetPosition();

            if (e.PropertyName == "MysteryBountyPrizeTable" || e.PropertyName == "MultiDayTournamentConfiguration")
            {
                this.RefreshMysteryBountyInfo();
            }

            if (e.PropertyName == "NextBlindStr")
            {
                this.UpdateNextBlindsDisplay();
            }

            if (e.PropertyName == "NextVariant")
            {
                this.UpdateNextVariantDisplay();
            }
        }

        /// <summary>
        /// Public entry that queues the same redraw SetMtt performs.
        /// </summary>
        public void RefreshMysteryBountyInfo()
        {
            this.SetMysteryBountyInfo();
        }

        private void SetMysteryBountyInfo()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MultiDayTournamentsConfiguration config = this._mtt.Summary.MultiDayTournamentConfiguration;

                // Without a configuration, the mode panel is hidden, the headers are reset, and
                // the method returns before the structure section.
                if (config == null)
                {
                    Util.SetVisible(this.spMisteryBountyMode, false);
                    this.SetDefaultStructureHeaders();

                    return;
                }
                // Randomized means a plain mystery bounty with RandomizeBounty set. The panel is
                // hidden first and shown again only by a branch below. Any other bounty type
                // therefore leaves it hidden, with default headers.
                bool randomized = config.MysteryBountyType == MysteryBountyType.MysteryBounty && config.RandomizeBounty;
                Util.SetVisible(this.spMisteryBountyMode, false);

                if (randomized)
                {
                    this.txtBountyMode.Text = Dic.Get("RandomPrizes");
                    this.SetRandomizedStructureHeaders();
                    Util.SetVisible(this.spMisteryBountyMode, true);
                }
                else
                {
                    this.SetDefaultStructureHeaders();
                }

                if (config.MysteryBountyType == MysteryBountyType.MysteryBounty)
                {
                    if (!randomized)
                    {
                        this.txtBountyMode.Text = Dic.Get("RevealedFromStart");
                    }
                    Util.SetVisible(this.spMisteryBountyMode, true);
                }
                // Battleships mode replaces the mode text. It always keeps the default headers,
                // because randomized requires the plain mystery-bounty type.
                if (config.MysteryBountyType == MysteryBountyType.MysteryBountyWithBattleShips)
                {
                    this.txtBountyMode.Text = Dic.Get("BattleshipsGame");
                    Util.SetVisible(this.spMisteryBountyMode, true);
                }

                // Struct
                var prizes = this._mtt.Summary.MysteryBountyPrizeTable?.PrizeTable;

                if (prizes != null && prizes.Count > 0)
                {
                    this.spStructure.Visibility = Visibility.Visible;
                    this.icStructure.ItemsSource = prizes;
                }
                else
                {
                    this.spStructure.Visibility = Visibility.Collapsed;
                    this.icStructure.ItemsSource = null;
                }

            }));
        }

        /// <summary>
        /// At tournament level only MyPosition matters. Summary changes go through
        /// Summary_PropertyChanged.
        /// </summary>
        private void Tournament_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MyPosition") this.SetPosition();
        }

        /// <summary>
        /// Hides the three countdown elements. The timer keeps ticking and updating their texts,
        /// and the next SetNextBlindTime call sets their visibility again.
        /// </summary>
        public void HideTimers()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Util.SetVisible(this.lblBlindIncrease, false);
                Util.SetVisible(this.lblBreak, false);
                Util.SetVisible(this.spNextGameMix, false);
            }));
        }
    }
}
