/*
 * Shows a tournament's players in a data grid, sorted by position and then name. Init binds once
 * to a Tournament. It copies the tournament currency into two shared converter resources, hides
 * the bounty column for non-bounty events and subscribes to data changes. It then binds and sorts
 * on the dispatcher. Chip changes re-sort the grid on the UI thread, and the subscription is
 * removed on Unloaded.
 */
using CyneNor.Server;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucMTTDetails.xaml
    /// </summary>
    public partial class ucWinMTTDetails : UserControl
    {
        #region Private members
        Tournament _mtt;
        #endregion

        public ucWinMTTDetails()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }
        private void Translate()
        {
            colPosition.Header = Dic.Get("GlobalPosition");
            colPlayerName.Header = Dic.Get("LobbyPlayerName");
            colChips.Header = Dic.Get("GlobalChips");
            colRebuyCount.Header = Dic.Get("TournamentRebuyCount");
            colBounty.Header = Dic.Get("TournamentBounty");
            colStatus.Header = Dic.Get("GlobalStatus");
        }
        public void Init(Tournament mtt)
        {
            // Later calls are ignored, even with a different tournament.
            if (_mtt != null)
            {
                //already init
                return;
            }

            var convStatus = (Converters.MttStatusConverter)FindResource("MttStatusConverter");
            var convChips = (Converters.MoneyConverter)FindResource("MoneyConverterPlayer");

            _mtt = mtt;
            // The converters are set before the queued binding runs, so the first render already
            // uses the right currency.
            convStatus.Currency = _mtt.Summary.Currency;
            convChips.Currency = _mtt.Summary.Currency;

            if (!mtt.Summary.IsBounty)
            {
                colBounty.Visibility = System.Windows.Visibility.Collapsed;
            }
            _mtt.OnDataChange += _mtt_OnDataChange;
            this
                .Dispatcher
                .BeginInvoke(new Action(() =>
                {                    
                    Bind();
                    ReSortGrid();
                }));
        }
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_mtt != null)
            {
                _mtt.OnDataChange -= _mtt_OnDataChange;
            }
        }
        private void Bind()
        {
            // The tournament itself is the item source, so its enumeration supplies the grid rows.
            dataGrid.ItemsSource = _mtt;
            dataGrid.Items.Refresh();
        }
        private void _mtt_OnDataChange(Tournament sender, TournamentChange change)
        {
            // Only chip changes trigger a re-sort; other changes are handled by the grid's own
            // bindings.
            if (change == TournamentChange.Chips)
            {
                this
                    .Dispatcher
                    .BeginInvoke(new Action(() =>
                    {
                        ReSortGrid();
                    }));
            }
        }
        private void ReSortGrid()
        {
            // Clearing first keeps sort descriptions from piling up on every chip update. Name
            // breaks ties between equal positions.
            dataGrid.Items.SortDescriptions.Clear();
            dataGrid.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Position", System.ComponentModel.ListSortDirection.Ascending));
            dataGrid.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            dataGrid.Items.Refresh();            
        }
    }
}
