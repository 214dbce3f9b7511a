using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CyneNor.uc
{
    /// <summary>
    /// A circular arc drawn clockwise from the top (-90 degrees) to EndAngle, fitted in the control.
    /// </summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double),
            typeof(Arc), new FrameworkPropertyMetadata(-90.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        protected virtual double StartAngle => -90;

        protected override Geometry DefiningGeometry
        {
            get
            {
                double sweep = Math.Min(Math.Max(EndAngle - StartAngle, 0), 359.99);
                double radius = Math.Max(Math.Min(RenderSize.Width, RenderSize.Height) - StrokeThickness, 0) / 2;
                if (sweep <= 0 || radius <= 0)
                {
                    return Geometry.Empty;
                }
                var center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
                var figure = new PathFigure { StartPoint = PointAt(center, radius, StartAngle) };
                figure.Segments.Add(new ArcSegment(PointAt(center, radius, StartAngle + sweep), new Size(radius, radius), 0, sweep > 180, SweepDirection.Clockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private static Point PointAt(Point center, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Cos(radians), center.Y + radius * Math.Sin(radians));
        }
    }
}
