/*
 * Shows the end-of-tournament result for a table, with a winner layout if a prize was won and a
 * plain completion layout if not. Show must run before either button is used, because both buttons
 * read the Table it stores.
 */
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using CyneNor.Server;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucTournamentEndPopup.xaml
    /// </summary>
    public partial class ucTournamentEndPopup : UserControl
    {
        #region Ctor
        public ucTournamentEndPopup()
        {
            InitializeComponent();
            txtCongratulations.Text = Dic.Get(@"Congratulations") + "!";
            txtYouveWon.Text = Dic.Get(@"YouveWon");
            btnGoToLobby.Content = Dic.Get(@"TableGoToLobby");
            btnCloseTable.Content = Dic.Get(@"GlobalClose") + " " + Dic.Get(@"OptionTable");
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set by Show; the button handlers rely on it being non-null.
        /// </summary>
        internal Table Table { get; set; }
        #endregion

        #region Functions
        internal void Show(Table table, ServerMsg msg)
        {
            Currency currency = table.Currency;
            Table = table;
            Visibility = Visibility.Visible;
            // Value2 is treated as the prize amount; any positive value selects the winner panel,
            // larger sounds and smaller position text.
            if (msg.Value2 > 0)
            {
                panelWinner.Visibility = Visibility.Visible;
                txtPrizeWon.Text = Formatting.FormatNumberWithUnit(msg.Value2, currency);
                txtYourPosition.Margin = new Thickness(0, 10, 0, 0);
                txtYourPosition.FontSize = (double) Application.Current.Resources["LargeFontSize"];
                SoundPlay.Play(SoundName.RingV1, true, this);
                SoundPlay.Play(SoundName.Congratulation, true, this);
            }
            else
            {
                panelWinner.Visibility = Visibility.Collapsed;
                SoundPlay.Play(SoundName.Completed, true, this);
                txtYourPosition.Margin = new Thickness(0, 50, 0, 30);
                txtYourPosition.FontSize = (double) Application.Current.Resources["ExtraLargeFontSize"];
            }

            // Value holds the finishing position, shown against the registered player count, e.g.
            // "Name: 3 of 50".
            txtYourPosition.Text = $@"{msg.PlayerData.Name}: {msg.Value} of {table.Tour.Summary.NbPlayerRegistered}";
        }
        #endregion

        #region UI Events
        private void btnCloseTable_Click(object sender, RoutedEventArgs e)
        {
            // The table window is looked up by id; if none is found, the click does nothing.
            Window window = Util.FindWindowTable(Table.Id);
            if (window != null) window.Close();
        }

        private void btnGoToLobby_Click(object sender, RoutedEventArgs e)
        {
            // Opens the lobby for this tournament's summary and leaves the table window open.
            Util.ShowTournamentLobby(Table.Tour.Summary, false, false);
        }
        #endregion
    }
}
