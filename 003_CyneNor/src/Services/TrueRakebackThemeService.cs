/*
 * Holds the app-wide list of true-rakeback themes and a flag for whether any of them has unpaid
 * rakeback history, both raised through PropertyChanged. RefreshAsync fetches the themes via
 * RestApiClientService, guarded by a one-slot semaphore, and applies them on the UI dispatcher. A
 * null reply throws and leaves the previous state untouched. RefreshAfterGiftUnlock queues a
 * refresh only when themes are already loaded, then logs the result and raises RewardsRefreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CyneNor.Models;
using CyneNor.Server;

namespace CyneNor.Services
{
    public class TrueRakebackThemeService : INotifyPropertyChanged
    {
        private static readonly TrueRakebackThemeService _current = new TrueRakebackThemeService();
        public static TrueRakebackThemeService Current => _current;

        public event EventHandler RewardsRefreshed;

        /// <summary>
        /// Only one refresh runs at a time, so overlapping calls queue up instead of interleaving
        /// their fetch and apply.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        private IReadOnlyList<TrbTheme> _themes = new List<TrbTheme>();
        private bool _hasAnyUnpaidRakebackHistory;

        public IReadOnlyList<TrbTheme> Themes
        {
            get { return _themes; }
            private set
            {
                if (_themes == value)
                {
                    return;
                }

                _themes = value;
                OnPropertyChanged();
            }
        }

        public bool HasAnyUnpaidRakebackHistory
        {
            get { return _hasAnyUnpaidRakebackHistory; }
            private set
            {
                if (_hasAnyUnpaidRakebackHistory == value)
                {
                    return;
                }

                _hasAnyUnpaidRakebackHistory = value;
                OnPropertyChanged();
            }
        }

        public async Task<IReadOnlyList<TrbTheme>> RefreshAsync()
        {
            await _refreshLock.WaitAsync();

            try
            {
                TrbThemesResponse result = await RestApiClientService.Current.GetAsync<TrbThemesResponse>("v1/player/trb/themes/get", null, true, "TRB themes");
                if (result?.TrbThemes == null)
                {
                    // Throwing instead of applying an empty list keeps the old themes and flag.
                    // The finally block still releases the lock.
                    throw new InvalidOperationException("TRB themes could not be refreshed; previous indicators were retained.");
                }

                // Applying on the dispatcher keeps Themes updates and PropertyChanged on the UI
                // thread. Because the lock is held, the returned list is the one just applied.
                await Application.Current.Dispatcher.InvokeAsync(() => ApplyThemes(result.TrbThemes));
                return Themes;
            }
            finally
            {
                _refreshLock.Release();
            }
        }

        /// <summary>
        /// Theme objects already in Themes keep their identity, and only their unpaid flag is
        /// updated; ids not seen before use the fetched object. Themes missing from the reply are
        /// dropped, and the order follows the reply. For example, old {1,2} and reply {2,3} give
        /// the old theme 2 with its new flag, followed by the fetched theme 3.
        /// </summary>
        private void ApplyThemes(IReadOnlyList<TrbTheme> refreshedThemes)
        {
            List<TrbTheme> applied = new List<TrbTheme>();
            foreach (TrbTheme refreshedTheme in refreshedThemes)
            {
                TrbTheme target = Themes.FirstOrDefault(item => item.Id == refreshedTheme.Id);
                if (target == null)
                {
                    target = refreshedTheme;
                }
                else
                {
                    target.HasUnpaidRakebackHistory = refreshedTheme.HasUnpaidRakebackHistory;
                }

                applied.Add(target);
            }

            // A new list is always assigned, so the reference check in the setter passes and
            // Themes raises PropertyChanged on every apply.
            Themes = applied;
            HasAnyUnpaidRakebackHistory = applied.Any(theme => theme.HasUnpaidRakebackHistory);
        }

        public void RefreshAfterGiftUnlock()
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.HasShutdownStarted)
            {
                return;
            }

            dispatcher.InvokeAsync(async () =>
            {
                // An empty list means themes were never loaded or the last reply was empty, so no
                // refresh is made.
                if (Themes.Count == 0)
                {
                    return;
                }

                try
                {
                    await RefreshAsync();
                    Logger.Log("TRB first themes response after GiftUnlocked: " + string.Join(", ",
                        Themes.Select(theme => $"themeId={theme.Id}, unpaid={theme.HasUnpaidRakebackHistory}")) + ".", null, false);
                    RewardsRefreshed?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    // Failures, including the InvalidOperationException from RefreshAsync, are
                    // only logged, and RewardsRefreshed is not raised.
                    Logger.Log("Error refreshing TRB after GiftUnlocked: " + ex.Message, null, false);
                }
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
