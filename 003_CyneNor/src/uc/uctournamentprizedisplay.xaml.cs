/*
 * Shows a tournament's prize table and how its prize pool is made up. BindPrizePool must be called
 * first. It subscribes to the tournament's PropertyChanged, builds the registrations, re-buy and
 * add-on summary text, and gives the currency and satellite amount to the converters used by the
 * grid. After that, every property change on the tournament rebuilds the grid and the total on the
 * UI thread from Prizes2.
 */
namespace CyneNor.uc
{
    using CyneNor.Common;
    using CyneNor.Converters;
    using CyneNor.Server;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ucTournamentPrizeDisplay : System.Windows.Controls.UserControl
    {
        private Tournament _tour;

        public ucTournamentPrizeDisplay()
        {
            InitializeComponent();
            this.colPrize.Header = Dic.Get("TournamentPrize");
            this.colPool.Header = Dic.Get("TournamentPool");
        }

        public void BindPrizePool(Tournament tour)
        {
            // keep reference
            if (this._tour != null)
                this._tour.PropertyChanged -= this._tour_PropertyChanged;
            this._tour = tour;
            // Removing the handler before adding it stops it from being attached twice when the
            // same tournament is bound again.
            this._tour.PropertyChanged -= this._tour_PropertyChanged;
            this._tour.PropertyChanged += new PropertyChangedEventHandler(this._tour_PropertyChanged);

            // The pool is shown for at least the minimum number of players. For example, 7
            // registered with a minimum of 10 shows "10 ... @".
            var nbPlayers = Math.Max(tour.Summary.NbPlayerRegistered, tour.Summary.MinPlayers);
            var buyinsText = new StringBuilder();
            buyinsText.AppendFormat("{0} {1} @ ", nbPlayers, Dic.Get("TournamentRegistrations"));
            // Freerolls and free initial buy-ins show the free text instead of an entry fee.
            if (tour.Summary.Freeroll || tour.Summary.InitialBuyFree)
                buyinsText.Append(Dic.Get("GlobalFree"));
            else
                buyinsText.Append(Formatting.FormatNumberWithUnit(tour.Summary.EntryFee, tour.Summary.Currency, FormatingMode.None));

            // Re-buy and add-on lines are added only when they were used, and each is priced at
            // the entry fee.
            if (tour.Summary.NbRebuyUsed > 0)
            {
                buyinsText.Append(System.Environment.NewLine);
                buyinsText.AppendFormat("{0} Re-Buy @ {1}", tour.Summary.NbRebuyUsed, Formatting.FormatNumberWithUnit(tour.Summary.EntryFee, tour.Summary.Currency, FormatingMode.None));
            }

            if (tour.Summary.NbAddonUsed > 0)
            {
                buyinsText.Append(System.Environment.NewLine);
                buyinsText.AppendFormat("{0} Add-On @ {1}", tour.Summary.NbAddonUsed, Formatting.FormatNumberWithUnit(tour.Summary.EntryFee, tour.Summary.Currency, FormatingMode.None));
            }

            this.lblPrizePoolCalcul.Content = buyinsText.ToString();
            this.lblPrizePoolCalcul.Visibility = Visibility.Visible;

            (this.FindResource("TicketsToColumnDisplayConverter") as TicketsToColumnDisplayConverter).Currency = this._tour.Summary.Currency;
            var moneyConverter = this.FindResource("MoneyPositionConverter") as PrizeConverter;
            moneyConverter.Currency = this._tour.Summary.Currency;
            moneyConverter.TokenValue = this._tour.Summary.SatelliteAmount;
        }

        private void _tour_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged may be raised off the UI thread, so the grid is updated through the
            // dispatcher. Any property name causes a full rebuild.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (this._tour.Prizes2 != null)
                {
                    // Clearing the grid first stops rows from being added twice on later changes.
                    prizesDataGrid.Items.Clear();

                    this.SetVisibilityOfPrizesColumns(this._tour.Prizes2);

                    foreach (var prize in this._tour.Prizes2)
                    {
                        prizesDataGrid.Items.Add(prize);

                        // Rounds each chip prize down to a multiple of 100 on the prize object
                        // itself, so 1234 becomes 1200. The rounding runs before the total below,
                        // so the total matches the rounded values.
                        if ( prize.Chips !=null )
                            prize.Chips.Amount -= (prize.Chips.Amount % 100);
                    }

                    // display the total prize sum
                    var prizePoolSum = this._tour.Prizes2?.Sum(p => p.Chips?.Amount) ?? 0;

                    // Uses the guaranteed-prize wording whenever a guaranteed amount is set, and
                    // the plain prize-pool wording when it is 0.
                    this.lblPrizePool.Content = string.Format("{0}: {1}"
                          , (this._tour.Summary.PrizeGuaranteed == 0 ? Dic.Get("LobbyPrizePool") : Dic.Get("LobbyGuaranteedPrize"))
                          , Formatting.FormatNumberWithUnit(prizePoolSum, this._tour.Summary.Currency, FormatingMode.DisplayZero));
                }
            }));
        }

        /// <summary>
        /// Each optional reward column is visible only when at least one prize has a non-null value
        /// for it.
        /// </summary>
        private void SetVisibilityOfPrizesColumns(System.Collections.Generic.List<Prize> prizes2)
        {
            Util.SetVisible(this.colTickets, prizes2.Any(x => x.Tickets != null));
            Util.SetVisible(this.colExtTickets, prizes2.Any(x => x.ExternalTickets != null));
            Util.SetVisible(this.colExtPoints, prizes2.Any(x => x.ExternalPoints != null));
        }
    }
}
