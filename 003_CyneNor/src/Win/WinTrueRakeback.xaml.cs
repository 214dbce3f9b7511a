/*
 * Shows rakeback themes and, for the selected theme, a summary and a carousel of payout schedules.
 * On load it subscribes to the service's refresh event and fills Themes from RefreshAsync.
 * Selecting a theme requests its summary over REST. The summary's VpipPercentage picks the
 * schedule whose Min to Max range contains it, which sets ScheduleNo, and ScheduleNo drives the
 * rotate buttons. A request counter and the closed flag drop stale or late responses. Unlock
 * buttons send a GiftUnlock message carrying the button's Tag.
 */
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Services;
using CyneNor.uc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneNor.Win
{
    public partial class WinTrueRakeback : Window, INotifyPropertyChanged
    {
        private ObservableCollection<TrbTheme> _themes;
        private TrbTheme _selectedTheme;
        private TrbSummaryResponse _trbSummary;
        private PayoutSchedule _selectedPayoutSchedule;
        /// <summary>
        /// Position in SelectedTheme.PayoutSchedules that the carousel and rotate buttons track.
        /// </summary>
        private int _scheduleNo;
        /// <summary>
        /// Bumped on each summary request, so only the newest request may apply its result and end
        /// the loading state.
        /// </summary>
        private int _summaryRequestVersion;
        /// <summary>
        /// Set on Closed and checked after each await so late results do not touch a closed window.
        /// </summary>
        private bool _isClosed;

        public WinTrueRakeback()
        {
            InitializeComponent();
            this.DataContext = this;
            Translate();

            this.Loaded += WinTrueRakeback_Loaded;
            this.Closed += WinTrueRakeback_Closed;
        }

        public ObservableCollection<TrbTheme> Themes
        {
            get => _themes;
            set
            {
                if (_themes == value)
                {
                    return;
                }
                _themes = value;
                OnPropertyChanged();
            }
        }

        public TrbTheme SelectedTheme
        {
            get => _selectedTheme;
            set
            {
                if (_selectedTheme == value)
                {
                    return;
                }
                _selectedTheme = value;
                OnPropertyChanged();

                // The summary load is queued and not awaited by the setter; setting null only
                // clears the selection.
                if (_selectedTheme != null)
                {
                    Dispatcher.InvokeAsync(async () =>
                        await SetTrbSummaryAsync(_selectedTheme.Id));
                }
            }
        }

        public TrbSummaryResponse TrbSummary
        {
            get => _trbSummary;
            set
            {
                if (_trbSummary == value)
                {
                    return;
                }
                _trbSummary = value;
                var currencyConverter = this.FindResource("MoneyConverter") as MoneyConverter;
                // The summary's Currency is cast to the enum and pushed into the converter before
                // PropertyChanged, so bound amounts reformat in that currency.
                currencyConverter.Currency = (Currency)_trbSummary.Currency;
                OnPropertyChanged();
            }
        }

        public PayoutSchedule SelectedPayoutSchedule
        {
            get => _selectedPayoutSchedule;
            set
            {
                if (_selectedPayoutSchedule == value)
                {
                    return;
                }
                _selectedPayoutSchedule = value;
                OnPropertyChanged();

                if (_selectedPayoutSchedule != null)
                {
                    // IndexOf finds the entry by Equals; when that fails, FindIndex matches on
                    // Min, Max and Multiplier so an object with the same values still maps to a
                    // position, and when neither matches ScheduleNo stays unchanged.
                    if (SelectedTheme?.PayoutSchedules != null)
                    {
                        var index = SelectedTheme.PayoutSchedules.IndexOf(_selectedPayoutSchedule);
                        if (index < 0)
                        {
                            index = SelectedTheme.PayoutSchedules.FindIndex(ps =>
                                ps.Min == _selectedPayoutSchedule.Min &&
                                ps.Max == _selectedPayoutSchedule.Max &&
                                ps.Multiplier == _selectedPayoutSchedule.Multiplier);
                        }

                        if (index >= 0 && index != ScheduleNo)
                        {
                            ScheduleNo = index;
                        }
                    }
                }
            }
        }

        public int ScheduleNo
        {
            get => _scheduleNo;
            set
            {
                if (_scheduleNo == value)
                {
                    return;
                }
                _scheduleNo = value;
                // With 3 schedules, index 0 enables only right, index 2 enables only left, index 1
                // both; the setter reads SelectedTheme.PayoutSchedules, so a theme must be
                // selected whenever ScheduleNo changes.
                Util.SetEnabled(btnRotateLeft, _scheduleNo > 0);
                Util.SetEnabled(btnRotateRight, _scheduleNo < SelectedTheme.PayoutSchedules.Count - 1);
                OnPropertyChanged();
            }
        }

        private void Translate()
        {
            txtEmptyStateTitle.Text = Dic.Get("TrbEmptyStateTitle");
            txtEmptyStateDescription.Text = Dic.Get("TrbEmptyStateDescription");
        }

        private void WinTrueRakeback_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a repeated Loaded from attaching the handler twice to
            // the shared service.
            TrueRakebackThemeService.Current.RewardsRefreshed -= TrbService_RewardsRefreshed;
            TrueRakebackThemeService.Current.RewardsRefreshed += TrbService_RewardsRefreshed;
            Util.SubscribeWindowToAutoLogoff(this);
            Dispatcher.InvokeAsync(async () => await InitAsync());
            ucBannerExplainerPopup.ShowExplainer(FeatureBannerLocation.TrueRakebackInfo);
            // The explainer button shows only while the explainer reports itself visible for this
            // location.
            Util.SetVisible(btnShowTrueRkbBannerExplainer, ucBannerExplainer.GetIsVisible(FeatureBannerLocation.TrueRakebackInfo));
        }

        private void WinTrueRakeback_Closed(object sender, System.EventArgs e)
        {
            _isClosed = true;
            // Detaches from the shared service so it stops calling back into this window.
            TrueRakebackThemeService.Current.RewardsRefreshed -= TrbService_RewardsRefreshed;
        }

        /// <summary>
        /// Reloads the current theme's summary when the service signals refreshed rewards; as an
        /// async void handler it logs failures instead of letting them escape.
        /// </summary>
        private async void TrbService_RewardsRefreshed(object sender, System.EventArgs e)
        {
            if (_isClosed || SelectedTheme == null)
            {
                return;
            }

            try
            {
                await SetTrbSummaryAsync(SelectedTheme.Id);
            }
            catch (System.Exception ex)
            {
                Logger.Log($"Error refreshing TRB history after GiftUnlocked: {ex.Message}");
            }
        }

        private async Task InitAsync()
        {
            try
            {
                StartLoading();
                var themes = await TrueRakebackThemeService.Current.RefreshAsync();
                // The window may have closed during RefreshAsync, so nothing is assigned then.
                if (_isClosed)
                {
                    return;
                }

                // A null theme list becomes an empty collection, which shows EmptyState.
                Themes = new ObservableCollection<TrbTheme>(themes ?? new List<TrbTheme>());
                Util.SetVisible(EmptyState, Themes.Count == 0);
            }
            catch (System.Exception ex)
            {
                Logger.Log($"Error initializing TRB dashboard: {ex.Message}");
            }
            finally
            {
                // Runs on success, error and early return, so the loading animation is always
                // hidden and the carousel shown.
                StopLoading();
            }
        }

        private async Task SetTrbSummaryAsync(int id)
        {
            // If theme A's request gets version 1 and theme B's then gets 2, A's late response
            // sees 1 != 2, is dropped and leaves B's loading state alone.
            var requestVersion = ++_summaryRequestVersion;
            try
            {
                StartLoading();
                var query = new Dictionary<string, string> { { "themeId", id.ToString() } };
                var response = await RestApiClientService.Current.GetAsync<TrbSummaryResponse>(
                    "v1/player/trb/summary/get",
                    query,
                    true,
                    $"TRB summary themeId={id}");

                // A null response applies nothing, but the finally block still ends loading if
                // this is the newest request.
                if (response == null)
                {
                    return;
                }

                // Also dropped when the selection has since moved to a theme with another Id.
                if (_isClosed || requestVersion != _summaryRequestVersion || SelectedTheme?.Id != id)
                {
                    return;
                }

                ApplyTrbSummary(response);
            }
            finally
            {
                // Only the newest request hides the animation, so an older one finishing cannot
                // end loading while a newer one is pending; exceptions from GetAsync pass on to
                // the caller.
                if (!_isClosed && requestVersion == _summaryRequestVersion)
                {
                    StopLoading();
                }
            }
        }

        private void ApplyTrbSummary(TrbSummaryResponse summary)
        {
            if (summary == null)
            {
                return;
            }

            TrbSummary = summary;
            // Ranges are inclusive and the first match wins: with 0 to 10 and 10 to 20, 12.5 picks
            // the second and 10 picks the first; if none match, the selected schedule is left as
            // it was.
            decimal rakeback = TrbSummary.VpipPercentage;

            if (SelectedTheme?.PayoutSchedules != null)
            {
                foreach (var tr in SelectedTheme.PayoutSchedules)
                {
                    decimal min = tr.Min;
                    decimal max = tr.Max;
                    if (rakeback >= min && rakeback <= max)
                    {
                        SelectedPayoutSchedule = tr;
                        break;
                    }
                }
            }
        }

        private void StopLoading()
        {
            Util.SetVisible(loadingAnimation, false);
            Util.SetVisible(carousel, true);
            // The rotate buttons are visible when the theme has at least one schedule; whether
            // they are enabled is set separately by the ScheduleNo setter.
            Util.SetVisible(btnRotateLeft, SelectedTheme?.PayoutSchedules?.Count > 0);
            Util.SetVisible(btnRotateRight, SelectedTheme?.PayoutSchedules?.Count > 0);
        }

        private void StartLoading()
        {
            Util.SetVisible(loadingAnimation, true);
            Util.SetVisible(carousel, false);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void btnRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while the carousel is still turning, so ScheduleNo and the
            // carousel's position move in step one rotation at a time.
            if (SelectedTheme?.PayoutSchedules?.Count > 0 && !carousel.IsRotating)
            {
                ScheduleNo -= 1;
                carousel.RotateLeft();
            }
        }

        private void btnRotateRight_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedTheme?.PayoutSchedules?.Count > 0 && !carousel.IsRotating)
            {
                ScheduleNo += 1;
                carousel.RotateRight();
            }
        }

        private void btnUnlockBonus_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).IsEnabled = false;
            int index = (int)(sender as Button).Tag;
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.GiftUnlock,
                Value = index
            });
            // Moves keyboard focus to the window's last focusable element, away from the now
            // disabled button.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
        }

        private void btnShowTrueRkbBannerExplainer_Click(object sender, RoutedEventArgs e)
        {
            // Reopens the same explainer shown on load, here with the second argument true.
            ucBannerExplainerPopup.ShowExplainer(FeatureBannerLocation.TrueRakebackInfo, true);
        }
    }
}
