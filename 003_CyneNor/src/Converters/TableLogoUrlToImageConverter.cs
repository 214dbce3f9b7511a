/*
 * Resolves a table logo URL to a bitmap through three layers: an in-memory cache keyed by file
 * name, then a copy on disk in the data folder, then the URL itself. The first lookup for a name
 * stores the result in the cache and starts a background download that writes the file to disk for
 * later runs. Later calls for the same name return the cached entry, even when that entry is null.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class TableLogoUrlToImageConverter : MarkupExtension, IValueConverter
    {
        private static readonly TableLogoUrlToImageConverter _instance = new TableLogoUrlToImageConverter();

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var logoBitmap = (BitmapImage)null;
            var logoIconUrl = value as string;
            if (string.IsNullOrEmpty(logoIconUrl)) return logoBitmap;
            // Only the last path segment is used as the key. For example, ".../logos/a.png"
            // becomes "a.png", so two URLs ending in the same file name share one cache entry and
            // one disk file.
            var imageName = logoIconUrl.Split('/').Last();
            if (!Util.CacheTableLogo.TryGetValue(imageName, out logoBitmap))
            {
                // logo iconn isn't cached, create a bitmapimage for it and cache it
                var cacheLogoIconFile = Util.FolderData + @"images\TableLogos\" + imageName;
                // A copy already on disk is preferred; the URL is loaded only when the file is
                // absent or its load returns null.
                if (File.Exists(cacheLogoIconFile)) logoBitmap = Util.SafeCreateBitmapImage(new Uri(cacheLogoIconFile));
                if (logoBitmap == null) logoBitmap = Util.SafeCreateBitmapImage(new Uri(logoIconUrl));
                // TryAdd keeps whatever entry is already present if another call added the same
                // name first. A null bitmap is cached as well, so later calls do not retry the
                // load.
                Util.CacheTableLogo.TryAdd(imageName, logoBitmap);
                // The download starts after the bitmap has been chosen, so it never changes this
                // call's result.
                CacheTableLogoAsync(imageName, logoIconUrl);
            }
            return logoBitmap;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The task is started but never awaited, so errors do not reach the caller and are only
        /// logged.
        /// </summary>
        static void CacheTableLogoAsync(string imageName, string logoIconUrl)
        {
            Task.Factory.StartNew(() =>
            {
                var logoFile = "";
                try
                {
                    logoFile = Util.FolderData + @"Images\TableLogos\" + imageName;
                    // If the file is already on disk, nothing is downloaded.
                    if (!File.Exists(logoFile))
                    {
                        var request = (HttpWebRequest)WebRequest.Create(logoIconUrl);
                        using (var response = request.GetResponse())
                        using (var responseStream = response.GetResponseStream())
                        {
                            var buffer = new byte[4096];
                            // check folder exists.
                            Utility.CreateFolderIfNeeded(logoFile);
                            using (var fileStream = new FileStream(logoFile, FileMode.Create))
                            {
                                int read;
                                // The response is copied in 4096-byte chunks until Read returns 0
                                // at the end of the stream.
                                while ((read = responseStream.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    fileStream.Write(buffer, 0, read);
                                }
                                fileStream.Close();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Failed to download table logo " + imageName + " to " + logoFile, ex, false);
                }
            });
        }
    }
}
