/*
 * Attached CornerRadius property that clips any FrameworkElement to a rounded rectangle with a
 * separate radius per corner. Setting the property hooks SizeChanged and builds the clip at once.
 * Every later resize rebuilds a frozen StreamGeometry from the current ActualWidth, ActualHeight
 * and radius. A zero radius on all four corners removes the clip.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace CyneNor.Behaviors
{
    public class ClipTools : DependencyObject
    {
        // 🔹 Attached Property: CornerRadius (TopLeft, TopRight, BottomLeft, BottomRight)
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ClipTools),
                new PropertyMetadata(default(CornerRadius), OnCornerRadiusChanged));

        // ✅ Getter & Setter for `CornerRadiusProperty`
        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        // ✅ Event handler when CornerRadius changes
        private static void OnCornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element))
                return;

            // Removing before adding keeps exactly one subscription, however often the radius
            // changes.
            element.SizeChanged -= FrameworkElement_SizeChanged; // Remove previous handler before adding
            element.SizeChanged += FrameworkElement_SizeChanged;

            UpdateClip(element); // Apply clipping immediately
        }

        // ✅ Event handler when element size changes
        private static void FrameworkElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateClip((FrameworkElement)sender);
        }

        // ✅ Clipping Method: Uses proper StreamGeometry for precise clipping
        private static void UpdateClip(FrameworkElement fe)
        {
            if (fe == null) return;

            double width = fe.ActualWidth;
            double height = fe.ActualHeight;
            // Before layout the size is zero, so no clip is built yet; the SizeChanged handler
            // builds it once layout runs.
            if (width <= 0 || height <= 0) return;

            CornerRadius radius = GetCornerRadius(fe);

            // If all corners are 0, remove clipping
            if (radius.TopLeft == 0 && radius.TopRight == 0 && radius.BottomRight == 0 && radius.BottomLeft == 0)
            {
                // An all-zero radius clears any earlier clip instead of leaving the old shape in
                // place.
                fe.Clip = null;
                return;
            }

            // Ensure radius values don’t exceed valid limits
            double maxRadius = Math.Min(width / 2, height / 2);
            // Each radius is clamped to at least zero and at most half the shorter side. For
            // example, a 100×40 element with radius 30 gets 20 per corner, so arcs on adjacent
            // corners meet but never overlap.
            double tl = Math.Max(0, Math.Min(radius.TopLeft, maxRadius));
            double tr = Math.Max(0, Math.Min(radius.TopRight, maxRadius));
            double br = Math.Max(0, Math.Min(radius.BottomRight, maxRadius));
            double bl = Math.Max(0, Math.Min(radius.BottomLeft, maxRadius));

            // ✅ Create geometry with rounded corners
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // The outline is traced clockwise, starting just right of the top-left corner.
                // Each straight edge stops short by the next corner's radius. A quarter arc of
                // that radius is drawn only when the radius is positive, so a zero corner stays
                // square.
                context.BeginFigure(new System.Windows.Point(tl > 0 ? tl : 0, 0), true, true);
                context.LineTo(new System.Windows.Point(tr > 0 ? width - tr : width, 0), true, false);
                if (tr > 0) context.ArcTo(new System.Windows.Point(width, tr), new Size(tr, tr), 0, false, SweepDirection.Clockwise, true, false);
                context.LineTo(new System.Windows.Point(width, br > 0 ? height - br : height), true, false);
                if (br > 0) context.ArcTo(new System.Windows.Point(width - br, height), new Size(br, br), 0, false, SweepDirection.Clockwise, true, false);
                context.LineTo(new System.Windows.Point(bl > 0 ? bl : 0, height), true, false);
                if (bl > 0) context.ArcTo(new System.Windows.Point(0, height - bl), new Size(bl, bl), 0, false, SweepDirection.Clockwise, true, false);
                context.LineTo(new System.Windows.Point(0, tl > 0 ? tl : 0), true, false);
                if (tl > 0) context.ArcTo(new System.Windows.Point(tl, 0), new Size(tl, tl), 0, false, SweepDirection.Clockwise, true, false);
            }
            // Freezing makes the geometry read-only, so WPF can render it without tracking
            // changes.
            geometry.Freeze();

            // Apply the final clip shape
            fe.Clip = geometry;
        }
    }
}
