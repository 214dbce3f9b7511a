using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;

namespace CyneNor.Behaviors
{
    /// <summary>
    /// Raises Resizing when the user starts to move or size the window and Resized when they let go.
    /// </summary>
    public class WindowResizeEvents : Behavior<Window>
    {
        private const int WM_ENTERSIZEMOVE = 0x0231;
        private HwndSource _source;

        public event EventHandler Resized;
        public event EventHandler Resizing;

        protected override void OnAttached()
        {
            AssociatedObject.SourceInitialized += AssociatedObject_SourceInitialized;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SourceInitialized -= AssociatedObject_SourceInitialized;
            _source?.RemoveHook(WindowProc);
        }

        private void AssociatedObject_SourceInitialized(object sender, EventArgs e)
        {
            _source = HwndSource.FromHwnd(new WindowInteropHelper(AssociatedObject).Handle);
            _source?.AddHook(WindowProc);
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_ENTERSIZEMOVE)
                Resizing?.Invoke(AssociatedObject, EventArgs.Empty);
            else if (msg == (int)Util.WM.EXITSIZEMOVE)
                Resized?.Invoke(AssociatedObject, EventArgs.Empty);
            return IntPtr.Zero;
        }
    }
}
