using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNor.Server
{
    #region RakebackLevelStructure

    /// <summary>
    /// Contains how much rake for promotion regarding the member's percentage
    /// </summary>
    [DataContract]
    public class RakebackLevelStructure
    {
        [DataMember]
        public Currency Currency { get; set; }

        [DataMember]
        public List<RakebackLevel> Levels;

        /// <summary>
        /// Last rakeback payout
        /// </summary>
        [DataMember]
        public DateTime LastPayout { get; set; }

        /// <summary>
        /// Next rakeback payout
        /// </summary>
        [DataMember]
        public DateTime NextPayout { get; set; }

        /// <summary>
        /// Number of the payout, this is the timeframe period of the rakeback, not actual amount of payout you can expect.
        /// </summary>
        [DataMember]
        public int PayoutEvery { get; set; }

        /// <summary>
        /// Gets the rake needed before the rake back is eligible for promotion to raycrown points
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public long RakeBackNeededForPromotion(int level)
        {
            return GetLevel(level)?.RakeForPromotion ?? 0;
        }

        /// <summary>
        /// Gets the level structure of the rakeback for a level.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public RakebackLevel GetLevel(int level)
        {
            if (Levels == null || level < 0)
                return null;

            if (Levels.Count <= level)
                return null;

            return Levels[level];
        }
    }
    #endregion

    #region RakebackLevel
    [DataContract]
    public class RakebackLevel
    {
        #region Public properties

        /// <summary>
        /// The rakebacks name as shown on the client,
        /// if null, assume server has level as client and the level should be used
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// What level is the rakeback at this percentage, the client will use this to show
        /// </summary>
        [DataMember]
        public int Level { get; set; }

        /// <summary>
        /// How much rake must accumulate before the client is eligible to be promoted to raycrown level
        /// </summary>
        [DataMember]
        public long RakeForPromotion { get; set; }

        /// <summary>
        /// If a player has a rakeback of this much, then zero the player's rakeback speculatively so he doesn't end up with non-zero rakeback and dust
        /// </summary>
        [DataMember]
        public long MinRakeSubstrain { get; set; }
        [DataMember]

        /// <summary>
        /// The percetage of money to give a rakeback based off rake contribution this is based on the member's raycrown level
        /// </summary>
        public decimal RewardPercentage { get; set; }

        #endregion
    }
    #endregion
}
