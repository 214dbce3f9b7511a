/*
 * Paints the player's own id in gold and every other id with the "TextBrush" application resource.
 * The comparison uses a static id shared by the whole application.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class MyPlayerIdToBrushConverter : MarkupExtension, IValueConverter
    {
        private static readonly MyPlayerIdToBrushConverter _instance = new MyPlayerIdToBrushConverter();

        private static readonly Brush _goldBrush = Brushes.Gold;
        private static readonly Brush _textBrush = Application.Current.Resources["TextBrush"] as Brush;

        /// <summary>
        /// Plain static property with no change notification, so it must be set before bindings
        /// evaluate; existing bindings keep their old brush when the id changes.
        /// </summary>
        public static int MyPlayerId { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-int values, null included, get the normal text brush.
            if (value is int playerId && playerId == MyPlayerId)
                return _goldBrush;

            return _textBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
