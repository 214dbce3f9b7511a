/*
 * An Image that recolors vector drawings. It declares its own Source property; when Source or
 * Brush changes, it clones a DrawingImage, paints the clone's geometry with Brush and writes the
 * result to the base Image.Source. Any other kind of source passes through unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrawingImage = System.Windows.Media.DrawingImage;

namespace CyneNor.Controls
{
    public class ImageExt : Image
    {
        /// <summary>
        /// This sets ImageExt's own property, not Image.Source. What is displayed is whatever
        /// UpdateImage writes to base.Source.
        /// </summary>
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(ImageExt), new PropertyMetadata(null, OnBrushChanged));

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageExt), new PropertyMetadata(null, OnSourceChanged));

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageExt)?.UpdateImage();
        }

        private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageExt)?.UpdateImage();
        }

        private void UpdateImage()
        {
            if (Source is DrawingImage sd)
            {
                // Recoloring a clone leaves the shared source untouched for its other users, and
                // cloning a frozen image yields a modifiable copy.
                var clone = sd.Clone();
                if (Brush != null)
                    ApplyBrush(clone.Drawing, Brush);

                base.Source = clone;
            }
            else
            {
                base.Source = Source;
            }
        }

        private static void ApplyBrush(Drawing drawing, Brush brush)
        {
            if (drawing is DrawingGroup group)
            {
                foreach (var child in group.Children)
                    ApplyBrush(child, brush);
            }
            else if (drawing is GeometryDrawing gd)
            {
                // Only brushes that are already set get replaced, so unfilled or unstroked
                // geometry stays that way. Drawings that are neither groups nor geometry drawings
                // keep their own look.
                if (gd.Brush != null)
                    gd.Brush = brush;
                if (gd.Pen?.Brush != null)
                    gd.Pen.Brush = brush;
            }
        }
    }
}
