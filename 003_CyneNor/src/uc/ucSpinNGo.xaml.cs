/*
 * Plays a slot-style reveal of a chosen value. Spin shows the control, builds a reel of bars from
 * seven copies of the shuffled candidate values with the chosen value last, and starts the
 * scale-in storyboard. When that finishes, AnimateSpinBars binds the bars and scrolls them. When
 * the scroll finishes, the blink starts and the bonus sound plays. The bar list is the state
 * shared between these steps, and each Spin rebuilds it.
 */
using CyneNor.Server;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyneNor.uc
{
    public partial class ucSpinNGo : UserControl
    {
        private List<SpinBar> _spinBars = new List<SpinBar>();

        public ucSpinNGo()
        {
            InitializeComponent();
        }

        public void Spin(List<long> values, long value)
        {
            Visibility = Visibility.Visible;
            _spinBars = new List<SpinBar>();
            // Sorting by a fresh Guid for each element shuffles the values; the same shuffled
            // order is repeated in all seven copies.
            var vals = values.OrderBy(x=>System.Guid.NewGuid()).ToList();
            var valsAll = new List<long>();
            for (var i = 0; i < 7; i++)
            {
                valsAll.AddRange(new List<long>(vals));
            }
            foreach (var item in valsAll)
            {
                _spinBars.Add(new SpinBar() { BarBrush = Resources["BarBrush1"] as Brush, BarValue = $"X{item}" });
            }
            // The target value is always the last bar, after 7 × values.Count filler bars.
            _spinBars.Add(new SpinBar() { BarBrush = Resources["BarBrush1"] as Brush, BarValue = $"X{value}" });

            var storyboard = Resources["RootScaleInAnimation"] as System.Windows.Media.Animation.Storyboard;
            // The storyboard is a shared resource, so the handler is removed before it is added;
            // otherwise repeated spins would run the completion more than once.
            storyboard.Completed -= RootScaleInAnimation_Completed;
            storyboard.Completed += RootScaleInAnimation_Completed;
            storyboard.Begin(this);
        }

        private void RootScaleInAnimation_Completed(object sender, System.EventArgs e)
        {
            AnimateSpinBars();
        }

        private void AnimateSpinBars()
        {
            icBars.ItemsSource = _spinBars;
            // With three values there are 22 bars, so yValue = 20 × 68 = 1360 and the bars move
            // from Y 680 to −680. The product is always even, so halving it is exact.
            var yValue = (_spinBars.Count - 2) * 68;
            translateBars.Y = yValue / 2;

            var storyboard = Resources["SpinNGoAnimation"] as System.Windows.Media.Animation.Storyboard;
            var animation = (storyboard.Children[0] as System.Windows.Media.Animation.DoubleAnimation);
            animation.To = -yValue / 2; 
            storyboard.Completed -= Sb_Completed;
            storyboard.Completed += Sb_Completed;
            storyboard.Begin(icBars);
        }

        private void Sb_Completed(object sender, System.EventArgs e)
        {
            (Resources["BlinkAnimation"] as System.Windows.Media.Animation.Storyboard).Begin(icBars);
            SoundPlay.Play(SoundName.Bonus);
        }
    }

    public class SpinBar
    {
        public string BarValue { get; set; }

        public Brush BarBrush { get; set; }
    }
}
