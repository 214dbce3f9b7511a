/*
 * ResourceManager supplies shared UI values: colors for betting actions, avatar URLs built from
 * the local settings' resource address, and display names for hands and cards looked up through
 * Dic. CachedImage is an Image control that downloads its picture whenever ImageUrl changes. It
 * first checks with a HEAD request that the picture exists, then fetches the bytes. It builds a
 * frozen bitmap on the UI thread and raises ImageLoaded. Each new URL cancels the token of the
 * previous load, so only the latest request may set Source.
 */
using CyneNor.Server;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyneNor
{
    public static class ResourceManager
    {
        /// <summary>
        /// Colors for each betting action; these are public static fields, so any assignment
        /// changes them for every reader of this class.
        /// </summary>
        public static System.Windows.Media.Color ColorFold = Color.FromRgb(164, 64, 64);
        public static System.Windows.Media.Color ColorCheck = Color.FromRgb(35, 206, 1);
        public static System.Windows.Media.Color ColorCall = Color.FromRgb(206, 218, 0);
        public static System.Windows.Media.Color ColorBet = Color.FromRgb(206, 218, 0);
        public static System.Windows.Media.Color ColorRaise = Color.FromRgb(247, 126, 0);
        public static System.Windows.Media.Color ColorAllIn = Color.FromRgb(227, 48, 0);

        public static string GetAvatarUrl(Player p)
        {
            return GetAvatarUrl(p.Avatar);
        }

        public static string GetAvatarUrl(string avatar)
        {
            // Blank or whitespace names give null instead of a URL; if that is assigned to
            // CachedImage.ImageUrl, it clears the image rather than starting a download.
            if (string.IsNullOrWhiteSpace(avatar))
            {
                return null;
            }
            // Example: avatar "1am1-0003.png" yields UrlResources followed by
            // "/avatar/1am1-0003.png".
            return SettingsLocal.Current.UrlResources +
                   "/avatar/" + avatar;
        }

        public static System.Collections.Generic.List<string> GetAvatars()
        {
            var list = new System.Collections.Generic.List<string>();
            // Builds a fixed list of 22 names with the number zero-padded to four digits: i = 7
            // gives "1am1-0007.png".
            for (var i = 1; i <= 22; i++)
            {
                list.Add(string.Format("1am1-{0}.png", i.ToString().PadLeft(4, '0')));
            }
            return list;
        }

        public static string HandTypeToString(HandType t)
        {
            switch (t)
            {
                case HandType.High: return Dic.Get("HandHighCard");
                case HandType.Pair: return Dic.Get("HandPair");
                case HandType.TwoPair: return Dic.Get("HandTwoPair");
                case HandType.Tripple: return Dic.Get("HandTripple");
                case HandType.Straight: return Dic.Get("HandStraight");
                case HandType.Flush: return Dic.Get("HandFlush");
                case HandType.FullHouse: return Dic.Get("HandFullHouse");
                case HandType.FourOfaKind: return Dic.Get("HandFourOfaKind");
                case HandType.StraightFlush: return Dic.Get("HandStraightFlush");
                case HandType.Hidden: return Dic.Get("HandHidden");
                case HandType.FourCardsBadugi: return Dic.Get("HandBadugi");
                case HandType.ThreeCardsBadugi: return Dic.Get("HandThreeCards");
                case HandType.TwoCardsBadugi: return Dic.Get("HandTwoCards");
                case HandType.OneCardBadugi: return Dic.Get("HandOneCard");
            }

            // Any value without a case above falls back to the enum member's name, which is not
            // localized.
            return t.ToString();
        }

        public static string HandCardToString(int cardNumber)
        {
            // Numbers 11 to 14 map to jack, queen, king and ace; every other number, such as 7, is
            // returned as its digits.
            switch (cardNumber)
            {
                case 11: return Dic.Get("CardJack");
                case 12: return Dic.Get("CardQueen");
                case 13: return Dic.Get("CardKing");
                case 14: return Dic.Get("CardAce");
            }
            return cardNumber.ToString();
        }

        public static string HandCardsToString(System.Collections.Generic.List<Card> best)
        {
            var str = string.Empty;
            foreach (var card in best)
            {
                // NumberLow counts the ace as 1, unlike HandCardToString where the ace is 14.
                // Cards with NumberLow 1, 10 and 5 build "A T 5 ", trimmed to "A T 5"; an empty
                // list gives an empty string.
                var low = card.NumberLow;
                switch (low)
                {
                    case 10:
                        str += "T ";
                        break;
                    case 11:
                        str += "J ";
                        break;
                    case 12:
                        str += "Q ";
                        break;
                    case 13:
                        str += "K ";
                        break;
                    case 1:
                        str += "A ";
                        break;
                    default:
                        str += card.NumberLow.ToString() + " ";
                        break;
                }
            }
            return str.TrimEnd();
        }

    }

    public class CachedImage : System.Windows.Controls.Image, IDisposable
    {
        static CachedImage()
        {
            // Points the default style key at CachedImage, so a theme style keyed to this type
            // applies instead of the base Image style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CachedImage), new FrameworkPropertyMetadata(typeof(CachedImage)));
        }
        private string _imageUrl;
        /// <summary>
        /// Token source of the most recent load; each new load cancels it so an older download
        /// cannot overwrite a newer image.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancelationTokenSource;

        public event EventHandler ImageLoaded;

        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                // Assigning the current URL again does nothing, so it causes no reload; null
                // clears Source immediately.
                if (value != _imageUrl)
                {
                    _imageUrl = value;
                    if (value == null)
                    {
                        this.Source = null;
                    }
                    else
                    {
                        LoadImageAsync(value);
                    }
                }
            }
        }

        private async System.Threading.Tasks.Task<bool> DoesImageExist(string imageUrl, System.Net.Http.HttpClient httpClient)
        {
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Head, imageUrl);
            
            // Send the request to the specified URI and get the response
            using (var response = await httpClient.SendAsync(request))
            {
                // A HEAD request fetches only headers; any 2xx status counts as present.
                return response.IsSuccessStatusCode;
            }
        }

        private async void LoadImageAsync(string imageUrl)
        {
            _cancelationTokenSource?.Cancel();
            _cancelationTokenSource = new System.Threading.CancellationTokenSource();
            var token = _cancelationTokenSource.Token;

            try
            {

                using (var client = new System.Net.Http.HttpClient())
                {
                    byte[] buffer = null;
                    // On a non-success status, the load ends with a debug log and the current
                    // Source is kept.
                    if (await DoesImageExist(imageUrl, client))
                    {
                        // ConfigureAwait(false) lets the rest run off the UI thread, which is why
                        // the bitmap is built through Dispatcher below.
                        buffer = await client.GetByteArrayAsync(imageUrl).ConfigureAwait(false);
                    }
                    else
                    {
                        Logger.DebugLog("Missing avatar image: " + imageUrl);
                        return;
                    }
                    await Dispatcher.InvokeAsync(() =>
                    {
                        // Cancellation is observed only here and by InvokeAsync, not by the HTTP
                        // calls, so a superseded download still completes but its result is
                        // dropped.
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        BitmapImage bi = new BitmapImage();
                        using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
                        {
                            bi.BeginInit();
                            // OnLoad makes EndInit read the whole stream, so the MemoryStream can
                            // be disposed when the using block ends; Freeze makes the bitmap
                            // immutable and usable from other threads.
                            bi.CacheOption = BitmapCacheOption.OnLoad;
                            bi.StreamSource = ms;
                            bi.EndInit();
                            bi.Freeze();
                        }
                        this.Source = bi;
                        // ImageLoaded is raised on the UI thread, after Source has been set.
                        OnImageLoaded();
                    }, System.Windows.Threading.DispatcherPriority.Background, token);
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // Do nothing
            }
            catch (Exception)
            {
            }
        }

        /// <summary> 
        /// Takes a Uri based on the passed in filePath and returns A BitmapImage
        /// </summary>
        public static BitmapImage BitmapFromUri(Uri source)
        {
            var bitmap = new BitmapImage();
            try
            {
                bitmap.BeginInit();
                bitmap.UriSource = source;
                // OnLoad reads the image fully during EndInit, so the source is not held open
                // afterwards; any load error is rethrown to the caller.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
            }
            catch (Exception)
            {
                bitmap.UriSource = null;
                bitmap = null; // null out the image
                throw;
            }
            return bitmap;
        }

        private void OnImageLoaded()
        {
            ImageLoaded?.Invoke(this, System.EventArgs.Empty);
        }

        void IDisposable.Dispose()
        {
            var source = this.Source;
            // Dispose only drops the Source reference; the control itself stays usable.
            this.Source = null;
            source = null;
        }
    }

}
