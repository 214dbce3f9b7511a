/*
 * Animates a horizontal countdown bar. StartAnimation grows ProgressBar's Width towards 100 and
 * shifts its fill color over the remaining Seconds. A tick handler writes the whole seconds left
 * back into Seconds, so that property is both the starting value and the live countdown. The
 * storyboard is kept so StopAnimation can stop it on the same element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for CountdownLine.xaml
    /// </summary>
    public partial class CountdownLine : UserControl
    {
        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(int),
            typeof(CountdownLine), new PropertyMetadata(0));

        /// <summary>
        /// The storyboard begun on ProgressBar. It is null when idle.
        /// </summary>
        private Storyboard _currentStoryboard;

        public CountdownLine()
        {
            this.InitializeComponent();
            // Lets bindings in the control's markup resolve against the control itself, including
            // Seconds.
            this.DataContext = this;
        }

        public void StopAnimation()
        {
            if (_currentStoryboard != null)
            {
                _currentStoryboard.Stop(this.ProgressBar);
                _currentStoryboard = null;
            }
        }

        public int Seconds
        {
            get { return (int)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        /// <summary>
        /// Width starts at the elapsed share of 100. For example, totalSeconds 60 and Seconds 15
        /// gives progress 45/60 = 0.75, so the width animates 75→100 over 15 s. With the default
        /// totalSeconds of 0, progress is 0 and the bar starts empty.
        /// </summary>
        public void StartAnimation(int totalSeconds = 0)
        {
            // Clears any running storyboard so only one drives the bar.
            StopAnimation();
            int seconds = Seconds;
            if (seconds < 0) return;

            double progress = totalSeconds > seconds ? (totalSeconds - seconds) / (double)totalSeconds : 0;
            double angle = 100 * progress;

            var duration = TimeSpan.FromSeconds(seconds);
            var storyboard = new Storyboard();
            storyboard.CurrentTimeInvalidated += new EventHandler((s, e) =>
            {
                var time = (s as ClockGroup).CurrentTime;
                if (time != null)
                {
                    var ellapsedSeconds = (int)(time.Value.TotalSeconds);
                    // Truncation makes Seconds count down in whole steps each second.
                    Seconds = seconds - ellapsedSeconds;
                }
            });

            var colorAnim = new ColorAnimationUsingKeyFrames();
            colorAnim.Duration = new Duration(duration);
            // Color key times are fractions of the remaining duration.
            colorAnim.KeyFrames.Add(new EasingColorKeyFrame((Color)ColorConverter.ConvertFromString("#85F7FF"), KeyTime.FromPercent(0)));
            colorAnim.KeyFrames.Add(new EasingColorKeyFrame((Color)ColorConverter.ConvertFromString("#00CEFF"), KeyTime.FromPercent(0.7)));
            colorAnim.KeyFrames.Add(new EasingColorKeyFrame((Color)ColorConverter.ConvertFromString("#D100C8"), KeyTime.FromPercent(0.8)));
            colorAnim.KeyFrames.Add(new EasingColorKeyFrame((Color)ColorConverter.ConvertFromString("#FF0000"), KeyTime.FromPercent(0.9)));
            colorAnim.KeyFrames.Add(new EasingColorKeyFrame((Color)ColorConverter.ConvertFromString("#FF0000"), KeyTime.FromPercent(1.0)));
            Storyboard.SetTargetProperty(colorAnim, new PropertyPath("(Shape.Fill).Color"));

            var width = new DoubleAnimation(angle, 100, new Duration(duration));
            Storyboard.SetTargetProperty(width, new PropertyPath(WidthProperty));

            storyboard.Children.Add(colorAnim);
            storyboard.Children.Add(width);
            _currentStoryboard = storyboard;

            // Begun as controllable, so that Stop(this.ProgressBar) can halt it later.
            storyboard.Begin(this.ProgressBar, true);
        }
    }
}
