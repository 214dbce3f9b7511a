using CyneNor;
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;



namespace CyneNor.uc
{
    /// <summary>
    /// UI control for displaying the jackpot win animation and results.
    /// </summary>
    public partial class ucJackPot : UserControl
    {
        /// <summary>
        /// Initializes the jackpot control.
        /// </summary>
        public ucJackPot()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the jackpot animation with multiple bonus sounds and final congratulation.
        /// </summary>
        /// <param name="winners">List of jackpot winners.</param>
        /// <param name="summary">Table summary info (used for currency formatting).</param>
        public void Show(List<JackPotWinner> winners, TableSummary summary)
        {
            this.Visibility = Visibility.Visible;

            // Play the bonus sound immediately
            SoundPlay.Play(SoundName.Bonus);

            // Play the bonus sound 4 more times at 0.5s intervals
            Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    Thread.Sleep(500); // wait 0.5 seconds
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SoundPlay.Play(SoundName.Bonus);
                    }));
                }
            });

            // Play congratulation sound after 3.5s total
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(3500);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SoundPlay.Play(SoundName.Congratulation);
                }));
            });

            // Set currency converter based on table currency
            var converter = this.FindResource("MoneyConverter") as MoneyConverter;
            converter.Currency = summary.Currency;

            // Set winner list
            icWinners.ItemsSource = winners;
        }
    }
}
