using System;
using System.Globalization;
using System.IO;

namespace CyneNor.Server
{
    public static class Utility
    {
        public static int StrToInt(this string s, int defaultValue = 0)
        {
            return int.TryParse(s?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }

        public static long StrToInt64(this string s)
        {
            return long.TryParse(s?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : 0;
        }

        public static decimal StrToDecimal(this string s)
        {
            return decimal.TryParse(s?.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v) ? v : 0;
        }

        public static double StrToDouble(this string s)
        {
            return double.TryParse(s?.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double v) ? v : 0;
        }

        public static bool StrToBool(this string s)
        {
            s = s?.Trim();
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Creates the folder that the given file path lies in.</summary>
        public static void CreateFolderIfNeeded(string filePath)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        public static DateTime UnixTimeToDateTime(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        }

        public static string DateTimeToString(this DateTime dateTime)
        {
            return dateTime.ToString("g", CultureInfo.CurrentCulture);
        }

        public static string TourDateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString("ddd d MMM, HH:mm", CultureInfo.CurrentCulture);
        }
    }
}
