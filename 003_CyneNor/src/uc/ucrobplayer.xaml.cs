/*
 * Plays the rob-spell reveal: Spin records the caster, the robbed player and the amount, then
 * starts a scale-in storyboard whose completion scrolls a long column of player bars that stops on
 * the robbed player. When the scroll finishes, either a blocked message is shown because the
 * robbed player used immunity, or the chips visibly move from the robbed player's balance to the
 * caster's after a 1.5 second pause. The three storyboards are chained only through their
 * Completed events, and the balances and the bar list set in Spin are read by the later handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CyneNor.Models;
using CyneNor.Server;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucRobPlayer.xaml
    /// </summary>
    public partial class ucRobPlayer : UserControl
    {
        /// <summary>
        /// Registered as dependency properties so the XAML bindings (through DataContext = this)
        /// refresh while the balances are animated by property name.
        /// </summary>
        public static readonly DependencyProperty CasterAmountProperty = DependencyProperty.Register(nameof(CasterAmount), typeof(long), typeof(ucRobPlayer));
        public static readonly DependencyProperty RobbedAmountProperty = DependencyProperty.Register(nameof(RobbedAmount), typeof(long), typeof(ucRobPlayer));
        private bool _playerHasImmunity;
        /// <summary>
        /// Filled by Spin and bound to icBars only after the scale-in animation ends.
        /// </summary>
        private readonly List<SpinBarPlayer> _spinBars = new List<SpinBarPlayer>();

        public ucRobPlayer()
        {
            InitializeComponent();
            // Binding to the control itself lets the XAML read CasterAmount, RobbedAmount and the
            // name properties directly.
            DataContext = this;
        }

        public long CasterAmount
        {
            get => (long)GetValue(CasterAmountProperty);
            set => SetValue(CasterAmountProperty, value);
        }

        public long RobbedAmount
        {
            get => (long)GetValue(RobbedAmountProperty);
            set => SetValue(RobbedAmountProperty, value);
        }

        /// <summary>
        /// Kept so the completion handler knows how far to move each balance.
        /// </summary>
        public long RobbedChips { get; set; }

        public string CasterName { get; set; }

        public string RobbedName { get; set; }

        public void Spin(List<BountySpellPlayerModel> players, BountySpellPlayerModel caster, BountySpellPlayerModel robbedPlayer, long robbedChips)
        {
            Visibility = Visibility.Visible;
            RobbedChips = robbedChips;
            _playerHasImmunity = robbedPlayer.UsedImmunity;

            //load caster player info
            imgCasterAvatar.Source = Util.LoadImageFromUri(ResourceManager.GetAvatarUrl(caster.AvatarURL));
            CasterName = caster.Name;
            // Without immunity the balances start at their values before the theft (caster 1000
            // with 200 robbed shows 800, robbed 300 shows 500) so the later animation lands on the
            // real values; with immunity nothing moves, so the real values are shown at once.
            CasterAmount = _playerHasImmunity ? caster.Chips : caster.Chips - robbedChips;

            //load robbed player info
            RobbedName = robbedPlayer.Name;
            RobbedAmount = _playerHasImmunity ? robbedPlayer.Chips : robbedPlayer.Chips + robbedChips;

            // Sorting by fresh Guids gives a random order on each spin.
            var shuffled = players.OrderBy(x => Guid.NewGuid()).ToList();
            //repeat the player's list 7 times, to make the spin animation looks more fluid
            var spinList = new List<BountySpellPlayerModel>();
            for (var i = 0; i < 7; i++)
                spinList.AddRange(new List<BountySpellPlayerModel>(shuffled));

            foreach (var player in spinList)
            {
                _spinBars.Add(new SpinBarPlayer
                {
                    PlayerName = player.Name,
                    Chips = player.Chips,
                    ImmunityVisibility = player.UsedImmunity ? Visibility.Visible : Visibility.Collapsed,
                    PlayerAvatar = Util.LoadImageFromUri(ResourceManager.GetAvatarUrl(player.AvatarURL)),
                    BarBrush = Resources[@"BarBrush1"] as Brush
                });
            }

            // The robbed player is appended last, so the scroll ends on their bar whatever the
            // shuffle produced.
            _spinBars.Add(new SpinBarPlayer
            {
                PlayerName = robbedPlayer.Name,
                Chips = robbedPlayer.Chips,
                ImmunityVisibility = robbedPlayer.UsedImmunity ? Visibility.Visible : Visibility.Collapsed,
                PlayerAvatar = Util.LoadImageFromUri(ResourceManager.GetAvatarUrl(robbedPlayer.AvatarURL)),
                BarBrush = Resources[@"BarBrush1"] as Brush
            });


            var storyboard = Resources[@"RootScaleInAnimation"] as Storyboard;
            // The handler runs AnimateSpinBars once the control has scaled in.
            storyboard.Completed += RootScaleInAnimation_Completed;
            storyboard.Begin(this);
        }

        private void RootScaleInAnimation_Completed(object sender, EventArgs e)
        {
            AnimateSpinBars();
        }

        private void AnimateSpinBars()
        {
            icBars.ItemsSource = _spinBars;
            // Each bar is taken as 68 units tall; with 3 players there are 22 bars, so height = 20
            // × 68 = 1360, the column starts at Y = 680 and scrolls up to -680.
            double height = (_spinBars.Count - 2) * 68;
            translateBars.Y = height / 2;

            var storyboard = Resources[@"RobPlayerAnimation"] as Storyboard;
            var animation = storyboard.Children[0] as DoubleAnimation;
            // The first child of RobPlayerAnimation is taken to be the DoubleAnimation on the
            // bars' translate Y; only its end point is set here.
            animation.To = -height / 2;
            storyboard.Completed += RobPlayerAnimation_Completed;
            storyboard.Begin(icBars);
        }

        private void RobPlayerAnimation_Completed(object sender, EventArgs e)
        {
            var blink = Resources[@"BlinkAnimation"] as Storyboard;

            // Immunity was captured from the robbed player in Spin.
            if (_playerHasImmunity)
            {
                SoundPlay.Play(SoundName.Notification);

                Util.SetVisible(divDescriptionSpellBlocked, true);
                // The 1.5 second wait runs on a worker thread so the UI keeps responding; the
                // visual changes are marshalled back through the Dispatcher because WPF elements
                // can only be touched on their own thread.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1500);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        blink.Begin(divDescriptionSpellBlocked);
                        SoundPlay.Play(SoundName.Bonus);
                    }));
                });
            }
            else
            {
                SoundPlay.Play(SoundName.Spell);

                Util.SetVisible(divDescriptionRobbed, true);
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1500);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtCasterChips.Foreground = Brushes.Lime;
                        Util.SetVisible(arrowUp, true);
                        Util.SetVisible(divRobbedAmount, true);
                        blink.Begin(arrowUp);
                        blink.Begin(arrowDown);
                        // Moves both balances by RobbedChips, undoing the offset applied in Spin
                        // so each ends on its real chip count.
                        Util.SetBalanceWithAnimation(this, RobbedAmount - RobbedChips, nameof(RobbedAmount));
                        Util.SetBalanceWithAnimation(this, CasterAmount + RobbedChips, nameof(CasterAmount));

                        SoundPlay.Play(SoundName.WinnerSound);
                    }));
                });
            }
        }
    }

    /// <summary>
    /// Class that help the ucRobPlayer maintain the spin-bars for Player Spell animation.
    /// </summary>
    public class SpinBarPlayer
    {
        #region Public Properties
        /// <summary>
        /// A plain data item for one bar in the spin column; its properties are set once when the
        /// bar is built.
        /// </summary>
        public string PlayerName { get; set; }
        public ImageSource PlayerAvatar { get; set; }
        public long Chips { get; set; }
        public Visibility ImmunityVisibility { get; set; }
        public Brush BarBrush { get; set; }
        #endregion
    }

    /// <summary>
    /// Carries the text and colour of a confirmed note; both are fixed by the constructor and
    /// read-only afterwards.
    /// </summary>
    public class NoteConfirmedEventArgs : EventArgs
    {
        #region Public Properties
        public string NoteText { get; }
        public string NoteColor { get; }
        #endregion

        #region Ctor
        public NoteConfirmedEventArgs(string noteText, string noteColor)
        {
            NoteText = noteText;
            NoteColor = noteColor;
        }
        #endregion
    }

}
