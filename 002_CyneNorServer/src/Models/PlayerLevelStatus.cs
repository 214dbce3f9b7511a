/*
 * Describes a player's level standing in one currency: level, progress, amounts for the current
 * and next level, rakeback paid and total earned, and the current and next reward percentages.
 */
using System;
using System.Runtime.Serialization;

namespace CyneNorServer.Models
{
    [DataContract]
    public class PlayerLevelStatus
    {
        [DataMember]
        public Currency Currency { get; set; }
        [DataMember]
        public int Level { get; set; }
        [DataMember]
        public int Progress { get; set; }
        [DataMember]
        public long AmountCurrentLevel { get; set; }
        [DataMember]
        public long AmountRakebackPaid { get; set; }
        [DataMember]
        public long AmountNextLevel { get; set; }
        [DataMember]
        public decimal RewardPercentageNextLevel { get; set; }
        [DataMember]
        public decimal RewardPercentage { get; set; }
        /// <summary>
        /// Omitted from serialized output when false, so a missing IsPromotion reads back as false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsPromotion { get; set; }
        [DataMember]
        public int IdPlayer { get; set; }
        [DataMember]
        public long TotalRakebackEarned { get; set; }
    }
}
