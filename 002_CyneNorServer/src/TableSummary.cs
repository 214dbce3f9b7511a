/*
 * Holds the lobby description of one cash table, serialized by data contract and observable
 * through PropertyChanged. Live figures such as player count, average pot, flop players, hands per
 * hour and waiting list raise a notification only when their value really changes. Some of them
 * also announce the display string built from them, so a bound view refreshes that text too.
 * Display members build text from the stored values through CyneNor.Dic and Formatting.
 * CopyDataFrom refreshes an existing instance in place from a newer one, going through the same
 * setters so only changed values notify.
 */
using CyneNorServer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CyneNorServer
{
    /// <summary>
    /// Members without DataMember, such as Deleted, Password, BB and the display strings, stay out
    /// of the contract output.
    /// </summary>
    [DataContract, System.SerializableAttribute]
    public class TableSummary : INotifyPropertyChanged
    {
        public TableSummary()
        {
        }

        /// <summary>
        /// TournamentSummary falls back to this seat count when its own seats-per-table value is
        /// zero.
        /// </summary>
        public const int MaxPlayerRingTable = 10;

        public bool Deleted { get; set; }

        [DataMember(Order = 1)]
        public int Id { get; set; }
        [DataMember(Order = 2)]
        public bool Started { get; set; }
        [DataMember(Order = 3)]
        public string Name { get; set; }
        [DataMember(Order = 4)]
        public Currency Currency { get; set; }
        [DataMember(Order = 5)]
        public long Blind { get; set; }
        /// <summary>
        /// With EmitDefaultValue = false a zero is left out of the output, so a receiver reads zero
        /// for any of these that was never set.
        /// </summary>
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
        [DataMember(Order = 15)]
        public VariantType Variant { get; set; }
        [DataMember(Order = 39, EmitDefaultValue = false)]
        public bool IsHiLo { get; set; }
        /// <summary>
        /// The Password setter keeps this in step. CopyDataFrom copies it on its own and leaves the
        /// password text as it was.
        /// </summary>
        [DataMember(Order = 14, EmitDefaultValue = false)]
        public bool HasPassword { get; set; }
        string _Password;
        /// <summary>
        /// Only HasPassword is in the contract, because this property has no DataMember. Null,
        /// empty or whitespace-only text clears HasPassword but is still stored as given, so "  "
        /// gives HasPassword false with a non-null Password.
        /// </summary>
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

        [DataMember(Order = 18)]
        public int MaxPlayers { get; set; }
        [DataMember(Order = 20, EmitDefaultValue = false)]
        public bool IsPrivate { get; set; }

        int _PlayerCount;
        long _AveragePot;
        int _PlayerFlop;
        int _handPerHour;
        [DataMember(Order = 21, EmitDefaultValue = false)]
        public int Color { get; set; }
        bool _imSitOnTheTable;
        int _WaitingList;

        [DataMember(Order = 22)]
        public bool ImSitOnTheTable
        {
            get { return _imSitOnTheTable; }
            set
            {
                if (_imSitOnTheTable != value)
                {
                    _imSitOnTheTable = value;
                    OnPropertyChanged("ImSitOnTheTable");
                }
            }
        }

        [DataMember(Order = 37, EmitDefaultValue = false)]
        public bool IsFast { get; set; }
        [DataMember(Order = 38, EmitDefaultValue = false)]
        public bool IsAnonymous { get; set; }

        /// <summary>
        /// Each value is a distinct power of two, so options combine in one value, e.g. MakeDeal |
        /// ReEntry = 36. TournamentSummary uses this enum for its own Options.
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
        }

        [DataMember(Order = 40, EmitDefaultValue = false)]
        public TableOption Options { get; set; }

        public bool OptionR2TAlwaysOn { get { return Options.HasFlag(TableOption.R2TAlwaysOn); } }

        [DataMember(Order = 41, EmitDefaultValue = false)]
        public string Dealers { get; set; }

        /// <summary>
        /// True when Dealers holds any non-whitespace text. It has no Order, so the contract
        /// serializer writes it ahead of the ordered members.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool CanTip { get { return !string.IsNullOrWhiteSpace(Dealers); } }

        /// <summary>
        /// Raises only on a real change, and also announces PlayerCountLobby because that string is
        /// built from this count.
        /// </summary>
        [DataMember(Order = 9, EmitDefaultValue = false)]
        public int PlayerCount
        {
            get { return _PlayerCount; }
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

        /// <summary>
        /// Also announces AveragePotStr, the formatted text built from this amount.
        /// </summary>
        [DataMember(Order = 10, EmitDefaultValue = false)]
        public long AveragePot
        {
            get { return _AveragePot; }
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
            get { return _PlayerFlop; }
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
            get { return _handPerHour; }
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
            get { return _WaitingList; }
            set
            {
                if (_WaitingList != value)
                {
                    _WaitingList = value;
                    OnPropertyChanged("WaitingList");
                }
            }
        }

        /// <summary>
        /// This is a list reference, so after CopyDataFrom both summaries share the same list
        /// instance.
        /// </summary>
        [DataMember(Order = 16, EmitDefaultValue = false)]
        public List<string> WaitingListName { get; set; }

        [DataMember(Order = 42, EmitDefaultValue = false)]
        public int IdSkin { get; set; }

        /// <summary>
        /// NonSerialized on the backing field keeps subscribed handlers out of field-based
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected, so subclasses can raise notifications for their own members. It does nothing
        /// when no handler is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Big blind is twice the stored small blind, e.g. Blind 25 gives 50.
        /// </summary>
        public long BB { get { return this.Blind * 2; } }

        /// <summary>
        /// Any LimitType other than the three listed shows as "?".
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

        public string SpeedLobby { get { if (IsFast) return CyneNor.Dic.Get("GlobalSpeedFast"); return CyneNor.Dic.Get("GlobalSpeedNormal"); } }

        public string VariantName { get { return VariantTypeUtil.TypeToString(this.Variant, this.IsHiLo); } }

        /// <summary>
        /// Seated count over seat count, e.g. 4 players at a 9-seat table gives "4/9".
        /// </summary>
        public string PlayerCountLobby { get { return string.Format("{0}/{1}", this.PlayerCount, this.MaxPlayers); } }
        public string BlindStr { get { return Formatting.FormatNumberWithUnit(Blind, this.Currency, FormatingMode.None); } }
        /// <summary>
        /// The big blind is again computed as Blind * 2 and does not read BB. This string uses
        /// SkipDecimalIfZero, while BlindStr uses None.
        /// </summary>
        public string BlindsStr { get { return string.Format("{0}/{1}", Formatting.FormatNumberWithUnit(Blind, this.Currency, FormatingMode.SkipDecimalIfZero), Formatting.FormatNumberWithUnit(Blind * 2, this.Currency, FormatingMode.SkipDecimalIfZero)); } }
        public string AveragePotStr { get { return Formatting.FormatNumberWithUnit(AveragePot, this.Currency, FormatingMode.None); } }

        /// <summary>
        /// Ordering buckets: full is -1, busy is 1, one player is 2 and empty is 4. The zero check
        /// runs first, so a table with MaxPlayers 0 and no players gets 4. The full check runs
        /// before the single-player check, so a one-seat table with one player gets -1.
        /// </summary>
        public int SortingCategory
        {
            get
            {
                if (this.PlayerCount == 0)
                    return 4;
                if (this.PlayerCount == this.MaxPlayers)
                    return -1;
                if(this.PlayerCount == 1)
                    return 2;
                return 1;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} #{1}", Name, Id);
        }

        /// <summary>
        /// Copies these fields from another summary into this instance. Id, Currency, Blind, Type,
        /// the TakeSeat limits, IdSkin, Password and Deleted are not copied and keep this object's
        /// values. HasPassword is assigned directly, so it can disagree with the Password text kept
        /// here. Notifying properties fire only for values that differ.
        /// </summary>
        public void CopyDataFrom(TableSummary summary)
        {
            this.Name = summary.Name;
            this.Variant = summary.Variant;
            this.IsHiLo = summary.IsHiLo;
            this.PlayerCount = summary.PlayerCount;
            this.AveragePot = summary.AveragePot;
            this.PlayerFlop = summary.PlayerFlop;
            this.HandPerHour = summary.HandPerHour;
            this.IsFast = summary.IsFast;
            this.Started = summary.Started;
            this.WaitingList = summary.WaitingList;
            this.WaitingListName = summary.WaitingListName;
            this.Limit = summary.Limit;
            this.HasPassword = summary.HasPassword;
            this.MaxPlayers = summary.MaxPlayers;
            this.IsPrivate = summary.IsPrivate;
            this.Color = summary.Color;
            this.ImSitOnTheTable = summary.ImSitOnTheTable;
            this.IsAnonymous = summary.IsAnonymous;
            this.Options = summary.Options;
            this.Dealers = summary.Dealers;
        }
    }
}
