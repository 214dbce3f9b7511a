/*
 * Picks the display name of a GatewayResponse in the language given by Dic.LangOverided. It falls
 * back to the gateway's Name when no DisplayName entry has that LangId, and a null or non-gateway
 * value gives an empty string.
 */
using System;
using System.Linq;
using System.Windows.Data;
using CyneNor.Models;
using System.Globalization;

namespace CyneNor.Converters
{
    public class GatewayResponseToDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            string langId = Dic.LangOverided;
            GatewayResponse gateway = value as GatewayResponse;
            if (gateway != null)
            {
                // If several entries share the language, the first one wins.
                DisplayName displayName = gateway.DisplayName.FirstOrDefault(x => x.LangId == langId);
                result = displayName == null ? gateway.Name : displayName.Value;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
