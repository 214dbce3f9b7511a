/*
 * Describes one tournament or sit-and-go for the lobby: its settings, live counters and
 * countdowns, serialized by data contract and observable through PropertyChanged. Status2 drives
 * most of the behaviour. IsRunning, Started, PlayerCountLobby and Tick all branch on it, and its
 * setter also announces Started. The fee members work out what a player pays from EntryFee,
 * HouseFeePercentage, the Freeroll and InitialBuyFree flags and the Options flags shared with
 * TableSummary. When called repeatedly, Tick re-raises notifications for the dates that matter in
 * the current status, so bound countdowns refresh even though no value changed. PayoutStructure is
 * a separate plain holder for one paid position.
 */
using CyneNorServer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CyneNorServer
{
    /// <summary>
    /// DateEnded, PreRegisterPlayers, Deleted, Password, PayoutsStr and the other display strings
    /// have no DataMember and stay out of the contract output.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TournamentSummary : INotifyPropertyChanged
    {
        TournamentStatus _status;
        TournamentStatus2 _status2;

        /// <summary>
        /// A public field, not a property, but it still takes part in the contract because it has
        /// DataMember.
        /// </summary>
        [DataMember(Order = 41)]
        public bool HasAddOn;
        int _maxPlayers;
        int _nbPlayerRegistered;
        int _nbPlayersActive;
        public DateTime DateEnded;
        bool _imSitOnTheTable;
        /// <summary>
        /// Has no initializer, so it is null until assigned, and it is outside the data contract.
        /// </summary>
        public HashSet<int> PreRegisterPlayers;

        /// <summary>
        /// Any positive Bounty makes IsBounty true. A zero is left out of the output.
        /// </summary>
        [DataMember(Order = 53, EmitDefaultValue = false)]
        public int Bounty;
        [DataMember(Order = 54, EmitDefaultValue = false)]
        public int BountyProgressive;
        [DataMember(Order = 60, EmitDefaultValue = false)]
        public int PayoutSchedule;

        [DataMember(Order = 1)]
        public int Id { get; set; }
        [DataMember(Order = 2)]
        public int InstanceNumber { get; set; }
        [DataMember(Order = 3)]
        public string Name { get; set; }
        [DataMember(Order = 20)]
        public string Description { get; set; }
        [DataMember(Order = 39, EmitDefaultValue = false)]
        public string DescriptionExt { get; set; }
        [DataMember(Order = 4)]
        public TableType Type { get; set; }
        [DataMember(Order = 26)]
        public VariantType Variant { get; set; }
        [DataMember(Order = 50, EmitDefaultValue = false)]
        public bool IsHiLo { get; set; }
        /// <summary>
        /// Base amount before the house fee. HouseFee, EntryFeeWithHouseFee and the rebuy and
        /// add-on fees are all computed from it.
        /// </summary>
        [DataMember(Order = 5)]
        public long EntryFee { get; set; }
        [DataMember(Order = 57, EmitDefaultValue = false)]
        public int Ticket { get; set; }
        [DataMember(Order = 6, EmitDefaultValue = false)]
        public bool Freeroll { get; set; }
        [DataMember(Order = 44, EmitDefaultValue = false)]
        public bool InitialBuyFree { get; set; }
        [DataMember(Order = 45, EmitDefaultValue = false)]
        public int Color { get; set; }
        [DataMember(Order = 7)]
        public Currency Currency { get; set; }
        [DataMember(Order = 22)]
        public int TimeBeforeRegistration { get; set; }
        [DataMember(Order = 23)]
        public int TimeBeforeShow { get; set; }
        [DataMember(Order = 35)]
        public int LateRegistrationPeriod { get; set; }
        [DataMember(Order = 10)]
        public LimitType Limit { get; set; }
        [DataMember(Order = 30)]
        public int ReBuyNbLimit { get; set; }
        [DataMember(Order = 31)]
        public int ReBuyPeriod { get; set; }
        [DataMember(Order = 32)]
        public int ReBuyThreshold { get; set; }
        [DataMember(Order = 34)]
        public int BreakEvery { get; set; }
        [DataMember(Order = 37)]
        public bool IsFast { get; set; }
        /// <summary>
        /// The rest of this class reads Status2, not this. Changing Status raises no Started
        /// notification.
        /// </summary>
        [Obsolete("Use Status2 or IsRunning()")]
        [DataMember(Order = 17)]
        public TournamentStatus Status
        {
            get
            {
                return _status;
            }

            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }
        /// <summary>
        /// Also announces Started, because Started comes from IsRunning, which reads this value.
        /// </summary>
        [DataMember(Order = 18)]
        public TournamentStatus2 Status2
        {
            get
            {
                return _status2;
            }

            set
            {
                if (_status2 != value)
                {
                    _status2 = value;
                    OnPropertyChanged("Status2");
                    OnPropertyChanged("Started");
                }
            }
        }

        /// <summary>
        /// Both running states count: running with late registration still open, and running with
        /// registration closed.
        /// </summary>
        public bool IsRunning()
        {
            return Status2 == TournamentStatus2.RunningRegistrationClosed || Status2 == TournamentStatus2.RunningWithLateRegistration;
        }

        [DataMember(Order = 21, EmitDefaultValue = false)]
        public long PrizeGuaranteed { get; set; }
        [DataMember(Order = 25)]
        public int PeriodDuration { get; set; }
        [DataMember(Order = 24, EmitDefaultValue = false)]
        public bool HasPassword { get; set; }
        [DataMember(Order = 27)]
        public int TournamentStartupChips { get; set; }

        int _nbAddonUsed;
        [DataMember(Order = 28)]
        public int NbAddonUsed
        {
            get { return _nbAddonUsed; }
            set
            {
                if (_nbAddonUsed != value)
                {
                    _nbAddonUsed = value;
                    OnPropertyChanged("NbAddonUsed");
                }
            }
        }
        int _nbRebuyUsed;
        [DataMember(Order = 29)]
        public int NbRebuyUsed
        {
            get { return _nbRebuyUsed; }
            set
            {
                if (_nbRebuyUsed != value)
                {
                    _nbRebuyUsed = value;
                    OnPropertyChanged("NbRebuyUsed");
                }
            }
        }
        [DataMember(Order = 38)]
        public int LateRegistrationDuration { get; set; }

        string _password;
        /// <summary>
        /// Same rule as in the cash table summary: whitespace-only text clears HasPassword, and
        /// only the flag is in the contract.
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                HasPassword = !string.IsNullOrWhiteSpace(value);
                _password = value;
            }
        }

        public bool Deleted { get; set; }
        [DataMember(Order = 58, EmitDefaultValue = false)]
        public int PrizeIdTicket { get; set; }
        [DataMember(Order = 59, EmitDefaultValue = false)]
        public long PrizeTicketValue { get; set; }
        [DataMember(Order = 67, EmitDefaultValue = false)]
        public string PrizeTicketName { get; set; }

        DateTime _dateStarting;
        [DataMember(Order = 11)]
        public DateTime DateStarting
        {
            get
            {
                return _dateStarting;
            }

            set
            {
                if (_dateStarting != value)
                {
                    _dateStarting = value;
                    OnPropertyChanged("DateStarting");
                }
            }
        }

        [DataMember(Order = 12)]
        public int MinPlayers { get; set; }

        /// <summary>
        /// For a SitnGo the reported maximum is MinPlayers. The setter still stores its value, and
        /// that value comes back if Type later changes away from SitnGo. E.g. a SitnGo with
        /// MinPlayers 6 and a stored 9 reports 6.
        /// </summary>
        [DataMember(Order = 13)]
        public int MaxPlayers
        {
            get
            {
                if (Type == TableType.SitnGo)
                    return MinPlayers;

                return _maxPlayers;
            }

            set
            {
                _maxPlayers = value;
            }
        }

        /// <summary>
        /// Also announces PlayerCountLobby, which shows this count in every status except
        /// Completed.
        /// </summary>
        [DataMember(Order = 14)]
        public int NbPlayerRegistered
        {
            get
            {
                return _nbPlayerRegistered;
            }

            set
            {
                if (_nbPlayerRegistered != value)
                {
                    _nbPlayerRegistered = value;
                    OnPropertyChanged("NbPlayerRegistered");
                    OnPropertyChanged("PlayerCountLobby");
                }
            }
        }

        /// <summary>
        /// Also announces PlayerCountLobby, which shows this as the first number once registration
        /// is no longer open and the tournament is not completed.
        /// </summary>
        [DataMember(Order = 15)]
        public int NbPlayersActive
        {
            get
            {
                return _nbPlayersActive;
            }

            set
            {
                if (_nbPlayersActive != value)
                {
                    _nbPlayersActive = value;
                    OnPropertyChanged("NbPlayersActive");
                    OnPropertyChanged("PlayerCountLobby");
                }
            }
        }
        /// <summary>
        /// A byte, so levels run from 0 to 255.
        /// </summary>
        byte _blindLevel;
        [DataMember(Order = 16)]
        public byte BlindLevel
        {
            get
            {
                return _blindLevel;
            }

            set
            {
                if (_blindLevel != value)
                {
                    _blindLevel = value;
                    OnPropertyChanged("BlindLevel");
                }
            }
        }
        
        [DataMember(Order = 49, EmitDefaultValue = false)]
        public long BlindStart { get; set; }
        [DataMember(Order = 55, EmitDefaultValue = false)]
        public long Blind { get; set; }
        [DataMember(Order = 56, EmitDefaultValue = false)]
        public long Ante { get; set; }
        [DataMember(Order = 42, EmitDefaultValue = false)]
        public bool Private { get; set; }
        [DataMember(Order = 43, EmitDefaultValue = false)]
        public bool PlayersWithDepositOnly { get; set; }

        [DataMember(Order = 46, EmitDefaultValue = false)]
        public bool RestrictionOnlyPlayerWhoPaidRake { get; set; }

        bool _imRegistered;
        [DataMember(Order = 68)]
        public bool ImRegistered
        {
            get { return _imRegistered; }
            set
            {
                if (_imRegistered != value)
                {
                    _imRegistered = value;
                    OnPropertyChanged("ImRegistered");
                }
            }
        }

        [DataMember(Order = 47, EmitDefaultValue = false)]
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

        /// <summary>
        /// The getter replaces a stored 0 with TableSummary.MaxPlayerRingTable and writes it back.
        /// So this never reads as 0 and the contract always emits a value. Negative values pass
        /// through unchanged.
        /// </summary>
        int _tournamentNbSeatsPerTable;
        [DataMember(Order = 48, EmitDefaultValue = false)]
        public int TournamentNbSeatsPerTable
        {
            get
            {
                if(_tournamentNbSeatsPerTable == 0)
                    _tournamentNbSeatsPerTable = TableSummary.MaxPlayerRingTable;
                return _tournamentNbSeatsPerTable;
            }

            set
            {
                _tournamentNbSeatsPerTable = value;
            }
        }

        [DataMember(Order = 51, EmitDefaultValue = false)]
        public bool DoubleRebuy { get; set; }
        /// <summary>
        /// Same flag set as cash tables. The Option* members below each expose one flag from it.
        /// </summary>
        [DataMember(Order = 52, EmitDefaultValue = false)]
        public TableSummary.TableOption Options { get; set; }

        /// <summary>
        /// HouseFee multiplies EntryFee directly by this, so 0.1 on an entry of 1000 gives a fee of
        /// 100.
        /// </summary>
        [DataMember(Order = 69, EmitDefaultValue = false)]
        public decimal HouseFeePercentage { get; set; }

        [DataMember(Order = 40, EmitDefaultValue = false)]
        public int IdSkin { get; set; }

        public bool IsAnonymous { get { return false; } }

        public string SpeedLobby { get { if (IsFast) return CyneNor.Dic.Get("GlobalSpeedFast"); return CyneNor.Dic.Get("GlobalSpeedNormal"); } }

        /// <summary>
        /// While registration is open it shows the plain registered count, or
        /// "registered/MinPlayers" for a SitnGo, e.g. "3/6". When Completed it shows the literal
        /// "/". In any other status it shows "active/registered", e.g. 37 left of 120 gives
        /// "37/120". The else pairs with the inner Type check, not with the status check.
        /// </summary>
        public string PlayerCountLobby
        {
            get
            {
                if (Status2 == TournamentStatus2.RegistrationOpen)
                    if (this.Type != TableType.SitnGo)
                        return NbPlayerRegistered.ToString();
                    else
                        return string.Format("{0}/{1}", NbPlayerRegistered, MinPlayers);

                if (Status2 == TournamentStatus2.Completed)
                    return "/";

                return string.Format("{0}/{1}", NbPlayersActive, NbPlayerRegistered);
            }
        }

        public bool Started { get { return IsRunning(); } }

        public bool IsBounty { get { return Bounty > 0; } }

        /// <summary>
        /// Options is sent as a whole, and these computed members are also emitted as
        /// conveniences; their empty setters carry nothing back into the receiver.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool OptionNoFeesOnRebuyAndAddOn { get { return Options.HasFlag(TableSummary.TableOption.NoFeesOnRebuyAndAddOn); } private set { } }
        [DataMember(EmitDefaultValue = false)]
        public bool OptionOnlyTicket { get { return Options.HasFlag(TableSummary.TableOption.OnlyTicket); } private set { } }
        [DataMember(EmitDefaultValue = false)]
        public bool OptionCannotUnregister { get { return Options.HasFlag(TableSummary.TableOption.CannotUnregister); } private set { } }
        [DataMember(EmitDefaultValue = false)]
        public bool OptionReEntry { get { return Options.HasFlag(TableSummary.TableOption.ReEntry); } private set { } }
        [DataMember(EmitDefaultValue = false)]
        public bool OptionSyncronizedBreak { get { return Options.HasFlag(TableSummary.TableOption.SyncronizedBreak); } private set { } }
        /// <summary>
        /// The cast truncates the decimal product toward zero: EntryFee 999 at 0.1 gives 99.9,
        /// stored as 99.
        /// </summary>
        public long HouseFee { get { return (long)(EntryFee * HouseFeePercentage); } }
        /// <summary>
        /// Zero whenever the initial buy-in is free, otherwise entry plus house fee, e.g. 1000 +
        /// 100 = 1100.
        /// </summary>
        public long EntryFeeWithHouseFee { get { if (!this.HaveToPayEntryFee) return 0; return EntryFee + HouseFee; } }
        public bool HaveToPayEntryFee { get { return !this.Freeroll && !this.InitialBuyFree; } }

        /// <summary>
        /// Freeroll is checked before InitialBuyFree, so a tournament flagged both shows the
        /// freeroll text. Otherwise it falls through to the entry-plus-fee text of RebuyFeeStr.
        /// </summary>
        public string EntryFeeStr
        {
            get
            {
                if (Freeroll)
                    return CyneNor.Dic.Get("GlobalFreeroll");

                if (InitialBuyFree)
                    return CyneNor.Dic.Get("GlobalFree");

                return RebuyFeeStr;
            }
        }

        /// <summary>
        /// Only Freeroll brings this to zero; InitialBuyFree has no effect here. With
        /// NoFeesOnRebuyAndAddOn set the house fee is dropped, so 1000 at 0.1 costs 1000 instead of
        /// 1100.
        /// </summary>
        public long RebuyFeeWithHouseFee
        {
            get
            {
                if (Freeroll)
                    return 0;

                if (this.OptionNoFeesOnRebuyAndAddOn)
                    return EntryFee;

                return EntryFee + HouseFee;
            }
        }

        /// <summary>
        /// Rebuy and add-on are always the same amount, both taken from RebuyFeeWithHouseFee.
        /// </summary>
        [DataMember]
        public long RebuyFee { get { return RebuyFeeWithHouseFee; } private set { } }
        [DataMember]
        public long AddOnFee { get { return RebuyFeeWithHouseFee; } private set { } }

        /// <summary>
        /// Apart from the freeroll case it always shows the entry fee and the house fee as two
        /// formatted amounts joined by "+". InitialBuyFree is not considered here.
        /// </summary>
        public string RebuyFeeStr
        {
            get
            {
                if (Freeroll)
                    return CyneNor.Dic.Get("GlobalFreeroll");

                return string.Format("{0}+{1}", Formatting.FormatNumberWithUnit(EntryFee, this.Currency, FormatingMode.SkipDecimalIfZero), Formatting.FormatNumberWithUnit((int)HouseFee, this.Currency, FormatingMode.SkipDecimalIfZero));
            }
        }
        /// <summary>
        /// Only NoLimit gives "NL". Every other limit value, fixed limit included, gives "PL".
        /// </summary>
        public string LimitStr { get { if (Limit != LimitType.NoLimit) return "PL"; return "NL"; } }
        public string PayoutsStr { get; set; }
        /// <summary>
        /// These countdowns have no Order, so the contract serializer writes them by name ahead of
        /// all ordered members. Zero is left out.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int StartIn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int RegistrationsStartIn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int RegistrationEndIn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int BlindIncreaseIn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int BreakIn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int BreakEndIn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int EndedSince { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int ReBuyEndIn { get; set; }

        public string BlindsStr { get { return string.Format("{0}/{1}", Formatting.FormatNumberWithUnit(Blind, this.Currency, FormatingMode.SkipDecimalIfZero), Formatting.FormatNumberWithUnit(Blind * 2, this.Currency, FormatingMode.SkipDecimalIfZero)); } }

        DateTime _dateNextBlindChange;
        /// <summary>
        /// Each of these date setters raises only its own name, and only on a change. Tick
        /// re-raises them so displayed countdowns move while the date stays the same.
        /// </summary>
        public DateTime DateNextBlindChange { get { return _dateNextBlindChange; } set { if (_dateNextBlindChange != value) { _dateNextBlindChange = value; OnPropertyChanged("DateNextBlindChange"); } } }

        DateTime _dateNextPause;
        public DateTime DateNextPause { get { return _dateNextPause; } set { if (_dateNextPause != value) { _dateNextPause = value; OnPropertyChanged("DateNextPause"); } } }

        DateTime _dateRegisterAt;
        public DateTime DateRegisterAt { get { return _dateRegisterAt; } set { if (_dateRegisterAt != value) { _dateRegisterAt = value; OnPropertyChanged("DateRegisterAt"); } } }

        DateTime _dateRegisterUntil;
        public DateTime DateRegisterUntil { get { return _dateRegisterUntil; } set { if (_dateRegisterUntil != value) { _dateRegisterUntil = value; OnPropertyChanged("DateRegisterUntil"); } } }

        DateTime _dateRebuyUntil;
        public DateTime DateRebuyUntil { get { return _dateRebuyUntil; } set { if (_dateRebuyUntil != value) { _dateRebuyUntil = value; OnPropertyChanged("DateRebuyUntil"); } } }

        bool _isInBreak;

        public bool IsInBreak
        {
            get { return _isInBreak; }
            set
            {
                if (_isInBreak != value)
                {
                    _isInBreak = value;
                    OnPropertyChanged("IsInBreak");
                }
            }
        }

        /// <summary>
        /// A RunningWithLateRegistration tournament also counts as running, so it gets the
        /// registration deadline plus the pause and blind-change notifications. Any status that is
        /// neither registration open nor running, Completed included, raises nothing.
        /// </summary>
        public void Tick()
        {
            if (Status2 == TournamentStatus2.RegistrationOpen)
                OnPropertyChanged("DateStarting");
            if (Status2 == TournamentStatus2.RunningWithLateRegistration)
                OnPropertyChanged("DateRegisterUntil");

            if (IsRunning())
            {
                OnPropertyChanged("DateNextPause");
                OnPropertyChanged("DateNextBlindChange");
            }
        }

        public long SatelliteAmount { get { return this.PrizeTicketValue; } }
        #region INotifyPropertyChanged implementation
        /// <summary>
        /// Keeps the handler list out of field-based serialization, as in TableSummary.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Private here, so only this class raises these notifications. Nothing happens when no
        /// handler is subscribed.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        public override string ToString()
        {
            return string.Format("#{0} {1}", Id, Name);
        }
    }

    /// <summary>
    /// One paid finishing position with its share and amount. The two are set independently, and no
    /// member here works one out from the other.
    /// </summary>
    public class PayoutStructure
    {
        public int Position { get; set; }
        public double Percentage { get; set; }
        public long Amount { get; set; }
    }
}
