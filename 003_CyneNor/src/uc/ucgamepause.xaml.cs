/*
 * Shows an overlay for a table pause, a break or a tournament start. It counts down to a deadline
 * and removes itself from its parent panel when the deadline arrives. Setup must follow
 * construction because the tournament-start texts read the table it stores. Setup also fills in
 * the waiting-player names and the double-stack rebuy option. CanBuyAddOn shows an add-on button
 * with its own one-second countdown, which ends on expiry or through RemoveAddOnOption. The main
 * timer starts on Loaded, and both timers are stopped and released on Unloaded. Both buttons send
 * a BuyChips request and hide themselves.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucGamePause.xaml
    /// </summary>
    public partial class ucGamePause : UserControl
    {
        #region Private members
        private bool _isTournamentStart;
        private DispatcherTimer _timer;
        private DispatcherTimer _timerAddon;

        /// <summary>
        /// Deadline for the main countdown; reaching it removes the control from its parent.
        /// </summary>
        private DateTime _until;
        private DateTime _untilAddon;
        private Table _table;
        /// <summary>
        /// Holds the caller's list itself, so RemoveWaitingName also removes names from that list.
        /// </summary>
        private List<string> _nameWaiting;
        #endregion

        public ucGamePause(bool isTournamentStart)
        {
            InitializeComponent();

            lblRemaining.Text = string.Empty;
            _isTournamentStart = isTournamentStart;
        }
        public void Setup(DateTime until, List<string> waitingOn, bool gameBreak, Table table, ucRebuy rebuy)
        {
            _until = until;
            _table = table;
            // _table is assigned first because Translate reads _table.Tour for a tournament start.
            Translate(_isTournamentStart);
            if (gameBreak)
            {
                // Queued on the dispatcher, this runs after Translate's texts and overrides the
                // pause title.
                this
                    .Dispatcher
                    .BeginInvoke(new Action(() =>
                    {
                        lblPause.Text = "Break";
                    }));
            }
            // Waiting names replace the translated body text; a null or empty list keeps that
            // text.
            if (waitingOn != null && waitingOn.Count > 0)
            {
                _nameWaiting = waitingOn;
                SetText();
            }

            Util.SetVisibleDispatch(cmdAddon, false);
            // With double rebuy, the button appears when a rebuy can be taken, and the warning
            // appears otherwise.
            if(_isTournamentStart && table.Tour.Summary.DoubleRebuy)
            {
                if(table.Tour.CanTakeRebuy)
                {
                    Util.SetVisibleDispatch(cmdRebuy2x, true);
                }
                else
                {
                    Util.SetVisibleDispatch(lblRebuy2xWarning, true);
                }
            }
        }
        public void CanBuyAddOn()
        {
            Util.SetVisibleDispatch(cmdAddon, true);
            // The deadline is reset on every call, but the timer is created only once. Example:
            // with AddOnBreakDuration 5, the countdown ends five minutes from the latest call.
            _untilAddon = DateTime.Now.AddMinutes(SettingsLocal.Current.AddOnBreakDuration);
            if (_timerAddon == null)
            {
                _timerAddon = new DispatcherTimer();
                _timerAddon.Interval = TimeSpan.FromSeconds(1.0);
                _timerAddon.Tick += _timerAddon_Tick;
                _timerAddon.Start();
            }
        }
        public void RemoveAddOnOption()
        {
            Util.SetVisibleDispatch(cmdAddon, false);
            if (_timerAddon != null)
            {
                _timerAddon.Stop();
                _timerAddon.Tick -= _timerAddon_Tick;
                _timerAddon = null;
            }
        }
        public void RemoveWaitingName(string name)
        {
            if (_nameWaiting == null)
            {
                return;
            }

            // Only the first matching name is removed. Removing the last name hides the whole
            // overlay without removing it from the panel.
            if (_nameWaiting.Remove(name))
            {
                if (_nameWaiting.Count == 0)
                {
                    Util.SetVisibleDispatch(this, false);
                }
                else
                {
                    this
                        .Dispatcher
                        .BeginInvoke(new Action(() =>
                        {
                            SetText();
                        }));
                }
            }
        }
        private void Translate(bool isTournamentStart)
        {
            if (isTournamentStart)
            {
                lblPause.Text = Dic.Get("TournamentGetReady");
                lblText.Text = Dic.Get("TournamentBegin");
                cmdRebuy2x.Content = string.Format(
                    Dic.Get("TournamentDoubleStackAdditional"), 
                    _table.Tour.Summary.TournamentStartupChips);
                lblRebuy2xWarning.Text = string.Format(
                    Dic.Get("TournamentDoubleStackWarning"), 
                    _table.Tour.Summary.TournamentStartupChips);
            }
            else
            {
                lblPause.Text = Dic.Get("TablePause");
                lblText.Text = Dic.Get("TablePauseStartIn");
            }
            cmdAddon.Content = Dic.Get("GlobalAddOn") + "...";
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += _timerWaitingMTT_Tick;
            _timer.Start();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Tick -= _timerWaitingMTT_Tick;
                _timer.Stop();                
                _timer = null;
            }
            if (_timerAddon != null)
            {
                _timerAddon.Tick -= _timerAddon_Tick;
                _timerAddon.Stop();
                _timerAddon = null;
            }
        }
        private void _timerAddon_Tick(object sender, EventArgs e)
        {
            var span = _untilAddon.Subtract(DateTime.Now);
            // Below one second, the countdown stops and the add-on button is hidden instead of
            // showing zero.
            if (span < TimeSpan.FromSeconds(1))
            {
                _timerAddon.Stop();
                Util.SetVisibleDispatch(cmdAddon, false);
            }
            else
            {
                cmdAddon.Content = Dic.Get("GlobalAddOn") + "... " + Util.TimeSpanToString(span);
            }
        }
        private void _timerWaitingMTT_Tick(object sender, EventArgs e)
        {
            var span = _until.Subtract(DateTime.Now);
            // Example: with the deadline at 10:00:00 and now at 09:59:59.4, the span is 0.6 s, so
            // the control removes itself from its Panel parent.
            if (span < TimeSpan.FromSeconds(1))
            {
                _timer.Stop();
                (Parent as Panel).Children.Remove(this);
            }
            else
            {
                lblRemaining.Text = Util.TimeSpanToString(span);
            }            
        }
        private void SetText()
        {
            // Names are joined with commas and no spaces.
            lblText.Text = Dic.Get("TableWaitingOn") + " " + string.Join(",", _nameWaiting);
        }
        private void cmdAddon_Click(object sender, RoutedEventArgs e)
        {
            // The button is hidden before sending, which allows only one click; the add-on passes
            // 1 and the double-stack rebuy passes 2 to BuyChips.
            cmdAddon.Visibility = Visibility.Collapsed;
            OBROZO.Current.Send(ClientMsg.BuyChips(_table.Id, 1, _table.Tour.Id));
        }
        private void cmdRebuy2X_Click(object sender, RoutedEventArgs e)
        {
            cmdRebuy2x.Visibility = Visibility.Collapsed;
            OBROZO.Current.Send(ClientMsg.BuyChips(_table.Id, 2, _table.Tour.Id));
        }
    }
}
