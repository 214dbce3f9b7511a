/*
 * Carries the data for mission toasts. The event args hold a table id plus either plain text or a
 * MissionCompletionNotification, depending on which constructor was used, and the other member
 * stays null. The notification snapshots the strings and numbers a toast shows, for either a
 * single finished mission or a completed campaign. In the campaign case, IsCampaignCompletion is
 * set.
 */
using System;
using CyneNor.Server;

namespace CyneNor.Services
{
    public sealed class MissionToastEventArgs : EventArgs
    {
        public int TableId { get; }
        public string Text { get; }
        public MissionCompletionNotification Completion { get; }

        public MissionToastEventArgs(int tableId, string text)
        {
            TableId = tableId;
            Text = text;
        }

        public MissionToastEventArgs(int tableId, MissionCompletionNotification completion)
        {
            TableId = tableId;
            Completion = completion;
        }
    }

    public sealed class MissionCompletionNotification
    {
        public bool IsCampaignCompletion { get; }
        public string CampaignTitle { get; }
        public string MissionLabel { get; }
        public string MissionTitle { get; }
        public string ProgressText { get; }
        public string RewardText { get; }
        public string RewardStatusText { get; }
        public string NextMissionText { get; }
        public int Progress { get; }
        public int Target { get; }

        public MissionCompletionNotification(string campaignTitle, CyneNor.Models.MissionViewModel mission, CyneNor.Models.MissionViewModel next)
        {
            CampaignTitle = campaignTitle;
            MissionLabel = CyneNor.Models.MissionsText.Format("MissionsToastMissionNumber", mission.Number);
            MissionTitle = mission.CardTitle;
            ProgressText = mission.ProgressText;
            Progress = mission.Progress;
            Target = mission.Target;
            // The reward text is kept only when the player won the reward. Otherwise it is blank,
            // and RewardStatusText reports the not-won state.
            RewardText = mission.Player.RewardWon ? mission.RewardText : "";
            RewardStatusText = CyneNor.Models.MissionsText.Get(mission.Player.RewardWon
                ? "MissionsRewardWon"
                : "MissionsRewardNotWon");
            // With no next mission the text is empty, not null, so bindings show nothing.
            NextMissionText = next == null ? "" : CyneNor.Models.MissionsText.Format("MissionsToastNextMission", next.Number, next.CardTitle);
        }

        /// <summary>
        /// In the campaign form, Progress and Target are completed missions over mission count (for
        /// example, 3 and 5 both feed the progress format), and the reward is always reported as
        /// won.
        /// </summary>
        public MissionCompletionNotification(string campaignTitle, int completedCount, int missionCount, string bonusReward)
        {
            IsCampaignCompletion = true;
            CampaignTitle = campaignTitle;
            MissionLabel = CyneNor.Models.MissionsText.Get("MissionsToastCampaignSuccess");
            MissionTitle = campaignTitle;
            Progress = completedCount;
            Target = missionCount;
            ProgressText = CyneNor.Models.MissionsText.Format("MissionsToastCampaignProgress", completedCount, missionCount);
            RewardText = bonusReward;
            RewardStatusText = CyneNor.Models.MissionsText.Get("MissionsRewardWon");
            NextMissionText = "";
        }
    }
}
