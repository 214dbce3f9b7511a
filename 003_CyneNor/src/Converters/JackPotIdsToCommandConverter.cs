/*
 * Builds a command that opens the web pages of the jackpots attached to a table. Jackpot ids from
 * the TableSummary are looked up in OBROZO.Current.JackPotsInfo, unknown ids are skipped, and only
 * absolute http or https links survive GetWebPageUrl. When no link survives, the converter returns
 * null, so the binding gets no command at all.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using System.Globalization;

namespace CyneNor.Converters
{
    public class JackPotIdsToCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TableSummary table = value as TableSummary;
            if (table == null || table.JackPotIds == null) return null;
            Dictionary<int, JackPotInfo> JackPotsInfo = OBROZO.Current.JackPotsInfo;
            List<string> urls = null;
            foreach (int jId in table.JackPotIds)
            {
                JackPotInfo jInfo;
                if (JackPotsInfo.TryGetValue(jId, out jInfo))
                {
                    string pageUrl = GetWebPageUrl(jInfo.Url);
                    if (pageUrl != null)
                    {
                        // The list is created only once a valid link appears, sized for one link
                        // per id.
                        if (urls == null) urls = new List<string>(table.JackPotIds.Count);
                        urls.Add(pageUrl);
                    }
                }
            }
            if (urls == null || urls.Count == 0) return null;
            // The lambda captures the links found at conversion time. Running the command ignores
            // its parameter and opens each link in id order.
            return new RelayCommand(_ =>
            {
                foreach (string url in urls)
                    Util.OpenUrl(url);
            });
        }

        private static string GetWebPageUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            Uri uri;
            // Surrounding whitespace is trimmed. Relative paths and other schemes such as mailto
            // or file yield null.
            if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri)) return null;
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return null;
            return uri.AbsoluteUri;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
