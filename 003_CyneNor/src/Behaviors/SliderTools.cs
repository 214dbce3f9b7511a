/*
 * Attached MoveToPointOnDrag property that makes a Slider follow the mouse while the left button
 * is held. Each mouse move with the button down is replayed as a synthetic
 * PreviewMouseLeftButtonDown from the same source. The slider then handles it as a fresh press at
 * the pointer position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneNor.Behaviors
{
    public class SliderTools : DependencyObject
    {
        public static readonly DependencyProperty MoveToPointOnDragProperty =
            DependencyProperty.RegisterAttached("MoveToPointOnDrag", typeof(bool), typeof(SliderTools),
                new PropertyMetadata
                {
                    PropertyChangedCallback = (obj, changeEvent) =>
                    {
                        // Direct cast: attaching the property to anything other than a Slider
                        // throws InvalidCastException.
                        var slider = (Slider) obj;

                        slider.MouseMove -= OnSliderMouseMove;
                        if ((bool) changeEvent.NewValue)
                        {
                            slider.MouseMove += OnSliderMouseMove;
                        }
                    }
                });

        private static void OnSliderMouseMove(object sender, MouseEventArgs mouseEvent)
        {
            var slider = (Slider) sender;
            // Moves without the left button held are ignored, so hovering
            // never changes the value.
            if (mouseEvent.LeftButton == MouseButtonState.Pressed)
            {
                // The synthetic press reuses the move's mouse device and
                // timestamp, so the slider's own press handling decides where
                // the value lands.
                slider.RaiseEvent(
                    new MouseButtonEventArgs(mouseEvent.MouseDevice, mouseEvent.Timestamp,
                        MouseButton.Left)
                    {
                        RoutedEvent = UIElement.PreviewMouseLeftButtonDownEvent,
                        Source = mouseEvent.Source
                    });
            }
        }

        public static bool GetMoveToPointOnDrag(DependencyObject obj)
        {
            return (bool) obj.GetValue(MoveToPointOnDragProperty);
        }

        public static void SetMoveToPointOnDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(MoveToPointOnDragProperty, value);
        }
    }
}
