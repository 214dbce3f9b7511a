/*
 * Holds two settable WPF ImageSource values, ImgSourceRT and ImgSourceOval, with no further logic.
 */
using System.Windows.Media;

namespace CyneNor
{
    public class TableImageSource
    {
        public ImageSource ImgSourceRT { get; set; }

        public ImageSource ImgSourceOval { get; set; }
    }
}
