/*
 * Shows the highest-priority message from the shared CyneNor.BroadcastMessage store as a banner
 * and refreshes it whenever the store raises MessageChanged. Each refresh re-reads the top message
 * on the UI thread, then either hides the banner or shows its text with an animation. The close
 * button removes the top message from the store. The tournament button requests that message's
 * tournament summary from the server and hides the banner locally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucBroadcastMessage.xaml
    /// </summary>
    public partial class ucBroadcastMessage : UserControl
    {
        public bool HideTournamentButton { get; set; }

        public string BroadcastMessage { get; set; }

        public ucBroadcastMessage()
        {
            InitializeComponent();

            tbRegister.Text = Dic.Get("LobbyRegister");

            // Subscribing in the constructor means messages that change before the control is
            // loaded still trigger a refresh.
            CyneNor.BroadcastMessage.MessageChanged += OnMessageChanged;

            this.Loaded += (s, e) =>
            {
                // Removing the handler before adding it leaves exactly one subscription, both on
                // the first load (constructor plus Loaded) and when the control is loaded again
                // after Unloaded detached it.
                CyneNor.BroadcastMessage.MessageChanged -= OnMessageChanged;
                CyneNor.BroadcastMessage.MessageChanged += OnMessageChanged;
            };
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CyneNor.BroadcastMessage.MessageChanged -= OnMessageChanged;
        }

        private void OnMessageChanged()
        {
            // The refresh is queued on the control's dispatcher, so it runs on the UI thread
            // whichever thread raised MessageChanged.
            this.Dispatcher.BeginInvoke(DisplayMessageWithMostPriority);
        }

        private void DisplayMessageWithMostPriority()
        {
            var first = CyneNor.BroadcastMessage.GetTopMessage();

            if (first == null)
            {
                this.Visibility = System.Windows.Visibility.Collapsed;

                (this.Resources["AnimationOff"] as Storyboard).Begin(this);
            }
            else
            {
                // The message text is kept both in the TextBlock and in the public
                // BroadcastMessage property.
                tbMessage.Text = this.BroadcastMessage = first.Message;
                this.Visibility = System.Windows.Visibility.Visible;

                (this.Resources["AnimationOn"] as Storyboard).Begin(this);

                // The button appears only when the message is linked to a tournament template
                // (non-zero id) and the host has not set HideTournamentButton.
                if (first.IdTournamentTemplate != 0 && !HideTournamentButton)
                {
                    btnOpenTournament.Visibility = Visibility.Visible;
                }
                else
                {
                    btnOpenTournament.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CyneNor.BroadcastMessage.RemoveTopMessage();
        }

        private void btnOpenTournament_Click(object sender, RoutedEventArgs e)
        {
            var first = CyneNor.BroadcastMessage.GetTopMessage();

            var idTournamentTemplate = first.IdTournamentTemplate;

            if (idTournamentTemplate != 0)
            {
                // Only the banner is hidden here; the message stays in the store, so it remains
                // the top message on the next refresh.
                var msg = Server.ClientMsg.GetTournamentSummary(idTournamentTemplate);
                OBROZO.Current.Send(msg);

                this.Visibility = System.Windows.Visibility.Collapsed;

                (this.Resources["AnimationOff"] as Storyboard).Begin(this);
            }
        }
    }
}
