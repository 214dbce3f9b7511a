using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace CyneNor.Controls
{
    /// <summary>
    /// Shows one item of its list at a time; rotating left or right fades in the previous or next one, round the list.
    /// </summary>
    public class CarouselControl : ItemsControl
    {
        private int _index;

        public CarouselControl()
        {
            ItemContainerGenerator.StatusChanged += (s, e) =>
            {
                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                    ShowCurrent();
            };
        }

        public bool IsRotating { get; private set; }

        public void RotateLeft()
        {
            Rotate(-1);
        }

        public void RotateRight()
        {
            Rotate(1);
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            _index = 0;
        }

        private void Rotate(int step)
        {
            if (Items.Count == 0)
                return;
            _index = (_index + step + Items.Count) % Items.Count;
            IsRotating = true;
            ShowCurrent();
            var fade = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(250));
            fade.Completed += (s, e) => IsRotating = false;
            BeginAnimation(OpacityProperty, fade);
        }

        private void ShowCurrent()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (ItemContainerGenerator.ContainerFromIndex(i) is UIElement container)
                    container.Visibility = i == _index ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
