/*
 * Shows the unlocked GIF emoticons from the shared OBROZO emoticon list as clickable previews in a
 * chat panel. The previews load in the background only while the control is loaded and visible.
 * _loadCancellation marks a running load: it blocks a second load from starting, and StopLoading
 * cancels the run when the control is hidden or unloaded. Loading progress and failures are shown
 * in panels, with a retry button for failed previews. Choosing an emoticon sends it for the
 * current table and dims the panel until a timer set from the per-player delay fires. An
 * EmoticonsInfo message rebuilds the list and starts loading again. Dispose detaches every handler
 * this control attached.
 */
using CyneNor.Common;
using CyneNor.Server;
using CyneNor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucEmoImage.xaml
    /// </summary>

    public partial class ucEmoImage : UserControl, IDisposable
    {

        public static readonly DependencyProperty TabContainerProperty =
            DependencyProperty.Register("TabContainer", typeof(UIElement), typeof(uc.ucEmoImage), new PropertyMetadata(null));

        public Table Context { private get; set; }

        public UIElement TabContainer
        {
            get { return (UIElement)GetValue(TabContainerProperty); }
            set { SetValue(TabContainerProperty, value); }
        }

        List<Models.EmoticonPreview> _previews = new List<Models.EmoticonPreview>();

        readonly DispatcherTimer _emoticonTimer = new DispatcherTimer();
        /// <summary>
        /// Non-null exactly while a load run is active; each run compares it by reference to find
        /// out whether it is still the current run.
        /// </summary>
        CancellationTokenSource _loadCancellation;
        bool _disposed;

        public ucEmoImage()
        {
            InitializeComponent();
            DataContext = this;

            txtEmoticonIsPlaying.Text = Dic.Get("EmoticonIsPlaying");
            txtDisableReason.Text = Dic.Get("TableChatDisabledEmoticonsExceeded");
            txtLoadError.Text = Dic.Get("EmoticonLoadFailed");
            btnRetry.Content = Dic.Get("EmoticonLoadRetry");
            Loaded += UC_Loaded;
            Unloaded += UC_Unloaded;
            IsVisibleChanged += UC_IsVisibleChanged;
            _emoticonTimer.Tick += EmoticonTimer_Tick;

            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            // Runs before the control is loaded, so only the list is built here; loading waits for
            // Loaded or for visibility.
            SetEmoticons();
        }

        async void UC_Loaded(object sender, RoutedEventArgs e)
        {
            // Called again here because TabContainer may only be assigned after construction; the
            // tab shows only when emoticons are enabled and at least one preview exists.
            UpdateTabVisibility();
            await LoadPreviewsAsync();
        }

        void UC_Unloaded(object sender, RoutedEventArgs e)
        {
            StopLoading();
        }

        async void UC_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
                await LoadPreviewsAsync();
            else
                StopLoading();
        }

        void SetEmoticons()
        {
            StopLoading();
            // A missing emoticon list gives an empty panel. Only entries of type "gif" with
            // IsLocked equal to 0 become previews.
            _previews = (OBROZO.Current.Emoticons ?? new System.Collections.Generic.List<Models.Emoticon>())
                .Where(x => x.Type == "gif" && x.IsLocked == 0)
                .Select(x => new Models.EmoticonPreview(x))
                .ToList();
            chatPanel.ItemsSource = _previews;
            UpdateTabVisibility();
            UpdateLoadingStatus();
        }

        void UpdateTabVisibility()
        {
            if (TabContainer != null)
                Util.SetVisible(TabContainer, SettingsLocal.Current.IsTableChatEmoticonsVisible && _previews.Count > 0);
        }

        async Task LoadPreviewsAsync()
        {
            // Returns at once if disposed, not shown, or a run is already active, so at most one
            // run exists at a time.
            if (_disposed || !IsLoaded || !IsVisible || _loadCancellation != null) return;

            // Snapshot of previews that have neither loaded nor failed; previews that failed
            // earlier are skipped until Retry resets them.
            var pending = new System.Collections.Generic.Queue<Models.EmoticonPreview>(_previews.Where(x => !x.IsReady && !x.HasError));
            if (pending.Count == 0) return;

            var cancellation = new CancellationTokenSource();
            _loadCancellation = cancellation;
            UpdateLoadingStatus();
            var failed = false;

            try
            {
                // Starts up to four workers that share one queue: 10 pending gives 4 workers, 2
                // pending gives 2. The awaits resume on the dispatcher, so the workers take turns
                // dequeuing.
                await Task.WhenAll(Enumerable.Range(0, Math.Min(4, pending.Count)).Select(_ => LoadNextPreviewsAsync(pending, cancellation.Token)));
            }
            catch (Exception ex)
            {
                Logger.Log("Cannot load emoticon previews.", ex, false);
                failed = true;
            }
            finally
            {
                // A run that StopLoading or a newer run has replaced leaves the status alone, so a
                // canceled run never shows the error panel.
                if (ReferenceEquals(_loadCancellation, cancellation))
                {
                    _loadCancellation = null;
                    UpdateLoadingStatus();
                    // An exception from any worker shows the error panel even if no single preview
                    // reports HasError.
                    if (failed) loadErrorPanel.Visibility = Visibility.Visible;
                }
                cancellation.Dispose();
            }
        }

        async Task LoadNextPreviewsAsync(System.Collections.Generic.Queue<Models.EmoticonPreview> pending, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested && pending.Count > 0)
            {
                await pending.Dequeue().LoadAsync(cancellationToken);
                // After cancellation the status text is not updated, since the loading panel has
                // already been hidden.
                if (!cancellationToken.IsCancellationRequested)
                    UpdateLoadingStatus();
            }
        }

        void StopLoading()
        {
            _loadCancellation?.Cancel();
            _loadCancellation = null;
            // Only the loading panel is hidden; the error panel keeps its current state.
            loadingPanel.Visibility = Visibility.Collapsed;
        }

        void UpdateLoadingStatus()
        {
            var loading = _loadCancellation != null;
            loadingPanel.Visibility = loading ? Visibility.Visible : Visibility.Collapsed;
            loadErrorPanel.Visibility = !loading && _previews.Any(x => x.HasError) ? Visibility.Visible : Visibility.Collapsed;
            // Progress counts both loaded and failed previews as done, e.g. 3 ready and 1 failed
            // out of 10 reads "(4/10)".
            txtLoading.Text = string.Format("{0} ({1}/{2})", Dic.Get("EmoticonLoading"), _previews.Count(x => x.IsReady || x.HasError), _previews.Count);
        }

        async void Retry_Click(object sender, RoutedEventArgs e)
        {
            // Failed previews are reset so the next run picks them up; if a run is already active,
            // LoadPreviewsAsync returns at once.
            foreach (var preview in _previews.Where(x => x.HasError)) preview.Retry();
            await LoadPreviewsAsync();
        }

        public void Dispose()
        {
            // Repeated calls do nothing after the first.
            if (_disposed) return;
            _disposed = true;
            OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
            StopLoading();
            _emoticonTimer.Stop();
            _emoticonTimer.Tick -= EmoticonTimer_Tick;
            Loaded -= UC_Loaded;
            Unloaded -= UC_Unloaded;
            IsVisibleChanged -= UC_IsVisibleChanged;
        }

        void EmoticonTimer_Tick(object sender, EventArgs e)
        {
            // Used as a one-shot timer: it stops on the first tick and restores the panel after an
            // emoticon has played.
            _emoticonTimer.Stop();
            chatPanel.Opacity = 1;
            Util.SetVisible(txtEmoticonIsPlaying, false);
        }

        public void SetEnable(bool isSitAtTable, bool someoneIsAllIn)
        {
            if (isSitAtTable == false)
            {
                txtDisableReason.Text = Dic.Get("TableChatDisabledNotSit");
                txtDisableReason.Visibility = Visibility.Visible;
                txtDisableReason2.Visibility = Visibility.Collapsed;
                chatPanel.Opacity = 0.1;
            }
            else if (someoneIsAllIn == true)
            {
                txtDisableReason.Text = Dic.Get("TableChatDisabledAllIn");
                txtDisableReason.Visibility = Visibility.Visible;
                chatPanel.Opacity = 0.1;
            }
            else
            {
                txtDisableReason.Visibility = Visibility.Collapsed;
                chatPanel.Opacity = 1;
            }
        }

        void SendMsg(int emoticonId)
        {
            if (Context != null)
                OBROZO.Current.SendEmoticonChatMessage(Context.Id, emoticonId);
        }

        void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            // Checked before posting so no work is queued on a dispatcher that is shutting down;
            // _disposed is checked again inside because Dispose may run before the posted action.
            if (_disposed || Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished) return;
            if (type == CustomMessageType.EmoticonsInfo)
                Dispatcher.BeginInvoke(new Action(async () => { if (!_disposed) { SetEmoticons(); await LoadPreviewsAsync(); } }));
        }

        public ICommand ShowEmoticonCommand
        {
            // Created once on first access and reused after that.
            get { return showEmoticonCommand ?? (showEmoticonCommand = new RelayCommand(param => this.ShowEmoticonCommandExecute(param))); }
        }

        void ShowEmoticonCommandExecute(object param)
        {
            if (_disposed) return;

            SettingsLocal local = SettingsLocal.Current;
            Models.Emoticon emoticon = param as Models.Emoticon;
            // UI effect
            chatPanel.Opacity = 0.5;
            Util.SetVisible(txtEmoticonIsPlaying, true);
            // Send msg to server
            SendMsg(emoticon.Id);
            // The delay is at least 1 ms, so a setting of 0 or less still gives a valid interval.
            _emoticonTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(1, local.EmoDelayPerPlayer));
            // Stopping before starting restarts the countdown, so a new emoticon sent while dimmed
            // extends the dimmed period.
            _emoticonTimer.Stop();
            _emoticonTimer.Start();
        }

        private RelayCommand showEmoticonCommand;
    }
}
