/*
 * Picks the localized label for a refer-a-friend gift. Register gifts get the register-bonus text,
 * while referrer gifts, other gift types and values that are not a Gift get the referrer-bonus
 * text. ProvideValue serves one shared instance for direct XAML use.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class BonusRAFTypeToStringConverter : MarkupExtension, IValueConverter
    {
        private static readonly BonusRAFTypeToStringConverter _instance =
                    new BonusRAFTypeToStringConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var gift = value as Gift;
            // Starting with the referrer text is what makes null input and unlisted gift types
            // fall back to it.
            string res = Dic.Get("GlobalMyReferrerBonus");
            if (gift == null)
            {
                return res;
            }
            if (gift.Type == GiftType.ReferAFriendReferrer)
            {
                res = Dic.Get("GlobalMyReferrerBonus");
            }
            else if (gift.Type == GiftType.ReferAFriendRegister)
            {
                res = Dic.Get("GlobalMyRegisterBonus");
            }
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
