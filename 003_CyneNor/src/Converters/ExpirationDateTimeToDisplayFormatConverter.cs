/*
 * Formats an expiration moment for display. Null or unreadable input reads "Unlimited", a moment
 * already past reads "Expired", and a future one reads the text from Dic.Get("ExpiresAt") followed
 * by the short date and time.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Server;
using System.Globalization;

namespace CyneNor.Converters
{
    public class ExpirationDateTimeToDisplayFormatConverter : MarkupExtension, IValueConverter
    {
        private static readonly ExpirationDateTimeToDisplayFormatConverter _instance = new ExpirationDateTimeToDisplayFormatConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "Unlimited";
            }

            DateTime expirationDate;
            // Accepts either a DateTime or a string. Strings are parsed with the invariant culture
            // and, when they carry no zone, are taken as UTC.
            if (value is DateTime)
            {
                expirationDate = (DateTime)value;
            }
            else
            {
                string sExpirationDate = value as string;
                if (sExpirationDate != null)
                {
                    if (!DateTime.TryParse(sExpirationDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out expirationDate))
                    {
                        return "Unlimited";
                    }
                }
                else
                {
                    return "Unlimited";
                }
            }

            return GetExpirationDateString(expirationDate);
        }

        private static object GetExpirationDateString(DateTime expirationDate)
        {
            // ToLocalTime treats Utc and Unspecified values as UTC and converts them to local time
            // before the comparison with DateTime.Now. A difference of zero seconds already counts
            // as expired.
            if ((expirationDate.ToLocalTime() - DateTime.Now).TotalSeconds <= 0)
            {
                return "Expired";
            }
            else
            {
                // Date and time use the current culture's short patterns and are taken from the
                // value as received, not from its local conversion.
                string expiresAt = Dic.Get("ExpiresAt");
                return expiresAt + ": "
                            + expirationDate.ToShortDateString() + " " + expirationDate.ToShortTimeString();
            }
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
