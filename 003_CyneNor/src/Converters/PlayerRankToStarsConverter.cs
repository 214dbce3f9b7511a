/*
 * Turns a rank number into a list of star images whose length and colour follow the rank: rank 1
 * gives one bronze star, and each rank up adds a star in the next colour, ending with five
 * all-star images at rank 5. Rank 0 and any number outside 1 to 5 give an empty list. Unlike the
 * brush converters, it fetches the images from resources on every call, and because it is not a
 * markup extension it has to be declared as a resource instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class PlayerRankToStarsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct unboxing cast requires the value to be a boxed int; null or any other
            // type throws here.
            var rank = (int)value;
            // This empty list is the result for every rank without a case, so an items control
            // bound to it shows no stars.
            var images = new List<DrawingImage>(0);
            switch (rank)
            {
                case 1:
                    // Each resource must really be a DrawingImage, because the explicit cast
                    // throws on any other type.
                    images = new List<DrawingImage>
                    {
                        (DrawingImage)Application.Current.Resources["imgBronzeStar"]
                    };
                    break;
                case 2:
                    // The list holds one reference per star; the same resource object appears more
                    // than once rather than being copied.
                    images = new List<DrawingImage>
                    {
                        (DrawingImage)Application.Current.Resources["imgSilverStar"],
                        (DrawingImage)Application.Current.Resources["imgSilverStar"]
                    };
                    break;
                case 3:
                    images = new List<DrawingImage>
                    {
                        (DrawingImage)Application.Current.Resources["imgGoldStar"],
                        (DrawingImage)Application.Current.Resources["imgGoldStar"],
                        (DrawingImage)Application.Current.Resources["imgGoldStar"]
                    };
                    break;
                case 4:
                    images = new List<DrawingImage>
                    {
                        (DrawingImage)Application.Current.Resources["imgPlatinumStar"],
                        (DrawingImage)Application.Current.Resources["imgPlatinumStar"],
                        (DrawingImage)Application.Current.Resources["imgPlatinumStar"],
                        (DrawingImage)Application.Current.Resources["imgPlatinumStar"]
                    };
                    break;
                case 5:
                    images = new List<DrawingImage>
                    {
                        (DrawingImage)Application.Current.Resources["imgAllStar"],
                        (DrawingImage)Application.Current.Resources["imgAllStar"],
                        (DrawingImage)Application.Current.Resources["imgAllStar"],
                        (DrawingImage)Application.Current.Resources["imgAllStar"],
                        (DrawingImage)Application.Current.Resources["imgAllStar"]
                    };
                    break;
            }
            return images;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
