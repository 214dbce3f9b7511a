/*
 * Downloads emoticon images over HTTP or HTTPS, caches them on disk at the path
 * Util.GetLocalFileCachePath returns, and hands back a frozen preview decoded at 96 pixels wide.
 * LoadAsync makes concurrent callers for the same cache path share one load task through Pending.
 * LoadCoreAsync limits the real work to four loads at a time with LoadSlots. A download goes to a
 * unique temporary file and is decoded before it takes the cache file's place, so a response that
 * fails to decode never overwrites the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace CyneNor.Common {
    internal static class EmoticonImageLoader {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        static readonly SemaphoreSlim LoadSlots = new SemaphoreSlim(4, 4);
        /// <summary>
        /// Keys are compared case-insensitively, so cache paths differing only in letter case share
        /// one load.
        /// </summary>
        static readonly ConcurrentDictionary<string, Lazy<Task<BitmapSource>>> Pending = new ConcurrentDictionary<string, Lazy<Task<BitmapSource>>>(StringComparer.OrdinalIgnoreCase);

        public static async Task<BitmapSource> LoadAsync(string url) {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                throw new ArgumentException("Invalid emoticon image URL.", "url");

            string path = Util.GetLocalFileCachePath(url);
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("Emoticon image URL has no cache path.", "url");

            // Lazy ensures that only one LoadCoreAsync starts per entry, even if GetOrAdd runs its
            // factory twice during a race.
            Lazy<Task<BitmapSource>> load = Pending.GetOrAdd(path, _ => new Lazy<Task<BitmapSource>>(() => Task.Run(() => LoadCoreAsync(uri, path))));
            // The entry is removed only while it still maps to this exact Lazy, so a newer load
            // stored under the same path is kept. A failed load is not remembered, and the next
            // call retries it.
            try {
                return await load.Value.ConfigureAwait(false);
            } finally {
                ((ICollection<KeyValuePair<string, Lazy<Task<BitmapSource>>>>)Pending).Remove(new KeyValuePair<string, Lazy<Task<BitmapSource>>>(path, load));
            }
        }

        static async Task<BitmapSource> LoadCoreAsync(Uri uri, string path) {
            // The slot is taken before any disk or network work and released in the innermost
            // finally, so it is returned even when the download or the decode throws.
            await LoadSlots.WaitAsync().ConfigureAwait(false);
            string temporaryPath = null;
            try {
                if (File.Exists(path)) {
                    // A cached file that cannot be decoded is logged and then downloaded again;
                    // any other exception ends the load.
                    try { return ReadPreview(path); } catch (Exception ex) when (ex is FileFormatException || ex is NotSupportedException || ex is ArgumentException) { Server.Logger.Log("Invalid cached emoticon image: " + path, ex); }
                }

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The GUID suffix keeps temporary names distinct between concurrent loads, and
                // FileMode.CreateNew fails rather than overwrite an existing file.
                temporaryPath = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                using (HttpResponseMessage response = await Client.GetAsync(uri).ConfigureAwait(false)) {
                    response.EnsureSuccessStatusCode();
                    using (FileStream stream = new FileStream(temporaryPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 81920, true)) {
                        await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                    }
                }

                BitmapSource preview = ReadPreview(temporaryPath);
                // File.Move throws if the target exists, so an existing cache file has to be
                // swapped in with File.Replace.
                if (File.Exists(path))
                    File.Replace(temporaryPath, path, null);
                else
                    File.Move(temporaryPath, path);
                return preview;
            } finally {
                try {
                    if (temporaryPath != null && File.Exists(temporaryPath)) File.Delete(temporaryPath);
                } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { Server.Logger.Log("Cannot remove temporary emoticon image: " + temporaryPath, ex); }
                finally { LoadSlots.Release(); }
            }
        }

        static BitmapSource ReadPreview(string path) {
            using (FileStream stream = File.OpenRead(path)) {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the using can close the file
                // afterwards. Freeze lets the image be used from the UI thread even though it was
                // decoded on a pool thread.
                image.CacheOption = BitmapCacheOption.OnLoad;
                // Only the width is set, so the height scales to keep the aspect ratio.
                image.DecodePixelWidth = 96;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
