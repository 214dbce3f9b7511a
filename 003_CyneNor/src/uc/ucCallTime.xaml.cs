/*
 * Shows the countdown a player must wait out before leaving a table. SetTimer takes the call-time
 * state for a table and stores the table id, activation time and duration. When call time is
 * active, it starts a one-second DispatcherTimer. Each tick recomputes the remaining time from
 * those fields against the current UTC time. At zero it stops, shows a free-to-leave message and
 * sends CallTimeStatus. The start button sends CallTimeAccepted for the stored table, and clicking
 * the dimmed backdrop or X only hides the overlay.
 */
using CyneNor.Models;
using CyneNor.Server;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucCallTime.xaml
    /// </summary>
    public partial class ucCallTime : UserControl, INotifyPropertyChanged
    {
        private DispatcherTimer _callTimer;
        private DateTime _activatedAt;
        /// <summary>
        /// Length of call time in seconds; the tick handler adds it to _activatedAt.
        /// </summary>
        private int _callTimeDuration;
        private int _tableId;
        public ucCallTime()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void SetTimer(int tableId, PlayerCallTime playerCT)
        {
            // A cleared activation time while a timer exists stops the countdown and returns
            // before any field or the button is touched.
            if (_callTimer != null && playerCT.ActivatedAt == DateTime.MinValue)
            {
                _callTimer.Stop();
                return;
            }

            _tableId = tableId;
            _activatedAt = playerCT.ActivatedAt;
            _callTimeDuration = playerCT.CallTimeDuration;

            // The start button is shown only while call time has not been activated.
            Util.SetVisible(btnStartCallTime, !playerCT.IsActivated);

            if (playerCT.IsActivated)
            {
                // Any earlier timer is stopped before it is replaced, so only one keeps ticking.
                _callTimer?.Stop();
                _callTimer = new DispatcherTimer();
                _callTimer.Interval = TimeSpan.FromSeconds(1);
                _callTimer.Tick += new EventHandler(timerTickAsync);

                _callTimer.Start();
            }
        }

        private void timerTickAsync(object sender, EventArgs e)
        {
            TimeSpan callTime;
            // The deadline is compared with UTC now, so ActivatedAt is taken as UTC. Example:
            // activated at 12:00:00 with 120 seconds gives 12:02:00, and a tick at 12:01:15 shows
            // 45 seconds left.
            var lastActivityAt = _activatedAt.AddSeconds(_callTimeDuration);
            callTime = lastActivityAt.Subtract(DateTime.Now.ToUniversalTime());

            if (callTime <= TimeSpan.FromSeconds(0) || _activatedAt == DateTime.MinValue)
            {
                // Stopping first makes the tick that reaches zero the last one, so CallTimeStatus
                // goes out once per countdown.
                _callTimer.Stop();

                txtCallTimer.Text = string.Empty;
                txtCallTimer.Visibility = Visibility.Hidden;
                txtMessage1.Text = "Your Call Time expired, your are free to leave this table.";
                txtMessage1.Foreground = Brushes.LimeGreen;
                txtMessage2.Visibility = Visibility.Hidden;

                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.CallTimeStatus,
                    IdTable = _tableId
                });
            }
            else
            {
                txtCallTimer.Visibility = Visibility.Visible;
                txtCallTimer.Text = Util.TimeSpanToString(callTime);
                txtMessage1.Text = "You can leave when Call Time expires.";
                txtMessage1.Foreground = (SolidColorBrush)Application.Current.Resources["TextBrush"];
                txtMessage2.Visibility = Visibility.Visible;
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a click on the backdrop itself closes the overlay; clicks that bubble up from
            // the inner dialog have another OriginalSource.
            if (e.OriginalSource != Overlay) return;
            BtnClosePopup_Click(sender, e);
        }

        private void BtnStartCallTime_Click(object sender, RoutedEventArgs e)
        {
            // No timer starts here. Accepting just notifies the server for _tableId and hides the
            // overlay.
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.CallTimeAccepted,
                IdTable = _tableId
            });
            this.Visibility = Visibility.Hidden;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
