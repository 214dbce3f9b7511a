/*
 * WPF control that shows a tournament player's position, the number of players still in, and live
 * countdowns to the next blind increase and the next break. SetMtt makes it visible and subscribes
 * to the tournament's change events to refresh the position text. SetNextBlindTime stores the two
 * target dates and starts a one-second timer whose ticks rewrite the countdown labels. Unloading
 * stops the timer and drops the handlers, and loading re-attaches the tick handler.
 * DateTime.MinValue marks a date that is not set.
 */
using System;
using System.ComponentModel;
using CyneNor.Server;

namespace CyneNor.uc {
	/// <summary>
	/// Interaction logic for ucPayouts.xaml
	/// </summary>
	public partial class ucPayouts {
		readonly System.Windows.Threading.DispatcherTimer _timer;
		DateTime _dateNextBlind = DateTime.MinValue;
		DateTime _dateNextBreak = DateTime.MinValue;
		Tournament _mtt;
		public ucPayouts() {
			InitializeComponent();
			Visibility = System.Windows.Visibility.Collapsed;

			_timer = new System.Windows.Threading.DispatcherTimer();
			_timer.Interval = TimeSpan.FromSeconds(1);
			_timer.Tick += _timerNextBlind_Tick;
			// Removing before adding keeps exactly one tick handler across repeated Load events,
			// including after Unloaded removed it; the timer restarts only if a date is set.
			Loaded += (s, a) => {
				_timer.Tick -= _timerNextBlind_Tick;
				_timer.Tick += _timerNextBlind_Tick;
				if (_dateNextBlind != DateTime.MinValue || _dateNextBreak != DateTime.MinValue) _timer.Start();
			};

			if (!DesignerProperties.GetIsInDesignMode(this)) {
				Translate();
			}
		}

		private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e) {
			_timer.Stop();
			_timer.Tick -= _timerNextBlind_Tick;
			if (_mtt != null) {
				_mtt.PropertyChanged -= mtt_PropertyChanged;
				_mtt.Summary.PropertyChanged -= Summary_PropertyChanged;
			}
		}

		private void Translate() {
		}

		/// <summary>
		/// Marshals to the UI thread, so property-change handlers on any thread can call it; the
		/// own-position line is written only when the user is registered.
		/// </summary>
		private void SetPosition() {
			Dispatcher.BeginInvoke(new Action(() => {
				if (_mtt.Summary.ImRegistered) {
					lblYourPosition.Text = Dic.Get("TournamentYourPosition") + string.Format(": {0}", _mtt.MyPosition);
				}
				lblOtherPlayers.Text = Dic.Get("TournamentStillIn") + string.Format(": {0}/{1}", _mtt.Summary.NbPlayersActive, _mtt.Summary.NbPlayerRegistered);
			}));
		}
		
		public void SetNextBlindTime(Tournament tour, bool isPause = false) {
			if (!tour.Summary.IsRunning()) return;
			_dateNextBlind = tour.Summary.DateNextBlindChange;
			_dateNextBreak = tour.Summary.DateNextPause;
			_timer.Start();
			Dispatcher.BeginInvoke(new Action(() => {
				bool isBlind = _dateNextBlind < _dateNextBreak && _dateNextBlind != DateTime.MinValue;
				bool isBlindAfterBreak = _dateNextBlind > DateTime.Now && _dateNextBreak < DateTime.Now && _dateNextBreak != DateTime.MinValue;
				bool forceBlind = _dateNextBlind != DateTime.MinValue && _dateNextBreak == DateTime.MinValue;
				// The && binds tighter than ||, so isPause suppresses only the forceBlind case. A
				// blind date with no break date shows the label unless paused, while a blind date
				// before a pending break shows it even when paused.
				Util.SetVisible(lblBlindIncrease, isBlind || isBlindAfterBreak || forceBlind && !isPause);
				Util.SetVisible(lblBreak, _dateNextBreak > DateTime.Now && !isPause);
			}));
		}

		private void _timerNextBlind_Tick(object sender, EventArgs e) {
			if (_dateNextBlind != DateTime.MinValue) {
				TimeSpan ts = _dateNextBlind.Subtract(DateTime.Now);
				if (ts.TotalSeconds < 0) {
					lblBlindIncrease.Text = Dic.Get("TournamentBlindIncreaseNextHand");
				} else {
					// Remaining time shows as whole minutes and two-digit seconds, so 125 seconds
					// gives 2:05. Once the date has passed, the text says the change comes on the
					// next hand.
					lblBlindIncrease.Text = Dic.Get("TournamentBlindIncreaseIn") + string.Format(" {0}:{1}", (int)ts.TotalMinutes, ts.Seconds.ToString().PadLeft(2, '0'));
				}
			}
			if (_dateNextBreak != DateTime.MinValue) {
				TimeSpan ts = _dateNextBreak.Subtract(DateTime.Now);
				if (ts.TotalSeconds < 0) {
					lblBreak.Text = Dic.Get("TournamentGameBreakNextHand");
				} else {
					lblBreak.Text = Dic.Get("TournamentGameBreakIn") + string.Format(" {0}:{1}", (int)ts.TotalMinutes, ts.Seconds.ToString().PadLeft(2, '0'));
				}
			}
		}

		/// <summary>
		/// _mtt is assigned at once, while showing the control and subscribing to its events happen
		/// later on the UI thread.
		/// </summary>
		public void SetMtt(Tournament mtt) {
			_mtt = mtt;
			Dispatcher.BeginInvoke(new Action(() => { 
				Visibility = System.Windows.Visibility.Visible;
				mtt.PropertyChanged += mtt_PropertyChanged;
				mtt.Summary.PropertyChanged += Summary_PropertyChanged;
				SetPosition();
				
				if (!mtt.Summary.ImRegistered) {
					lblYourPosition.Visibility = System.Windows.Visibility.Collapsed;
				}
			}));
		}

		void Summary_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			SetPosition();
		}

		/// <summary>
		/// Only a MyPosition change triggers a refresh here; every Summary change refreshes through
		/// Summary_PropertyChanged.
		/// </summary>
		private void mtt_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "MyPosition") {
				SetPosition();
			}
		}

		public void HideTimers() {
			Dispatcher.BeginInvoke(new Action(() => {
				Util.SetVisible(lblBlindIncrease, false);
				Util.SetVisible(lblBreak, false);
			}));
		}
	}
}
