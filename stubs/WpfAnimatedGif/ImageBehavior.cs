// Stand-in for WpfAnimatedGif: AnimatedSource shows the image as the Image's Source; a gif's frames are not played (its first frame shows).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://wpfanimatedgif.codeplex.com", "WpfAnimatedGif")]

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AnimatedSourceProperty =
            DependencyProperty.RegisterAttached("AnimatedSource", typeof(ImageSource), typeof(ImageBehavior),
                new PropertyMetadata(null, OnAnimatedSourceChanged));

        public static readonly DependencyProperty AutoStartProperty =
            DependencyProperty.RegisterAttached("AutoStart", typeof(bool), typeof(ImageBehavior), new PropertyMetadata(true));

        public static readonly DependencyProperty RepeatBehaviorProperty =
            DependencyProperty.RegisterAttached("RepeatBehavior", typeof(RepeatBehavior), typeof(ImageBehavior),
                new PropertyMetadata(default(RepeatBehavior)));

        private static readonly DependencyPropertyKey AnimationControllerPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior),
                new PropertyMetadata(null));

        public static ImageSource GetAnimatedSource(Image image)
        {
            return (ImageSource)image.GetValue(AnimatedSourceProperty);
        }

        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            image.SetValue(AnimatedSourceProperty, value);
        }

        public static bool GetAutoStart(Image image)
        {
            return (bool)image.GetValue(AutoStartProperty);
        }

        public static void SetAutoStart(Image image, bool value)
        {
            image.SetValue(AutoStartProperty, value);
        }

        public static RepeatBehavior GetRepeatBehavior(Image image)
        {
            return (RepeatBehavior)image.GetValue(RepeatBehaviorProperty);
        }

        public static void SetRepeatBehavior(Image image, RepeatBehavior value)
        {
            image.SetValue(RepeatBehaviorProperty, value);
        }

        public static ImageAnimationController GetAnimationController(Image image)
        {
            return (ImageAnimationController)image.GetValue(AnimationControllerPropertyKey.DependencyProperty);
        }

        private static void OnAnimatedSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Image image))
                return;

            GetAnimationController(image)?.Dispose();
            image.Source = (ImageSource)e.NewValue;
            if (e.NewValue != null)
                image.SetValue(AnimationControllerPropertyKey, new ImageAnimationController(image));
        }

        internal static void RemoveAnimationController(Image image, ImageAnimationController controller)
        {
            if (GetAnimationController(image) == controller)
                image.ClearValue(AnimationControllerPropertyKey);
        }
    }
}
