/*
 * Shows the lobby for one tournament: its settings, registration state, a live countdown, stack
 * statistics and active tables. Init must be called after construction. It stores the tournament,
 * subscribes to its change events and to server messages, asks the server to start sending view
 * updates, fills the labels and starts a one-second timer. Every handler queues its control work
 * through Dispatcher.BeginInvoke. Window_Unloaded reverses the subscriptions, tells the server the
 * view is closed and stops the timer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CyneNorServer;

namespace CyneNor
{
  public partial class WinTournamentLobby
  {
    /// <summary>
    /// The owning lobby window. Every table in this class is opened through its LoadTable, with
    /// null as the first argument and this tournament as the second.
    /// </summary>
    private readonly WinLobbyUI _lobbyWindow;
    /// <summary>
    /// Created in Init and stopped in Window_Unloaded. Each tick rewrites the countdown labels from
    /// the current Status2.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer _timerWaitingMTT;

    /// <summary>
    /// The window is not usable until Init runs, because Tour stays null and the handlers and the
    /// timer read it.
    /// </summary>
    public WinTournamentLobby(WinLobbyUI lobbyWindow)
    {
      InitializeComponent();
      _lobbyWindow = lobbyWindow;
    }

    private Tournament Tour { get; set; }
    /// <summary>
    /// When true, every table-listing refresh reopens the local player's table if they are seated.
    /// It is not reset here, so this happens on each refresh.
    /// </summary>
    private bool Reconnect { get; set; }

    public void Init(Tournament tour, string password, bool reconnect)
    {
      Reconnect = reconnect;
      Tour = tour;
      // Handlers are attached before the MTTView request goes out, so updates that arrive in reply
      // to it already find their listeners.
      HookEvents();
      ((MoneyConvertor)FindResource("MoneyConverterPlayer")).Currency = Tour.Summary.Currency;
      // Passing true opens the view, with the password. Window_Unloaded sends the matching request
      // with false.
      OBROZO.Current.Send(ClientMsg.MTTView(Tour.Id, true, password));
      ucWinMTTDetails1.Init(tour);
      lblInfoMin.Content = tour.Summary.MinPlayers.ToString();
      lblInfoMax.Content = tour.Summary.MaxPlayers.ToString();
      lblName.Text = tour.Summary.Name;
      Title = Dic.Get("GlobalTournament") + " - " + tour.Summary.Name + " #" + tour.Id;
      var temp = SettingsLocal.Current.TimeToLocal(tour.Summary.DateStarting);
      // DateTime.MinValue means no start date, so the label is left empty.
      lblDateStart.Content = temp == DateTime.MinValue ? "" : Utility.DateTimeToString(temp);
      lblMyPositionTitle.Content = Dic.Get("TournamentLobbyMyPosition") + ":";
      lblInfoPlayersRemainingTitle.Content = Dic.Get("TournamentLobbyPlayersRemaining") + ":";
      lblTournamentStacks.Content = Dic.Get("TournamentLobbyTournamentStacks");
      lblInfoStackHighestTitle.Content = Dic.Get("TournamentLobbyHighestStack") + ":";
      lblInfoStackAverageTitle.Content = Dic.Get("TournamentLobbyAverageStack") + ":";
      lblInfoStackLowestTitle.Content = Dic.Get("TournamentLobbyLowestStack") + ":";
      lblRegisteredPlayers.Content = Dic.Get("TournamentLobbyRegisteredPlayers") + ":";
      lblMinimun.Content = Dic.Get("TournamentLobbyMinimumRegistrations") + ":";
      lblMaximun.Content = Dic.Get("TournamentLobbyMaximumRegistrations") + ":";
      lblNbRebuyAddon.Content = Dic.Get("TournamentLobbyRebuyAddon") + ":";
      lblStartingChips.Content = Dic.Get("TournamentLobbyStartingChips") + ":";
      lblChipAddon.Content = Dic.Get("TournamentLobbyAddonChips") + ":";
      lblBlindIncrease.Content = Dic.Get("TournamentLobbyBlindIncrease") + ":";
      lblNbSatelliteTokenGiven.Content = Dic.Get("TournamentLobbySatelliteTokenNb") + ":";
      lblSatelliteTokenValue.Content = Dic.Get("TournamentLobbySatelliteTokenValue") + ":";

      // The duration is in minutes: 30 gives "30 " followed by the localized minutes word. When it
      // is zero or less, the whole late-registration group is collapsed.
      if (tour.Summary.LateRegistrationDuration > 0)
        lblLateRegistrationTime.Content = string.Format("{0} {1}", tour.Summary.LateRegistrationDuration, Dic.Get("GlobalMinutes"));
      else
        gLateRegistration.Visibility = Visibility.Collapsed;
      lblLateRegistration.Content = Dic.Get("TournamentLobbyLateRegistration");
      lblBuyIn.Content = Dic.Get("GlobalEntryFee") + ": " + tour.Summary.EntryFeeStr;
      lblBuyIn.Visibility = Visibility.Visible;
      // The rebuy fee label is shown only when InitialBuyFree is true. Otherwise it keeps its XAML
      // visibility.
      if (tour.Summary.InitialBuyFree)
      {
        lblRebuyAddOn.Visibility = Visibility.Visible;
        lblRebuyAddOn.Content = Dic.Get("GlobalRebuy") + ": " + tour.Summary.RebuyFeeStr;
      }
      lblInfoStartingChips.Content = tour.Summary.TournamentStartupChips;
      // Addon chips are shown as twice the starting chips: 1500 displays 3000.
      lblInfoAddonChips.Content = tour.Summary.TournamentStartupChips * 2;
      lblInfoBlindIncrease.Content = tour.Summary.PeriodDuration + " minutes";

      // When both limits are zero, the no-addon text appears and the addon-chip row is hidden.
      // Otherwise the label shows rebuys/addons: limits 3 and 1 give "3/1".
      if (tour.Summary.ReBuyNbLimit + tour.Summary.AddOnNbLimit == 0)
      {
        lblInfoRebuy.Content = Dic.Get("TournamentLobbyNoAddon");
        lblChipAddon.Visibility = lblInfoAddonChips.Visibility = Visibility.Collapsed;
      }
      else
        lblInfoRebuy.Content = string.Format("{0}/{1}", tour.Summary.ReBuyNbLimit, tour.Summary.AddOnNbLimit);

      if (tour.Summary.SatelliteAmount > 0)
      {
        gSatelliteTokenGiven.Visibility = Visibility.Visible;
        lblSatelliteNb.Content = tour.NbTokensGiven.ToString();
        lblSatelliteAmount.Content = Formatting.FormatNumberWithUnit(tour.Summary.SatelliteAmount, tour.Summary.Currency);
      }
      else
        gSatelliteTokenGiven.Visibility = Visibility.Collapsed;

      // BindIsStarted calls BindRegistration again and, while the tournament runs, fills the stack
      // statistics and the table list.
      BindNbRegisteredPlayer();
      BindRegistration();
      ucPrizePool.BindPrizePool(tour);
      BindIsStarted();
      // If the tournament is already running and the user is seated, their table opens straight
      // away.
      OpenMyTableIfPossible();
      DisplayAdd();
      // Cleared so nothing stale shows before the first tick, one second later.
      lblTimeRemaining.Content = null;
      _timerWaitingMTT = new System.Windows.Threading.DispatcherTimer
        { Interval = TimeSpan.FromSeconds(1.0) };
      _timerWaitingMTT.Tick += _timerWaitingMTT_Tick;
      _timerWaitingMTT.Start();
    }

    /// <summary>
    /// Opens a table only when the tournament is running, the user is registered and Tour reports
    /// them as playing. It is called from Init, on an ImRegistered change and when a table move
    /// concerns the user.
    /// </summary>
    private void OpenMyTableIfPossible()
    {
      if (!Tour.Summary.IsRunning()) return;
      if ((!Tour.Summary.ImRegistered) || !Tour.IsPlayerPlaying(OBROZO.Current.MyId)) return;
      _lobbyWindow.LoadTable(null, Tour, Tour.GetIdTableOf(OBROZO.Current.MyId));
    }

    /// <summary>
    /// Each subscription here has a matching removal in Window_Unloaded, and the two lists must
    /// stay in step.
    /// </summary>
    private void HookEvents()
    {
      Tour.PropertyChanged += MTT_PropertyChanged;
      Tour.OnDataChange += MTT_OnDataChange;
      Tour.Summary.PropertyChanged += Summary_PropertyChanged;
      OBROZO.Current.OnServerMsg += Current_OnServerMsg;
      OBROZO.Current.OnSettingChanged += Current_OnSettingChanged;
    }

    private void Window_Unloaded(object sender, RoutedEventArgs e)
    {
      // The null checks let unloading complete even if Init never ran.
      if (Tour != null)
      {
        Tour.PropertyChanged -= MTT_PropertyChanged;
        Tour.OnDataChange -= MTT_OnDataChange;
        Tour.Summary.PropertyChanged -= Summary_PropertyChanged;
      }

      OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
      OBROZO.Current.OnSettingChanged -= Current_OnSettingChanged;

      if (Tour != null)
        OBROZO.Current.Send(ClientMsg.MTTView(Tour.Id, false));

      if (_timerWaitingMTT != null)
      {
        _timerWaitingMTT.Stop();
        _timerWaitingMTT.Tick -= _timerWaitingMTT_Tick;
      }
    }

    private void DisplayAdd()
    {
      var text = SettingsLocal.Current.AddTextTournaments;
      // Typing speed is 70 ms per character, so a 40-character text types out over 2.8 seconds.
      var duration = TimeSpan.FromMilliseconds(70 * text.Length);
      AnimationUtil.TypewriteTextblock(text, txtAdd, duration);
    }

    private void Current_OnSettingChanged()
    {
      // Marshalled to the UI thread like the other handlers, because it writes to txtAdd.
      Dispatcher.BeginInvoke(new Action(DisplayAdd));
    }

    private void BindStatsRunning()
    {
      BindMyPosition();

      // Players with zero chips are left out, so the figures cover only remaining stacks. For
      // chips 0, 1000 and 2501: lowest 1000, highest 2501, and the average 1750.5 is truncated to
      // 1750. With no such players, the labels are cleared.
      var t = Tour.Where(p => p.Chips > 0).ToList();
      if (t.Any())
      {
        lblInfoStackLowest.Content = t.Min(p => p.Chips);
        lblInfoStackAverage.Content = (int)t.Average(p => p.Chips);
        lblInfoStackHighest.Content = t.Max(p => p.Chips);
      }
      else
      {
        lblInfoStackLowest.Content = null;
        lblInfoStackAverage.Content = null;
        lblInfoStackHighest.Content = null;
      }
      lblInfoPlayersRemaining.Content = Tour.Summary.PlayerCountLobby;

      UpdateTableListing();
    }

    private void BindMyPosition()
    {
      // A position of 0 is treated as no position and shows a blank label.
      lblMyPosition.Content = Tour.MyPosition != 0 ? Tour.MyPosition.ToString() : null;
    }

    private void BindIsStarted()
    {
      // Switches between the not-started and running layouts. The running layout widens the window
      // to 1000 and shows the tables area.
      if (Tour.Summary.IsRunning())
      {
        gInfoNotStarted.Visibility = Visibility.Collapsed;
        gInfoStarted.Visibility = Visibility.Visible;
        lblTimeRemaining.Visibility = Visibility.Collapsed;
        BindStatsRunning();
        divTables.Visibility = Visibility.Visible;
        Width = 1000;
        cmdViewMyTable.SetVisible(Tour.IsPlayerPlaying(Tour.MyId));
        UpdateTableListing();
      }
      else
      {
        gInfoNotStarted.Visibility = Visibility.Visible;
        gInfoStarted.Visibility = Visibility.Collapsed;
      }
      // The ad text is visible only while registration is coming or the tournament is cancelled.
      txtAdd.SetVisible(Tour.Summary.Status2 == TournamentStatus2.RegistrationComing ||
                        Tour.Summary.Status2 == TournamentStatus2.Cancel);
      BindRegistration();
    }

    private void _timerWaitingMTT_Tick(object sender, EventArgs e)
    {
      // Statuses not listed here leave both labels as the previous tick set them.
      switch (Tour.Summary.Status2)
      {
        case TournamentStatus2.RegistrationOpenSoon:
        case TournamentStatus2.RegistrationOpen:
          lblCountdownContext.Content = Dic.Get("TournamentRegistrationBegin");
          // Before and during normal registration, the countdown runs to DateRegisterAt.
          lblTimeRemaining.Content = Util.TimeRemainingSinceDate(Tour.Summary.DateRegisterAt);
          break;
        case TournamentStatus2.RegistrationComing:
          // With no start date, the labels keep their previous content.
          if (Tour.Summary.DateStarting != DateTime.MinValue)
          {
            lblCountdownContext.Content = Dic.Get("TournamentBegin");
            lblTimeRemaining.Content = Util.TimeRemainingSinceDate(Tour.Summary.DateStarting);
          }
          break;
        case TournamentStatus2.RegistrationLate:
        case TournamentStatus2.RegistrationEnd:
          // While late registration still accepts entries, it counts down to DateRegisterUntil.
          // Otherwise it shows the time elapsed since DateStarting. Both use DateTime.UtcNow, so
          // these summary dates are compared as UTC.
          if (Tour.Summary.Status2 == TournamentStatus2.RegistrationLate && Tour.Summary.CanRegister())
          {
            lblCountdownContext.Content = Dic.Get("TournamentLobbyLateRegistrationCountdown");
            lblTimeRemaining.Content = Util.TimeSpanToString(Tour.Summary.DateRegisterUntil.Subtract(DateTime.UtcNow));
            lblTimeRemaining.Visibility = Visibility.Visible;
          }
          else
          {
            lblCountdownContext.Content = Dic.Get("LobbyRegistrationRunning");
            lblTimeRemaining.Content = Util.TimeSpanToString(DateTime.UtcNow.Subtract(Tour.Summary.DateStarting));
            lblTimeRemaining.Visibility = Visibility.Visible;
          }
          break;
        case TournamentStatus2.Completed:
          lblCountdownContext.Content = Dic.Get("LobbyRegistrationCompleted");
          if (Tour.Summary.DateEnded != DateTime.MinValue)
          {
            // Both ends are converted to local time before subtracting. A start at 18:00 and an
            // end at 21:15 pass a span of 3 hours 15 minutes to TimeSpanToString.
            var start = SettingsLocal.Current.TimeToLocal(Tour.Summary.DateStarting);
            lblTimeRemaining.Content = Util.TimeSpanToString(SettingsLocal.Current.TimeToLocal(Tour.Summary.DateEnded).Subtract(start));
          }
          break;
        case TournamentStatus2.Cancel:
          lblCountdownContext.Content = Dic.Get("LobbyRegistrationCanceled");
          lblTimeRemaining.Content = null;
          break;
      }
    }

    private void BindNbRegisteredPlayer()
    {
      lblInfoRegistered.Content = Tour.Summary.NbPlayerRegistered.ToString();
      // The minimum label turns red while registrations are below MinPlayers: 7 of 10 is red, 10
      // of 10 is white.
      lblInfoMin.Foreground = Tour.Summary.NbPlayerRegistered < Tour.Summary.MinPlayers
                                ? new SolidColorBrush(Colors.Red)
                                : new SolidColorBrush(Colors.White);
    }

    private void BindRegistration()
    {
      cmdRegister.Content = Tour.Summary.ImRegistered ? "UnRegister" : "Register";
      // The button shows when either registering or unregistering is currently allowed.
      cmdRegister.SetVisible(Tour.Summary.CanRegister() || Tour.Summary.CanUnRegister());
    }

    // Event Handler
    private void cmdRegister_Click(object sender, RoutedEventArgs e)
    {
      // The wait cursor is cleared when ImRegistered changes, when a registration-denied message
      // arrives, or on any Tournament property change.
      Cursor = Cursors.Wait;
      // Toggles: it asks to register when not registered and to unregister when registered.
      OBROZO.TournamentRegister(Tour.Id, !(Tour.Summary.ImRegistered));
    }

    #region Table Listing

    private void UpdateTableListing()
    {
      var ls = Tour.GetTablesChips();
      lblActivateTables.Content = String.Format("Actives Tables: {0}", ls.Count);

      // Keeps the selected row by index across the refresh. If the old index is past the new list,
      // for example row 4 with only 3 tables, the next check selects row 0.
      int temp = gTables.SelectedIndex;
      gTables.ItemsSource = ls;
      if (gTables.Items.Count > temp)
        gTables.SelectedIndex = temp;

      if (gTables.SelectedIndex == -1 && gTables.Items.Count > 0)
        gTables.SelectedIndex = 0;

      // Refreshes the player grid for the restored or defaulted selection.
      UpdateListPlayerOfSelectedTable();

      if (Reconnect)
      {
        var idTable = Tour.GetIdTableOf(OBROZO.Current.MyId);
        if (idTable != 0)
          _lobbyWindow.LoadTable(null, Tour, idTable);
      }
    }

    private void gTables_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UpdateListPlayerOfSelectedTable();
    }

    private void UpdateListPlayerOfSelectedTable()
    {
      // With no row selected, the player grid and the view-table button are hidden.
      if (gTables.SelectedIndex == -1)
      {
        gPlayers.Visibility = Visibility.Collapsed;
        cmdViewTable.Visibility = Visibility.Collapsed;
      }
      else
      {
        var tc = gTables.Items[gTables.SelectedIndex] as TableChips;
        // A row that is not a TableChips keeps the previous player list, though the grid is still
        // shown.
        if (tc != null)
        {
          gPlayers.ItemsSource = Tour.GetPlayersAtTable(tc.IdTable);
        }
        gPlayers.Visibility = Visibility.Visible;
        cmdViewTable.Visibility = Visibility.Visible;
      }
    }

    private void gTables_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Only a double-click that lands on a row opens the table. A click on a header or on empty
      // space gives -1.
      if (Util.GetSelectedIndexFromDoubleClick(sender as DataGrid, e.OriginalSource as DependencyObject) != -1)
        cmdViewTable_Click(sender, null);
    }

    private void cmdViewTable_Click(object sender, RoutedEventArgs e)
    {
      // Double-click passes null event args, which are not read here.
      if (gTables.SelectedIndex != -1)
      {
        var tc = gTables.Items[gTables.SelectedIndex] as TableChips;
        _lobbyWindow.LoadTable(null, Tour, tc.IdTable);
      }
    }

    private void cmdViewMyTable_Click(object sender, RoutedEventArgs e)
    {
      var idTable = Tour.GetIdTableOf(Tour.MyId);
      // An id of 0 means the player is not seated, so nothing opens.
      if (idTable != 0)
        _lobbyWindow.LoadTable(null, Tour, idTable);
    }

    #endregion

    #region Event Handlers

    private void MTT_OnDataChange(Tournament sender, TournamentChange change)
    {
      switch (change)
      {
        // Only PlayerUpdate refreshes the statistics. Other change kinds are ignored.
        case TournamentChange.PlayerUpdate:
          Dispatcher.BeginInvoke(new Action(BindStatsRunning));
          break;
      }
    }

    private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
    {
      // Messages for other tournaments are dropped. An IdTournament of 0 passes, as a message not
      // tied to any one tournament.
      if (msg.IdTournament != Tour.Id && msg.IdTournament != 0) return;

      switch (msg.Type)
      {
        case ServerMsgType.TOURNAMENT_TABLE_MOVE:
          // Any table move refreshes the listing. A move of the local player also tries to reopen
          // their table.
          if (msg.IdPlayer == sender.MyId)
            Dispatcher.BeginInvoke(new Action(OpenMyTableIfPossible));
          Dispatcher.BeginInvoke(new Action(UpdateTableListing));
          break;
        case ServerMsgType.TOURNAMENT_NEW_BLINDLEVEL:
        case ServerMsgType.TOURNAMENT_ADD_ON:
          Dispatcher.BeginInvoke(new Action(() => ucPrizePool.BindPrizePool(Tour)));
          break;
        case ServerMsgType.TOURNAMENT_REGISTRATION_DENIED:
          // The three error codes below show a message box and mark the message handled. Other
          // codes only restore the cursor.
          Dispatcher.BeginInvoke(new Action(() => { Cursor = null; }));
          switch (msg.Value)
          {
            case (int)Error.TOURNAMENT_SAME_COMPUTER:
              WPFMessageBox.Show(this, Dic.Get("ErrorSameComputer"),
                  Dic.Get("GlobalError"), MessageBoxButton.OK, MessageBoxImage.Hand);
              msg.Handled();
              break;
            case (int)Error.TOURNAMENT_DEPOSIT_PLAYER_ONLY:
              msg.Handled();
              WPFMessageBox.Show(this, Dic.Get("LobbyPlayersWithDepositOnly"),
                  Dic.Get("GlobalError"), MessageBoxButton.OK, MessageBoxImage.Warning);

              break;
            case (int)Error.TOURNAMENT_REBATE_PLAYERS_ONLY:
              msg.Handled();
              WPFMessageBox.Show(this, Dic.Get("LobbyPlayersWithRakebackOnly"),
                  Dic.Get("GlobalError"), MessageBoxButton.OK, MessageBoxImage.Warning);
              break;
          }
          break;
      }
    }

    private void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // These properties can change whether the tournament counts as running, so the whole
        // layout is re-evaluated.
        case "BlindLevel":
        case "Status2":
        case "DateStarting":
          Dispatcher.BeginInvoke(new Action(BindIsStarted));
          break;
        case "NbPlayerRegistered":
          // A change in registrations rebinds both the prize pool and the counters.
          Dispatcher.BeginInvoke(new Action(() => ucPrizePool.BindPrizePool(Tour)));
          Dispatcher.BeginInvoke(new Action(BindNbRegisteredPlayer));
          break;
        case "NbPlayersActive":
          Dispatcher.BeginInvoke(new Action(BindNbRegisteredPlayer));
          break;
        case "ImRegistered":
          // A confirmed registration change ends the wait and updates the button. If the
          // tournament is running, it may also open the user's table.
          Dispatcher.BeginInvoke(new Action(() =>
          {
            Cursor = null;
            BindRegistration();
            OpenMyTableIfPossible();
          }));
          break;
      }
    }

    private void MTT_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Any Tournament property change clears the wait cursor. "Started" or "Status" reveal the
      // tables area, "TableCount" reloads the listing and "MyPosition" rebinds the position label.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        Cursor = null;
        if (e.PropertyName == "Started" || e.PropertyName == "Status")
        {
          divTables.Visibility = Visibility.Visible;
          Width = 1000;
        }
        else if (e.PropertyName == "TableCount")
        {
          UpdateTableListing();
        }
        else if (e.PropertyName == "MyPosition") BindMyPosition();
      }));
    }
    #endregion
  }
}
