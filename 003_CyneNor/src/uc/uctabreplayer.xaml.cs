/*
 * Keeps a list of recent hands for replay and lets the user replay any hand by typing its number.
 * AddHand builds the entry for the current hand but does not show it. HandCompleted, called later
 * with the same number, puts that entry at the top of the list. The list keeps at most 20 entries.
 */
namespace CyneNor.uc
{
    using CyneNor.Server;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class ucTabReplayer : UserControl
    {
        private ucReplaySingleHand _ucCurrentHand;

        public ucTabReplayer()
        {
            InitializeComponent();
        }

        public void AddHand(long handNumber, System.Collections.Generic.IEnumerable<Card> cards)
        {
            // Only one hand can wait at a time. A second AddHand before HandCompleted replaces the
            // waiting entry.
            _ucCurrentHand = new ucReplaySingleHand();
            _ucCurrentHand.SetCards(cards);
            _ucCurrentHand.HandNumber = handNumber;
        }

        public void HandCompleted(long handNumber)
        {
            // A completion for any other hand number is ignored, and the waiting entry stays in
            // place.
            if (_ucCurrentHand != null && _ucCurrentHand.HandNumber == handNumber)
            {
                panelHands.Children.Insert(0, _ucCurrentHand);
                _ucCurrentHand = null;
                // The oldest entry is always the last one, so dropping it keeps the newest 20.
                if (panelHands.Children.Count > 20) panelHands.Children.RemoveAt(panelHands.Children.Count - 1);
            }
        }

        private void buttonReplay_Click(object sender, RoutedEventArgs e)
        {
            var g = Utility.StrToInt64(txtHandNumber.Text);
            // A parsed value of 0 means there is no hand to replay. The TextChanged handler
            // applies the same rule to enable the button.
            if (g != 0) HandReplayer.ViewReplay(g, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbHandInfo.Text = Dic.Get("HandReplaySpecificHandInfo");
            buttonReplay.Content = Dic.Get("ButtonReplayHand");
        }

        private void txtHandNumber_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.buttonReplay.IsEnabled = Utility.StrToInt64(txtHandNumber.Text) != 0;
        }

        private void txtHandNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter works like the replay button. The key is marked handled so the text box does
            // not process it further.
            if (e.Key != Key.Return) return;
            e.Handled = true;
            this.buttonReplay_Click(sender, e);
        }
    }
}
