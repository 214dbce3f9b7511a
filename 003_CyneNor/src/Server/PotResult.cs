using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNor.Server
{
    [DataContract]
    public class PotResult : PotDetail
    {

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PotResult()
        {
            Winners = new List<PlayerHand>();
            Loosers = new List<PlayerHand>();
        }
        #endregion



        /// <summary>
        /// Pot index in the Pots list
        /// </summary>
        [DataMember]
        public byte IndexPot { get; set; }

        /// <summary>
        /// Players win this pot
        /// </summary>
        [DataMember]
        public List<PlayerHand> Winners { get; set; }

        /// <summary>
        /// Players who did not win this pot (players who had a worst hand)
        /// </summary>
        [DataMember]
        public List<PlayerHand> Loosers { get; set; }

        /// <summary>
        /// Number of players in this pot
        /// </summary>
        [DataMember]
        public byte NbPlayer { get; set; }

        /// <summary>
        /// If true, the hand is run twice!
        /// </summary>
        [DataMember]
        [System.Obsolete("check IsR2TSerie1 and IsR2TSerie2")]
        public bool IsR2T { get; set; }
    }

    [DataContract]
    public class PlayerHand
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        private PlayerHand()
        {
        }
        public PlayerHand(Hand h)
        {
            if (h == null)
                return;
            if (h.LowCards != null)
                Cards = h.LowCards;
            else
            {
                Cards = h.Best;
                Breakers = h.Breaker;
            }

            HandResult = h.Type;
            IdPlayer = h.Player.Id;
        }
        #endregion



        /// <summary>
        /// Id of the player holding this hand
        /// </summary>
        [DataMember(Order = 1)]
        public int IdPlayer { get; set; }

        /// <summary>
        /// How many money the player won with this hand
        /// </summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public long MoneyWin { get; set; }

        /// <summary>
        /// List of cards used for this hand 
        /// (cards shown to winner for example)
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public List<Card> Cards { get; set; }

        /// <summary>
        /// Breakers of the hand
        /// </summary>
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public List<Card> Breakers { get; set; }

        /// <summary>
        /// Type of the hand (Two pairs, etc)
        /// </summary>
        [DataMember(Order = 5)]
        public HandType HandResult { get; set; }
    }

    [DataContract]
    public class PotDetail
    {
        /// <summary>
        /// Amount of money in this pot (result pot)
        /// </summary>
        /// <remarks>
        /// In case of Rake, this value does not include rake
        /// </remarks>
        [DataMember]
        public long Amount { get; set; }

        /// <summary>
        /// OH8 pot: hi part
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool OmahaHi { get; set; }

        /// <summary>
        /// OH8 pot: low part
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool OmahaLow { get; set; }

        /// <summary>
        /// R2T pot: this pot was decided with the first serie of cards (or there was no R2T in this hand)
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsR2TSerie1 { get; set; }

        /// <summary>
        /// R2T pot: this pot was decided with the second serie of cards
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsR2TSerie2 { get; set; }

        /// <summary>
        /// Rake deducted form this pot (in the event of winning the pot)
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long AmountRake { get; set; }

        /// <summary>
        /// Utility method: sum up rake + amount in the event the board miss up the calculation
        /// </summary>
        public long AmountIncludingRake => Amount + AmountRake;
    }
}
