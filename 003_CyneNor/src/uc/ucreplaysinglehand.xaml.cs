/*
 * Shows one finished hand in the replay list: a hand number label, a panel of cards and a button
 * that opens the replay for that hand number. The cards can be set from any thread.
 */
namespace CyneNor.uc
{
    using CyneNor.Server;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ucReplaySingleHand : UserControl
    {
        private long _handNumber;

        public ucReplaySingleHand()
        {
            InitializeComponent();
        }

        public long HandNumber
        {
            get { return _handNumber; }
            // Stores the number read by the replay button and also shows it in the label.
            set
            {
                _handNumber = value;
                txtHandNumber.Content = value;
            }
        }

        public void SetCards(IEnumerable<Card> cardsCollection)
        {
            // Card panels can only be changed on their own UI thread, so calls from other threads
            // are queued there with BeginInvoke instead of running directly.
            if (!panelHand.Dispatcher.CheckAccess())
            {
                panelHand.Dispatcher.BeginInvoke(
                    new System.Action(() =>
                    {
                        CardExt.AddCards(panelHand, cardsCollection);
                    }));
            }
            else
            {
                CardExt.AddCards(panelHand, cardsCollection);
            }
        }

        private void cmdViewReplay_Click(object sender, RoutedEventArgs e)
        {
            HandReplayer.ViewReplay(this.HandNumber, null);
        }
    }
}
