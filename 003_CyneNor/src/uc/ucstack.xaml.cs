/*
 * Draws a chip stack whose height follows the Amount dependency property. SetAmount animates
 * Amount from its current value to a new one. Each change of Amount, including every step of that
 * animation, calls InvalidateVisual, so OnRender redraws the chip images at their new count.
 */
namespace CyneNor.uc
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class ucStack : UserControl
    {
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(long), typeof(ucStack), new PropertyMetadata(OnAmountChange));

        private ImageSource _imgSource;

        public ucStack()
        {
            InitializeComponent();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Chip mode 2 spaces the chips 4 pixels apart; other modes use 2.
            int offset = (SettingsUser.ChipMode == 2) ? 4 : 2;
            // At most 11 chips are drawn, and fewer if Amount is smaller. For example, Amount 3
            // with offset 2 draws images at y = 27, 25 and 23, and any Amount of 11 or more draws
            // 11.
            for (int i = 0; i <= 10; i++)
                if (i >= Amount) break;
                else drawingContext.DrawImage(_imgSource, new Rect(0, 27 - offset * i, 20, 17));
        }

        public void SetChipImage(ImageSource source)
        {
            // Returns early when the image is unchanged, which skips an extra redraw.
            if (source == _imgSource) return;
            _imgSource = source;
            foreach (Image r in s.Children) r.Source = source;
            this.InvalidateVisual();
        }

        public long Amount
        {
            get { return (long)this.GetValue(AmountProperty); }
            set { this.SetValue(AmountProperty, value); }
        }

        private static void OnAmountChange(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ucStack)?.SetChipVisibility();
        }

        private void SetChipVisibility()
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Grows the stack over 0.5 seconds. A decrease, an instant request or active hand logging
        /// sets the duration to zero, so the new value is applied at once.
        /// </summary>
        public void SetAmount(long newValue, bool instant)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(0.5);

            long oldValue = this.Amount;

            // if it's a decrease or instant, don't animate
            if (newValue < oldValue || instant || HandLogger.EnableHandLogging)
            {
                timeSpan = TimeSpan.Zero;
            }

            var storyboard = new Storyboard();

            // The storyboard targets this control's own Amount property by name, so each animated
            // value goes through OnAmountChange.
            Storyboard.SetTarget(storyboard, this);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath("Amount"));

            var animation = new Int64Animation(this.Amount, newValue, timeSpan);

            storyboard.Children.Add(animation);

            storyboard.Begin();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the image sources when the control is unloaded.
            foreach (Image r in s.Children) r.Source = null;
        }
    }
}
