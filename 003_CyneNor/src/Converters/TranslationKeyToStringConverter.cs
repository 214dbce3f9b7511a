/*
 * Looks up a translated string for a key supplied by a binding, using the same Dic.Get dictionary
 * as the status label converter, through one shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;


namespace CyneNor.Converters
{
    public class TranslationKeyToStringConverter : MarkupExtension, IValueConverter
    {
        private static readonly TranslationKeyToStringConverter _instance = new TranslationKeyToStringConverter();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A bound value that is not a string is passed on as null, because the as-cast yields
            // null instead of throwing.
            return Dic.Get(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
