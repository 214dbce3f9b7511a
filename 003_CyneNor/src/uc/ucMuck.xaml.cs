/*
 * Shows a timed prompt at the end of a hand that asks the player to muck or show, and sends the
 * answer to the server. Display stores the table and hand. With the AutoMuck preference on, it
 * mucks at once. Otherwise it shows the control, starts a shrinking colored bar and arms a
 * one-shot timer that hides the control when the same period ends. Both buttons send
 * ClientMsg.ShowCard with the stored table and hand, true to show and false to muck.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CyneNor.Server;
using System.Timers;
using System.Windows.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucMuck.xaml
    /// </summary>
    public partial class ucMuck : UserControl
    {
        /// <summary>
        /// Created once and reused by each Display call. Its Elapsed handler only hides the control
        /// and sends nothing.
        /// </summary>
        System.Timers.Timer timer;

        public int IdTable { get; set; }
        public long HandNumber { get; set; }

        public ucMuck()
        {
            InitializeComponent();

            timer = new System.Timers.Timer();

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }

        private void Translate()
        {
            lblMuckTitle.Text = Dic.Get("TableMuckText") + "?";
            cmdHideCard.Content = Dic.Get("TableMuckMuck");
            cmdShowCard.Content = Dic.Get("TableMuckShow");
        }

        public void Display(ServerMsg msg, long handNumber)
        {
            IdTable = msg.IdTable;
            HandNumber = handNumber;
            bool autoMuck = false;

            if (OBROZO.Current.Profile.Preferences != null)
                autoMuck = OBROZO.Current.Profile.Preferences.AutoMuck;

            // The muck handler is called with null arguments, which it never reads. The server
            // gets a muck reply and the prompt is not shown.
            if (autoMuck)
            {
                cmdHideCard_Click(null, null);
                return;
            }

            Util.SetVisibleDispatch(this, true);
            // The value is in seconds with a five-second floor: 3 gives 5000 ms and 12 gives 12000
            // ms. The animation and the timer share this period.
            int timeMS = Math.Max(5, (int)msg.Value) * 1000;
            StartAnimation(timeMS);
            timer.AutoReset = false;
            timer.Interval = timeMS;
            // Removing before adding keeps one handler attached however often Display runs.
            timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();
        }

        /// <summary>
        /// No SynchronizingObject is set, so Elapsed is raised on a thread-pool thread.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Util.SetVisibleDispatch(this, false);
        }

        private void cmdShowCard_Click(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(ClientMsg.ShowCard(IdTable, HandNumber, true));
            Util.SetVisible(this, false);
        }

        private void cmdHideCard_Click(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(ClientMsg.ShowCard(IdTable, HandNumber, false));
            Util.SetVisibleDispatch(this, false);
        }

        private void StartAnimation(int timeMs)
        {
            var time = TimeSpan.FromMilliseconds(timeMs);
            var duration = new Duration(time);

            divTimer.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // Color
                Storyboard storyboard = new Storyboard();
                ColorAnimationUsingKeyFrames colorAnimation = new ColorAnimationUsingKeyFrames();
                colorAnimation.Duration = duration;
                colorAnimation.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(0, 255, 0), KeyTime.FromPercent(0.0)));
                colorAnimation.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 255, 0), KeyTime.FromPercent(0.5)));
                colorAnimation.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 0, 0), KeyTime.FromPercent(1.0)));
                // This targets the border's background brush color, so divTimer's Background must
                // be a SolidColorBrush.
                Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Border.Background).(SolidColorBrush.Color)"));
                storyboard.Children.Add(colorAnimation);

                // Width
                DoubleAnimation widthAnimation = new DoubleAnimation(300, 0, duration);
                Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(Border.WidthProperty));
                storyboard.Children.Add(widthAnimation);


                storyboard.Begin(divTimer);
            }));
        }
    }
}
