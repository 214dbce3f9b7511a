/*
 * Draws text as geometry so it can have an outline and a drop shadow. Every property is marked
 * AffectsRender, so any change triggers OnRender again. The font properties reuse TextElement's
 * properties through AddOwner with this control's own defaults. MeasureOverride sizes the element
 * to the text's height. OnRender centers the text vertically, places it horizontally according to
 * TextAlignment, and then paints the shadow, the outline and the fill in that order.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace CyneNor.Controls
{
    public class TextBlockExt : FrameworkElement
    {
        // Dependency Properties
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBlockExt),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default of 12 and the AffectsRender flag apply only to this control; the property
        /// identity is shared with TextElement.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
         TextElement.FontSizeProperty.AddOwner(
             typeof(TextBlockExt),
             new FrameworkPropertyMetadata(12.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FontFamilyProperty =
          TextElement.FontFamilyProperty.AddOwner(
              typeof(TextBlockExt),
              new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FontWeightProperty =
        TextElement.FontWeightProperty.AddOwner(
            typeof(TextBlockExt),
            new FrameworkPropertyMetadata(FontWeights.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

        // Inherit Foreground with AddOwner
        public static readonly DependencyProperty ForegroundProperty =
            TextElement.ForegroundProperty.AddOwner(
                typeof(TextBlockExt),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }

        /// <summary>
        /// Defaults to a white outline one unit thick around every glyph.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(TextBlockExt),
                new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(TextBlockExt),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The transparent default means no shadow, because OnRender draws the shadow only when the
        /// alpha channel is above zero.
        /// </summary>
        public static readonly DependencyProperty ShadowColorProperty =
            DependencyProperty.Register("ShadowColor", typeof(Color), typeof(TextBlockExt),
                new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Applied as a translation of the text geometry, in device-independent units; the default
        /// moves the shadow one unit right and one unit down.
        /// </summary>
        public static readonly DependencyProperty ShadowOffsetProperty =
            DependencyProperty.Register("ShadowOffset", typeof(Vector), typeof(TextBlockExt),
                new FrameworkPropertyMetadata(new Vector(1, 1), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Decides only where the measured text sits within the element's width; the FormattedText
        /// itself is always left-aligned.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
    DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBlockExt),
        new FrameworkPropertyMetadata(
            TextAlignment.Left,
            FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }

        public Vector ShadowOffset
        {
            get => (Vector)GetValue(ShadowOffsetProperty);
            set => SetValue(ShadowOffsetProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {

            base.OnRender(drawingContext);

            // Create typeface
            if (string.IsNullOrEmpty(Text)) return;
            // Style and stretch are fixed at Normal; only family and weight come from properties.
            var typeface = new Typeface(FontFamily, FontStyles.Normal, FontWeight, FontStretches.Normal);

            // No MaxTextWidth is set, so the text does not wrap except at its own line breaks.
            // Foreground matters here only for layout, because the fill is painted from the
            // geometry below.
            var formattedText = new FormattedText(
                Text,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                typeface,
                FontSize,
                Foreground,
                VisualTreeHelper.GetDpi(this).PixelsPerDip
            )
            {
                TextAlignment = TextAlignment.Left // Internal alignment; outer alignment handled by rectangle
            };

            // Get rendering rectangle (center within element bounds)
            double maxWidth = this.ActualWidth;
            double maxHeight = this.ActualHeight;


            // Trailing spaces are counted so that they shift right- and center-aligned text.
            double textWidth = formattedText.WidthIncludingTrailingWhitespace;
            double textHeight = formattedText.Height;

            // Align text based on TextAlignment
            double x = 0;
            // For example, an element 30 high with text 20 high gives y = 5; text taller than the
            // element gives a negative y and spills evenly above and below.
            double y = (maxHeight - textHeight) / 2;

            switch (TextAlignment)
            {
                case TextAlignment.Center:
                    // For example, width 200 with text 120 wide gives x = 40 here and x = 80 for
                    // Right; Justify falls through to 0.
                    x = (maxWidth - textWidth) / 2;
                    break;
                case TextAlignment.Right:
                    x = maxWidth - textWidth;
                    break;
                case TextAlignment.Left:
                default:
                    x = 0;
                    break;
            }

            // BuildGeometry bakes this offset into the geometry, so the outline and the fill share
            // the same position.
            Point position = new Point(x, y);

            // Build geometry for outline + shadow + fill
            var textGeometry = formattedText.BuildGeometry(position);

            // Shadow
            if (ShadowColor.A > 0)
            {
                // The clone carries the shadow's transform, leaving the original geometry in place
                // for the outline and the fill.
                var shadow = textGeometry.Clone();
                shadow.Transform = new TranslateTransform(ShadowOffset.X, ShadowOffset.Y);
                drawingContext.DrawGeometry(new SolidColorBrush(ShadowColor), null, shadow);
            }

            // Outline
            var outlinePen = new Pen(Stroke, StrokeThickness);
            // The fill is drawn after the outline. A pen straddles the path, so the fill covers
            // the inner half of the stroke and only the outer half shows.
            drawingContext.DrawGeometry(null, outlinePen, textGeometry);

            // Fill
            drawingContext.DrawGeometry(Foreground, null, textGeometry);
        }

        /// <summary>
        /// Returns the text's height, and its natural width only when the width is unconstrained.
        /// Otherwise it claims all of the available width, which gives TextAlignment room to work.
        /// Null text is measured as empty, which still yields one line's height.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var formattedText = new FormattedText(
                Text ?? string.Empty,
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyles.Normal, FontWeight, FontStretches.Normal),
                FontSize,
                Foreground,
                VisualTreeHelper.GetDpi(this).PixelsPerDip
            );

            double height = formattedText.Height;
            return new Size(double.IsInfinity(availableSize.Width) ? formattedText.WidthIncludingTrailingWhitespace : availableSize.Width, height);
        }

    }


}
