/*
 * Fills a completion popup from a MissionCompletionNotification and reports closing through
 * Dismissed. Both the dismiss button and the view-missions button raise that event; the
 * view-missions button first opens the missions window. The control never hides itself, so a
 * listener such as the toast host that calls ShowNotification decides what happens next.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyneNor.Models;
using CyneNor.Services;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucMissionsCompleted.xaml
    /// </summary>
    public partial class ucMissionsCompleted : UserControl
    {
        public bool IsCampaignCompletion
        {
            get => (bool)GetValue(IsCampaignCompletionProperty);
            set => SetValue(IsCampaignCompletionProperty, value);
        }
        /// <summary>
        /// As a dependency property it can be targeted by bindings and triggers. It defaults to
        /// false and is overwritten on every ShowNotification call.
        /// </summary>
        public static readonly DependencyProperty IsCampaignCompletionProperty = DependencyProperty.Register(
            "IsCampaignCompletion", typeof(bool), typeof(ucMissionsCompleted), new PropertyMetadata(false));

        public event EventHandler Dismissed;

        public ucMissionsCompleted()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Populates the popup with the data of the given notification.
        /// </summary>
        public void ShowNotification(MissionCompletionNotification notification)
        {
            IsCampaignCompletion = notification.IsCampaignCompletion;
            // The heading text key depends on whether a whole campaign, rather than a single
            // mission, was finished.
            txtHeading.Text = MissionsText.Get(notification.IsCampaignCompletion ? "MissionsToastCampaignCompleted" : "MissionsToastCompleted");
            txtBonusLabel.Text = MissionsText.Get("MissionsCompletionBonus");
            cmdViewMissions.Content = MissionsText.Get("MissionsToastViewMissions");
            txtCampaign.Text = notification.CampaignTitle;
            txtMissionNumber.Text = notification.MissionLabel;
            txtMissionTitle.Text = notification.MissionTitle;
            txtProgress.Text = notification.ProgressText;
            // Target becomes the bar's maximum and Progress its value. A Progress above Target is
            // clamped to the maximum by the bar.
            progressCompleted.Maximum = notification.Target;
            progressCompleted.Value = notification.Progress;
            txtRewardStatus.Text = notification.RewardStatusText;
            txtReward.Text = notification.RewardText;
            txtNextMission.Text = notification.NextMissionText;
            // Collapsed rather than Hidden, so a notification without next-mission text leaves no
            // blank gap.
            txtNextMission.Visibility = string.IsNullOrEmpty(notification.NextMissionText) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Dismiss_Click(object sender, RoutedEventArgs args)
        {
            Dismissed?.Invoke(this, EventArgs.Empty);
        }

        private void ViewMissions_Click(object sender, RoutedEventArgs args)
        {
            // The missions window is requested before Dismissed is raised, so the listener closes
            // the popup afterwards.
            MissionsService.Current.ShowWindow();
            Dismissed?.Invoke(this, EventArgs.Empty);
        }
    }
}
