using System;
using System.Windows;

namespace CyneNor
{
    public static class WPFMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return Show(null, messageBoxText, caption, null, button, icon, defaultResult, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None)
        {
            return Show(owner, messageBoxText, caption, null, button, icon, defaultResult, options);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, string[] labels, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None)
        {
            return WPFMessageBoxWindow.ShowDialog(w => SetOwner(w, owner), messageBoxText, caption, button, icon, defaultResult, options, labels);
        }

        public static void Show(Action<Window> setOwner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
            MessageBoxResult defaultResult, MessageBoxOptions options, string[] labels, Action<MessageBoxResult> onClosed)
        {
            WPFMessageBoxWindow.Show(setOwner, messageBoxText, caption, button, icon, defaultResult, options, labels, onClosed);
        }

        private static void SetOwner(Window box, Window owner)
        {
            if (owner != null && owner.IsLoaded)
                box.Owner = owner;
        }
    }
}
