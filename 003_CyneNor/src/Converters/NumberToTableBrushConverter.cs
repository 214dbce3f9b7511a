/*
 * Maps a lobby item number from 1 to 6 to one of six resource brushes. Any other number, and any
 * input that is not an int, gets the data grid foreground brush. All brushes are looked up once,
 * and a single instance is handed to every XAML use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class NumberToTableBrushConverter : MarkupExtension, IValueConverter
    {
        private static readonly NumberToTableBrushConverter _instance = new NumberToTableBrushConverter();
        /// <summary>
        /// All seven brushes are resolved from Application.Current resources once, when the type
        /// initializes. A missing key leaves that field null, and the target then gets no brush.
        /// </summary>
        private static readonly Brush _defaultBrush = Application.Current.Resources["DataGridForegroundBrush"] as Brush;
        private static readonly Brush _color1Brush = Application.Current.Resources["lobby_item_color_1"] as Brush;
        private static readonly Brush _color2Brush = Application.Current.Resources["lobby_item_color_2"] as Brush;
        private static readonly Brush _color3Brush = Application.Current.Resources["lobby_item_color_3"] as Brush;
        private static readonly Brush _color4Brush = Application.Current.Resources["lobby_item_color_4"] as Brush;
        private static readonly Brush _color5Brush = Application.Current.Resources["lobby_item_color_5"] as Brush;
        private static readonly Brush _color6Brush = Application.Current.Resources["lobby_item_color_6"] as Brush;

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int i;
            // Only a boxed int matches here; a long, a string or null returns the default brush.
            if (value is int) i = (int)value;
            else return _defaultBrush;
            switch (i)
            {
                case 1:
                    return _color1Brush;
                case 2:
                    return _color2Brush;
                case 3:
                    return _color3Brush;
                case 4:
                    return _color4Brush;
                case 5:
                    return _color5Brush;
                case 6:
                    return _color6Brush;
                // Zero, negative numbers and anything from 7 upward all get the default brush.
                default:
                    return _defaultBrush;
            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
