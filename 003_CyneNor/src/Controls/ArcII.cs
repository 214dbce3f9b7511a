using System.Windows;
using System.Windows.Media;

namespace CyneNor.Controls
{
    /// <summary>
    /// A ring gauge: an arc of Percentage percent of a full turn, starting at the lower left so that 70 leaves the gap at the bottom.
    /// </summary>
    public class ArcII : uc.Arc
    {
        public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register("Percentage", typeof(double),
            typeof(ArcII), new PropertyMetadata(0.0, (d, e) => ((ArcII)d).EndAngle = ((ArcII)d).StartAngle + 3.6 * (double)e.NewValue));

        public ArcII()
        {
            Stroke = Brushes.White;
            StrokeThickness = 6;
            EndAngle = StartAngle;
        }

        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        protected override double StartAngle => 144;
    }
}
