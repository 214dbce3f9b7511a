/*
 * Attached behavior that shrinks a TextBlock's font until its text fits the available width.
 * Setting AutoFit to true subscribes to SizeChanged. Each size change measures the text with
 * FormattedText at decreasing sizes and writes the result back to FontSize. DefaultFontSize, 18
 * unless set, is the size the text jumps back to once it fits again. A change of text alone starts
 * no new fit; only size changes do.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace CyneNor.Behaviors
{
    public class AutoFitTextBehavior : DependencyObject
    {
        // 🔹 Attached property to enable behavior on a TextBlock
        public static readonly DependencyProperty AutoFitProperty =
            DependencyProperty.RegisterAttached("AutoFit", typeof(bool), typeof(AutoFitTextBehavior),
                new PropertyMetadata(false, OnAutoFitChanged));

        // 🔹 Define max font size (optional)
        public static readonly DependencyProperty DefaultFontSizeProperty =
            DependencyProperty.RegisterAttached("DefaultFontSize", typeof(double), typeof(AutoFitTextBehavior),
                new PropertyMetadata(18.0)); // Default size = 18

        // 🔹 Getter & Setter for `AutoFit`
        public static bool GetAutoFit(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoFitProperty);
        }

        public static void SetAutoFit(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoFitProperty, value);
        }

        // 🔹 Getter & Setter for `DefaultFontSize`
        public static double GetDefaultFontSize(DependencyObject obj)
        {
            return (double)obj.GetValue(DefaultFontSizeProperty);
        }

        public static void SetDefaultFontSize(DependencyObject obj, double value)
        {
            obj.SetValue(DefaultFontSizeProperty, value);
        }

        // 🔹 Event handler when `AutoFit` changes
        private static void OnAutoFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only TextBlocks react; on any other element the property is stored but does nothing.
            if (d is TextBlock textBlock)
            {
                if ((bool)e.NewValue)
                {
                    textBlock.SizeChanged += TextBlock_SizeChanged;
                }
                else
                {
                    textBlock.SizeChanged -= TextBlock_SizeChanged;
                }
            }
        }

        // 🔹 Event handler when the `TextBlock` size changes
        private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                AdjustFontSize(textBlock);
            }
        }

        // 🔹 Adjusts font size dynamically based on width
        private static void AdjustFontSize(TextBlock textBlock)
        {
            // The width target is MaxWidth when it is positive and finite, otherwise the rendered
            // ActualWidth.
            double maxWidth = textBlock.MaxWidth > 0 && !double.IsInfinity(textBlock.MaxWidth) ? textBlock.MaxWidth : textBlock.ActualWidth;

            // Before the first layout ActualWidth can be 0, so nothing is measured until a later
            // size change.
            if (double.IsNaN(maxWidth) || maxWidth <= 0)
            {
                return; // Prevent errors with negative or undefined width
            }

            double fontSize = textBlock.FontSize;
            double defaultSize = GetDefaultFontSize(textBlock);

            // Create a formatted text object to measure text width
            FormattedText formattedText = CreateFormattedText(textBlock, fontSize);

            // Reduce font size until text fits within MaxWidth
            while (formattedText.Width > maxWidth && fontSize > 1)
            {
                // The loop starts from the current FontSize, not the default, so it only ever
                // shrinks, in half-point steps such as 18, 17.5, 17. It stops at 1 even if the
                // text still does not fit.
                fontSize -= 0.5; // Reduce size by 0.5 for smoother scaling
                formattedText = CreateFormattedText(textBlock, fontSize);
            }

            // Restore font size to max if there is extra space
            if (formattedText.Width <= maxWidth && fontSize < defaultSize)
            {
                // Growing back is all-or-nothing. With a default of 18 and a current size of 12,
                // the font jumps to 18 only if the text fits at 18. If the text would fit at 15
                // but not at 18, the font stays at 12.
                FormattedText testFormattedText = CreateFormattedText(textBlock, defaultSize);
                if (testFormattedText.Width <= maxWidth)
                {
                    fontSize = defaultSize;
                }
            }

            // Assigning only when the size differs avoids invalidating layout when nothing
            // changed.
            if (!textBlock.FontSize.Equals(fontSize))
            {
                textBlock.FontSize = fontSize;
            }
        }

        // 🔹 Helper function to create FormattedText with proper arguments
        private static FormattedText CreateFormattedText(TextBlock textBlock, double fontSize)
        {
            // FormattedText requires a brush even though only its width is read; black is used
            // when Foreground is null.
            Brush foreground = textBlock.Foreground ?? Brushes.Black; // Null check

            return new FormattedText(
                textBlock.Text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                fontSize,
                foreground,  // ✅ Pass a required Brush
                new NumberSubstitution(),
                TextFormattingMode.Display
            );
        }
    }
}
