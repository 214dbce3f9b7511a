/*
 * Shows next-day details for a multi-day tournament: the next day's name, its local start time,
 * how starting chips are carried over, when the current day ends and, in player-count mode, the
 * player count for the next level. SetMtt stores the tournament, subscribes to its summary's
 * PropertyChanged and draws once. Every later change redraws through UpdateInfoValues, which posts
 * its work to the dispatcher, and Unloaded detaches the handler. Translate fills the fixed labels
 * from the dictionary during construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyneNor.Server;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucMultiDayTourInfo.xaml
    /// </summary>
    public partial class ucMultiDayTourInfo : UserControl
    {
        Tournament _mtt;

        public ucMultiDayTourInfo()
        {
            InitializeComponent();
            Translate();

            // No Loaded handler re-subscribes, so a control that is unloaded and shown again
            // updates only after another SetMtt call.
            Unloaded += UcInfo_Unloaded;
        }

        /// <summary>
        /// mtt must be non-null, since its Summary is dereferenced immediately.
        /// </summary>
        public void SetMtt(Tournament mtt)
        {
            _mtt = mtt;
            _mtt.Summary.PropertyChanged += Summary_PropertyChanged;
            UpdateInfoValues();
        }

        void UcInfo_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_mtt != null)
                _mtt.Summary.PropertyChanged -= Summary_PropertyChanged;
        }

        void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateInfoValues();
        }

        void UpdateInfoValues()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    TournamentSummary nextDaySumary = _mtt.Summary;
                    // Without a configuration, the method logs and returns, leaving the fields as
                    // they were.
                    if (nextDaySumary.MultiDayTournamentConfiguration == null)
                    {
                        Logger.Log("ERROR! Multi Day Tournament configuration is not set!");
                        return;
                    }
                    Models.MultiDayTournamentsConfiguration mdtc = nextDaySumary.MultiDayTournamentConfiguration;
                    txtName.Text = mdtc.NextDayTournamentConfiguration.NextDayTournamentName;
                    // Converted to local time and formatted as abbreviated month, day, year and
                    // 12-hour time with AM/PM.
                    txtSchedule.Text = mdtc.NextDayTournamentConfiguration.NextDayStarting.ToLocalTime().ToString("MMM d, yyyy, hh:mm tt");
                    txtStartingChips.Text = GetStartingChips(nextDaySumary);
                    txtCurrentLevelEnds.Text = GetLevelEndsString(mdtc);

                    // BlindLevelOrPlayersLeft is a player count only in PlayersLeft mode, so only
                    // then is it shown as players for the next level.
                    if (mdtc.TournamentEndsOn == Models.MultiDayTournamentEndsOn.PlayersLeft)
                    {
                        txtPlayersNextLevel.Text = mdtc.BlindLevelOrPlayersLeft.ToString();
                        lblPlayersNextLevel.Visibility = txtPlayersNextLevel.Visibility = Visibility.Visible;
                    }
                }));
        }

        /// <summary>
        /// Maps the two carry-over flags to a dictionary text. When chips are summed but not
        /// carried to a new level, no branch matches and the result is an empty string.
        /// </summary>
        string GetStartingChips(TournamentSummary nextDaySummary)
        {
            Models.MultiDayTournamentsConfiguration mdtc = nextDaySummary.MultiDayTournamentConfiguration;

            bool sumChips = mdtc.NextDayTournamentConfiguration.NextDaySumChips;
            bool newLvl = mdtc.NextDayTournamentConfiguration.NextDayCarryChipsToNewLevel;
            string retval = string.Empty;

            if (newLvl && sumChips)
            {
                return Dic.Get("SumOfAllChipsFromPrevDays");
            }
            else if (newLvl && !sumChips)
            {
                return Dic.Get("CarriedChipsFromPrevDay");
            }
            else if (!newLvl && !sumChips)
            {
                return Dic.Get("FreshStack");
            }

            return retval;
        }

        string GetLevelEndsString(Models.MultiDayTournamentsConfiguration mdtc)
        {
            string txt = string.Empty;
            // Puts BlindLevelOrPlayersLeft (for example 12) into the template's placeholder.
            // NotDefined, or any other value, leaves the text empty.
            switch (mdtc.TournamentEndsOn)
            {
                case Models.MultiDayTournamentEndsOn.BlindLevel:                    
                    txt = string.Format(Dic.Get("AfterBlindLevelX"), mdtc.BlindLevelOrPlayersLeft);
                    break;

                case Models.MultiDayTournamentEndsOn.PlayersLeft:
                    txt = string.Format(Dic.Get("WhenXPlayersLeft"), mdtc.BlindLevelOrPlayersLeft);
                    break;
                case Models.MultiDayTournamentEndsOn.NotDefined:
                    break;
            }
            return txt;
        }


        void Translate()
        {
            // The null fallback keeps these two texts empty when a key is missing.
            txtTitle.Text = Dic.Get("NextDayInformation") ?? "";
            lblName.Text = Dic.Get("GlobalName") ?? "";
            lblPlayersNextLevel.Text = Dic.Get("GlobalPlayersForNextLevel") + ":";
            lblStartingChips.Text = Dic.Get("TournamentLobbyStartingChips") + ":";
            lblCurrentLevelEnds.Text = Dic.Get("CurrentLevelEnds") + ":";
            lblSchedule.Text = Dic.Get("Schedule") + ":";
        }
    }
}
