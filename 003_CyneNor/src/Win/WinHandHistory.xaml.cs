/*
 * Shows a player's hand history. On load, the window asks the server for the most recent hands.
 * The answer arrives later as a custom message, which the window binds through MostRecentHands.
 * The Show Games button fetches table sessions over the REST API, either as the last N sessions or
 * as a date range, for cash games or tournaments depending on the tab. Picking a session then
 * loads its hands. A replay can start from a hand's button, from the command or from a typed hand
 * id, and each path hands the id to HandReplayer. The window is its own DataContext and raises
 * PropertyChanged for its bindings.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Services;
using CyneNor.uc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneNor.Win
{
    /// <summary>
    /// Interaction logic for WinHandHistory.xaml
    /// </summary>
    public partial class WinHandHistory : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds TotalRows from the latest sessions response.
        /// </summary>
        private int _totalSessions;
        private TableSession _selectedSession;
        /// <summary>
        /// Created lazily by the ViewReplayCommand getter.
        /// </summary>
        private RelayCommand _viewReplayCommand;
        public WinHandHistory()
        {
            InitializeComponent();
            // XAML bindings to MostRecentHands, SelectedSession and ViewReplayCommand resolve
            // against this window.
            DataContext = this;
            Translate();

            Loaded += WinHandHistory_Loaded;

            // The handler is removed on Closed so the long-lived OBROZO.Current event no longer
            // references a closed window.
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            Closed += (s, args) => OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
        }

        private void WinHandHistory_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);

            // No result is returned here; the reply comes back through Current_OnCustomMessage.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.HandHistory }); // request most recent hands
        }

        private void Translate()
        {
            buttonReplay.Content = Dic.Get("ButtonReplayHand");
            gbRecentHands.Header = Dic.Get("MostRecentHands") + ":";
        }

        public ICommand ViewReplayCommand
        {
            // Built on first access and then reused; the parameter goes to
            // ViewReplayCommandExecute, which casts it to long.
            get => _viewReplayCommand ?? (
                _viewReplayCommand = new RelayCommand(param => ViewReplayCommandExecute(param)));
        }
        /// <summary>
        /// An auto-property raises no change notification, so the message handler replaces the
        /// collection and then raises PropertyChanged itself.
        /// </summary>
        public ObservableCollection<HandPlayed> MostRecentHands
        {
            get;
            set;
        }
        public TableSession SelectedSession
        {
            get => _selectedSession;
            set
            {
                // Setting the same session again does not reload its hands.
                if (_selectedSession == value)
                    return;
                _selectedSession = value;
                OnPropertyChanged();

                // The previous session's hands and count are cleared first; with a null selection
                // they stay cleared at "0".
                icHands.ItemsSource = null;
                txtTotalHands.Text = "0";

                if (_selectedSession != null)
                {
                    txtTotalHands.Text = _selectedSession.HandsPlayed.ToString();
                    // Hands are fetched asynchronously through the dispatcher, so the setter
                    // returns at once.
                    Dispatcher.InvokeAsync(async () => await PopulateHandsAsync(_selectedSession.Id));
                }
            }
        }
        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object obj)
        {
            // The handling runs on the window's dispatcher because it touches controls and bound
            // properties.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (type == CustomMessageType.HandHistory)
                {
                    HandHistory hh = obj as HandHistory;
                    // An empty list leaves the earlier collection and visibility unchanged.
                    if (hh.Hands.Count > 0)
                    {
                        MostRecentHands = new ObservableCollection<HandPlayed>(hh.Hands);
                        Util.SetVisibleDispatch(gbRecentHands, true); // make sure the controls are visible
                        OnPropertyChanged("MostRecentHands");
                    }
                }
            }));
        }
        /// <summary>
        /// The finally block hides the spinner even when the request throws; a null result clears
        /// the grid.
        /// </summary>
        private async Task PopulateDataGridAsync(DateTime? from, DateTime? to, int? offset, int? limit)
        {
            Util.SetVisibleDispatch(tablesLoadingAnimation, true);
            try
            {
                var sessions = await GetSessionsAsync(from, to, offset, limit);
                dgSessions.ItemsSource = sessions;
            }
            finally
            {
                Util.SetVisibleDispatch(tablesLoadingAnimation, false);
            }
        }
        /// <summary>
        /// Same pattern as PopulateDataGridAsync, sharing the same loading animation.
        /// </summary>
        private async Task PopulateHandsAsync(int handsSessionId, int? offset = null, int? limit = null)
        {
            Util.SetVisibleDispatch(tablesLoadingAnimation, true);
            try
            {
                var hands = await GetHandsAsync(handsSessionId, offset, limit);
                icHands.ItemsSource = hands;
            }
            finally
            {
                Util.SetVisibleDispatch(tablesLoadingAnimation, false);
            }
        }
        /// <summary>
        /// Only the arguments that are given become query parameters. For example, asking for the
        /// last 25 sessions sends offset "0" and limit "25" with no dates.
        /// </summary>
        public async Task<IEnumerable<TableSession>> GetSessionsAsync(DateTime? from, DateTime? to,
                                                                        int? offset = null, int? limit = null)
        {
            var queryParams = new Dictionary<string, string>();

            // yyyy-MM-dd drops the time of day, so bounds are whole days.
            if (from != null) queryParams["from"] = from.Value.ToString("yyyy-MM-dd");
            if (to != null) queryParams["to"] = to.Value.ToString("yyyy-MM-dd");
            if (offset != null) queryParams["offset"] = offset.ToString();
            if (limit != null) queryParams["limit"] = limit.ToString();

            // When neither tab is checked, the value stays 2 (cash games).
            int sessionType = 2;
            if (tabCashgames.IsChecked == true)
                sessionType = 2; // cash games on
            else if (tabTournaments.IsChecked == true)
                sessionType = 3; // tournaments on
            queryParams["sessionType"] = sessionType.ToString();

            var response = await RestApiClientService.Current.GetAsyncRaw<TableSessionsResponse>("v1/player/tablesessions/get", queryParams, true);
            // A null response yields null, and the caller binds that as an empty grid.
            if (response == null) return null;

            _totalSessions = response.TotalRows;
            return response.Sessions;
        }
        public async Task<IEnumerable<HandInfo>> GetHandsAsync(int handsSessionId, int? offset = null, int? limit = null)
        {
            var queryParams = new Dictionary<string, string>();
            queryParams["handsSessionId"] = handsSessionId.ToString();

            if (offset != null) queryParams["offset"] = offset.ToString();
            if (limit != null) queryParams["limit"] = limit.ToString();

            var response = await RestApiClientService.Current.GetAsyncRaw<HandsResponse>("v1/player/sessionhands/get", queryParams, true);
            if (response == null) return null;

            return response.Hands;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name, so OnPropertyChanged() in the
        /// SelectedSession setter reports "SelectedSession".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void tabButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void tbLastTablesCount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput runs before text is inserted, so any input chunk that contains a
            // non-digit, such as "1a", is rejected whole.
            var _regex = new Regex("[^0-9]"); //regex that matches disallowed text
            e.Handled = _regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Clamps the count to 0..1000; typing 1500 turns into "1000". Setting Text raises this
        /// handler again, but the new value is in range, so it stops there. Text too long for an
        /// int fails TryParse and is left as typed.
        /// </summary>
        private void tbLastTablesCount_TextChanged(object sender, TextChangedEventArgs e)
        {
            int val;
            if (int.TryParse(tbLastTablesCount.Text, out val))
            {
                if (val < 0)
                {
                    tbLastTablesCount.Text = "0";
                    tbLastTablesCount.CaretIndex = tbLastTablesCount.Text.Length; // Keeps cursor at end of text box
                    return;
                }
                else if (val > 1000)
                {
                    tbLastTablesCount.Text = "1000";
                    tbLastTablesCount.CaretIndex = tbLastTablesCount.Text.Length; // Keeps cursor at end of text box
                }
            }
        }

        private void btnShowGames_Click(object sender, RoutedEventArgs e)
        {
            // Last-N mode asks for offset 0 and limit N; if the text does not parse, nothing is
            // requested.
            if (rbLastSessions.IsChecked == true) // LAST sessions
            {
                int lastTablesCount;
                if (!int.TryParse(tbLastTablesCount.Text, out lastTablesCount))
                    return;
                Dispatcher.InvokeAsync(async () => await PopulateDataGridAsync(null, null, 0, lastTablesCount));
            }
            else if (rbFromToSessions.IsChecked == true)
            {
                // Either date may be unset, and that bound is then left out of the query.
                var from = this.dateFrom.SelectedDate;
                var to = this.dateTo.SelectedDate;

                Dispatcher.InvokeAsync(async () => await PopulateDataGridAsync(from, to, null, null));
            }
        }

        private void ButtonPlayHand_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the hand id as text.
            HandReplayer.ViewReplay(Utility.StrToInt64(((Button)sender).Tag.ToString()));
            HandReplayer.TryActivateReplayerWindow();
        }
        private void buttonReplay_Click(object sender, RoutedEventArgs e)
        {
            HandReplayer.ViewReplay(Utility.StrToInt64(txtHandReplay.Text));
            HandReplayer.TryActivateReplayerWindow();
        }
        private void ViewReplayCommandExecute(object param)
        {
            // The command parameter must be a boxed long, or the cast throws.
            HandReplayer.ViewReplay((long)param);
            HandReplayer.TryActivateReplayerWindow();
        }

        private void txtHandReplay_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts like the Replay button; Handled keeps the key from going further.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                buttonReplay_Click(sender, e);
            }
        }

        private void txtHandReplay_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Replay is enabled only while the text converts to a nonzero id.
            buttonReplay.IsEnabled = Utility.StrToInt64(txtHandReplay.Text) != 0;
        }
    }
}
