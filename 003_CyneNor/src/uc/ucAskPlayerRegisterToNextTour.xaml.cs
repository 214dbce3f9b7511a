/*
 * Asks the player whether to register for the next run of a tournament. Show stores the tournament
 * template id, fills in the message, balance and buy-in texts, and makes the control visible.
 * Confirming sends a RegisterToNextSNG message carrying that id and hides the control. Closing, or
 * clicking the backdrop, only hides it.
 */
using CyneNor.Server;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneNor.uc
{
    public partial class ucAskPlayerRegisterToNextTour : UserControl
    {
        private long _tourTemplateId;
        public ucAskPlayerRegisterToNextTour()
        {
            InitializeComponent();

            lblTitle.Text = Dic.Get("GlobalTournament") + " " + Dic.Get("LobbyRegister");
            txtBalanceLabel.Text = Dic.Get("Balance");
            txtBuyInLabel.Text = Dic.Get("GlobalBuyIn");
            cmdYes.Content = Dic.Get("GlobalYes");
            cmdNo.Content = Dic.Get("GlobalNo");
        }

        public void Show(long tourTemplateId, string buyInString, string playerBalance)
        {
            // The id is kept here because the Yes handler has no other way to learn which
            // tournament to register for.
            _tourTemplateId = tourTemplateId;
            txtMessage.Text = Dic.Get("PlaySameTourAgainFor") + " " + buyInString + "?";
            txtBalanceValue.Text = playerBalance;
            txtBuyInValue.Text = buyInString;
            Visibility = Visibility.Visible;
        }

        private void cmdYes_Click(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.RegisterToNextSNG,
                Value = _tourTemplateId
            });
            this.Visibility = Visibility.Collapsed;
        }

        private void cmdClose_Click(object? sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that land on the backdrop itself dismiss the dialog, so clicks on the
            // buttons or text inside it do not.
            if (e.OriginalSource != Overlay) return;
            cmdClose_Click(sender, e);
        }
    }
}
