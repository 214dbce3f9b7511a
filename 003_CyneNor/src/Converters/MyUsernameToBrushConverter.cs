/*
 * Colours a player name. The user's own name gets either the resource brush whose key is passed as
 * the parameter or White, and every other name gets Gray.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace CyneNor.Converters
{
    public class MyUsernameToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Static, so one value is shared by all instances; until it is set, every name renders
        /// Gray.
        /// </summary>
        public static string MyUsername { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var playerNickname = value as string;
            var paramNickname = parameter as string;
            // Equals on strings is an ordinal, case-sensitive comparison, so names that differ
            // only in case do not match.
            if (MyUsername != null && playerNickname != null && MyUsername.Equals(playerNickname))
            {
                if (paramNickname != null)
                {
                    // A key that is missing, or that does not hold a Brush, yields null.
                    return Application.Current.Resources[paramNickname] as Brush;
                }
                return Brushes.White;
            }
            return Brushes.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
