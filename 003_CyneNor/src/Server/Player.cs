using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using CyneNor.Models;
using CyneNor.Annotations;

namespace CyneNor.Server
{
    /// <summary>
    /// Represent a player at the table
    /// </summary>
    [Serializable]
    [DataContract]
    public class Player : INotifyPropertyChanged
    {
        #region Static field
        public const int ProPlayer = 1;
        #endregion

        #region Private field

        private long _Money;
        private long _CAPMoney;
        private long _bounty;
        private bool _isTimeout;
        private PlayerSpells _playerSpells;
        private int _bountyToken;
        private int _earnedTokens;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Player()
        {
            DateJoined = DateTime.UtcNow;
        }
        #endregion

        #region Public Property

        /// <summary>
        /// Id of the player (SERVER SIDE ONLY)
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public int Id { get; set; }

        /// <summary>
        /// Username of the player
        /// </summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Country of the player (3 alpha chars)
        /// Eg.: BEL = Belgium
        /// </summary>
        [DataMember(Order = 13, EmitDefaultValue = false)]
        public string Country { get; set; }

        /// <summary>
        /// City of the user (not compulsory)
        /// Only set if IncludeAvatars flag has been set in the getTable call
        /// </summary>
        [DataMember(Order = 14, EmitDefaultValue = false)]
        public string City { get; set; }

        /// <summary>
        /// Avatar of the player
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string Avatar { get; set; }

        /// <summary>
        /// List of cards the player currently holds
        /// </summary>
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public List<Card> Cards { get; set; }

        /// <summary>
        /// Second serie of card to play in R2T
        /// </summary>
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public List<Card> CardsR2T { get; set; }

        /// <summary>
        /// List of cards selected by the player to replaced them
        /// </summary>
        [DataMember(Order = 40, EmitDefaultValue = false)]
        public List<int> SelectedCards { get; set; }

        /// <summary>
        /// List of cards replaced this hand
        /// Should not be serialized (will stay on server side ;)
        /// </summary>
        [DataMember(Order = 41, EmitDefaultValue = false)]
        public List<Card> CardsReplaced { get; set; }
        
        /// <summary>
        /// If this hand the player has replaced 1/2/3/4/5 cards that will replace the 
        /// </summary>
        [DataMember]
        public List<int> CardsReplacedCount { get; set; }

        /// <summary>
        /// Field set when a card has been received from the board (PLO8)
        /// Used to animate a card from the board (for 3D)
        /// Only set if the player has sit with him and the profile is >= 2
        /// </summary>
        public int CardsFromTable { get; set; }

        /// <summary>
        /// NbCards of the player
        /// Can be safely an int because the cast is not used in .net (only in javascript)
        /// </summary>
        public int NbCards => Cards?.Count ?? 0;

        /// <summary>
        /// Balance of the current player (SERVER SIDE ONLY)
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long Money
        {
            get { return _Money; }
            set
            {
                if (_Money != value)
                {
                    _Money = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Cap of the logged player: how many he could still buy ?
        /// </summary>
        [DataMember]
        public long CAPMoney
        {
            get { return _CAPMoney; }
            set
            {
                if (_CAPMoney != value)
                {
                    _CAPMoney = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Rank of the player at the table
        /// </summary>
        [DataMember(Order = 6)]
        public byte Rank { get; set; }

        /// <summary>
        /// Status of the player
        /// </summary>
        [DataMember(Order = 7, EmitDefaultValue = false)]
        public PlayerStatus Status { get; set; }

        /// <summary>
        /// Indicate if the player has fold
        /// </summary>
        [DataMember(Order = 8, EmitDefaultValue = false)]
        public bool HasFold { get; set; }

        /// <summary>
        /// Amount of money bid by the player in the current round betting
        /// </summary>
        [DataMember(Order = 9, EmitDefaultValue = false)]
        public long MoneyBid { get; set; }

        /// <summary>
        /// If the player is the dealer on the table (show a small button marked 'D' near the avatar)
        /// Only send if true
        /// </summary>
        [DataMember(Order = 10, EmitDefaultValue = false)]
        public bool IsDealer { get; set; }

        /// <summary>
        /// If the player has replaced cards during the current round
        /// DEPRECATED
        /// </summary>
        [DataMember(Order = 11, EmitDefaultValue = false)]
        public bool HasReplacedCardsThisRound { get; set; }

        /// <summary>
        /// If the player is the big blind
        /// Only set when the player is big blind (true)
        /// Rarely used
        /// </summary>
        [DataMember(Order = 37, EmitDefaultValue = false)]
        public bool IsBigBlind { get; set; }
        
        /// <summary>
        /// Rock mean that the player already did a raise/bet
        /// </summary>
        [DataMember(Order = 38, EmitDefaultValue = false)]
        public bool IsRock { get; set; }
        
        /// <summary>
        /// Money bet this round + previous rounds (useful for calculate pot when 200+ players play)
        /// </summary>
        [DataMember(Order = 11, EmitDefaultValue = false)]
        public long MoneyBidTotal { get; set; }

        /// <summary>
        /// For Bounty Ring tournaments only: how many money the player has pay for hitting other player bounty ? 
        /// </summary>
        [DataMember(Order = 15, EmitDefaultValue = false)]
        public long MoneyRingBountyPayed { get; set; }

        /// <summary>
        /// For Bounty Ring tournaments only: how many money the player won for hitting other player bounty ? 
        /// </summary>
        [DataMember(Order = 16, EmitDefaultValue = false)]
        public long MoneyRingBountyWon { get; set; }

        /// <summary>
        /// Mark is this player debuting a straddle this round
        /// </summary>
        public bool IsStraddle { get; set; }

        /// <summary>
        /// In Bounty Ring tournaments, mark if this player already had posted bounty this round ?
        /// </summary>
        public bool HasPostedBountyRing { get; set; }

        /// <summary>
        /// A player with this True can do Rabbit Hunting
        /// </summary>
        public bool CanDoRabbitHunting { get; set; }

        /// <summary>
        /// Mark if the player debuting a straddle this round (only on result and when the IsStraddle = true)
        /// </summary>
        [DataMember(Order = 12, EmitDefaultValue = false)]
        public bool PostedStraddle { get; set; }

        /// <summary>
        /// For display only: is the player all in
        /// </summary>
        public bool IsAllIn => !HasFold && Money == 0;

        /// <summary>
        /// For display only: is the player inplay
        /// </summary>
        public bool IsPlaying => Status == PlayerStatus.Ready
                                 || Status == PlayerStatus.LeftNextHand
                                 || Status == PlayerStatus.SitoutNextHand
                                 || Status == PlayerStatus.SitoutNextBB;

        /// <summary>
        /// Tournament - How many other player was eliminated before the player himself
        /// (0 = last player, 1 = penultimate, ...)
        /// </summary>
        public int PlayerEliminatedOrder { get; set; }

        /// <summary>
        /// MTT with token - id of the entry used
        /// </summary>
        [DataMember(Order = 20, EmitDefaultValue = false)]
        public int EntryWithTokenId { get; set; }


        /// <summary>
        /// For Tournament only: how many rebuy has the player done ? 
        /// </summary>
        [DataMember(Order = 21, EmitDefaultValue = false)]
        public int NbRebuy { get; set; }

        /// <summary>
        /// For Tournament only: how many addon has the player done ? 
        /// </summary>
        [DataMember(Order = 22, EmitDefaultValue = false)]
        public int NbAddOn { get; set; }

        /// <summary>
        /// For tournament: when did the player make his coffee break ?
        /// </summary>
        public DateTime DateOut { get; set; }

        /// <summary>
        /// Timebank of the player (how many time left _seconds_ the user has)
        /// </summary>
        [DataMember(Order = 30, EmitDefaultValue = false)]
        public int TimeBank { get; set; }
        
        /// <summary>
        /// Only for R2T - send to the client if the player want to receive a second serie of cards for the second run
        /// 0 = no second serie
        /// </summary>
        [DataMember(Order = 31, EmitDefaultValue = false)]
        public int RunItTwice { get; set; }

        /// <summary>
        /// Should not be serialized - letter printed on the client director
        /// </summary>
        [DataMember(Order = 32, EmitDefaultValue = false)]
        public int Mark { get; set; }

        /// <summary>
        /// Should not be serialized - level of the player regarding his rank (and not money)
        /// </summary>
        [DataMember(Order = 36, EmitDefaultValue = false)]
        public int Level { get; set; }

        /// <summary>
        /// If a player has been eliminated - how much he won
        /// </summary>
        public long EndingPrize { get; set; }

        /// <summary>
        /// A value in which the player/token is increased by
        /// </summary>
        [DataMember(Order = 33, EmitDefaultValue = false)]
        public long Bounty
        {
            get { return _bounty; }
            set
            {
                if (_bounty != value)
                {
                    _bounty = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// How much the player have earned from a bounty
        /// </summary>
        [DataMember(Order = 34, EmitDefaultValue = false)]
        public long BountyEarned { get; set; }

        /// <summary>
        /// This players associated token for tournaments
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int BountyToken
        {
            get { return _bountyToken; }
            set
            {
                if (_bountyToken == value) return;
                _bountyToken = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The amount of tokens the player was given in prizes
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int EarnedTokens
        {
            get { return _earnedTokens; }
            set
            {
                if (_earnedTokens == value) return;
                _earnedTokens = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// If this player is a celebrity
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool CelebrityPlayer { get; set; }

        /// <summary>
        /// Extra money that the player receives on top of the bounty. 
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long ExtraBounty { get; set; }

        /// <summary>
        /// Players Spell that the player is qualified/has bought
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public PlayerSpells PlayerSpells
        {
            get { return _playerSpells; }
            set
            {
                if (_playerSpells == value) return;
                _playerSpells = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// In case of "One player left" and last hand is played : if true : play automaticaly
        /// in case of deal request from other players
        /// </summary>
        [DataMember(Order = 35, EmitDefaultValue = false)]
        public bool AgreeToDeal { get; set; }

        /// <summary>
        /// In case of "One player left" and last hand is played : player can ask the server
        /// to play the hand (if true : the server has added its decision in cache)
        /// </summary>
        public bool PlayLastRound { get; set; }

        /// <summary>
        /// Deprecated: used in BB only
        /// </summary>
        [DataMember(Order = 38, EmitDefaultValue = false)]
        public bool HasBidThisRound { get; set; }

        /// <summary>
        /// The player accept to pay big blind to play
        /// </summary>
        public bool AgreeToPayBBToPlayNow { get; set; }

        /// <summary>
        /// Indicate if the board currently has revealed the player card to other people
        /// </summary>
        public bool HasRevealCard { get; set; }

        /// <summary>
        /// Real name of the player (FULL NAME)
        /// </summary>
        [DataMember(Order = 39, EmitDefaultValue = false)]
        public string RealName { get; set; }

        /// <summary>
        /// How many money the player has bid since he sit
        /// </summary>
        public long SessionMoneyBid { get; set; }

        /// <summary>
        /// How many money the player has won since he sit
        /// </summary>
        public long SessionMoneyWon { get; set; }

        /// <summary>
        /// Platform the player connect to 
        /// </summary>
        public Platform Platform { get; set; }

        /// <summary>
        /// If this player has clicked to reload the table from other player contribution
        /// </summary>
        public long ReloadBy { get; set; }

        /// <summary>
        /// DEPRECATED: User PlayerStatus.SitoutNextBB
        /// </summary>
        [Obsolete("Replace with PlayerStatus.SitoutNextBB")]
        public bool SitOutNextBb { get; set; }

        /// <summary>
        /// GUID of the device (if getTable call with device parameter)
        /// </summary>
        public string DeviceGuid { get; set; }

        /// <summary>
        /// IP of the player
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Useful when client starts listening to server before being sit
        /// as Id is zero - in multibord
        /// </summary>
        public int IdTable { get; set; }

        /// <summary>
        /// Counter - how many hands this player has been skipped in the row
        /// </summary>
        public int HandsSkipped { get; set; }

        /// <summary>
        /// Counter - how many hands this player has played in the row
        /// </summary>
        public int HandsPlayeds { get; set; }

        public bool MustPostBB { get; set; }

        /// <summary>
        /// For live tournament only - index in player array (for display)
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Informational - indicate of the player has request device to be reloaded automatically
        /// </summary>
        public bool AutoReload => AutoRebuyTrigger != AutoRebuyTrigger.Off;

        /// <summary>
        /// This is the mode that it currently is on. 
        /// </summary>
        public AutoRebuyTrigger AutoRebuyTrigger { get; set; }
        /// <summary>
        /// How to add the chip.
        /// </summary>
        public AutoRebuyAddChipsTo AutoRebuyAddChipsTo { get; set; }
        /// <summary>
        /// How much this user has paid rake on this hand (center or left rake)
        /// Informational purpose only (display animation when the pot goes the player)
        /// </summary>
        public long RakePaidThisHand { get; set; }

        /// <summary>
        /// Rake deducted from the player's balance to pay the throne.
        /// </summary>
        public long RakeReservedThisHand { get; set; }
                /// <summary>
        /// How much this user has been tipped on this hand
        /// Informational purpose only
        /// </summary>
        public long TipSendThisHand { get; set; }


        /// <summary>
        /// After how many hand this player must be moved to table#1
        /// </summary>
        public int MttMoveCollapse { get; set; }

        /// <summary>
        /// How much free chip this player has won in a bonus tournament
        /// </summary>
        public long MoneyWon { get; set; }

        /// <summary>
        /// When the player joined the server
        /// </summary>
        public DateTime DateJoined { get; set; }

        /// <summary>
        /// Last activity server side
        /// </summary>
        public DateTime LastAction { get; set; }
        public int NbTimeBankBlockGranted { get; set; }        
        public bool HasSitout { get; set; }

        /// <summary>
        /// Has this player been timeout ?
        /// </summary>
        public bool HasTimeout { get; set; }

        /// <summary>
        /// Set to true when this player hasn't make any action in `MaxIdleSecondsNotPlaying` seconds
        /// </summary>
        public bool IsTimeout
        {
            get => _isTimeout;
            set
            {
                if (value) HasTimeout = true;
                _isTimeout = value;
            }
        }

        /// <summary>
        /// How long this player has sit idle
        /// </summary>
        public TimeSpan IdleTime
        {
            get
            {
                if (LastAction == DateTime.MinValue) return TimeSpan.Zero;
                return DateTime.UtcNow.Subtract(LastAction);
            }
        }

        /// <summary>
        /// Utility method to sum prize + bounty + bounty earned
        /// </summary>
        public long TotalEarned => EndingPrize + Bounty + BountyEarned;

        /// <summary>
        /// Used for jitter: after a "Deal", this field indicate to the player
        /// how much hand he should wait before to play again
        /// </summary>
        public int HandsToSkip { get; set; }

        /// <summary>
        /// Combo house fee + rake that was locked when the player has sit
        /// </summary>
        public long TotalAmountLocked { get; set; }

        /// <summary>
        /// Nb of entry fee paid by this player
        /// Including: if the entry fee have been paid, rebuy count and re-entry count
        /// </summary>
        public int NbEntryCostPaid(TournamentSummary summary)
        {
            int count = 0;

            if (summary.HaveToPayEntryFee)
                count++;

            count += NbAddOn;
            count += NbRebuy;

            return count;
        }

        /// <summary>
        /// Amount of money the player has paid for his entries stuff (rebuys, addon, reentries)
        /// </summary>
        public long FeePaid(TournamentSummary summary)
        {
            int count = 0;

            if (summary.HaveToPayEntryFee)
                count++;

            if (!summary.OptionNoFeesOnRebuyAndAddOn)
                count += NbRebuy + NbAddOn;

            return count*summary.HouseFee;
        }

        /// <summary>
        /// A copy of the player as the server sent it, sharing nothing with this one
        /// </summary>
        public Player Clone()
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Player>(Newtonsoft.Json.JsonConvert.SerializeObject(this));
        }
        #endregion
        #region property change

        public event PropertyChangedEventHandler PropertyChanged;

        #region DoNotNotify
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion
        #region ToString

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("Player ");

            if (Id != 0)
                sb.AppendFormat("#{0} ", Id);

            sb.Append(Name);

            if (IdTable != 0)
                sb.AppendFormat(" (T{0})", IdTable);

            return sb.ToString();
        }
        #endregion
    }
}
