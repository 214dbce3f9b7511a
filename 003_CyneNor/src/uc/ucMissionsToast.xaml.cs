/*
 * Shows mission progress and completion toasts for one table, one at a time. While loaded, the
 * control listens to MissionsService.Current and queues reports for the displayed table. ShowNext
 * displays either a text message or the completion popup. A DispatcherTimer then moves on to the
 * next toast after 5, 10 or 15 seconds, and dismissing a completion popup moves on at once.
 * Changing TableId, a NotificationsCleared event or unloading runs Clear, which empties the queue
 * and hides everything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CyneNor.Services;

namespace CyneNor.uc
{
    // Progress/completion toasts. Reports that belong to a table other than the one displayed are
    // discarded.
    public sealed partial class ucMissionsToast
    {
        public int TableId
        {
            get => (int)GetValue(TableIdProperty);
            set => SetValue(TableIdProperty, value);
        }

        /// <summary>
        /// Any change of TableId clears pending and visible toasts, so reports queued for the
        /// previous table never appear on the new one.
        /// </summary>
        public static readonly DependencyProperty TableIdProperty =
            DependencyProperty.Register(nameof(TableId), typeof(int), typeof(ucMissionsToast),
                new PropertyMetadata(0, (target, args) => ((ucMissionsToast)target).Clear(target, EventArgs.Empty)));

        public bool IsReplay
        {
            get => (bool)GetValue(IsReplayProperty);
            set => SetValue(IsReplayProperty, value);
        }

        public static readonly DependencyProperty IsReplayProperty =
            DependencyProperty.Register(nameof(IsReplay), typeof(bool), typeof(ucMissionsToast),
                new PropertyMetadata(false));

        private readonly Queue<MissionToastEventArgs> _queue = new Queue<MissionToastEventArgs>();
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// True while a toast is on screen. It decides whether a new report starts ShowNext or
        /// waits in the queue.
        /// </summary>
        private bool _showing;

        public ucMissionsToast()
        {
            InitializeComponent();
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            // The timer is stopped on its first tick because a DispatcherTimer repeats. ShowNext
            // restarts it for the next toast.
            _timer.Tick += (sender, args) => { _timer.Stop(); _showing = false; ShowNext(); };
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            MissionsService.Current.ToastReady += OnToast;
            // Subscribed on Loaded and removed on Unloaded, so the service does not keep calling,
            // or holding a reference to, a control that is off screen.
            MissionsService.Current.NotificationsCleared += Clear;
        }

        private void OnUnloaded(object sender, RoutedEventArgs args)
        {
            MissionsService.Current.ToastReady -= OnToast;
            MissionsService.Current.NotificationsCleared -= Clear;
            Clear(this, EventArgs.Empty);
        }

        private void Clear(object sender, EventArgs args)
        {
            _queue.Clear();
            _timer.Stop();
            _showing = false;
            Visibility = Visibility.Collapsed;
            completionToast.Visibility = Visibility.Collapsed;
        }

        private void OnToast(object sender, MissionToastEventArgs args)
        {
            // Only reports pinned to this surface's table are accepted.
            if (IsReplay || TableId <= 0 || args.TableId != TableId || !IsLoaded) return;
            // A report arriving while another toast is showing waits here. It is shown when the
            // timer fires or the popup is dismissed.
            _queue.Enqueue(args);
            if (!_showing) ShowNext();
        }

        private void ShowNext()
        {
            // An empty queue hides the control and ends the cycle, with _showing left false.
            if (_queue.Count == 0) { Visibility = Visibility.Collapsed; return; }
            var next = _queue.Dequeue();
            var isCompletion = next.Completion != null;
            if (isCompletion)
                completionToast.ShowNotification(next.Completion);
            else
                txtMessage.Text = next.Text;

            progressToast.Visibility = isCompletion ? Visibility.Collapsed : Visibility.Visible;
            completionToast.Visibility = isCompletion ? Visibility.Visible : Visibility.Collapsed;
            // A campaign completion stays 15 seconds, any other completion 10 seconds, and a text
            // report 5 seconds.
            _timer.Interval = TimeSpan.FromSeconds(next.Completion?.IsCampaignCompletion == true ? 15 : isCompletion ? 10 : 5);
            _showing = true;
            Visibility = Visibility.Visible;
            ((Storyboard)FindResource("ShowToastAnimation")).Begin(this);
            if (isCompletion) SoundPlay.Play(SoundName.ChipsWon);
            _timer.Start();
        }

        private void CompletionToast_Dismissed(object sender, EventArgs args)
        {
            // Stopping the timer first keeps a pending tick from skipping the toast that ShowNext
            // is about to display.
            _timer.Stop();
            _showing = false;
            ShowNext();
        }
    }
}
