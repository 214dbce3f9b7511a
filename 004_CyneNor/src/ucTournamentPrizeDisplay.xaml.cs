/*
 * Shows a tournament's prize pool: a heading with the summed prize amounts, a text breakdown of
 * registrations, re-buys and add-ons, and a grid of prize rows. BindPrizePool does all the work in
 * one call. It sets the currency and satellite amount on the shared money converter before filling
 * the grid. The grid gets rounded copies of each prize, so the tournament's own prize objects keep
 * their amounts.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using CyneNorServer;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridTemplateColumn = System.Windows.Controls.DataGridTemplateColumn;
using Grid = System.Windows.Controls.Grid;
using Keyboard = System.Windows.Input.Keyboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Key = System.Windows.Input.Key;
using Label = System.Windows.Controls.Label;
using Panel = System.Windows.Controls.Panel;
using ToolTip = System.Windows.Controls.ToolTip;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for ucTournamentPrizeDisplay.xaml
    /// </summary>
    public partial class ucTournamentPrizeDisplay : UserControl
    {
        public ucTournamentPrizeDisplay()
        {
            this.InitializeComponent();
        }

        private static T ShallowCopy<T>(T item)
        {
            // MemberwiseClone is protected on object, so it is reached through reflection; the
            // result is a new object with the same field values.
            return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, null);
        }

        public void BindPrizePool(Tournament tour)
        {
            // The estimate takes the larger of registered and minimum players, e.g. 12 registered
            // with a minimum of 20 gives 20.
            var nbPlayersEstimate = Math.Max(tour.Summary.NbPlayerRegistered, tour.Summary.MinPlayers);
            // A null prize list counts as a total of 0.
            var guaranteed = tour.Prizes?.Sum(p => p.Amount) ?? 0;

            // A PrizeGuaranteed of 0 selects the plain prize-pool caption; any other value selects
            // the guaranteed caption.
            lblPrizePool.Content = $@"{(tour.Summary.PrizeGuaranteed == 0 ? Dic.Get("LobbyPrizePool") : Dic.Get("LobbyGuaranteedPrize"))}: {Formatting.FormatNumberWithUnit(guaranteed, tour.Summary.Currency)}";

            var sbPrizeCalc = new StringBuilder();
            sbPrizeCalc.AppendFormat("{0} Registrations @ ", nbPlayersEstimate);
            if (tour.Summary.Freeroll || tour.Summary.InitialBuyFree)
            {
                sbPrizeCalc.Append(Dic.Get("GlobalFree"));
            }
            else
            {
                sbPrizeCalc.Append(Formatting.FormatNumberWithUnit(tour.Summary.EntryFee, tour.Summary.Currency));
            }
            if (tour.Summary.NbRebuyUsed > 0)
            {
                sbPrizeCalc.Append(Environment.NewLine);
                // Re-buys and add-ons are both priced with the entry fee.
                sbPrizeCalc.AppendFormat("{0} Re-Buy @ {1}", tour.Summary.NbRebuyUsed, Formatting.FormatNumberWithUnit(tour.Summary.EntryFee, tour.Summary.Currency));
            }
            if (tour.Summary.NbAddonUsed > 0)
            {
                sbPrizeCalc.Append(Environment.NewLine);
                sbPrizeCalc.AppendFormat("{0} Add-On @ {1}", tour.Summary.NbAddonUsed, Formatting.FormatNumberWithUnit(tour.Summary.EntryFee, tour.Summary.Currency));
            }
            lblPrizePoolCalcul.Content = sbPrizeCalc.ToString();
            lblPrizePoolCalcul.Visibility = Visibility.Visible;

            // Clearing first stops rows from piling up when the control is bound again.
            gPrize.Items.Clear();
            var moneyConverter = FindResource("MoneyPositionConverter") as PrizeConverter;
            moneyConverter.Currency = tour.Summary.Currency;
            moneyConverter.TokenValue = tour.Summary.SatelliteAmount;
            if (tour.Prizes != null)
            {
                foreach (var prize in tour.Prizes)
                {
                    // round down to whole hundreds
                    var shownPrize = ShallowCopy(prize);
                    // For example, 1250 becomes 1250 - 50 = 1200; only the copy changes.
                    shownPrize.Amount = prize.Amount - (prize.Amount % 100);
                    gPrize.Items.Add(shownPrize);
                }
            }
        }
    }
}
