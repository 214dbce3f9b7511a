using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Media;
using System.ComponentModel;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WPFMessageBoxWindow.xaml
    /// </summary>
    public partial class WPFMessageBoxWindow : Window
    {
        /// <summary>
        /// The window which represents the MessageBox
        /// </summary>
        [ThreadStatic] // thread_local
        private static WPFMessageBoxWindow _messageBoxWindow;

        /// <summary>
        /// A simple single windowView-viewModel management class is made to handle alot of MessageBox stuff and visuals
        /// otherwise, I would have to create one seperate window for each MessageBox style with
        /// Its own viewModel concrete implementation 
        /// </summary>
        private MessageBoxViewModel _viewModel;

        private bool _isOwnerClosing;

        public WPFMessageBoxWindow()
        {
            InitializeComponent();
            _isOwnerClosing = false;
        }

        /// <summary>
        /// Wrapper to replace the MessageBox.Show() calls.
        /// ShowDialog passes onto the Views the MessageBox info to display,
        /// it also determines if there's a Window Owner to render adjacent to
        /// </summary>
        /// <returns></returns>
        public static MessageBoxResult ShowDialog(Action<Window> setOwner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, string[] labels)
        {
            if ((options & MessageBoxOptions.DefaultDesktopOnly) == MessageBoxOptions.DefaultDesktopOnly)
            {
                throw new NotImplementedException();
            }

            if ((options & MessageBoxOptions.ServiceNotification) == MessageBoxOptions.ServiceNotification)
            {
                throw new NotImplementedException();
            }

            var messageBoxWindow = new WPFMessageBoxWindow();
            _messageBoxWindow = messageBoxWindow;
            setOwner(_messageBoxWindow);
            if (_messageBoxWindow.Owner == null)
            {
                SetOwner(_messageBoxWindow);
            }
            PlayMessageBeep(icon);
            _messageBoxWindow._viewModel = new MessageBoxViewModel(
                    _messageBoxWindow,
                    caption,
                    messageBoxText,
                    button,
                    icon,
                    defaultResult,
                    options,
                    labels);
            _messageBoxWindow.DataContext = _messageBoxWindow._viewModel;
            var owner = _messageBoxWindow.Owner;
            var resizeGuard = DisableOwnerResize(owner);
            _messageBoxWindow.Closed += (_, __) => { resizeGuard.Dispose(); };
            _messageBoxWindow.Owner?.UpdateLayout();
            _messageBoxWindow.MatchOwnerSizeAndPosition();
            _messageBoxWindow.ShowDialog();
            return messageBoxWindow._viewModel.Result;
        }

        /// <summary>
        /// Show the message box. The 'owner' window is disabled from user interaction until the message box is closed
        /// </summary>
        /// <param name="messageBoxText"></param>
        /// <param name="caption"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <param name="defaultResult"></param>
        /// <param name="options"></param>
        /// <param name="labels"></param>
        public static void Show(Action<Window> setOwner, string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, string[] labels, Action<MessageBoxResult> onClosed)
        {
            if ((options & MessageBoxOptions.DefaultDesktopOnly) == MessageBoxOptions.DefaultDesktopOnly)
            {
                throw new NotImplementedException();
            }

            if ((options & MessageBoxOptions.ServiceNotification) == MessageBoxOptions.ServiceNotification)
            {
                throw new NotImplementedException();
            }

            var messageBoxWindow = new WPFMessageBoxWindow();
            setOwner(messageBoxWindow);
            if (messageBoxWindow.Owner == null)
            {
                SetOwner(messageBoxWindow);
            }
            PlayMessageBeep(icon);
            messageBoxWindow._viewModel = new MessageBoxViewModel(
                    messageBoxWindow,
                    caption,
                    messageBoxText,
                    button,
                    icon,
                    defaultResult,
                    options,
                    labels);
            messageBoxWindow.DataContext = messageBoxWindow._viewModel;
            var owner = messageBoxWindow.Owner;
            if (owner != null)
            {
                owner.IsEnabled = false;
            }
            var resizeGuard = DisableOwnerResize(owner);
            messageBoxWindow.Closed += (s, e) =>
            {
                if (owner != null)
                {
                    // Restore owner window input ability. 
                    owner.IsEnabled = true;
                    owner.Activate();
                }
                onClosed?.Invoke(messageBoxWindow._viewModel.Result);
                resizeGuard.Dispose();
            };
            messageBoxWindow.Owner?.UpdateLayout();
            messageBoxWindow.MatchOwnerSizeAndPosition();
            messageBoxWindow.Show();
        }

        /// <summary>
        /// Modify MesageBox's size and position to align with its containing window.
        /// </summary>
        private void MatchOwnerSizeAndPosition()
        {
            if (Owner == null)
            {
                Width = 800;
                Height = 600;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return;
            }

            double mLeft;
            double mTop;
            double mWidth;
            double mHeight;

            if (Owner.WindowState == WindowState.Maximized)
            {
                // WPF has a bug that if we maximize a window from minimized
                // the window size becomes huge (width and height are  gigantic).
                // To avoid this bug, we need to get information from Win32 API function.
                // https://stackoverflow.com/a/51877803
                var ownerHandle = new WindowInteropHelper(Owner).Handle;
                var currentScreen = System.Windows.Forms.Screen.FromHandle(ownerHandle);
                var transformFromDevice = Matrix.Identity;
                var source = HwndSource.FromHwnd(ownerHandle);
                if (source?.CompositionTarget != null)
                {
                    transformFromDevice = source.CompositionTarget.TransformFromDevice;
                }
                else
                {
                    var tmp = PresentationSource.FromVisual(Owner)?.CompositionTarget;
                    if (tmp != null)
                    {
                        transformFromDevice = tmp.TransformFromDevice;
                    }
                }
                var workingAreaRect = currentScreen.WorkingArea;
                var topLeft = transformFromDevice.Transform(new Point(workingAreaRect.Left, workingAreaRect.Top));
                var bottomRight = transformFromDevice.Transform(new Point(workingAreaRect.Right, workingAreaRect.Bottom));

                mLeft = topLeft.X;
                mTop = topLeft.Y;
                mWidth = bottomRight.X - topLeft.X;
                mHeight = bottomRight.Y - topLeft.Y;
            }
            else
            {
                // Don't use `RenderSize` of Owner window (It causes a bug).
                mLeft = Owner.Left;
                mTop = Owner.Top;
                mWidth = Owner.ActualWidth;
                mHeight = Owner.ActualHeight;

                // If owner window is CustomChromeWindow, use Content's size instead of owner window's size.
                // If we don't do this, MessageBox window will have offset.
                if (Owner is CustomChromeLibrary.CustomChromeWindow ownerCustomChromeWindow)
                {
                    var ownerContent = ownerCustomChromeWindow.Content as FrameworkElement;
                    if (ownerContent != null && ownerContent.ActualWidth > 0 && ownerContent.ActualHeight > 0)
                    {
                        mWidth = ownerContent.ActualWidth;
                        mHeight = ownerContent.ActualHeight;
                    }
                }
            }

            Width = mWidth;
            Height = mHeight;
            Left = mLeft;
            Top = mTop;

            if (Owner.WindowState != WindowState.Maximized)
            {
                // You need this for super huge monitors (like 8k?). 
                // Sometimes `Width` and `Height` values are too high, 
                // the size exceeds the Window size. Then you have to reset those.
                EnsureWindowIsOnScreen();
            }

        }

        private void EnsureWindowIsOnScreen()
        {
            var padding = 0;
            // The temporal center coordinate of the window
            // If the window is too big, the edge might be out of current screen so use Center coordinate
            var compositionTarget = PresentationSource.FromVisual(Owner)?.CompositionTarget;
            var toDevice = compositionTarget?.TransformToDevice ?? Matrix.Identity;
            var fromDevice = compositionTarget?.TransformFromDevice ?? Matrix.Identity;
            var center = toDevice.Transform(new Point(this.Left + this.Width / 2, this.Top + this.Height / 2));
            var windowCenterX = (int)Math.Round(center.X);
            var windowCenterY = (int)Math.Round(center.Y);

            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(windowCenterX, windowCenterY));
            var area = screen.WorkingArea;
            var rect = new Rect(fromDevice.Transform(new Point(area.Left, area.Top)), fromDevice.Transform(new Point(area.Right, area.Bottom)));

            var minLeft = rect.Left + padding;
            var minTop = rect.Top + padding;
            var maxRight = rect.Left + rect.Width - padding;
            var maxBottom = rect.Top + rect.Height - padding;

            if (this.Width > rect.Width)
            {
                this.Width = rect.Width;
            }
            if (this.Height > rect.Height)
            {
                this.Height = rect.Height;
            }

            Left = Math.Max(minLeft, Math.Min(this.Left, maxRight - this.Width));
            Top = Math.Max(minTop, Math.Min(this.Top, maxBottom - this.Height));
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                // Dragging event while left button is down.
                DragMove();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static void PlayMessageBeep(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    SystemSounds.Hand.Play();
                    break;
                case MessageBoxImage.Exclamation:
                    SystemSounds.Exclamation.Play();
                    break;
                case MessageBoxImage.Question:
                    SystemSounds.Question.Play();
                    break;
                case MessageBoxImage.Asterisk:
                    SystemSounds.Asterisk.Play();
                    break;
                default:
                    SystemSounds.Beep.Play();
                    break;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            switch (_viewModel.Options)
            {
                case MessageBoxOptions.None:
                default:

                    break;
                case MessageBoxOptions.RightAlign:
                    break;
                case MessageBoxOptions.RtlReading:
                    break;
            }
        }

        /// <summary>
        /// Whenever a key is pressed Fetch the event arg whether it is 'Esc' aka 'escape'
        /// If so we close this MessageBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _viewModel.EscapeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Confirms viewModel exists and points to a method if not just closes. 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _viewModel?.CloseCommand.Execute(null);
            if (Owner != null)
            {
                // Remove ownership
                Owner.Closing -= OnOwnerClosing;
            }
            if (!_isOwnerClosing)
            {
                return;
            }
            Owner?.Close();
            _isOwnerClosing = false;
        }

        /// <summary>
        /// Set the Owner property of the MessageBox.
        /// Owner is set to one step before the last one in the Application.Current.Windows stack
        /// which should almost always be the last focused window.
        /// </summary>
        private static void SetOwner(WPFMessageBoxWindow instance)
        {
            // We won't set an owner of a WPFMessageBoxWindow, if it was called (off-) thread
            // because the OS will prevent WPFMessageBoxWindow from rendering
            // if the owner was (off-) thread initialized as well.
            // This check will be helpful if we never need the MessageBox to be rendered off-thread
            if (Application.Current.Dispatcher.Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                return;
            }

            var windowCount = Application.Current.Windows.Count;
            if (windowCount > 1)
            {
                Window focusedWindow = null;
                foreach (Window currentWindow in Application.Current.Windows)
                {
                    if (currentWindow.IsActive)
                    {
                        focusedWindow = currentWindow;
                        break;
                    }
                }
                if (focusedWindow == null)
                {
                    // if no window is focused, try to focus the 2nd last window in list
                    focusedWindow = Application.Current.Windows[windowCount - 2];
                }
                if (!focusedWindow.IsVisible)
                {
                    // if the focused window was not visible, set focused window to the first available visible window in list
                    foreach (Window currentWindow in Application.Current.Windows)
                    {
                        if (currentWindow.IsVisible)
                        {
                            instance.Owner = currentWindow;
                            break;
                        }
                    }
                }
                else
                {
                    instance.Owner = focusedWindow;
                }
                if (instance.Owner != null)
                {
                    instance.SetOwnerClosedEvents();
                    if (!instance.Owner.IsActive)
                    {
                        instance.Owner.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to the Owner's closing,
        /// otherwise we can not manipulate it
        /// in any way after the Owner window was closed
        /// </summary>
        public void SetOwnerClosedEvents()
        {
            if (Owner != null)
            {
                Owner.Closing += OnOwnerClosing;
            }
        }

        /// <summary>
        /// On Owner dialog closing.
        /// </summary>
        private void OnOwnerClosing(object sender, CancelEventArgs e)
        {
            _isOwnerClosing = true;
            e.Cancel = true;
        }

        /// <summary>
        /// Disable resizing action on owner window.
        /// </summary>
        private static IDisposable DisableOwnerResize(Window owner)
        {
            if (owner is null)
            {
                return new DummyDisposable();
            }

            var helper = new WindowInteropHelper(owner);
            var hwnd = helper.Handle;
            if (hwnd == IntPtr.Zero)
            {
                return new DummyDisposable();
            }

            var source = HwndSource.FromHwnd(hwnd);
            if (source is null)
            {
                return new DummyDisposable();
            }

            HwndSourceHook hook = (IntPtr h, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                if (msg == 0x0112) // WM_SYSCOMMAND
                {
                    int command = (int)wParam & 0xFFF0;
                    if (command == 0xF000 || // SC_SIZE
                        command == 0xF030 || // SC_MAXIMIZE
                        command == 0xF120)   // SC_RESTORE
                    {
                        handled = true;
                    }
                }
                return IntPtr.Zero;
            };

            source.AddHook(hook);

            return new ActionDisposable(() =>
            {
                if (source != null)
                {
                    source.RemoveHook(hook);
                }
            });
        }

        private sealed class ActionDisposable : IDisposable
        {
            private Action _action;

            public ActionDisposable(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                _action?.Invoke();
                _action = null;
            }
        }

        private sealed class DummyDisposable : IDisposable
        {
            public void Dispose() { }
        }
    }
}
