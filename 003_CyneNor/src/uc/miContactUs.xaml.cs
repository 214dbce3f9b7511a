/*
 * A menu item listing contact entries from the skin settings. A settings-change event sets its
 * visibility. The first time it should be shown, it queues SetContacts, which adds one child per
 * contact with its image as icon. Each child stores its URL in Tag, and one shared click handler
 * opens it.
 */
using CyneNor.Models;
using CyneNor.Server;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for MiContactUs.xaml
    /// </summary>
    public partial class miContactUs : MenuItem
    {
        /// <summary>
        /// Set before queuing, so repeated events cannot queue a second build.
        /// </summary>
        private bool _initialized = false;
        public miContactUs()
        {
            InitializeComponent();

            this.Header = Dic.Get("LobbyContactUs");

            OBROZO.Current.OnSkinSettingsChanged += Current_OnSkinSettingsChanged;
        }

        private void Current_OnSkinSettingsChanged()
        {
            var shouldShow = OBROZO.Current.SkinSettings != null && OBROZO.Current.SkinSettings.showContactUs;
            Util.SetVisibleDispatch(this, shouldShow);
            if (shouldShow && !_initialized)
            {
                SetContacts();
            }
        }


        private void SetContacts()
        {
            _initialized = true;
            // Runs on the UI thread at Render priority. It reads SkinSettings when it executes,
            // not when it was queued.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                try
                {
                    if (OBROZO.Current.SkinSettings.contacts == null)
                        return;

                    foreach (var c in OBROZO.Current.SkinSettings.contacts)
                    {
                        // The per-contact try means one bad entry, such as an invalid image URI,
                        // is logged and skipped without losing the rest.
                        try
                        {
                        var i = Util.SafeCreateBitmapImage(new Uri(c.contactImage));
                        MenuItem m = new MenuItem()
                        {
                            Tag = c.contactUrl,
                            Icon = new Image { Height = 16, MaxWidth = 16, Source = i },
                            Header = c.contactName,
                        };

                        m.Click += menuItem_Click;

                        Items.Add(m);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log("Cannot create menu item for Contact!", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Cannot create menu item for Contact!", ex);
                }
            }));
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            // Reads back the URL placed in Tag when the item was built.
            Util.OpenUrl((string)((MenuItem)sender).Tag);
        }
    }
}
