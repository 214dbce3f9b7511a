/*
 * Plays game sounds through small pools of WPF MediaPlayer instances, plus one separate player
 * that plays card sounds in order from a queue. Init must run first: until then _Play returns
 * without sound and the card player does not exist. Other sounds take turns over 3 "slow" players
 * for long clips and 9 "fast" players for the rest, so a new sound reuses the least recently used
 * player of its pool. Card sounds wait in CardsToPlay, and _ready records whether the card player
 * is idle; its MediaEnded and MediaFailed handlers fetch the next path. Both kinds honour the Mute
 * setting, and when given a control they stay silent unless its window is active and not
 * minimized.
 */
using CyneNorServer;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyneNor
{
	public static class SoundPlay
	{
		private static readonly Uri Chip = new Uri("Sounds/chip.wav", UriKind.Relative);
		private static readonly Uri AllInForce = new Uri("Sounds/allinforce.mp3", UriKind.Relative);
		private static readonly Uri AllIn = new Uri("Sounds/allin.mp3", UriKind.Relative);
		private static readonly Uri Fold = new Uri("Sounds/fold.mp3", UriKind.Relative);
		private static readonly Uri Check = new Uri("Sounds/check.mp3", UriKind.Relative);
		private static readonly Uri Call = new Uri("Sounds/call.wav", UriKind.Relative);
		/// <summary>
		/// Bet and Raise use the same file, so they sound alike when the bidding voice is muted.
		/// </summary>
		private static readonly Uri Bet = new Uri("Sounds/raise.mp3", UriKind.Relative);
		private static readonly Uri Raise = new Uri("Sounds/raise.mp3", UriKind.Relative);
		private static readonly Uri AllInVoice = new Uri("Sounds/Voice/All-in.wav", UriKind.Relative);
		private static readonly Uri FoldVoice = new Uri("Sounds/Voice/Fold.wav", UriKind.Relative);
		private static readonly Uri CheckVoice = new Uri("Sounds/Voice/Check.wav", UriKind.Relative);
		private static readonly Uri CallVoice = new Uri("Sounds/Voice/Call.wav", UriKind.Relative);
		private static readonly Uri BetVoice = new Uri("Sounds/Voice/Bet.wav", UriKind.Relative);
		private static readonly Uri RaiseVoice = new Uri("Sounds/Voice/Raise.wav", UriKind.Relative);
		private static readonly Uri ShufflingCards1 = new Uri("Sounds/ShufflingCards1.mp3", UriKind.Relative);
		private static readonly Uri ShufflingCards2 = new Uri("Sounds/ShufflingCards2.mp3", UriKind.Relative);
		private static readonly Uri ShufflingCards3 = new Uri("Sounds/ShufflingCards3.mp3", UriKind.Relative);
		private static readonly Uri Congratulation = new Uri("Sounds/Congratulation.wav", UriKind.Relative);
		private static readonly Uri Showdown = new Uri("Sounds/Voice/Showdown.wav", UriKind.Relative);
		private static readonly Uri Dealcard = new Uri("Sounds/dealcard.wav", UriKind.Relative);
		private static readonly Uri Yourturn = new Uri("Sounds/yourturn.mp3", UriKind.Relative);
		private static readonly Uri WaitingOver = new Uri("Sounds/WaitingOver.mp3", UriKind.Relative);
		private static readonly Uri Buzzer = new Uri("Sounds/Buzzer.mp3", UriKind.Relative);
		private static readonly Uri Timebank = new Uri("Sounds/Timebank.mp3", UriKind.Relative);
		private static readonly Uri TimeRunning = new Uri("Sounds/TimeRunning.wav", UriKind.Relative);
		private static readonly Uri WinnerSound = new Uri("Sounds/WinnerSound1.mp3", UriKind.Relative);
		private static readonly Uri Notification = new Uri("Sounds/Signal.wav", UriKind.Relative);

		/// <summary>
		/// Card sound paths waiting for _playerCards. They are filled on the UI thread and drained
		/// by the player's event handlers.
		/// </summary>
		private static readonly ConcurrentQueue<string> CardsToPlay = new ConcurrentQueue<string>();
		private static MediaPlayer[] _playerSlow, _playerFast;
		private static MediaPlayer _playerCards;
        /// <summary>
        /// True while the card player is idle, so the next Play(Card) starts at once. False while a
        /// card sound plays; its end event then fetches the next path.
        /// </summary>
        private static bool _ready = true;

		/// <summary>
		/// Counters that pick the pool slot by modulo. Both are guarded by the lock in _Play.
		/// </summary>
		private static int _iSlow = 0, _iFast = 0;

		public static void Init()
		{
			// The slow pool has 3 players and the fast pool has 9, which bounds how many sounds of
			// each kind overlap before a busy player is reopened.
			_playerSlow = new[] { new MediaPlayer(), new MediaPlayer(), new MediaPlayer(), };
			_playerFast = new[] { new MediaPlayer(), new MediaPlayer(), new MediaPlayer(), new MediaPlayer(), new MediaPlayer(), new MediaPlayer(), new MediaPlayer(), new MediaPlayer(), new MediaPlayer() };
			_playerCards = new MediaPlayer();
			_playerCards.MediaEnded += playerCards_MediaEnded;
			_playerCards.MediaFailed += playerCards_MediaFailed;
		}

		/// <summary>
		/// Failure also moves the queue on, so a missing or bad file does not stall the card sounds
		/// behind it.
		/// </summary>
		private static void playerCards_MediaFailed(object sender, ExceptionEventArgs e)
		{
			PlayAnotherCardIfAny();
		}

		private static void playerCards_MediaEnded(object sender, EventArgs e)
		{
			PlayAnotherCardIfAny();
		}

		/// <summary>
		/// Takes one path and plays it, or marks the player idle when the queue is empty.
		/// </summary>
		private static void PlayAnotherCardIfAny()
		{
			string path;
			if (CardsToPlay.TryDequeue(out path))
			{
				_ready = false;
				PlayCard(path);
			}
			else
			{
				_ready = true;
			}
		}

		private static void PlayCard(string path)
        {
            // When muted no end event follows, so paths still queued wait until the next
            // Play(Card) call finds _ready true.
            if (SettingsUser.Current.Mute)
            {
                _ready = true;
                return;
            }
            _playerCards.Dispatcher.Invoke(new Action(() =>
            {
                //make sure it's invoked on main thread
                _playerCards.Open(new Uri(path));
                _playerCards.Play();
            }));
		}

		/// <summary>
		/// Plays the card sound (will play it only if the window is active)
		/// </summary>
		/// <param name="card">The card</param>
		/// <param name="ctrl">The control where to check if the window parent is active or not. 
		/// if window is minimized no sound will play, if the window is not focused no sound will play</param>
		public static void Play(Card card, Control ctrl)
        {
            // Invoke is synchronous, so the window check, the enqueue and the _ready test all run
            // on the control's UI thread.
            ctrl.Dispatcher.Invoke(new Action(() =>
            {
                var window = Window.GetWindow(ctrl);
                //do not play sound if main window is minimized or not focused
                if (window != null && window.IsActive && window.WindowState != WindowState.Minimized)
                {
                    var soundToPlayPath = CardExt.GetPath(card);
                    CardsToPlay.Enqueue(soundToPlayPath);
                    // Only an idle player is started here. Otherwise the current sound's
                    // MediaEnded fetches this path later.
                    if (_ready)
                    {
                        PlayAnotherCardIfAny();
                    }
                }
            }));
		}



		/// <summary>
		/// Maps a sound name to its file. Bidding sounds use the voice clip unless MuteBiddingVoice
		/// is set to true, and an unset value counts as not muted. Shuffling picks one of three
		/// clips, and unlisted names fall back to Buzzer.
		/// </summary>
		public static Uri GetSoundUrl(SoundName sound)
		{
			switch (sound)
			{
                case SoundName.Chip:
                    return Chip;
                case SoundName.AllInForce: 
					return AllInForce;
                case SoundName.AllIn:
                    // For example, with MuteBiddingVoice null or false, AllIn returns All-in.wav;
                    // with true it returns allin.mp3.
                    return !SettingsUser.Current.MuteBiddingVoice.HasValue || !SettingsUser.Current.MuteBiddingVoice.Value ? AllInVoice : AllIn;
                case SoundName.Fold:
                    return !SettingsUser.Current.MuteBiddingVoice.HasValue || !SettingsUser.Current.MuteBiddingVoice.Value ? FoldVoice : Fold;
                case SoundName.Check:
                    return !SettingsUser.Current.MuteBiddingVoice.HasValue || !SettingsUser.Current.MuteBiddingVoice.Value ? CheckVoice : Check;
                case SoundName.Call:
                    return !SettingsUser.Current.MuteBiddingVoice.HasValue || !SettingsUser.Current.MuteBiddingVoice.Value ? CallVoice : Call;
                case SoundName.Bet:
                    return !SettingsUser.Current.MuteBiddingVoice.HasValue || !SettingsUser.Current.MuteBiddingVoice.Value ? BetVoice : Bet;
                case SoundName.Raise:
                    return !SettingsUser.Current.MuteBiddingVoice.HasValue || !SettingsUser.Current.MuteBiddingVoice.Value ? RaiseVoice : Raise;
                case SoundName.ShufflingCards:
					// Results 0 and 1 pick the first two clips, and any other value picks the
					// third.
					switch (Util.Rnd.Next(3))
					{
						case 0:
							return ShufflingCards1;
						case 1:
							return ShufflingCards2;
						default:
							return ShufflingCards3;
					}
                case SoundName.Congratulation:
                    return Congratulation;
                case SoundName.Showdown:
                    return Showdown;
                case SoundName.DealCard: 
                    return Dealcard;
                case SoundName.YourTurn:
    				return Yourturn;
                case SoundName.WaitingOver:
                    return WaitingOver;
                case SoundName.Buzzer:
                    return Buzzer;
                case SoundName.TimeRunning:
                    return TimeRunning;
                case SoundName.Timebank: 
					return Timebank;
                case SoundName.WinnerSound:
                    return WinnerSound;
                case SoundName.Notification:
                    return Notification;
                default:
	                return Buzzer;
            }
		}

		public static void Play(SoundName sound, Control ctrl = null)
		{
			PlayInternal(sound, false, ctrl);
		}
		public static void Play(SoundName sound, bool alwaysPlay,  Control ctrl = null)
		{
			PlayInternal(sound, alwaysPlay, ctrl);
		}
		/// <summary>
		/// Mute is checked first. With alwaysPlay, or with no control, the sound plays directly.
		/// Otherwise the window check is queued with BeginInvoke, so this call returns before it is
		/// known whether the sound plays.
		/// </summary>
		private static void PlayInternal(SoundName sound, bool alwaysPlay, Control ctrl = null)
		{
            if (SettingsUser.Current.Mute)
			{
				return;
			}
			if (alwaysPlay || ctrl == null)
			{
				_Play(sound);
			}
			else
			{
				ctrl.Dispatcher.BeginInvoke((Action)(() =>
				{
					var window = Window.GetWindow(ctrl);
					//do not play sound if main window is minimized or not focused
					if (window != null && window.IsActive && window.WindowState != WindowState.Minimized)
					{
						_Play(sound);
					}
				}));
			}
		}

		private static void _Play(SoundName sound)
		{
			if (_playerSlow == null || _playerFast == null)
			{
				//not initialized
				return;
			}
			var soundUri = GetSoundUrl(sound);

		    MediaPlayer mp;
            // The lock on the slow array also covers _iFast, so callers on different threads get
            // distinct slots.
            lock (_playerSlow)
			{
				// Only these three sounds use the slow pool.
				if (sound == SoundName.Congratulation || sound == SoundName.ShufflingCards || sound == SoundName.TimeRunning)
				{
					mp = _playerSlow[_iSlow++ % _playerSlow.Length];
				}
				else
				{
					// Example: the tenth fast sound finds _iFast at 9, and 9 % 9 = 0 sends it back
					// to the first fast player.
					mp = _playerFast[_iFast++ % _playerFast.Length];
				}
			}
			// MediaPlayer belongs to the thread that created it in Init, so Open and Play are
			// queued to its dispatcher.
			mp.Dispatcher.BeginInvoke((Action)(() =>
			{
				mp.Open(soundUri);
				mp.Play();
			}));
		}
	}
}
