/*
 * A menu item that appears only when the current skin settings enable legal links. Each
 * settings-change event updates its visibility. The first time it should be shown, it posts Init
 * to the dispatcher, which adds one child item for each non-empty legal URL. Children are added
 * once and are not rebuilt on later settings changes.
 */
using CyneNor.Server;
using CyneNor.Win;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for MiLegal.xaml
    /// </summary>
    public partial class miLegal : MenuItem
    {
        /// <summary>
        /// Set by Init, so the child items are built only once.
        /// </summary>
        private bool _initialized = false;
        public miLegal()
        {
            InitializeComponent();

            this.Header = Dic.Get("Legal");

            OBROZO.Current.OnSkinSettingsChanged += Current_OnSkinSettingsChanged;
        }

        private void Current_OnSkinSettingsChanged()
        {
            // A null SkinSettings hides the item.
            var shouldShow = OBROZO.Current.SkinSettings != null && OBROZO.Current.SkinSettings.shouldShowLegalUrlsInDrawer;
            Util.SetVisibleDispatch(this, shouldShow);
            if (shouldShow && !_initialized)
            {
                // Init is queued on the dispatcher because the event may be raised off the UI
                // thread, and Items may only be changed on the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Init();
                }));
            }            
        }

        /// <summary>
        /// Assumes SkinSettings is non-null; it is reached only after the handler saw it non-null.
        /// </summary>
        private void Init()
        {
            _initialized = true;

            if (!string.IsNullOrEmpty(OBROZO.Current.SkinSettings.privacyPolicyUrl))
            {
                var c = new MenuItem() { Header = Dic.Get("PrivacyPolicy") };
                c.Click += (a, b) =>
                {
                    // The URL is read from the settings at click time, so a later settings object
                    // supplies the link.
                    Util.OpenUrl(OBROZO.Current.SkinSettings.privacyPolicyUrl);
                };
                Items.Add(c);
            }

            if (!string.IsNullOrEmpty(OBROZO.Current.SkinSettings.termsAndConditionsLink))
            {
                var c = new MenuItem() { Header = Dic.Get("AccountTOSLink") };
                c.Click += (a, b) =>
                {
                    Util.OpenUrl(OBROZO.Current.SkinSettings.termsAndConditionsLink);
                };
                Items.Add(c);
            }

            if (!string.IsNullOrEmpty(OBROZO.Current.SkinSettings.responsibleGamingUrl))
            {
                var c = new MenuItem() { Header = Dic.Get("ResponsibleGaming") };
                c.Click += (a, b) =>
                {
                    Util.OpenUrl(OBROZO.Current.SkinSettings.responsibleGamingUrl);
                };
                Items.Add(c);
            }
        }
    }
}
