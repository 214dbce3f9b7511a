/*
 * Data contract reporting a player's level in one currency: level number and name, progress, the
 * amounts for the current and next level, rakeback paid and earned, and the reward percentage now
 * and at the next level.
 */
using System;
using System.Runtime.Serialization;
using CyneNor.Server.Models;

namespace CyneNor.Server.Models
{
    [DataContract]
    public class PlayerLevelStatus
    {
        [DataMember]
        public Currency Currency { get; set; }

        [DataMember]
        public int Level { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Progress { get; set; }

        [DataMember]
        public long AmountCurrentLevel { get; set; }

        [DataMember]
        public long AmountNextLevel { get; set; }

        [DataMember]
        public long AmountRakebackPaid { get; set; }

        [DataMember]
        public long TotalRakebackEarned { get; set; }

        [DataMember]
        public decimal RewardPercentage { get; set; }

        [DataMember]
        public decimal RewardPercentageNextLevel { get; set; }

        /// <summary>
        /// Left out of the payload when false, so a missing member reads back as false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsPromotion { get; set; }

        [DataMember]
        public int IdPlayer { get; set; }
    }
}
