/*
 * Draws an arrow as one DrawingVisual. Nine fixed outline points in a 400-by-400 design space form
 * a closed path, filled with a three-stop gradient and stroked in the gradient's middle colour.
 * _Init adds that visual as the only child, then scales and rotates it so it fits the requested
 * size and turns about its centre.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CyneNor
{
    /// <summary>
    /// Arrow shape drawn as a filled polygon with a gradient surface.
    /// </summary>
    public class Arrow : FrameworkElement
    {
        /// <summary>
        /// Created in _Init with this element as visual parent, and it only ever holds the one
        /// arrow drawing.
        /// </summary>
        private VisualCollection _children; // Create a collection of child visual objects.

        /// <summary>
        /// Initializes a new instance of the Arrow class
        /// </summary>
        /// <param name="size">starting size in pixels</param>
        /// <param name="angle">starting angle in degrees</param>
        /// <param name="color">arrow surface base color</param>
        public Arrow(double size, double angle, Color color)
        {
            LinearGradientBrush br = new LinearGradientBrush();
            br.GradientStops.Add(new GradientStop(color, 0d));
            // The middle stop adds Color.FromRgb(33, 33, 33) to the base colour, giving a lighter
            // band between the base-colour ends. CreateTriangle reuses this stop for the outline.
            br.GradientStops.Add(new GradientStop(Color.Add(color, Color.FromRgb(33, 33, 33)), 0.5d));
            br.GradientStops.Add(new GradientStop(color, 1d));

            _Init(size, angle, br);
        }

        #region Protected Stuff
        // Provide a required override for the VisualChildrenCount property.
        protected override int VisualChildrenCount { get { return _children.Count; } }
        private void _Init(double size, double angle, LinearGradientBrush brush)
        {
            _children = new VisualCollection(this);

            // Add arrow visual
            _children.Add(CreateTriangle(brush));

            // Arrow transformations
            TransformGroup grp = new TransformGroup();

            // Scaling
            ScaleTransform trasl = new ScaleTransform(size / 400, size / 400);
            // Scaling by size/400 maps the design space onto the requested size. For size 40 the
            // factor is 0.1, so the tip (195, 20) lands at (19.5, 2).
            grp.Children.Add(trasl);

            // Rotation
            RotateTransform rot = new RotateTransform(angle, size / 2, size / 2);
            // Because it is added after the scale, the rotation acts in scaled coordinates, so its
            // centre (size/2, size/2) is the middle of the element.
            grp.Children.Add(rot);
            RenderTransform = grp;

            // Fix the size
            Width = size;
            // RenderTransform does not affect layout, so layout reserves only these sizes, and a
            // rotated arrow may draw outside them.
            Height = size;
        }
        #endregion

        #region Drawing

        // Arrow outline points:
        // 195, 20  (tip)
        // 360, 200 (right point)
        // 360, 230
        // 250, 230
        // 260, 380
        // 130, 380
        // 140, 230
        // 30, 230
        // 30, 200
        private static readonly List<Point> TrianglesPoints = new List<Point>
        {
            new Point(195, 20),
            new Point(360, 200),
            new Point(360, 230),
            new Point(250, 230),
            new Point(260, 380),
            new Point(130, 380),
            new Point(140, 230),
            new Point(30, 230),
            new Point(30, 200),
        };

        // Creation of arrow using a gradient brush
        private DrawingVisual CreateTriangle(LinearGradientBrush brush)
        {
            // Create an arrow
            var rv = new DrawingVisual();

            // Retrieve the DrawingContext in order to create new drawing content.
            using (var dc = rv.RenderOpen())
            {
                // Create path and structure
                var lineSegments = new List<LineSegment>(TrianglesPoints.Count - 1);

                // The loop starts at index 1 because the first point is the figure's start, and
                // each later point adds a stroked straight segment.
                for (int i = 1; i < TrianglesPoints.Count; i++)
                {
                    lineSegments.Add(new LineSegment(TrianglesPoints[i], true));
                }

                // The closed flag joins the last point (30, 200) back to the tip.
                var figure = new PathFigure(TrianglesPoints[0], lineSegments, true);
                var geom = new PathGeometry(new[] { figure });

                // Arrow gradient representation
                dc.DrawGeometry(brush, new Pen(new SolidColorBrush(brush.GradientStops[1].Color), 20), geom);
            }

            return rv;
        }
        #endregion

        #region Overrides
        // Provide a required override for the GetVisualChild method.
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return _children[index];
        }
        #endregion
    }
}
