/*
 * Draws a countdown arc that sweeps a full circle over Seconds seconds, shifting from green
 * through yellow and orange to red, and counts Seconds down as it goes so bound text can show the
 * time left.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace CyneNor.uc
{
    /// <summary>
    /// Logique d'interaction pour Countdown.xaml
    /// </summary>
    public partial class Countdown : UserControl
    {
        public Countdown()
        {
            InitializeComponent();
            // Lets the XAML bind directly to Seconds on this control.
            DataContext = this;
        }

        public int Seconds
        {
            get { return (int)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }
        public static readonly DependencyProperty
            SecondsProperty = DependencyProperty.Register(
            "Seconds", typeof(int),
            typeof(Countdown), new PropertyMetadata(0));

        public void StartAnimation()
        {
            // Captured once because the storyboard overwrites Seconds while running; reading it
            // later would shrink the total.
            int maxSeconds = Seconds;
            var time = TimeSpan.FromSeconds(Seconds);

            // From -90 to 270 is one full 360-degree turn; a Seconds of 0 gives a zero-length
            // animation.
            var anim1 = new DoubleAnimation(-90, 270, (new Duration(time)));
            Storyboard.SetTargetProperty(anim1, new PropertyPath("EndAngle"));

            var anim2 = new ColorAnimationUsingKeyFrames();
            anim2.Duration = new Duration(time);
            anim2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(00, 255, 000), KeyTime.FromPercent(0.0)));
            anim2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 255, 000), KeyTime.FromPercent(0.5)));
            anim2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 155, 000), KeyTime.FromPercent(0.7)));
            // The keyframes at 0.8 and 1.0 are both red, so the colour stays red for the last
            // fifth of the time.
            anim2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 000, 000), KeyTime.FromPercent(0.8)));
            anim2.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 000, 000), KeyTime.FromPercent(1.0)));
            Storyboard.SetTargetProperty(anim2, new PropertyPath("(Shape.Stroke).Color"));

            var animLabel = new Storyboard();
            animLabel.CurrentTimeInvalidated += (s, e) =>
            {
                // Remaining whole seconds: with 30 seconds and 12.7 elapsed, Seconds becomes 30 -
                // 12 = 18.
                var st = (((ClockGroup)s).CurrentTime.Value.TotalSeconds);
                Seconds = maxSeconds - (int)st;
            };

            animLabel.Children.Add(anim2);
            animLabel.Children.Add(anim1);
            // Both animations target Arc, so EndAngle and the stroke colour must exist on that
            // shape.
            animLabel.Begin(Arc);
        }
    }
}
