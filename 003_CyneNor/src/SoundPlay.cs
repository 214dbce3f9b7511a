/*
 * Plays the client's sound effects through pools of WPF MediaPlayer objects. Init must run first:
 * it builds three "slow" players for long sounds, nine "fast" players for the rest, and one card
 * player. Effects take the next player in a round-robin, so a new sound reuses the least recently
 * chosen player instead of waiting. Card sounds go through a queue instead: the card player's
 * ended and failed events dequeue the next path, and _ready records whether that chain is idle.
 * Playback is skipped when muted, and usually when the control's window is inactive or minimized.
 * GetSoundUrl resolves names to files, swapping in a themed file when one exists.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CyneNor.Server;
using CyneNor.uc;

namespace CyneNor
{
    public static class SoundPlay
    {
        /// <summary>
        /// _playerSlow also serves as the lock object that guards both index counters, including
        /// when a fast player is chosen.
        /// </summary>
        private static MediaPlayer[] _playerSlow;
        private static MediaPlayer[] _playerFast;
        private static MediaPlayer _playerCards;

        private static readonly Uri ChipsLost = new Uri("Sounds/ChipsLost.mp3", UriKind.Relative);
        private static readonly Uri ChipsWon = new Uri("Sounds/ChipsWon.mp3", UriKind.Relative);
        private static readonly Uri RingV1 = new Uri("Sounds/RingV1.mp3", UriKind.Relative);
        private static readonly Uri Chip = new Uri("Sounds/chip.mp3", UriKind.Relative);
        private static readonly Uri Coins = new Uri("Sounds/coins.mp3", UriKind.Relative);
        private static readonly Uri Change = new Uri("Sounds/change.mp3", UriKind.Relative);
        private static readonly Uri AllInForce = new Uri("Sounds/allinforce.mp3", UriKind.Relative);
        private static readonly Uri AllIn = new Uri("Sounds/allin.mp3", UriKind.Relative);
        private static readonly Uri Fold = new Uri("Sounds/fold.mp3", UriKind.Relative);
        private static readonly Uri Check = new Uri("Sounds/check.mp3", UriKind.Relative);
        private static readonly Uri Call = new Uri("Sounds/call.mp3", UriKind.Relative);
        private static readonly Uri Bet = new Uri("Sounds/raise.mp3", UriKind.Relative);
        private static readonly Uri Raise = new Uri("Sounds/raise.mp3", UriKind.Relative);

        private static readonly Uri AllInVoice = new Uri("Sounds/Voice/All-in.mp3", UriKind.Relative);
        private static readonly Uri FoldVoice = new Uri("Sounds/Voice/Fold.mp3", UriKind.Relative);
        private static readonly Uri CheckVoice = new Uri("Sounds/Voice/Check.mp3", UriKind.Relative);
        private static readonly Uri CallVoice = new Uri("Sounds/Voice/Call.mp3", UriKind.Relative);
        private static readonly Uri BetVoice = new Uri("Sounds/Voice/Bet.mp3", UriKind.Relative);
        private static readonly Uri RaiseVoice = new Uri("Sounds/Voice/Raise.mp3", UriKind.Relative);
        private static readonly Uri ShufflingCards1 = new Uri("Sounds/ShufflingCards1.mp3", UriKind.Relative);
        private static readonly Uri Congratulation = new Uri("Sounds/Congratulation.mp3", UriKind.Relative);
        private static readonly Uri Showdown = new Uri("Sounds/Voice/Showdown.mp3", UriKind.Relative);

        private static readonly Uri Dealcard = new Uri("Sounds/dealcard.mp3", UriKind.Relative);
        private static readonly Uri Yourturn = new Uri("Sounds/yourturn.mp3", UriKind.Relative);
        private static readonly Uri WaitingOver = new Uri("Sounds/WaitingOver.mp3", UriKind.Relative);
        private static readonly Uri Buzzer = new Uri("Sounds/Buzzer.mp3", UriKind.Relative);
        private static readonly Uri Beep = new Uri("Sounds/beep.mp3", UriKind.Relative);
        private static readonly Uri Bonus = new Uri("Sounds/bonus.wav", UriKind.Relative);
        private static readonly Uri Timebank = new Uri("Sounds/Timebank.mp3", UriKind.Relative);
        private static readonly Uri TimeRunning = new Uri("Sounds/TimeRunning.mp3", UriKind.Relative);
        private static readonly Uri WinnerSound = new Uri("Sounds/WinnerSound1.mp3", UriKind.Relative);
        private static readonly Uri WinnerByFold = new Uri("Sounds/MagicWand3.mp3", UriKind.Relative);
        private static readonly Uri Notification = new Uri("Sounds/Signal.mp3", UriKind.Relative);
        private static readonly Uri Turn = new Uri("Sounds/turn.mp3", UriKind.Relative);
        private static readonly Uri Spell = new Uri("Sounds/Spell.mp3", UriKind.Relative);
        private static readonly Uri MoveChip = new Uri("Sounds/MoveChip.mp3", UriKind.Relative);
        private static readonly Uri Completed = new Uri("Sounds/Completed.mp3", UriKind.Relative);
        private static readonly Uri TableOpen = new Uri("Sounds/TableOpen.mp3", UriKind.Relative);
        private static readonly Uri EndOfHand = new Uri("Sounds/EndOfHand.mp3", UriKind.Relative);
        private static readonly Uri Reload = new Uri("Sounds/Reload.wav", UriKind.Relative);
        private static readonly Uri WatterShot = new Uri("Sounds/wattershot.mp3", UriKind.Relative);
        private static readonly Uri FlashBang = new Uri("Sounds/flashbang.mp3", UriKind.Relative);
        private static readonly Uri MineLock = new Uri("Sounds/MineLock.wav", UriKind.Relative);
     
        /// <summary>
        /// Counters that only grow; modulo the pool length picks the player. For example, _iFast =
        /// 10 selects _playerFast[10 % 9], which is index 1, and the counter becomes 11.
        /// </summary>
        private static int _iSlow;
        private static int _iFast;

        /// <summary>
        /// Card sound paths that wait while another card sound plays. _ready is true when no card
        /// sound is in progress, so the next Play(Card) must start the chain itself.
        /// </summary>
        private static readonly ConcurrentQueue<string> CardsToPlay = new ConcurrentQueue<string>();
        private static bool _ready = true;

        /// <summary>
        /// _Play and PlaySound return silently while the pools are still null. The card player's
        /// two handlers are what keep the card queue draining.
        /// </summary>
        public static void Init()
        {
            _playerSlow = new[]
            {
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer()
            };

            _playerFast = new[]
            {
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer(),
                new MediaPlayer()
            };

            _playerCards = new MediaPlayer();
            _playerCards.MediaEnded += playerCards_MediaEnded;
            _playerCards.MediaFailed += playerCards_MediaFailed;
        }

        /// <summary>
        /// A failed card sound advances the queue like a finished one, so one bad file does not
        /// stall the later cards.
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
        /// _ready is cleared before playing so concurrent Play(Card) calls only enqueue. When the
        /// queue is empty it is set again so the next Play(Card) restarts the chain.
        /// </summary>
        private static void PlayAnotherCardIfAny()
        {
            if (CardsToPlay.TryDequeue(out var card))
            {
                _ready = false;
                PlayCard(card);
            }
            else
            {
                _ready = true;
            }
        }

        private static void PlayCard(string path)
        {
            // When muted, the dequeued card is dropped and the chain stops. Later entries stay
            // queued until a Play(Card) call restarts it, and they are then taken oldest first.
            if (SettingsUser.Current.Mute.GetValueOrDefault())
            {
                _ready = true;
                return;
            }

            // Runs synchronously on the card player's dispatcher. new Uri(path) has no UriKind, so
            // the path from GetPath must be absolute or the constructor throws.
            _playerCards.Dispatcher.Invoke(
                () =>
                {
                    _playerCards.Open(new Uri(path));
                    _playerCards.Play();
                });
        }

        /// <summary>
        /// Enqueues the card's sound path only while the control's window is active and not
        /// minimized, and starts the chain if it is idle. The call blocks until the control's
        /// dispatcher has run this check. There is no mute or hand-logging check here; PlayCard
        /// handles mute.
        /// </summary>
        public static void Play(Card card, Control ctrl)
        {
            ctrl.Dispatcher.Invoke(
                () =>
                {
                    var window = Window.GetWindow(ctrl);
                    if (window is { IsActive: true } && window.WindowState != System.Windows.WindowState.Minimized)
                    {
                        var soundPath = card.GetPath();
                        CardsToPlay.Enqueue(soundPath);
                        if (_ready)
                        {
                            PlayAnotherCardIfAny();
                        }
                    }
                });
        }
        /// <summary>
        /// When MuteBiddingVoice is set, or absent with a true default in SettingsProgram, bidding
        /// actions get the plain effect; otherwise they get the spoken file. Bet and Raise share
        /// the same effect file, and any unlisted name falls back to Buzzer.
        /// </summary>
        public static Uri GetSoundUrl(SoundName sound)
        {
            var soundUrl = sound switch
            {
                SoundName.ChipsLost => ChipsLost,
                SoundName.ChipsWon => ChipsWon,
                SoundName.RingV1 => RingV1,
                SoundName.Chip => Chip,
                SoundName.Coins => Coins,
                SoundName.Change => Change,
                SoundName.AllInForce => AllInForce,
                SoundName.AllIn => SettingsUser.Current.MuteBiddingVoice.GetValueOrDefault(SettingsProgram.MuteBiddingVoiceSoundDefault) ? AllIn : AllInVoice,
                SoundName.Fold => SettingsUser.Current.MuteBiddingVoice.GetValueOrDefault(SettingsProgram.MuteBiddingVoiceSoundDefault) ? Fold : FoldVoice,
                SoundName.Check => SettingsUser.Current.MuteBiddingVoice.GetValueOrDefault(SettingsProgram.MuteBiddingVoiceSoundDefault) ? Check : CheckVoice,
                SoundName.Call => SettingsUser.Current.MuteBiddingVoice.GetValueOrDefault(SettingsProgram.MuteBiddingVoiceSoundDefault) ? Call : CallVoice,
                SoundName.Bet => SettingsUser.Current.MuteBiddingVoice.GetValueOrDefault(SettingsProgram.MuteBiddingVoiceSoundDefault) ? Bet : BetVoice,
                SoundName.Raise => SettingsUser.Current.MuteBiddingVoice.GetValueOrDefault(SettingsProgram.MuteBiddingVoiceSoundDefault) ? Raise : RaiseVoice,
                SoundName.ShufflingCards => ShufflingCards1,
                SoundName.Congratulation => Congratulation,
                SoundName.Showdown => Showdown,
                SoundName.DealCard => Dealcard,
                SoundName.YourTurn => Yourturn,
                SoundName.WaitingOver => WaitingOver,
                SoundName.Buzzer => Buzzer,
                SoundName.Beep => Beep,
                SoundName.Bonus => Bonus,
                SoundName.TimeRunning => TimeRunning,
                SoundName.Timebank => Timebank,
                SoundName.WinnerSound => WinnerSound,
                SoundName.WinnerByFold => WinnerByFold,
                SoundName.Notification => Notification,
                SoundName.Turn => Turn,
                SoundName.Spell => Spell,
                SoundName.MoveChip => MoveChip,
                SoundName.Completed => Completed,
                SoundName.TableOpen => TableOpen,
                SoundName.EndOfHand => EndOfHand,
                SoundName.Reload => Reload,
                SoundName.WatterShot => WatterShot,
                SoundName.FlashBang => FlashBang,
                SoundName.MineLock => MineLock,
                _ => Buzzer,
            };
            // Voice files are never themed. With theme T, "Sounds/chip.mp3" becomes
            // "Sounds/Themes/T/chip.mp3", and "Sounds/Reload.wav" becomes
            // "Sounds/Themes/T/Reload.mp3" because themed files are looked up as .mp3. File.Exists
            // resolves the relative path against the process's current directory, and the default
            // file is kept when nothing is found there.
            var theme = SettingsUser.Current.ThemeName;
            if (!string.IsNullOrEmpty(theme) && !soundUrl.OriginalString.Contains("/Voice/"))
            {
                var altSoundPath = soundUrl.OriginalString.Replace("/", "/Themes/" + theme + "/").Replace(".wav", ".mp3");
                if (System.IO.File.Exists(altSoundPath))
                    soundUrl = new Uri(altSoundPath, UriKind.Relative);
            }
            return soundUrl;

        }

        /// <summary>
        /// Plays an arbitrary sound location on the fast pool, converted into a URI by
        /// GetLocalFilePath. It returns early for an empty URL, for mute and while hand logging is
        /// enabled. The window check runs asynchronously on the control's dispatcher.
        /// </summary>
        public static void PlaySound(string url, Control ctrl)
        {

            if (string.IsNullOrEmpty(url))
                return;
            if (SettingsUser.Current.Mute.GetValueOrDefault() || HandLogger.EnableHandLogging)
                return;
            ctrl.Dispatcher.BeginInvoke(
                () =>
                {
                    var window = Window.GetWindow(ctrl);
                    if (window is { IsActive: true } && window.WindowState != System.Windows.WindowState.Minimized)
                    {
                        if (_playerSlow == null || _playerFast == null)
                            return;
                        MediaPlayer mp;
                        Uri soundUri = new Uri(url.GetLocalFilePath());
                        // Locks on the slow pool although the fast pool is used, because that
                        // array is the shared guard for both counters.
                        lock (_playerSlow)
                            mp = _playerFast[_iFast++ % _playerFast.Length];
                        mp.Dispatcher.BeginInvoke(() =>
                        {
                            mp.Open(soundUri);
                            mp.Play();
                        });
                    }
                });
        }
        /// <summary>
        /// With no control, or with alwaysPlay set, the window-activity check is skipped. Mute and
        /// hand logging still silence the sound.
        /// </summary>
        public static void Play(SoundName sound, Control ctrl = null) => PlayInternal(sound, false, ctrl);
        public static void Play(SoundName sound, bool alwaysPlay, Control ctrl) => PlayInternal(sound, alwaysPlay, ctrl);

        private static void PlayInternal(SoundName sound, bool alwaysPlay, Control ctrl)
        {
            if (SettingsUser.Current.Mute.GetValueOrDefault() || HandLogger.EnableHandLogging)
                return;

            if (alwaysPlay || ctrl == null)
            {
                _Play(sound);
            }
            else
            {

                // BeginInvoke queues the check on the control's UI thread without blocking the
                // caller. The window state is therefore read when the callback runs, not at call
                // time.
                ctrl.Dispatcher.BeginInvoke(
                    () =>
                    {
                        var window = Window.GetWindow(ctrl);
                        if (window is { IsActive: true } && window.WindowState != System.Windows.WindowState.Minimized)
                        {
                            _Play(sound);
                        }

                    });
            }
        }

        /// <summary>
        /// Congratulation, ShufflingCards and TimeRunning go to the three-player slow pool. Bursts
        /// of short sounds in the nine-player rotation therefore never reopen a player that is
        /// still playing one of them.
        /// </summary>
        private static void _Play(SoundName sound)
        {
            if (_playerSlow == null || _playerFast == null)
                return;

            var soundUri = GetSoundUrl(sound);

            MediaPlayer mp;
            lock (_playerSlow)
                mp = (sound == SoundName.Congratulation || sound == SoundName.ShufflingCards || sound == SoundName.TimeRunning) ? _playerSlow[_iSlow++ % _playerSlow.Length] : _playerFast[_iFast++ % _playerFast.Length];
            
            // Open and Play are marshalled asynchronously onto the dispatcher that owns the chosen
            // player, which is the thread that ran Init.
            mp.Dispatcher.BeginInvoke(() =>
            {
                mp.Open(soundUri);
                mp.Play();
            });
        }
    }
}
