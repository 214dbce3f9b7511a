using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using CommonServiceLocator;
using CyneNor.Events;
using CyneNor.Models;
using CyneNor.Server;
using Microsoft.Web.WebView2.Wpf;
using Prism.Events;

namespace CyneNor
{
    public static class Util
    {
        private static readonly Random _rnd = new Random();
        private static Window _casinoWindow;
        private static ConcurrentDictionary<string, BitmapImage> _cacheTableLogo;

        public static string ApplicationName { get; set; }
        public static string Skin { get; set; }
        public static Random Rnd => _rnd;

        public static ConcurrentDictionary<string, BitmapImage> CacheTableLogo =>
            _cacheTableLogo ?? (_cacheTableLogo = new ConcurrentDictionary<string, BitmapImage>());

        public static readonly Dictionary<SpellStatus, int> spellOrderPlayer = new Dictionary<SpellStatus, int>
        {
            { SpellStatus.Activated, 0 },
            { SpellStatus.NotActivated, 1 },
            { SpellStatus.UsedBigBlind, 2 },
            { SpellStatus.UsedSmallBlind, 3 },
            { SpellStatus.Used, 4 },
            { SpellStatus.TakenAway, 5 },
            { SpellStatus.Wasted, 6 },
        };

        #region Files and folders

        public static string AssemblyDirectory => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>The player's data folder, ending with a separator.</summary>
        public static string FolderData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            ApplicationName ?? SettingsProgram.Name ?? "CyneNor") + "\\";

        public static string GetLocalFileCachePath(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return null;
            return FolderData + "Cache\\" + ByteArrayToString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + Path.GetExtension(uri.LocalPath);
        }

        /// <summary>The cached copy of a remote file when there is one, else the address itself.</summary>
        public static string GetLocalFilePath(this string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;
            var path = GetLocalFileCachePath(url);
            return path != null && File.Exists(path) ? path : url;
        }

        public static string CleanString(string s)
        {
            return string.Concat(s.Split(Path.GetInvalidFileNameChars()));
        }

        #endregion

        #region Text and numbers

        public static string ByteArrayToString(byte[] bytes)
        {
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        public static int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        public static string ToOrdinal(int number)
        {
            if (number % 100 >= 11 && number % 100 <= 13)
                return number + "th";
            switch (number % 10)
            {
                case 1: return number + "st";
                case 2: return number + "nd";
                case 3: return number + "rd";
                default: return number + "th";
            }
        }

        public static string TimeSpanToString(TimeSpan span)
        {
            if (span < TimeSpan.Zero)
                span = TimeSpan.Zero;
            return span.Days > 0 ? $"{span.Days}d {span:hh\\:mm\\:ss}" : span.ToString("hh\\:mm\\:ss");
        }

        public static string TimeSpanToStringInMinutes(TimeSpan span)
        {
            if (span < TimeSpan.Zero)
                span = TimeSpan.Zero;
            return $"{(int)span.TotalMinutes:00}:{span.Seconds:00}";
        }

        /// <summary>Time left until the given UTC date.</summary>
        public static string TimeRemainingSinceDate(DateTime date)
        {
            return TimeSpanToString(date.ToUniversalTime() - DateTime.UtcNow);
        }

        public static string GetLimitString(LimitType limit)
        {
            switch (limit)
            {
                case LimitType.NoLimit: return "No Limit";
                case LimitType.PotLimit: return "Pot Limit";
                case LimitType.FixedLimit: return "Fixed Limit";
                default: return "?";
            }
        }

        public static string GetShortLimitString(LimitType limit)
        {
            switch (limit)
            {
                case LimitType.NoLimit: return "NL";
                case LimitType.PotLimit: return "PL";
                case LimitType.FixedLimit: return "FL";
                default: return "";
            }
        }

        public static long PointsToMoney(long points)
        {
            return points * SettingsLocal.Current.SettingPointExchangeRateValue / SettingsLocal.Current.SettingPointExchangeRatePoints;
        }

        /// <summary>Rounds a bid to the tick size, kept between the minimum and the maximum.</summary>
        public static long RoundBid(long value, long min, long max, long tick)
        {
            if (tick > 0)
                value = (long)Math.Round((double)value / tick) * tick;
            return Math.Max(min, Math.Min(max, value));
        }

        /// <summary>The list shifted by n places to the right, the last items coming round to the front.</summary>
        public static List<T> Rotate<T>(List<T> list, int n)
        {
            if (list.Count == 0)
                return new List<T>(list);
            n = ((n % list.Count) + list.Count) % list.Count;
            return list.Skip(list.Count - n).Concat(list.Take(list.Count - n)).ToList();
        }

        public static async void ForEachWithDelay<T>(IEnumerable<T> items, Func<T, Task> action, int delayMilliseconds)
        {
            foreach (var item in items.ToList())
            {
                await action(item);
                await Task.Delay(delayMilliseconds);
            }
        }

        /// <summary>
        /// Splits the address off a tournament description written as "text[url]" and returns the text.
        /// </summary>
        public static string ExctractTourDescription(string description, out string url)
        {
            url = null;
            if (string.IsNullOrEmpty(description))
                return description;
            var match = Regex.Match(description, @"\[(https?://[^\]]+)\]");
            if (!match.Success)
                return description;
            url = match.Groups[1].Value;
            return description.Remove(match.Index, match.Length).Trim();
        }

        public static byte[] CompressToJpg(System.Drawing.Image image)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        #endregion

        #region Elements

        public static void SetVisible(this UIElement element, bool visible = true)
        {
            if (element != null)
                element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public static void SetVisibleOrHidden(this UIElement element, bool visible)
        {
            if (element != null)
                element.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        public static void SetVisibleDispatch(this UIElement element, bool visible)
        {
            element?.Dispatcher.BeginInvoke(new Action(() => SetVisible(element, visible)));
        }

        public static void SetOpacityDispatch(this UIElement element, double opacity)
        {
            element?.Dispatcher.BeginInvoke(new Action(() => element.Opacity = opacity));
        }

        public static void SetEnabled(this UIElement element, bool enabled)
        {
            if (element != null)
                element.IsEnabled = enabled;
        }

        public static bool IsDesignMode()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The index of the row under a double-click, or -1 off the rows.</summary>
        public static int GetSelectedIndexFromDoubleClick(DataGrid grid, DependencyObject source)
        {
            while (source != null && !(source is DataGridRow))
                source = source is Visual || source is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            return source is DataGridRow row && grid != null ? grid.ItemContainerGenerator.IndexFromContainer(row) : -1;
        }

        public static void ApplyAlternateRowBackgrounds(Panel panel)
        {
            int i = 0;
            foreach (var child in panel.Children.OfType<Panel>().Where(c => c.Visibility == Visibility.Visible))
                child.Background = i++ % 2 == 0 ? Brushes.Transparent : new SolidColorBrush(Color.FromArgb(0x20, 0xFF, 0xFF, 0xFF));
        }

        /// <summary>Fills the box with the text, each web address in it made a link that opens in the browser.</summary>
        public static void PopulateRichTextBoxWithLinks(RichTextBox box, string text)
        {
            var paragraph = new Paragraph();
            int last = 0;
            foreach (Match m in Regex.Matches(text ?? "", @"https?://\S+"))
            {
                paragraph.Inlines.Add(new Run(text.Substring(last, m.Index - last)));
                var link = new Hyperlink(new Run(m.Value)) { NavigateUri = new Uri(m.Value) };
                link.RequestNavigate += (s, e) => OpenUrl(e.Uri.AbsoluteUri);
                paragraph.Inlines.Add(link);
                last = m.Index + m.Length;
            }
            paragraph.Inlines.Add(new Run((text ?? "").Substring(last)));
            box.Document = new FlowDocument(paragraph);
        }

        /// <summary>Moves a long dependency property of the element to the new value over one second.</summary>
        public static void SetBalanceWithAnimation(DependencyObject target, long value, string propertyName)
        {
            var property = DependencyPropertyDescriptor.FromName(propertyName, target.GetType(), target.GetType())?.DependencyProperty;
            if (property == null)
                return;
            long from = (long)target.GetValue(property);
            var timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            int step = 0;
            timer.Tick += (s, e) =>
            {
                step++;
                target.SetValue(property, step >= 20 ? value : from + (value - from) * step / 20);
                if (step >= 20)
                    timer.Stop();
            };
            timer.Start();
        }

        #endregion

        #region Images

        public static Uri PathToAppUri(string path)
        {
            return new Uri("pack://application:,,," + path, UriKind.Absolute);
        }

        /// <summary>An image of the program's resource assemblies; throws when it is missing.</summary>
        public static BitmapImage LoadEmbededImage(string path)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = PathToAppUri(path);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>The image at the address, or null when it can't be read.</summary>
        public static BitmapImage SafeCreateBitmapImage(Uri uri)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = uri;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                if (image.CanFreeze)
                    image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                Logger.DebugLog("Cannot load image " + uri + ": " + ex.Message);
                return null;
            }
        }

        public static ImageSource LoadImageFromUri(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? SafeCreateBitmapImage(uri) : null;
        }

        public static ImageSource LoadCountryFlagImage(string country)
        {
            return LoadImageFromUri(SettingsLocal.Current.UrlResources + "/images/Flags/" + country.ToLowerInvariant() + ".png");
        }

        #endregion

        #region Windows

        public static void ActivateWindow(Window window)
        {
            if (window == null)
                return;
            if (!window.IsVisible)
                window.Show();
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
        }

        public static bool ActivateWindowIfOpen(Type type)
        {
            var window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.GetType() == type);
            ActivateWindow(window);
            return window != null;
        }

        /// <summary>Brings the open window of that type to the front, or opens one.</summary>
        public static Window OpenWindow(Type type, bool modal, Window owner = null)
        {
            if (ActivateWindowIfOpen(type))
                return Application.Current.Windows.OfType<Window>().First(w => w.GetType() == type);
            var window = (Window)Activator.CreateInstance(type);
            if (owner != null)
                window.Owner = owner;
            if (modal)
                window.ShowDialog();
            else
                window.Show();
            return window;
        }

        public static void SubscribeWindowToAutoLogoff(Window window)
        {
            window.PreviewMouseMove += (s, e) => AutoLogOffHelper.ResetLogoffTimer();
            window.PreviewKeyDown += (s, e) => AutoLogOffHelper.ResetLogoffTimer();
        }

        /// <summary>Opens the address in a window of the program; a casino game marks the casino busy until its window closes.</summary>
        public static void DisplayUrlInInternalBrowser(string url, Window owner, bool isCasinoGame, double width, double height, string title = null)
        {
            var browser = new WebView2();
            var window = new Window { Title = title ?? SettingsProgram.Name, Width = width, Height = height, Content = browser };
            if (owner != null && owner.IsLoaded)
                window.Owner = owner;
            if (isCasinoGame)
            {
                _casinoWindow?.Close();
                _casinoWindow = window;
                window.Closed += (s, e) =>
                {
                    _casinoWindow = null;
                    CheckIsCasinoGameRunning();
                };
            }
            window.Show();
            _ = WebView2Util.InitializeWebView2(browser, url);
        }

        public static void SetPopupBanner(WebBrowser browser, string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                browser.Navigate(uri);
        }

        public static void CheckIsCasinoGameRunning()
        {
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<IsCasinoGameRunningEvent>().Publish(_casinoWindow != null);
        }

        public static void OpenUrl(string url)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
        }

        public static void InitSettingsUser()
        {
            var settings = SettingsUser.Current;
            settings.CardsTheme ??= SettingsProgram.DefaultCardTheme;
            settings.CardsBack ??= SettingsProgram.DefaultCardBack;
            settings.TableImage ??= SettingsProgram.DefaultTable;
            settings.TableBackground ??= SettingsProgram.DefaultBackground;
            settings.IsRacetrackTable ??= SettingsProgram.IsRacetrackTableDefault;
            settings.AutoMuck ??= SettingsProgram.AutoMuckDefault;
            settings.HideFoldedCards ??= SettingsProgram.HideFoldedCardsDefault;
            settings.Mute ??= SettingsProgram.MuteAllSounds;
            settings.MuteApplause ??= SettingsProgram.MuteApplauseSoundDefault;
            settings.MuteWinningSound ??= SettingsProgram.MuteWinningSoundDefault;
            settings.MuteBiddingVoice ??= SettingsProgram.MuteBiddingVoiceSoundDefault;
        }

        public static void SwitchWindowState(Window window)
        {
            window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        public static void FlashWindowStop(Window window)
        {
            var info = new FLASHWINFO { hwnd = new WindowInteropHelper(window).Handle, dwFlags = 0 };
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }

        public static Point GetMousePosition()
        {
            GetCursorPos(out POINT point);
            return new Point(point.X, point.Y);
        }

        #endregion

        #region Table

        /// <summary>
        /// Brings the table's window to the front, or opens one and joins the table; on a reconnection the
        /// table is joined already and only its window opens.
        /// </summary>
        public static WinTable ShowTableWindow(TableSummary tableSummary, Tournament tournament, int idTable, bool reconnect)
        {
            if (tableSummary != null)
                idTable = tableSummary.Id;
            if (idTable == 0)
                return null;

            var window = FindWindowTable(idTable);
            if (window != null)
            {
                ActivateWindow(window);
                return window;
            }

            var table = OBROZO.Current.GetTable(idTable)
                ?? (tableSummary == null ? OBROZO.Current.JoinTableInTournament(idTable, tournament) : OBROZO.Current.JoinTable(tableSummary));
            window = new WinTable { Table = table, Tag = idTable };
            if (Application.Current.MainWindow is CyneNor.Common.IWinLobby lobby)
            {
                lobby.NbTableOpen++;
                window.Closed += (s, e) => lobby.NbTableOpen--;
            }
            ActivateWindow(window);
            if (!reconnect)
                OBROZO.Current.Send(ClientMsg.JoinTable(idTable));
            return window;
        }

        /// <summary>The open window of the table, replays aside.</summary>
        public static WinTable FindWindowTable(int idTable)
        {
            return Application.Current.Windows.OfType<WinTable>().FirstOrDefault(w => w.Table != null && !w.Table.IsReplay && w.Table.Id == idTable);
        }

        /// <summary>The name of a player seated at one of the open tables, else the id.</summary>
        public static string GetNameFromPlayerId(long idPlayer)
        {
            return OBROZO.Current.Tables.Select(t => t.FindPlayer((int)idPlayer)).FirstOrDefault(p => p != null)?.Name ?? idPlayer.ToString();
        }

        #endregion

        #region Tournaments

        /// <summary>Brings the tournament's lobby to the front, or opens one.</summary>
        public static WinTournamentLobby ShowTournamentLobby(TournamentSummary summary, bool reconnect = false, bool modal = false)
        {
            if (summary == null)
                return null;

            var window = Application.Current.Windows.OfType<WinTournamentLobby>().FirstOrDefault(w => w.Tour?.Id == summary.Id);
            if (window != null)
            {
                ActivateWindow(window);
                return window;
            }

            window = new WinTournamentLobby { Tag = summary.Id.ToString() }; // the lobby's FindWindowTournament reads the Tag
            window.Init(OBROZO.Current.GetTournament(summary), null, reconnect);
            if (modal)
                window.ShowDialog();
            else
                window.Show();
            return window;
        }

        /// <summary>Fits the register button to what the player may do now, and closes a pending confirmation.</summary>
        public static void BindRegistration(Button button, TournamentSummary summary, uc.ucTournamentRegisterConfirm confirm)
        {
            var isReEntry = summary.ImRegistered && summary.IsRunning() && summary.OptionReEntry && summary.LateRegistrationDuration > 0;
            button.Content = Dic.Get(isReEntry ? "GlobalReEntry" : summary.ImRegistered ? "LobbyUnRegister" : "LobbyRegister");
            SetVisible(button, isReEntry || summary.CanRegister() || summary.CanUnRegister());
            SetVisible(confirm, false);
        }

        #endregion

        #region Lobby

        public static void SetVisible(this DataGridColumn column, bool visible = true)
        {
            column.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Win32

        public const int DWMWA_TRANSITIONS_FORCEDISABLED = 3;

        public enum WM
        {
            GETMINMAXINFO = 0x0024,
            WINDOWPOSCHANGING = 0x0046,
            EXITSIZEMOVE = 0x0232,
        }

        [Flags]
        public enum SWP
        {
            NOSIZE = 0x0001,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO info);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);

        /// <summary>Keeps a maximised window on its monitor's work area, clear of the task bar.</summary>
        public static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            var mmi = Marshal.PtrToStructure<MINMAXINFO>(lParam);
            var monitor = MonitorFromWindow(hwnd, 2); // MONITOR_DEFAULTTONEAREST
            var info = new MONITORINFO { cbSize = Marshal.SizeOf<MONITORINFO>() };
            if (monitor != IntPtr.Zero && GetMonitorInfo(monitor, ref info))
            {
                mmi.ptMaxPosition.X = info.rcWork.Left - info.rcMonitor.Left;
                mmi.ptMaxPosition.Y = info.rcWork.Top - info.rcMonitor.Top;
                mmi.ptMaxSize.X = info.rcWork.Right - info.rcWork.Left;
                mmi.ptMaxSize.Y = info.rcWork.Bottom - info.rcWork.Top;
            }
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        #endregion
    }
}
