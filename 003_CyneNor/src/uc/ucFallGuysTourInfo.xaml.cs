/*
 * Shows a tournament's level structure along with the current and next level, and redraws whenever
 * the tournament summary raises PropertyChanged. SetMtt stores the tournament, subscribes and
 * draws once. Loaded removes the handler before adding it again, so reloading the control does not
 * add a second handler on top of the one SetMtt added, and Unloaded detaches it. All drawing goes
 * through SetLevels, which posts its work to the control's dispatcher so it runs on the UI thread
 * whichever thread raised the event. LevelWrapper holds the display form of each level for the
 * items control.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucFallGuysTourInfo.xaml
    /// </summary>
    public partial class ucFallGuysTourInfo : UserControl
    {
        Tournament _mtt;
        /// <summary>
        /// Replaced by the summary's own list on each successful SetLevels run.
        /// </summary>
        List<Level> _levels = new List<Level>(10);
        /// <summary>
        /// Rebuilt from scratch on every SetLevels run and bound as the items source.
        /// </summary>
        List<LevelWrapper> _levelsWrapper;

        public ucFallGuysTourInfo()
        {
            InitializeComponent();
            Translate();

            // These next-level rows become visible only when SetLevels finds a level after the
            // current one.
            lblNextLevel.Visibility = txtNextLevel.Visibility = lblPlayersNextLevel.Visibility = txtPlayersNextLevel.Visibility = Visibility.Collapsed;

            Loaded += UcFallGuysTourInfo_Loaded;
            Unloaded += UcFallGuysTourInfo_Unloaded;
        }

        void UcFallGuysTourInfo_Loaded(object sender, RoutedEventArgs e)
        {
            if (_mtt != null)
            {
                // Removing first keeps a single subscription when SetMtt has already subscribed or
                // the control is loaded again.
                _mtt.Summary.PropertyChanged -= Summary_PropertyChanged;
                _mtt.Summary.PropertyChanged += Summary_PropertyChanged;
                SetLevels();
            }
        }

        /// <summary>
        /// mtt must be non-null because its Summary is dereferenced at once; the control keeps the
        /// tournament for later redraws.
        /// </summary>
        public void SetMtt(Tournament mtt)
        {
            _mtt = mtt;
            _mtt.Summary.PropertyChanged += Summary_PropertyChanged;
            SetLevels();
        }

        void UcFallGuysTourInfo_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_mtt != null)
                _mtt.Summary.PropertyChanged -= Summary_PropertyChanged;
        }

        void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetLevels();
        }

        void Translate()
        {
            txtTitle.Text = string.Concat(Dic.Get("GlobalFallGuys"), " ", Dic.Get("GlobalStructure"));
            lblCurrentLevel.Text = Dic.Get("GlobalCurrent") + " " + Dic.Get("GlobalLevel").ToLower() + ":";
            lblNextLevel.Text = Dic.Get("GlobalNext") + " " + Dic.Get("GlobalLevel").ToLower() + ":";
            lblPlayersNextLevel.Text = Dic.Get("GlobalPlayersForNextLevel") + ":";
            lblPrizesAt.Text = Dic.Get("GlobalPrizesAt") + ":";
            colLevel.Text = Dic.Get("GlobalLevel");
            colNoPlayers.Text = Dic.Get("GlobalNoPlayers");
            colGameType.Text = Dic.Get("LobbyType");
            colLimitType.Text = Dic.Get("GlobalLimit") + " " + Dic.Get("GlobalType");
        }

        void SetLevels()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Read inside the posted action, so it reflects the summary at the time the
                    // dispatcher runs the work, not when the event fired.
                    TournamentSummary sumary = _mtt.Summary;

                    // With no levels, the method logs and returns, leaving whatever was drawn
                    // before.
                    if (sumary.LevelsForApps == null || sumary.LevelsForApps.Count == 0)
                    {
                        Logger.Log("ERROR! FallGuys LevelsForApps list is empty!");
                        return;
                    }

                    _levels = sumary.LevelsForApps;
                    _levelsWrapper = new List<LevelWrapper>(_levels.Count);

                    // For StartWith values -1, 50, 20, the column reads "50+", "50", "20".
                    _levels.ForEach(level => 
                        {
                            // if first items StartWith == -1 then add '+' to the second items StartWith
                            _levelsWrapper.Add(new LevelWrapper
                            {
                                Level = level.LevelNumber,
                                StartWith = level.StartWith == -1 ? string.Format("{0}+", _levels[1].StartWith) : string.Format("{0}", level.StartWith),
                                Variant = level.Variant,
                                LimitType = level.LimitType
                            });
                        });

                    icStructure.ItemsSource = _levelsWrapper;
                    CyneNor.Converters.VariantTypeToStringConverter varTypeConverter = new Converters.VariantTypeToStringConverter();

                    // A current level of 0 hides the current-level panel and skips the next-level
                    // and prizes text.
                    if (sumary.FallGuysCurrentLevel == 0)
                    {
                        dpCurrentLevelInfo.Visibility = Visibility.Collapsed;
                        return;
                    }

                    dpCurrentLevelInfo.Visibility = Visibility.Visible;
                    // FallGuysCurrentLevel counts from 1, so level 3 reads _levels[2].
                    txtCurrentLevel.Text = string.Format("{0}/{1} - ", sumary.FallGuysCurrentLevel, sumary.FallGuysTotalLevels) // 1/10 -
                            + string.Format("{0} - ", varTypeConverter.Convert(_levels[sumary.FallGuysCurrentLevel - 1].Variant, null, null, null)) // HOLD 'EM -
                            + Util.GetLimitString(_levels[sumary.FallGuysCurrentLevel - 1].LimitType); // NO LIMIT

                    // The next level exists when Count exceeds the current level, and it sits at
                    // index current. With 10 levels and current 10, the next-level rows are not
                    // updated.
                    if (_levels.Count > sumary.FallGuysCurrentLevel)
                    {
                        lblNextLevel.Visibility = txtNextLevel.Visibility = lblPlayersNextLevel.Visibility = txtPlayersNextLevel.Visibility = Visibility.Visible;
                        txtNextLevel.Text = string.Format("{0} - ", sumary.FallGuysCurrentLevel + 1) // 2 -
                           + string.Format("{0} - ", varTypeConverter.Convert(_levels[sumary.FallGuysCurrentLevel].Variant, null, null, null)) // HOLD 'EM -
                           + Util.GetLimitString(_levels[sumary.FallGuysCurrentLevel].LimitType); // NO LIMIT
                        txtPlayersNextLevel.Text = sumary.FallGuysNextLevelStartsWith.ToString();
                    }

                    // Prizes are shown at the last level, whose number equals the level count.
                    txtPrizesAt.Text = string.Format("{0} {1}", Dic.Get("GlobalLevel") , _levels.Count);
                }));
        }
    }

    /// <summary>
    /// StartWith is a string so it can carry the "+" suffix set in SetLevels.
    /// </summary>
    public class LevelWrapper
    {
        public int Level { get; set; }
        public string StartWith { get; set; }
        public VariantType2 Variant { get; set; }
        public LimitType LimitType { get; set; }
    }
}
