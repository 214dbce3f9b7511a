/*
 * Holds one tournament's lobby summary, which DataContract and Json serialization carry, and
 * raises PropertyChanged so bound views refresh. Most setters store a backing field and then
 * notify their own name plus any derived names read from it, such as the fee strings after
 * EntryFee changes. When a refreshed copy arrives, CopyDataFrom copies its values over, then
 * CalculateTimers turns the second counters into local dates. Tick only re-raises date
 * notifications, chosen by Status2, so countdowns redraw. Fees and display strings are computed on
 * every read from EntryFee, HouseFeePercentage, the Options flags and text from Dic.Get.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using CyneNor.Models;

namespace CyneNor.Server;

/// <summary>
/// Setters that compare first raise PropertyChanged only on a real change. BlindLevel, LevelNumber,
/// the FallGuys values, ImRegistered and ImEliminated raise it on every set, even when the value is
/// unchanged.
/// </summary>
[DataContract]
[Serializable]
public class TournamentSummary : INotifyPropertyChanged
{
	private int _nbAddonUsed;

	private string _password;

	private TournamentStatus _status;

	private TournamentStatus2 _status2;

	private long _EntryFee;

	[DataMember(Order = 41)]
	public bool HasAddOn;

	private int _maxPlayers;

	private int _nbPlayerRegistered;

	private int _nbPlayersActive;

	/// <summary>
	/// Has no DataMember, so DataContract serialization leaves it out. PreRegisterPlayers is left
	/// out the same way.
	/// </summary>
	public DateTime DateEnded;

	private bool _imSitOnTheTable;

	public HashSet<int> PreRegisterPlayers;

	/// <summary>
	/// EmitDefaultValue = false drops zero from the output. IsBounty is true only when this is
	/// above zero.
	/// </summary>
	[DataMember(Order = 53, EmitDefaultValue = false)]
	public int Bounty;

	[DataMember(Order = 54, EmitDefaultValue = false)]
	public int BountyProgressive;

	[DataMember(Order = 60, EmitDefaultValue = false)]
	public int PayoutSchedule;

	[DataMember(Order = 61)]
	public TableSummary.Extension Ext;

	private bool _imRegistered;

	private bool _imEliminated;

	private byte _blindLevel;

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

	private int _tournamentNbSeatsPerTable;

	private DateTime _dateStarting;

	private int _nbRebuyUsed;

	private bool _isInBreak;

	private DateTime _dateRegisterAt;

	private DateTime _dateRegisterUntil;

	private DateTime _dateNextPause;

	private DateTime _dateNextBlindChange;

	private DateTime _dateRebuyUntil;

	private DateTime _dateNextVariantChange;

	private int levelNumber;

	private int fallGuysCurrentLevel;

	private int fallGuysTotalLevels;

	private int fallGuysNextLevelStartsWith;

	private string _logoIconUrl;

	private long _nextBlind;

	private long _nextAnte;

	[DataMember]
	public string LogoIconUrl
	{
		get
		{
			return _logoIconUrl;
		}
		set
		{
			// String == compares by value, so assigning equal text raises no event.
			if (!(_logoIconUrl == value))
			{
				_logoIconUrl = value;
				OnPropertyChanged("LogoIconUrl");
			}
		}
	}

	/// <summary>
	/// VariantName and IsHiLo read only Variant2, so setting just this obsolete value changes
	/// neither.
	/// </summary>
	[DataMember(Order = 26)]
	[Obsolete("Use the Variant2 property")]
	public VariantType Variant { get; set; }

	[DataMember(Order = 71)]
	public VariantType2 Variant2 { get; set; }

	public string VariantName => VariantTypeUtil.TypeToString(Variant2);

	public bool IsHiLo => VariantTypeUtil.IsHiLo(Variant2);

	[DataMember(Order = 5)]
	public long EntryFee
	{
		get
		{
			return _EntryFee;
		}
		set
		{
			// Notifies the derived names too, because HouseFee, EntryFeeWithHouseFee and
			// EntryFeeStr are all computed from EntryFee and are never stored.
			if (_EntryFee != value)
			{
				_EntryFee = value;
				OnPropertyChanged("EntryFee");
				OnPropertyChanged("EntryFeeWithHouseFee");
				OnPropertyChanged("HouseFee");
				OnPropertyChanged("EntryFeeStr");
			}
		}
	}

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

	[DataMember(Order = 10)]
	public LimitType Limit { get; set; }

	[DataMember(Order = 11)]
	public SpeedType Speed { get; set; }

	[DataMember(Order = 30)]
	public int ReBuyNbLimit { get; set; }

	[DataMember(Order = 31)]
	public int ReBuyPeriod { get; set; }

	[DataMember(Order = 32)]
	public int ReBuyThreshold { get; set; }

	[DataMember(Order = 33)]
	public int AddonBreakOn { get; set; }

	[DataMember(Order = 34)]
	public int BreakEvery { get; set; }

	[DataMember(Order = 17)]
	[Obsolete("Use Status2 or IsRunning()")]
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
				// Started reads IsRunning, which reads Status2, so a status change must also
				// announce Started.
				OnPropertyChanged("Started");
			}
		}
	}

	/// <summary>
	/// True for exactly two states: RunningWithLateRegistration and RunningRegistrationClosed.
	/// Registration-open and completed tournaments return false.
	/// </summary>
	public bool IsRunning()
	{
		if (Status2 != TournamentStatus2.RunningWithLateRegistration)
		{
			return Status2 == TournamentStatus2.RunningRegistrationClosed;
		}
		return true;
	}

	[DataMember(Order = 21, EmitDefaultValue = false)]
	public long PrizeGuaranteed { get; set; }

	public string GuaranteedStr => Formatting.FormatNumberWithUnit(PrizeGuaranteed, Currency, FormatingMode.SkipDecimalIfZero);

	[DataMember(Order = 25)]
	public int PeriodDuration { get; set; }

	[DataMember(Order = 24, EmitDefaultValue = false)]
	public bool HasPassword { get; set; }

	[DataMember(Order = 27)]
	public int TournamentStartupChips { get; set; }

	[DataMember(Order = 28)]
	public int NbAddonUsed
	{
		get
		{
			return _nbAddonUsed;
		}
		set
		{
			if (_nbAddonUsed != value)
			{
				_nbAddonUsed = value;
				OnPropertyChanged("NbAddonUsed");
			}
		}
	}

	[DataMember(Order = 29)]
	public int NbRebuyUsed
	{
		get
		{
			return _nbRebuyUsed;
		}
		set
		{
			if (_nbRebuyUsed != value)
			{
				_nbRebuyUsed = value;
				OnPropertyChanged("NbRebuyUsed");
			}
		}
	}

	[DataMember(Order = 42)]
	public bool IsLocked { get; set; }

	/// <summary>
	/// Not a DataMember, so the password itself is not serialized, but setting it updates
	/// HasPassword, which is. Null, empty and whitespace-only values such as "  " all leave
	/// HasPassword false.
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

	[DataMember]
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

	[DataMember(Order = 38)]
	public int LateRegistrationDuration { get; set; }

	[DataMember(Order = 22)]
	public int TimeBeforeRegistration { get; set; }

	[DataMember(Order = 23)]
	public int TimeBeforeShow { get; set; }

	[DataMember(Order = 35)]
	public int LateRegistrationPeriod { get; set; }

	[DataMember(Order = 12)]
	public int MinPlayers { get; set; }

	/// <summary>
	/// For SitnGo and SpinnGo the getter ignores the stored value and returns MinPlayers. For
	/// example, with MinPlayers 6 and 9 stored, it reads 6. The setter always stores and raises
	/// nothing.
	/// </summary>
	[DataMember(Order = 13)]
	public int MaxPlayers
	{
		get
		{
			if (IsSnGOrSpinnG)
			{
				return MinPlayers;
			}
			return _maxPlayers;
		}
		set
		{
			_maxPlayers = value;
		}
	}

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
				// PlayerCountLobby formats this count, so it is notified along with it.
				OnPropertyChanged("PlayerCountLobby");
			}
		}
	}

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

	[DataMember(Order = 16)]
	public byte BlindLevel
	{
		get
		{
			return _blindLevel;
		}
		set
		{
			_blindLevel = value;
			OnPropertyChanged("BlindLevel");
		}
	}

	[DataMember(Order = 49, EmitDefaultValue = false)]
	public long BlindStart { get; set; }

	[DataMember(Order = 55, EmitDefaultValue = false)]
	public long Blind { get; set; }

	/// <summary>
	/// Has no DataMember, so it is set locally. Like NextAnte, it notifies NextBlindStr, which
	/// combines both values.
	/// </summary>
	public long NextBlind
	{
		get
		{
			return _nextBlind;
		}
		set
		{
			if (_nextBlind != value)
			{
				_nextBlind = value;
				OnPropertyChanged("NextBlind");
				OnPropertyChanged("NextBlindStr");
			}
		}
	}

	public long NextAnte
	{
		get
		{
			return _nextAnte;
		}
		set
		{
			if (_nextAnte != value)
			{
				_nextAnte = value;
				OnPropertyChanged("NextAnte");
				OnPropertyChanged("NextBlindStr");
			}
		}
	}

	[DataMember(Order = 56, EmitDefaultValue = false)]
	public long Ante { get; set; }

	[DataMember(EmitDefaultValue = false)]
	public bool IsAnte { get; set; }

	[DataMember(EmitDefaultValue = false)]
	public long BringIn { get; set; }

	[DataMember(Order = 42, EmitDefaultValue = false)]
	public bool Private { get; set; }

	[DataMember(Order = 43, EmitDefaultValue = false)]
	public bool PlayersWithDepositOnly { get; set; }

	[DataMember(Order = 46, EmitDefaultValue = false)]
	public bool RestrictionOnlyPlayerWhoPaidRake { get; set; }

	[DataMember(Order = 47, EmitDefaultValue = false)]
	public bool ImSitOnTheTable
	{
		get
		{
			return _imSitOnTheTable;
		}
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
	/// A stored zero reads as 10, and the getter writes that 10 back. After the first read, or
	/// after serialization calls the getter, the field holds 10 and is emitted even though zero was
	/// set.
	/// </summary>
	[DataMember(Order = 48, EmitDefaultValue = false)]
	public int TournamentNbSeatsPerTable
	{
		get
		{
			if (_tournamentNbSeatsPerTable == 0)
			{
				_tournamentNbSeatsPerTable = 10;
			}
			return _tournamentNbSeatsPerTable;
		}
		set
		{
			_tournamentNbSeatsPerTable = value;
		}
	}

	[DataMember(Order = 51, EmitDefaultValue = false)]
	public bool DoubleRebuy { get; set; }

	[DataMember(Order = 52, EmitDefaultValue = false)]
	public TableSummary.TableOption Options { get; set; }

	[DataMember(Order = 69, EmitDefaultValue = false)]
	public decimal HouseFeePercentage { get; set; }

	[DataMember(Order = 72, EmitDefaultValue = false)]
	public int SpinNGoMultiplier { get; set; }

	[DataMember(Order = 73, EmitDefaultValue = false)]
	public bool CanReEntry { get; set; }

	[DataMember]
	public MultiDayTournamentsConfiguration MultiDayTournamentConfiguration { get; set; }

	[DataMember]
	public MysteryBountyPrizeTable MysteryBountyPrizeTable { get; set; }

	public bool IsAnonymous => false;

	/// <summary>
	/// True for both Fast and Hyper. SpeedLobby picks its text from this value alone.
	/// </summary>
	public bool IsFast
	{
		get
		{
			if (Speed != SpeedType.Fast)
			{
				return Speed == SpeedType.Hyper;
			}
			return true;
		}
	}

	public string SpeedLobby
	{
		get
		{
			if (!IsFast)
			{
				return Dic.Get("GlobalSpeedNormal");
			}
			return Dic.Get("GlobalSpeedFast");
		}
	}

	/// <summary>
	/// The text depends on the state. With registration open, a SitnGo or SpinnGo shows registered
	/// over MinPlayers, such as "4/6", and other types show the bare count "4". A completed
	/// tournament shows "/". Every other state shows active over registered, such as "37/120".
	/// </summary>
	public string PlayerCountLobby
	{
		get
		{
			if (Status2 == TournamentStatus2.RegistrationOpen)
			{
				if (!IsSnGOrSpinnG)
				{
					return NbPlayerRegistered.ToString();
				}
				return $"{NbPlayerRegistered}/{MinPlayers}";
			}
			if (Status2 == TournamentStatus2.Completed)
			{
				return "/";
			}
			return $"{NbPlayersActive}/{NbPlayerRegistered}";
		}
	}

	public bool Started => IsRunning();

	[JsonProperty]
	public bool IsAccessLimited => Ext?.VisibleOnlyTo?.Count > 0;

	[DataMember]
	public BountySpellConfiguration BountySpellConfiguration { get; set; }

	public bool IsBounty => Bounty > 0;

	[DataMember(EmitDefaultValue = false)]
	public bool OptionNoFeesOnRebuyAndAddOn => Options.HasFlag(TableSummary.TableOption.NoFeesOnRebuyAndAddOn);

	[DataMember(EmitDefaultValue = false)]
	public bool OptionOnlyTicket => Options.HasFlag(TableSummary.TableOption.OnlyTicket);

	[DataMember(EmitDefaultValue = false)]
	public bool OptionCannotUnregister => Options.HasFlag(TableSummary.TableOption.CannotUnregister);

	[DataMember(EmitDefaultValue = false)]
	public bool OptionReEntry => Options.HasFlag(TableSummary.TableOption.ReEntry);

	[DataMember(EmitDefaultValue = false)]
	public bool OptionSyncronizedBreak => Options.HasFlag(TableSummary.TableOption.SyncronizedBreak);

	/// <summary>
	/// The decimal product is cast to long, which truncates toward zero. For example, EntryFee 1005
	/// at 0.15 gives 150.75, which becomes 150.
	/// </summary>
	public long HouseFee => (long)(EntryFee * HouseFeePercentage);

	/// <summary>
	/// A freeroll or initial-buy-free tournament costs 0. Otherwise the fee is the entry plus the
	/// house fee, so EntryFee 1000 at 0.1 gives 1000 + 100 = 1100.
	/// </summary>
	public long EntryFeeWithHouseFee
	{
		get
		{
			if (!HaveToPayEntryFee)
			{
				return 0L;
			}
			return EntryFee + HouseFee;
		}
	}

	public bool HaveToPayEntryFee => !(Freeroll || InitialBuyFree);

	/// <summary>
	/// The initial-buy-free text is shown only until the player is eliminated. After that, the
	/// rebuy price text from RebuyFeeStr is shown.
	/// </summary>
	public string EntryFeeStr
	{
		get
		{
			if (Freeroll)
			{
				return Dic.Get("GlobalFreeroll");
			}
			if (InitialBuyFree && !ImEliminated)
			{
				return Dic.Get("GlobalInitialBuyFree");
			}
			return RebuyFeeStr;
		}
	}

	/// <summary>
	/// Unlike EntryFeeWithHouseFee, this ignores InitialBuyFree. With NoFeesOnRebuyAndAddOn the
	/// house fee is dropped, so 1000 at 0.1 gives 1000 instead of 1100.
	/// </summary>
	public long RebuyFeeWithHouseFee
	{
		get
		{
			if (Freeroll)
			{
				return 0L;
			}
			if (OptionNoFeesOnRebuyAndAddOn)
			{
				return EntryFee;
			}
			return EntryFee + HouseFee;
		}
	}

	/// <summary>
	/// RebuyFee and AddOnFee both return RebuyFeeWithHouseFee, so they are always equal.
	/// </summary>
	[DataMember]
	public long RebuyFee => RebuyFeeWithHouseFee;

	[DataMember]
	public long AddOnFee => RebuyFeeWithHouseFee;

	public string RebuyFeeStr
	{
		get
		{
			if (Freeroll)
			{
				return Dic.Get("GlobalFreeroll");
			}
			// Checked after Freeroll, so a freeroll shows the freeroll text even when OnlyTicket
			// is set.
			if (OptionOnlyTicket)
			{
				return Dic.Get("GlobalTicket") + " " + Dic.Get("GlobalOnly").ToLower();
			}
			// Shows the entry and the house fee as two formatted parts joined by " + ". The house
			// fee is cast to int before formatting.
			string text = $"{Formatting.FormatNumberWithUnit(EntryFee, Currency, FormatingMode.SkipDecimalIfZero)} + {Formatting.FormatNumberWithUnit((int)HouseFee, Currency, FormatingMode.SkipDecimalIfZero)}";
			// If both formatted parts come out empty, the text trims to "+", and an empty string
			// is returned in its place.
			if (!(text.Trim() == "+"))
			{
				return text;
			}
			return "";
		}
	}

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
				// Any Limit value other than the three listed shows "?".
				return "?";
			}
		}
	}

	public string PayoutsStr { get; set; }

	/// <summary>
	/// This and the following counters are server values in seconds. CopyDataFrom copies them all,
	/// and CalculateTimers converts six of them into dates. StartIn and EndedSince are only copied.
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

	[DataMember(EmitDefaultValue = false)]
	public int NextRotationIn { get; set; }

	[DataMember(EmitDefaultValue = false)]
	public VariantType2 NextVariant { get; set; }

	[DataMember(EmitDefaultValue = false)]
	public int IdFallGuysTournamentLevels { get; set; }

	[DataMember(EmitDefaultValue = false)]
	public List<Level> LevelsForApps { get; set; }

	public int LevelNumber
	{
		get
		{
			return levelNumber;
		}
		set
		{
			levelNumber = value;
			OnPropertyChanged("LevelNumber");
		}
	}

	public int FallGuysCurrentLevel
	{
		get
		{
			return fallGuysCurrentLevel;
		}
		set
		{
			fallGuysCurrentLevel = value;
			OnPropertyChanged("FallGuysCurrentLevel");
		}
	}

	public int FallGuysTotalLevels
	{
		get
		{
			return fallGuysTotalLevels;
		}
		set
		{
			fallGuysTotalLevels = value;
			OnPropertyChanged("FallGuysTotalLevels");
		}
	}

	public int FallGuysNextLevelStartsWith
	{
		get
		{
			return fallGuysNextLevelStartsWith;
		}
		set
		{
			fallGuysNextLevelStartsWith = value;
			OnPropertyChanged("FallGuysNextLevelStartsWith");
		}
	}

	/// <summary>
	/// The second figure is always twice Blind, and Currency.Tournament is used whatever Currency
	/// holds. Ante and bring-in are added on separate lines only when they are above zero. For
	/// example, Blind 50 with Ante 10 gives "50/100", then a line with the ante label and 10.
	/// </summary>
	public string BlindsStr
	{
		get
		{
			string text = Formatting.FormatNumberWithUnit(Blind, Currency.Tournament, FormatingMode.SkipDecimalIfZero) + "/" + Formatting.FormatNumberWithUnit(Blind * 2, Currency.Tournament, FormatingMode.SkipDecimalIfZero);
			if (Ante > 0)
			{
				text = text + "\n" + Dic.Get("GlobalAnte") + ": " + Formatting.FormatNumberWithUnit(Ante, Currency.Tournament, FormatingMode.SkipDecimalIfZero);
			}
			if (BringIn > 0)
			{
				text = text + "\n" + Dic.Get("BiddingBringIn") + ": " + Formatting.FormatNumberWithUnit(BringIn, Currency.Tournament, FormatingMode.SkipDecimalIfZero);
			}
			return text;
		}
	}

	/// <summary>
	/// Empty when NextBlind is 0. Otherwise the text reads as next blind " / " twice that, with a
	/// non-zero NextAnte appended on the same line after a comma, where BlindsStr uses a new line.
	/// </summary>
	public string NextBlindStr
	{
		get
		{
			if (NextBlind == 0L)
			{
				return string.Empty;
			}
			string text = Formatting.FormatNumberWithUnit(NextBlind, Currency.Tournament, FormatingMode.SkipDecimalIfZero) + " / " + Formatting.FormatNumberWithUnit(NextBlind * 2, Currency.Tournament, FormatingMode.SkipDecimalIfZero);
			if (NextAnte != 0)
			{
				text = text + ", " + Dic.Get("GlobalAnte") + ": " + Formatting.FormatNumberWithUnit(NextAnte, Currency.Tournament, FormatingMode.SkipDecimalIfZero);
			}
			return text;
		}
	}

	public DateTime DateNextBlindChange
	{
		get
		{
			return _dateNextBlindChange;
		}
		set
		{
			if (_dateNextBlindChange != value)
			{
				_dateNextBlindChange = value;
				OnPropertyChanged("DateNextBlindChange");
			}
		}
	}

	public DateTime DateNextPause
	{
		get
		{
			return _dateNextPause;
		}
		set
		{
			if (_dateNextPause != value)
			{
				_dateNextPause = value;
				OnPropertyChanged("DateNextPause");
			}
		}
	}

	public DateTime DateRegisterAt
	{
		get
		{
			return _dateRegisterAt;
		}
		set
		{
			if (_dateRegisterAt != value)
			{
				_dateRegisterAt = value;
				OnPropertyChanged("DateRegisterAt");
			}
		}
	}

	public DateTime DateRegisterUntil
	{
		get
		{
			return _dateRegisterUntil;
		}
		set
		{
			if (_dateRegisterUntil != value)
			{
				_dateRegisterUntil = value;
				OnPropertyChanged("DateRegisterUntil");
			}
		}
	}

	public DateTime DateRebuyUntil
	{
		get
		{
			return _dateRebuyUntil;
		}
		set
		{
			if (_dateRebuyUntil != value)
			{
				_dateRebuyUntil = value;
				OnPropertyChanged("DateRebuyUntil");
			}
		}
	}

	public DateTime DateNextVariantChange
	{
		get
		{
			return _dateNextVariantChange;
		}
		set
		{
			if (_dateNextVariantChange != value)
			{
				_dateNextVariantChange = value;
				OnPropertyChanged("DateNextVariantChange");
			}
		}
	}

	public bool IsInBreak
	{
		get
		{
			return _isInBreak;
		}
		set
		{
			if (_isInBreak != value)
			{
				_isInBreak = value;
				OnPropertyChanged("IsInBreak");
			}
		}
	}

	[DataMember(Order = 68)]
	public bool ImRegistered
	{
		get
		{
			return _imRegistered;
		}
		set
		{
			_imRegistered = value;
			OnPropertyChanged("ImRegistered");
		}
	}

	[DataMember(Order = 70)]
	public bool ImEliminated
	{
		get
		{
			return _imEliminated;
		}
		set
		{
			_imEliminated = value;
			OnPropertyChanged("ImEliminated");
		}
	}

	/// <summary>
	/// Values are not changed here. Names are re-announced so bound countdowns redraw, which means
	/// the caller must call Tick repeatedly. RegistrationOpen refreshes DateStarting.
	/// RunningWithLateRegistration refreshes DateRegisterUntil and also the three running dates,
	/// because IsRunning is true for it. RunningRegistrationClosed refreshes only the running
	/// dates.
	/// </summary>
	public void Tick()
	{
		if (Status2 == TournamentStatus2.RegistrationOpen)
		{
			OnPropertyChanged("DateStarting");
		}
		if (Status2 == TournamentStatus2.RunningWithLateRegistration)
		{
			OnPropertyChanged("DateRegisterUntil");
		}
		if (IsRunning())
		{
			OnPropertyChanged("DateNextPause");
			OnPropertyChanged("DateNextBlindChange");
			OnPropertyChanged("DateNextVariantChange");
		}
	}

	/// <summary>
	/// Copies what a summaries list refreshes onto this summary, which may hold more detail.
	/// </summary>
	public void CopyDataFrom(TournamentSummary summary)
	{
		Name = summary.Name;
		Description = summary.Description;
		DescriptionExt = summary.DescriptionExt;
		Status2 = summary.Status2;
		DateStarting = summary.DateStarting;
		// MaxPlayers is read through the source's getter. For a SitnGo or SpinnGo, the source's
		// MinPlayers is therefore what gets stored here.
		MaxPlayers = summary.MaxPlayers;
		NbPlayerRegistered = summary.NbPlayerRegistered;
		NbPlayersActive = summary.NbPlayersActive;
		PrizeGuaranteed = summary.PrizeGuaranteed;
		BlindLevel = summary.BlindLevel;
		Blind = summary.Blind;
		Ante = summary.Ante;
		BringIn = summary.BringIn;
		ImRegistered = summary.ImRegistered;
		ImEliminated = summary.ImEliminated;
		ImSitOnTheTable = summary.ImSitOnTheTable;
		StartIn = summary.StartIn;
		RegistrationsStartIn = summary.RegistrationsStartIn;
		RegistrationEndIn = summary.RegistrationEndIn;
		BlindIncreaseIn = summary.BlindIncreaseIn;
		BreakIn = summary.BreakIn;
		BreakEndIn = summary.BreakEndIn;
		EndedSince = summary.EndedSince;
		ReBuyEndIn = summary.ReBuyEndIn;
		NextRotationIn = summary.NextRotationIn;
		NextVariant = summary.NextVariant;
		// Must run after the counters above are copied, because it reads them to set the dates.
		CalculateTimers();
	}

	/// <summary>
	/// Turns the server's counters, in seconds from now, into the local dates the screens count down to.
	/// </summary>
	public void CalculateTimers()
	{
		// A positive count becomes local time plus that many seconds. For example,
		// RegistrationEndIn 90 read at 12:00:00 gives 12:01:30. Zero or negative counts give
		// DateTime.MinValue, not the current time.
		DateTime At(int seconds) => seconds > 0 ? DateTime.Now.AddSeconds(seconds) : DateTime.MinValue;
		DateRegisterAt = At(RegistrationsStartIn);
		DateRegisterUntil = At(RegistrationEndIn);
		DateNextBlindChange = At(BlindIncreaseIn);
		DateNextPause = At(BreakIn);
		DateRebuyUntil = At(ReBuyEndIn);
		DateNextVariantChange = At(NextRotationIn);
		// Any non-zero BreakEndIn, including a negative one, marks a break.
		IsInBreak = BreakEndIn != 0;
	}

	public long SatelliteAmount => PrizeTicketValue;

	public bool IsSnGOrSpinnG
	{
		get
		{
			if (Type != TableType.SitnGo)
			{
				return Type == TableType.SpinnGo;
			}
			return true;
		}
	}

	/// <summary>
	/// If any link in the chain is null, the lifted comparison gives false.
	/// </summary>
	public bool IsMultiDayTournament => MultiDayTournamentConfiguration?.NextDayTournamentConfiguration?.NextDayTournamentId > 0;

	public override string ToString()
	{
		return $"#{Id} {Name}";
	}

	/// <summary>
	/// NonSerialized on the backing field keeps subscribers out of [Serializable] serialization.
	/// </summary>
	[field: NonSerialized]
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// CallerMemberName supplies the caller's name when no name is passed. Every call in this class
	/// passes a name explicitly.
	/// </summary>
	private void OnPropertyChanged([CallerMemberName] string name = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
