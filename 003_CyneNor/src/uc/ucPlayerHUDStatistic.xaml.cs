/*
 * Shows a player's HUD statistics as an overlay. Show makes it visible, sets the avatar and name,
 * and writes each percentage as text, three of them also as arcs. The overlay closes through the
 * close button or a click on the Overlay backdrop.
 */
using CyneNor.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucPlayerHUDStatistic.xaml
    /// </summary>
    public partial class ucPlayerHudStatistic : UserControl
    {
        public ucPlayerHudStatistic()
        {
            InitializeComponent();
        }
        public void Show(PlayerHudStatistic hudStatistic, string playerName, CachedImage avatarImage)
        {
            this.Visibility = Visibility.Visible;

            playerAvatar.PlayerName = playerName ?? "Unknown";
            // The avatar URL is copied only when the given image has a loaded Source. Otherwise
            // the URL from an earlier Show stays.
            if(avatarImage?.Source != null)
            {
                playerAvatar.AvatarUrl = avatarImage.ImageUrl;
            }

            // Arc values are scaled by 0.7. A VPIP of 50 gives an arc Percentage of 35, while the
            // text still reads "50%".
            arcVPIP.Percentage = hudStatistic.VpipPercentage * 0.7;
            txtVPIP.Text = hudStatistic.VpipPercentage.ToString() + "%";

            arcPFR.Percentage = hudStatistic.PrfPercentage * 0.7;
            txtPFR.Text = hudStatistic.PrfPercentage.ToString() + "%";

            arc3Bet.Percentage = hudStatistic.ThreeBetPercentage * 0.7;
            txt3Bet.Text = hudStatistic.ThreeBetPercentage.ToString() + "%";

            txtCBet.Text = hudStatistic.CBetPercentage.ToString() + "%";
            txtSteal.Text = hudStatistic.StealPercentage.ToString() + "%";
            txtCheckRaise.Text = hudStatistic.CheckRaisePercentage.ToString() + "%";
            txtFoldToCBet.Text = hudStatistic.FoldToCBetPercentage.ToString() + "%";
            txtTotalHands.Text = hudStatistic.TotalHands.ToString();
            txtFoldTo3Bet.Text= hudStatistic.FoldThreeBetPercentage.ToString() + "%";
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            // Hidden, not Collapsed, so the control keeps its layout space while invisible.
            this.Visibility = Visibility.Hidden;
        }

        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a release whose original source is the Overlay element itself closes the
            // control. Releases over the content inside report a deeper element and are ignored.
            if (e.OriginalSource != Overlay) return;
            cmdClose_Click(sender, e);
        }
    }
}
