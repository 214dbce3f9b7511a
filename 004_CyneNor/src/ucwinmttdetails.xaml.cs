/*
 * Shows a tournament's players in a grid sorted by position, then name. The constructor translates
 * the headers outside the designer. Init must be called once to attach the tournament, hide the
 * bounty column when unused, subscribe to changes and queue binding and sorting. Player-list
 * changes queue a re-sort, and unloading unsubscribes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for ucmttdetails.xaml
    /// </summary>
    public partial class ucWinMTTDetails : UserControl
    {
        private Tournament _mtt;

        public ucWinMTTDetails()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                Translate();
            }
        }

        private void Translate()
        {
            colPosition.Header = Dic.Get("GlobalPosition");
            colName.Header = Dic.Get("GlobalName");
            colChips.Header = Dic.Get("GlobalChips");
        }

        public void Init(Tournament mtt)
        {
            // Only the first call takes effect, so the handler is never attached twice and later
            // tournaments are ignored.
            if (_mtt != null) return;

            _mtt = mtt;

            if (mtt.Summary.IsBounty == false)
            {
                colBounty.Visibility = System.Windows.Visibility.Collapsed;
            }

            _mtt.OnDataChange += new Tournament.OnDataChangeHandler(_mtt_OnDataChange);
            // Binding and sorting are queued on the dispatcher, so they run after Init returns.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Bind();
                ReSortGrid();
            }));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_mtt != null)
            {
                _mtt.OnDataChange -= new Tournament.OnDataChangeHandler(_mtt_OnDataChange);
            }
        }

        private void Bind()
        {
            dataGrid.ItemsSource = _mtt;
            dataGrid.Items.Refresh();
        }

        void _mtt_OnDataChange(Tournament sender, TournamentChange change)
        {
            if (change == TournamentChange.PlayerListChanged)
            {
                // The re-sort is queued through the dispatcher so that it runs on the control's
                // thread.
                this.Dispatcher.BeginInvoke(new Action(ReSortGrid));
            }
        }

        private void ReSortGrid()
        {
            dataGrid.Items.SortDescriptions.Clear();
            // Ties on Position fall back to Name, so two players at position 3 appear
            // alphabetically.
            dataGrid.Items.SortDescriptions.Add(new SortDescription("Position", ListSortDirection.Ascending));
            dataGrid.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            dataGrid.Items.Refresh();
        }
    }
}
