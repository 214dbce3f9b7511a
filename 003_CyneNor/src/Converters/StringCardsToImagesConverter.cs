/*
 * Converts a string of cards into a horizontal StackPanel of card visuals, or returns null when
 * the text is blank or does not parse. Commas are replaced with spaces before parsing, and a user
 * setting chooses between simplified and realistic card drawings. A single shared instance serves
 * every XAML use.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class StringCardsToImagesConverter : MarkupExtension, IValueConverter
    {
        private static readonly StringCardsToImagesConverter _instance = new StringCardsToImagesConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cards = value as string;
            // Null, empty or whitespace-only input returns null before any parsing.
            if (string.IsNullOrWhiteSpace(cards)) return null;
            // Each comma becomes a space, so comma-separated input reaches the parser in
            // space-separated form.
            var parsedCards = Card.ParseCards(cards.Replace(",", " "));
            if (parsedCards != null)
            {
                // A new panel is built on every call, so no UI element is shared between bindings.
                var panel = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                // Comparing with true means both false and an unset (null) setting fall through to
                // realistic cards.
                if (SettingsUser.Current.HandHistorySimplifiedCards == true)
                {
                    panel.AddCards(parsedCards);
                }
                else
                {
                    panel.AddRealCards(parsedCards);
                }
                return panel;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
