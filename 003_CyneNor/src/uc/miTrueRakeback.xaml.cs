/*
 * A menu item that opens the True Rakeback window and refreshes theme data through
 * TrueRakebackThemeService. Loading the item or a skin-settings change resets a small retry budget
 * and starts a refresh. RefreshStatus spends one attempt and posts RefreshStatusAsync, which
 * retries after one second while the service returns no themes. _isRefreshingThemes keeps at most
 * one fetch in flight.
 */
using CyneNor.Models;
using CyneNor.Services;
using CyneNor.Server;
using CyneNor.Win;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    public partial class miTrueRakeback : MenuItem
    {
        /// <summary>
        /// Upper bound on fetch attempts per reset.
        /// </summary>
        private const int MaxStartupRefreshAttempts = 3;
        /// <summary>
        /// True while a fetch is awaiting. Both entry points return early when it is set.
        /// </summary>
        private bool _isRefreshingThemes = false;
        private int _startupRefreshAttempts = 0;
        /// <summary>
        /// Ensures the exhausted-attempts message is logged at most once per reset.
        /// </summary>
        private bool _hasLoggedStartupFailure = false;

        public miTrueRakeback()
        {
            InitializeComponent();
            Header = "True Rakeback";

            OBROZO.Current.OnSkinSettingsChanged += Current_OnSkinSettingsChanged;
            Click += MiTrueRakeback_Click;

            Loaded += MiTrueRakeback_Loaded;
            Unloaded += MiTrueRakeback_Unloaded;
        }

        private void MiTrueRakeback_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription, even though the constructor
            // already subscribed and Loaded can fire more than once.
            OBROZO.Current.OnSkinSettingsChanged -= Current_OnSkinSettingsChanged;
            OBROZO.Current.OnSkinSettingsChanged += Current_OnSkinSettingsChanged;
            _startupRefreshAttempts = 0;
            _hasLoggedStartupFailure = false;
            if (OBROZO.Current.SkinSettings != null)
            {
                RefreshStatus();
            }
        }

        private void MiTrueRakeback_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps settings events from reaching an unloaded item; Loaded
            // subscribes again.
            OBROZO.Current.OnSkinSettingsChanged -= Current_OnSkinSettingsChanged;
        }

        private void Current_OnSkinSettingsChanged()
        {
            _startupRefreshAttempts = 0;
            _hasLoggedStartupFailure = false;
            // Marshals the refresh to the UI thread, since the event may come from elsewhere.
            Dispatcher.InvokeAsync(RefreshStatus);
        }

        public void RefreshStatus()
        {
            if (_isRefreshingThemes)
            {
                return;
            }

            if (_startupRefreshAttempts >= MaxStartupRefreshAttempts)
            {
                if (!_hasLoggedStartupFailure)
                {
                    Logger.Log("True Rakeback menu indicator could not be refreshed during startup.", null, false);
                    _hasLoggedStartupFailure = true;
                }
                return;
            }

            // Counted before posting, so RefreshStatusAsync sees this attempt included. For
            // example, with empty results, attempts 1 and 2 retry, and attempt 3 stops because 3 <
            // 3 is false.
            _startupRefreshAttempts += 1;
            Dispatcher.InvokeAsync(async () => await RefreshStatusAsync());
        }

        private async Task RefreshStatusAsync()
        {
            if (_isRefreshingThemes)
            {
                return;
            }

            var shouldRetry = false;
            try
            {
                _isRefreshingThemes = true;
                var themes = await TrueRakebackThemeService.Current.RefreshAsync();
                // An empty result retries only while attempts remain. An exception is logged and
                // never retried.
                if (themes.Count == 0 && _startupRefreshAttempts < MaxStartupRefreshAttempts)
                {
                    shouldRetry = true;
                }
                else if (themes.Count > 0)
                {
                    // A non-empty result spends the whole budget, so no further retries run.
                    _startupRefreshAttempts = MaxStartupRefreshAttempts;
                    _hasLoggedStartupFailure = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error refreshing TRB theme status: " + ex.Message, null, false);
            }
            finally
            {
                // Cleared in finally so a failed fetch cannot block later refreshes.
                _isRefreshingThemes = false;
            }

            if (shouldRetry)
            {
                // The delay runs after the guard is cleared, so the retry is not rejected by
                // _isRefreshingThemes.
                await Task.Delay(1000);
                RefreshStatus();
            }
        }

        private void MiTrueRakeback_Click(object sender, RoutedEventArgs e)
        {
            Util.OpenWindow(typeof(WinTrueRakeback), false, null);
        }
    }
}
