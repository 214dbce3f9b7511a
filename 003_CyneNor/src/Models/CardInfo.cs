/*
 * A plain data holder that pairs an ImageSource with two integers, Theme and Back.
 */
using System.Windows;
using System.Windows.Media;

namespace CyneNor.Models
{
    public class CardInfo
    {
        public ImageSource ImgSource { get; set; }
        public int Theme { get; set; }
        public int Back { get; set; }
    }
}
