/*
 * Describes one table for the lobby: identity, stakes, variant, options and live counters. It is
 * serialized as a data contract with explicit member order, and its attributes also serve
 * Newtonsoft.Json and binary serialization. The counter setters raise PropertyChanged only when
 * the value changes, and they also announce the display strings built from them, so a bound view
 * refreshes both. Display properties turn the raw amounts into text through Formatting and Dic.
 * Password successes are remembered per member id in a set held by the instance, and CopyDataFrom
 * refreshes an existing instance's settings in place through the same notifying setters.
 */
using Newtonsoft.Json;
using CyneNor.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace CyneNor.Server
{
    [DataContract]
    [Serializable]
    public class TableSummary : INotifyPropertyChanged
    {
        public const int MaxPlayerRingTable = 10;

        /// <summary>
        /// Deleted has no DataMember, so it is never written to the contract and reads as false
        /// after deserialization.
        /// </summary>
        public bool Deleted { get; set; }

        [DataMember(Order = 1)]
        public int Id { get; set; }

        [DataMember(Order = 2)]
        public bool Started { get; set; }
        [DataMember(Order = 3)]
        public string Name { get; set; }

        [DataMember(Order = 4)]
        public Currency Currency { get; set; }
      
        /// <summary>
        /// Blind is the first of the two blind amounts. BB and BlindsStr derive the second as twice
        /// this value.
        /// </summary>
        [DataMember(Order = 5)]
        public long Blind { get; set; }

        [DataMember(Order = 50)]
        public long Ante { get; set; }

        [DataMember(Order = 51)]
        public long BringIn { get; set; }

        [DataMember(Order = 52)]
        public bool IsStraddle { get; set; }

        [DataMember(Order = 53)]
        public int BountyRing { get; set; }

        [DataMember(Order = 54)]
        public bool IsRabbitHunting { get; set; }
        [DataMember(Order = 55)]
        public bool MinThreePlayers { get; set; }

        [DataMember(Order = 56)]
        public CallTimeConfiguration CallTimeConfiguration { get; set; }

        [DataMember(Order = 25, EmitDefaultValue = false)]
        public int TakeSeatMin { get; set; }
        [DataMember(Order = 26, EmitDefaultValue = false)]
        public int TakeSeatMax { get; set; }
        [DataMember(Order = 27, EmitDefaultValue = false)]
        public int TakeSeatDefault { get; set; }

        [DataMember(Order = 6)]
        public LimitType Limit { get; set; }

        [DataMember(Order = 7)]
        public TableType Type { get; set; }
        
        [DataMember(Order = 45)]
        public VariantType2 Variant2 { get; set; }

        /// <summary>
        /// The variant field was replaced with Variant2
        /// </summary>
        [Obsolete("The variant field was replaced with Variant2")]
        [DataMember(Order = 15)]
        public VariantType Variant { get; set; }

        public bool IsHiLo => VariantTypeUtil.IsHiLo(Variant2);
        public bool IsMixTable => Variant2 == VariantType2.MixTable;

        [DataMember]
        public SeventyTwoSideGameSettings SeventyTwoSideGameSettings { get; set; }

        [DataMember]
        public bool OptionDisconnectionProtection { get; set; }

        [DataMember(Order = 14, EmitDefaultValue = false)]
        public bool HasPassword { get; set; }

        /// <summary>
        /// Password is not a data member and never leaves through the contract; only HasPassword
        /// does. The setter sets HasPassword from the new value: null, empty or whitespace-only
        /// gives false, and CheckPassword then lets everyone in.
        /// </summary>
        string _Password;
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                HasPassword = !string.IsNullOrWhiteSpace(value);
                _Password = value;
            }
        }

        /// <summary>
        /// Holds the ids of members who passed CheckPassword on this instance. It is not a data
        /// member, and ids are only ever added to it.
        /// </summary>
        readonly HashSet<int> _idMembersWithPasswordValidated = new HashSet<int>();
        [DataMember(Order = 18)]
        public int MaxPlayers { get; set; }

        [DataMember(Order = 20, EmitDefaultValue = false)]
        public bool IsPrivate { get; set; }

        [DataMember(Order = 21, EmitDefaultValue = false)]
        public int Color { get; set; }

        bool _imSitOnTheTable;
        /// <summary>
        /// Unlike the counters below, this setter raises PropertyChanged on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        [DataMember(Order = 22)]
        public bool ImSitOnTheTable
        {
            get
            {
                return _imSitOnTheTable;
            }
            set
            {
                _imSitOnTheTable = value;
                OnPropertyChanged("ImSitOnTheTable");
            }
        }


        [DataMember(Order = 42)]
        public bool IsLocked { get; set; }

        [DataMember(Order = 38)]
        public SpeedType Speed { get; set; }

        [DataMember(Order = 39, EmitDefaultValue = false)]
        public bool IsAnonymous { get; set; }

        /// <summary>
        /// Each option is a distinct power of two, so options combine with |. For example,
        /// RandomSeat | DoubleBoard is 640. The Option properties below each test one bit with
        /// HasFlag.
        /// </summary>
        [Flags]
        public enum TableOption
        {
            NoFeesOnRebuyAndAddOn = 1,
            R2TAlwaysOn = 2,
            MakeDeal = 4,
            OnlyTicket = 8,
            CannotUnregister = 16,
            ReEntry = 32,
            SyncronizedBreak = 64,
            RandomSeat = 128,
            R2TForThree = 256,
            DoubleBoard = 512
        }

        [DataMember(Order = 40, EmitDefaultValue = false)]
        public TableOption Options { get; set; }

        [DataMember(Order = 43)]
        public string Description { get; set; }

        public bool OptionRandomSeat => Options.HasFlag(TableOption.RandomSeat);
        public bool OptionR2TAlwaysOn => Options.HasFlag(TableOption.R2TAlwaysOn);
       
        public bool OptionR2TForThree => Options.HasFlag(TableOption.R2TForThree);

        public bool OptionDoubleBoard => Options.HasFlag(TableOption.DoubleBoard);

        [DataMember(EmitDefaultValue = false)]
        public bool OptionEnableR2T { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool OptionAllInOrFold { get; set; }

        [DataMember(Order = 44, EmitDefaultValue = false)]
        public string DescriptionExt { get; set; }

        [DataMember(Order = 41, EmitDefaultValue = false)]
        public string Dealers { get; set; }
        /// <summary>
        /// Tipping is on when Dealers holds any non-whitespace text.
        /// </summary>
        public bool CanTip => !string.IsNullOrWhiteSpace(Dealers);

        [DataMember(EmitDefaultValue = false)]
        public List<int> JackPotIds { get; set; }
        public bool HasJackPot => JackPotIds != null && JackPotIds.Count > 0;

        /// <summary>
        /// PlayerCountLobby is built from PlayerCount, so a change raises both names. AveragePot
        /// does the same for AveragePotStr.
        /// </summary>
        [DataMember(Order = 9, EmitDefaultValue = false)]
        public int PlayerCount
        {
            get
            {
                return _PlayerCount;
            }
            set
            {
                if (_PlayerCount != value)
                {
                    _PlayerCount = value;
                    OnPropertyChanged("PlayerCount");
                    OnPropertyChanged("PlayerCountLobby");
                }
            }
        }

        [DataMember(Order = 10, EmitDefaultValue = false)]
        public long AveragePot
        {
            get
            {
                return _AveragePot;
            }
            set
            {
                if (_AveragePot != value)
                {
                    _AveragePot = value;
                    OnPropertyChanged("AveragePot");
                    OnPropertyChanged("AveragePotStr");
                }
            }
        }

        [DataMember(Order = 11, EmitDefaultValue = false)]
        public int PlayerFlop
        {
            get
            {
                return _PlayerFlop;
            }
            set
            {
                if (_PlayerFlop != value)
                {
                    _PlayerFlop = value;
                    OnPropertyChanged("PlayerFlop");
                }
            }
        }

        [DataMember(Order = 12, EmitDefaultValue = false)]
        public int HandPerHour
        {
            get
            {
                return _handPerHour;
            }
            set
            {
                if (_handPerHour != value)
                {
                    _handPerHour = value;
                    OnPropertyChanged("HandPerHour");
                }
            }
        }

        [DataMember(Order = 13, EmitDefaultValue = false)]
        public int WaitingList
        {
            get
            {
                return _WaitingList;
            }
            set
            {
                if (_WaitingList != value)
                {
                    _WaitingList = value;
                    OnPropertyChanged("WaitingList");
                }
            }
        }

        [DataMember(Order = 16, EmitDefaultValue = false)]
        public List<string> WaitingListName { get; set; }

        /// <summary>
        /// Extension holds extra settings in Ext, which may be null. IsAccessLimited and
        /// GetBlindsString both check for null before reading it.
        /// </summary>
        [DataContract]
        [Serializable]
        public class Extension
        {
            [DataMember(Order = 1, EmitDefaultValue = false)]
            public HashSet<int> VisibleOnlyTo { get; set; }

            [DataMember(Order = 2, EmitDefaultValue = false)]
            public int IdRakeSchedule { get; set; }

            [DataMember(Order = 3, EmitDefaultValue = false)]
            public long Cap { get; set; }

            [DataMember(Order = 4, EmitDefaultValue = false)]
            public List<int> MixedVariantRotateIdTemplate;

            [DataMember(Order = 5, EmitDefaultValue = false)]
            public int MixedVariantRotateEvery;

            [DataMember(Order = 6, EmitDefaultValue = false)]
            public bool MixedOnly;
        }

        [DataMember(Order = 17)]
        public Extension Ext;

        int _PlayerCount;
        long _AveragePot;
        int _PlayerFlop;
        int _WaitingList;
        int _handPerHour;

        /// <summary>
        /// With [DataContract] on the class, Newtonsoft.Json writes only marked members, so
        /// JsonProperty adds this computed flag to the JSON. It is false when Ext or VisibleOnlyTo
        /// is null, because a null count compares false, and also when the set is empty.
        /// </summary>
        [JsonProperty]
        public bool IsAccessLimited => Ext?.VisibleOnlyTo?.Count > 0;

        /// <summary>
        /// NonSerialized on the event's backing field keeps subscribers out of binary
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// For example, Blind 50 gives BB 100.
        /// </summary>
        public long BB { get { return Blind * 2; } }

        /// <summary>
        /// Any limit other than the three listed shows as "?".
        /// </summary>
        public string LimitStr
        {
            get
            {
                switch (Limit)
                {
                    case LimitType.NoLimit:
                        return "NL";
                    case LimitType.FixedLimit:
                        return "FL";
                    case LimitType.PotLimit:
                        return "PL";
                    default:
                        return "?";
                }
            }
        }

        public bool IsFast => Speed == SpeedType.Fast || Speed == SpeedType.Hyper;

        public string SpeedLobby => Dic.Get(IsFast ? "GlobalSpeedFast" : "GlobalSpeedNormal");

        /// <summary>
        /// The ", DB" double-board suffix is added only when DoubleBoard is set and the table is
        /// not a mixed table.
        /// </summary>
        public string VariantName
        {
            get
            {
                if(OptionDoubleBoard && !IsMixTable)
                    return VariantTypeUtil.TypeToString(Variant2, ", DB");

                return VariantTypeUtil.TypeToString(Variant2);
            }
        }

        public string PlayerCountLobby => $"{PlayerCount}/{MaxPlayers}";

        public string BlindStr => Formatting.FormatNumberWithUnit(Blind, Currency);

        public string BlindsStr
        {
            get
            {
                long blind = Blind;
                // For example, Blind 5 gives the pair 5 and 10.
                long blind2 = Blind * 2;

                return GetBlindsString(blind, blind2);
            }
        }

        public string StakesStr
        {
            get
            {
                long blind = Blind;
                long blind2 = Blind * 2;

                // Fixed-limit stakes are doubled: Blind 5 gives 10 and 20, while BlindsStr still
                // shows 5 and 10.
                if (Limit == LimitType.FixedLimit)
                {
                    blind = Blind * 2;
                    blind2 = (Blind * 2) * 2;
                }

                return GetBlindsString(blind, blind2);
            }
        }

        /// <summary>
        /// Builds "a / b" with decimals skipped when zero. Ante, Ext.Cap and BringIn each add their
        /// own line only when nonzero, always in that order.
        /// </summary>
        string GetBlindsString(long blind, long blind2)
        {
            var str = Formatting.FormatNumberWithUnit(blind, Currency, FormatingMode.SkipDecimalIfZero) + " / " +
                Formatting.FormatNumberWithUnit(blind2, Currency, FormatingMode.SkipDecimalIfZero);

            if (Ante != 0)
            {
                str += $"\n{Dic.Get("GlobalAnte")}: {Formatting.FormatNumberWithUnit(Ante, Currency, FormatingMode.SkipDecimalIfZero)}";
            }

            if (Ext != null && Ext.Cap != 0)
            {
                str += $"\nCAP: {Formatting.FormatNumberWithUnit(Ext.Cap, Currency, FormatingMode.SkipDecimalIfZero)}";
            }

            if (BringIn != 0)
            {
                str += $"\n{Dic.Get("BiddingBringIn")}: {Formatting.FormatNumberWithUnit(BringIn, Currency, FormatingMode.SkipDecimalIfZero)}";
            }

            return str;
        }

        public string AveragePotStr => Formatting.FormatNumberWithUnit(AveragePot, Currency);

        /// <summary>
        /// The checks run in order, so an empty table is 4 even when MaxPlayers is 0, and a
        /// one-seat table holding one player is -1. With MaxPlayers 6: 0 players gives 4, 6 gives
        /// -1, 1 gives 2, and 3 gives 1.
        /// </summary>
        public int SortingCategory
        {
            get
            {
                if (PlayerCount == 0) return 4;
                if (PlayerCount == MaxPlayers) return -1;
                if (PlayerCount == 1) return 2;

                return 1;
            }
        }

        /// <summary>
        /// Checks the password and remembers the member
        /// </summary>
        /// <returns>true if there is no password, valid, or remembered </returns>
        public bool CheckPassword(int idMember, string password)
        {
            // A table without a password returns true without recording the member.
            if (!HasPassword)
                return true;

            // A remembered member passes without any comparison, so changing Password later does
            // not revoke an earlier success.
            if (_idMembersWithPasswordValidated.Contains(idMember))
                return true;

            // The comparison is exact and case-sensitive. Only a match records the member; a
            // failure records nothing.
            if (password == Password)
            {
                _idMembersWithPasswordValidated.Add(idMember);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false if the member already typed the correct password or ne password needed
        /// </summary>
        public bool IsProtectedForMember(int idMember)
        {
            if (!HasPassword)
                return false; // low cost

            if (_idMembersWithPasswordValidated.Contains(idMember))
                return false;

            return true;
        }

        public override string ToString()
        {
            return $"{Name} #{Id}";
        }

        /// <summary>
        /// Copy the settings from summary
        /// </summary>
        public void CopyDataFrom(TableSummary summary)
        {
            // Each value goes through its setter, so the counters notify only when the value
            // differs, and ImSitOnTheTable always notifies. Id, Currency, Blind, Ante, BringIn,
            // Type, Password and Ext are not copied. WaitingListName and JackPotIds end up sharing
            // the source's list objects.
            this.Name = summary.Name;
            this.Description = summary.Description;
            this.DescriptionExt = summary.DescriptionExt;
            this.Variant2 = summary.Variant2;
            this.Variant = summary.Variant;
            this.PlayerCount = summary.PlayerCount;
            this.AveragePot = summary.AveragePot;
            this.PlayerFlop = summary.PlayerFlop;
            this.HandPerHour = summary.HandPerHour;
            this.Speed = summary.Speed;
            this.Started = summary.Started;
            this.WaitingList = summary.WaitingList;
            this.WaitingListName = summary.WaitingListName;
            this.Limit = summary.Limit;
            this.HasPassword = summary.HasPassword;
            this.MaxPlayers = summary.MaxPlayers;
            this.IsPrivate = summary.IsPrivate;
            this.Color = summary.Color;
            this.ImSitOnTheTable = summary.ImSitOnTheTable;
            this.IsLocked = summary.IsLocked;
            this.IsAnonymous = summary.IsAnonymous;
            this.Options = summary.Options;
            this.Dealers = summary.Dealers;
            this.JackPotIds = summary.JackPotIds;
        }

        public TableSummary()
        {

        }
    }
}
