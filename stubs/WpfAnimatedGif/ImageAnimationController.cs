// Stand-in for WpfAnimatedGif.ImageAnimationController: the image shows a single frame, so GotoFrame and Play keep it.
using System;
using System.Windows.Controls;

namespace WpfAnimatedGif
{
    public class ImageAnimationController : IDisposable
    {
        private Image _image;

        internal ImageAnimationController(Image image)
        {
            _image = image;
        }

        public void GotoFrame(int index)
        {
        }

        public void Play()
        {
        }

        public void Dispose()
        {
            if (_image == null)
                return;

            ImageBehavior.RemoveAnimationController(_image, this);
            _image = null;
        }
    }
}
