/*
 * Plain data models that carry server results and settings into the client and its WPF views:
 * table sessions and hands, transactions, rakeback themes and summaries, casino games, payment
 * gateways, bounty spells, multi-day tournaments and lobby filters. Most types are property bags
 * with no logic. The few computed members build display text by passing a raw amount and a
 * Currency to Formatting.FormatNumberWithUnit, or multiply or subtract stored fields. PlayerSpell
 * reads localized spell text from SettingsLocal.Current for the language in Dic.Lang, so those
 * settings must be loaded before its display properties are read. Only TrbTheme and
 * EmotikensPackageClient raise change notifications.
 */
using System;
using System.Collections.Generic;
using CyneNor.Common;
using CyneNor.Server;
using Newtonsoft.Json;
using Formatting = CyneNor.Server.Formatting;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace CyneNor.Models
{
    /// <summary>
    /// Marked [Serializable], so every public property below is part of the stored shape, and
    /// renaming one changes what older saved data maps to. The NL and PL option lists have no
    /// initializer and stay null until assigned; only the two custom-percent lists start with
    /// values.
    /// </summary>
    [Serializable]
    public class SliderShortcutButtons
    {
        /// <summary>
        /// Indicates whether No Limit
        /// </summary>
        public bool IsNoLimit { get; set; }
        public List<PreFlopOption> NLPreFlopOptions { get; set; }
        public List<PostFlopOption> NLPostFlopOptions { get; set; }
        /// <summary>
        /// Starts as four entries, each 10, so an instance made with the constructor always has
        /// four values even before any stored data is applied. The PL list below has the same
        /// default, and the two lists are separate instances.
        /// </summary>
        public List<int> NLPostFlopCustomPercents { get; set; } = new List<int>() { 10, 10, 10, 10 };
        public List<PreFlopOption> PLPreFlopOptions { get; set; }
        public List<PostFlopOption> PLPostFlopOptions { get; set; }
        public List<int> PLPostFlopCustomPercents { get; set; } = new List<int>() { 10, 10, 10, 10 };
    }

    /// <summary>
    /// One sitting at a table as reported by the server. The only logic is the derived Result and
    /// its formatted text; both are recomputed on every read and raise no change notification, so a
    /// bound view shows the values present when it reads them.
    /// </summary>
    public class TableSession
    {
        public int Id { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime EndedAt { get; set; }
        public int MemberId { get; set; }
        public long InAmount { get; set; }
        public long OutAmount { get; set; }
        public SessionType SessionType { get; set; }
        public int TableId { get; set; }
        public string TableName { get; set; }
        public int HandsPlayed { get; set; }
        public string ExtSessionId { get; set; }
        public int GameType { get; set; }
        public int LimitType { get; set; }
        public long Blind { get; set; }
        public Currency Currency { get; set; }
        /// <summary>
        /// The net outcome of the session: money taken out minus money brought in. For example,
        /// InAmount 1000 and OutAmount 1500 give 500, while OutAmount 400 gives -600.
        /// </summary>
        public long Result
        {
            get
            {
                return OutAmount - InAmount;
            }
        }
        /// <summary>
        /// Formats Result in the session's own Currency using FormatingMode.DisplayZero, so the
        /// text follows Currency as well as the two amounts.
        /// </summary>
        public string ResultStr
        {
            get
            {
                return Formatting.FormatNumberWithUnit(Result, Currency, FormatingMode.DisplayZero);
            }
        }

    }

    /// <summary>
    /// One hand in a session's history. The two string properties format the raw long amounts with
    /// this hand's Currency, just as TableSession does, and neither is stored.
    /// </summary>
    public class HandInfo
    {
        public int HandId { get; set; }
        public string Cards { get; set; }
        public DateTime StartedAt { get; set; }
        public long HandBalance { get; set; }
        public Currency Currency { get; set; }
        public string MainPotWinners { get; set; }
        public long MainPot { get; set; }
        public int SessionId { get; set; }
        /// <summary>
        /// Computed on each read from HandBalance and Currency. Changing either one does not notify
        /// a bound view.
        /// </summary>
        public string HandBalanceStr
        {
            get
            {
                return Formatting.FormatNumberWithUnit(HandBalance, Currency, FormatingMode.DisplayZero);
            }
        }
        public string MainPotStr
        {
            get
            {
                return Formatting.FormatNumberWithUnit(MainPot, Currency, FormatingMode.DisplayZero);
            }
        }

    }

    /// <summary>
    /// The list and the row count are filled separately, so TotalRows need not equal
    /// Sessions.Count. Sessions may be null when nothing was supplied.
    /// </summary>
    public class TableSessionsResponse
    {
        public List<TableSession> Sessions { get; set; }
        public int TotalRows { get; set; }
        public bool Success { get; set; }
    }

    /// <summary>
    /// Same shape as TableSessionsResponse but for hands. TotalRows is independent of Hands.Count.
    /// </summary>
    public class HandsResponse
    {
        public List<HandInfo> Hands { get; set; }
        public int TotalRows { get; set; }
        public bool Success { get; set; }
    }

    /// <summary>
    /// Has no access modifier, so it is internal to this assembly. Every field is display text
    /// except ItemBrush, which is a WPF Brush carried with the row for drawing.
    /// </summary>
    class TourStruct
    {
        public string Period { get; set; }
        public string GameVariant { get; set; }
        public string Blind { get; set; }
        public string Ante { get; set; }
        public string Duration { get; set; }
        public Brush ItemBrush { get; set; }
    }

    /// <summary>
    /// Currency is a plain int here, not the Currency enum used by TableSession and HandInfo. The
    /// formatting helpers that take that enum can't be given it directly.
    /// </summary>
    public class Transaction
    {
        public int Id { get; set; }
        public string TransactionType { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public long Amount { get; set; }
        public int Currency { get; set; }
        public long Balance { get; set; }
    }

    public class TransactionResponse
    {
        public List<Transaction> Transactions { get; set; }
        public bool Success { get; set; }

    }

    /// <summary>
    /// Each JsonProperty attribute names the JSON key that fills the property. All are camel-case
    /// except "Success", so renaming a property leaves its mapping unchanged but editing an
    /// attribute string changes which key is read.
    /// </summary>
    public class TrbInsights
    {
        [JsonProperty("totalHands")]
        public int TotalHands { get; set; }

        [JsonProperty("averageVpipPercent")]
        public int AverageVpipPercent { get; set; }

        [JsonProperty("totalTrb")]
        public decimal TotalTrb { get; set; }

        [JsonProperty("avgRakebackPercent")]
        public int AvgRakebackPercent { get; set; }

        [JsonProperty("currency")]
        public int Currency { get; set; }

        [JsonProperty("Success")]
        public bool Success { get; set; }
    }

    /// <summary>
    /// One band of a rakeback payout table. The two bounds are ints and the multiplier is a
    /// decimal; the RB properties scale each bound by the multiplier.
    /// </summary>
    public class PayoutSchedule
    {
        public int Min { get; set; }
        public int Max { get; set; }
        public decimal Multiplier { get; set; }

        /// <summary>
        /// Min is converted to decimal before multiplying, so the result cannot overflow int.
        /// Example: Min 100 with Multiplier 1.5 gives 150.0.
        /// </summary>
        public decimal MinRB
        {
            get
            {
                return Min * Multiplier;
            }
        }

        /// <summary>
        /// Computed the same way as MinRB. Example: Max 500 with Multiplier 1.5 gives 750.0.
        /// </summary>
        public decimal MaxRB
        {
            get
            {
                return Max * Multiplier;
            }
        }
    }

    /// <summary>
    /// Only HasUnpaidRakebackHistory raises PropertyChanged. Id, Name, MaxRakebackPercentage and
    /// PayoutSchedules are auto-properties, so changing them after binding does not refresh a view.
    /// </summary>
    public class TrbTheme : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int MaxRakebackPercentage { get; set; }
        public List<PayoutSchedule> PayoutSchedules { get; set; }
        private bool _hasUnpaidRakebackHistory;

        public bool HasUnpaidRakebackHistory
        {
            get => _hasUnpaidRakebackHistory;
            set
            {
                // The equality check means assigning the current value again raises no event. Only
                // a real change notifies listeners.
                if (_hasUnpaidRakebackHistory != value)
                {
                    _hasUnpaidRakebackHistory = value;
                    // The null-conditional call skips raising when nothing is subscribed. The name
                    // comes from nameof, so it follows a rename of the property.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasUnpaidRakebackHistory)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// ErrorDetail travels next to Success. Either may be set on its own, since this type does not
    /// tie them together.
    /// </summary>
    public class TrbThemesResponse
    {
        public List<TrbTheme> TrbThemes { get; set; }
        public bool Success { get; set; }
        public string ErrorDetail { get; set; }
    }

    /// <summary>
    /// One past rakeback payout period. Multiplier is a double here, while PayoutSchedule uses
    /// decimal for the same kind of value, so mixing them needs an explicit conversion.
    /// </summary>
    public class RakebackHistory
    {
        public int GiftId { get; set; }
        public DateTime DateTimeFrom { get; set; }
        public DateTime DateTimeTo { get; set; }
        public long RakebackAmount { get; set; }
        public int Currency { get; set; }
        public double Multiplier { get; set; }
        public bool IsPaid { get; set; }
        public bool IsFallback { get; set; }
    }

    /// <summary>
    /// RakebackHistory holds the per-period rows and stays null unless assigned. Currency is an
    /// int, as in Transaction.
    /// </summary>
    public class TrbSummaryResponse
    {
        public int ThemeId { get; set; }
        public int VpipPercentage{ get; set; }
        public double Multiplier { get; set; }
        public double TrbPercentage { get; set; }
        public long RakePaid { get; set; }
        public long ExpectedRakeback { get; set; }
        public int Currency { get; set; }

        public List<RakebackHistory> RakebackHistory { get; set; }
        public bool Success { get; set; }
        public string ErrorDetail { get; set; }
    }

    /// <summary>
    /// The DataMember Order values fix the order of the serialized members, so changing an Order
    /// changes the layout of the output. Members without DataMember would not be serialized.
    /// </summary>
    [DataContract]
    public class Casino
    {
        [DataMember(Order = 1)]
        public CasinoParams Parameters { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string LandingUrl { get; set; }
        [DataMember(Order = 4)]
        public string Logo { get; set; }
    }

    /// <summary>
    /// Every parameter, including BuyInAmount, is kept as a string, so no numeric parsing happens
    /// in this type.
    /// </summary>
    public class CasinoParams
    {
        public string Token { get; set; }
        public string Product { get; set; }
        public string BuyInAmount { get; set; }
        public string Username { get; set; }
    }

    /// <summary>
    /// IsLocked is an int, not a bool, so callers compare its value rather than test it as true or
    /// false.
    /// </summary>
    public class Emoticon
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public string SoundUrl { get; set; }
        public int Cost { get; set; }
        public int IsLocked { get; set; }
        public string AchievementDescription { get; set; }
    }

    public class JackPotInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Type { get; set; }
        public long PrizePool { get; set; }
    }

    public class JackPotWinner
    {
        public string Name { get; set; }
        public long Prize { get; set; }
    }

    /// <summary>
    /// Each setter stores the value and raises a change for its own property name even when the
    /// value is unchanged. Cost, Currency and DisplayCurrency also raise "Price", since Price is
    /// derived from them and a bound price label would go stale without it.
    /// </summary>
    public class EmotikensPackageClient : BaseViewModel
    {
        private int id;
        private string title;
        private int emotikensCount;
        private long cost;
        private Currency currency;
        private string displayCurrency;
        private string buyUrl;
        private string applePayId;
        
        public int Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged("Id"); }
        }
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged("Title"); }
        }
        /// <summary>
        /// The notification string must match this property's name, not the field's spelling.
        /// Renaming the property without updating the string stops bound views from refreshing.
        /// </summary>
        public int EmoticensCount
        {
            get { return emotikensCount; }
            set { emotikensCount = value; OnPropertyChanged("EmoticensCount"); }
        }
        public long Cost
        {
            get { return cost; }
            set { cost = value; OnPropertyChanged("Cost"); OnPropertyChanged("Price"); }
        }
        public Currency Currency
        {
            get { return currency; }
            set { currency = value; OnPropertyChanged("Currency"); OnPropertyChanged("Price"); }
        }
        public string DisplayCurrency
        {
            get { return displayCurrency; }
            set { displayCurrency = value; OnPropertyChanged("DisplayCurrency"); OnPropertyChanged("Price"); }
        }
        public string BuyUrl
        {
            get { return buyUrl; }
            set { buyUrl = value; OnPropertyChanged("BuyUrl"); }
        }
        public string ApplePayId
        {
            get { return applePayId; }
            set { applePayId = value; OnPropertyChanged("ApplePayId"); }
        }

        /// <summary>
        /// When Currency is Invalid, Price joins the raw Cost with DisplayCurrency; for example,
        /// Cost 500 gives "500 " followed by DisplayCurrency. Any other Currency first converts the
        /// raw Cost through RawNumberToDecimalForCurrency and then formats it. TableSession instead
        /// passes its raw long straight to the formatter.
        /// </summary>
        public string Price
        {
            get
            {
                return Currency == Currency.Invalid ?
                    $"{Cost} {DisplayCurrency}" :
                    Formatting.FormatNumberWithUnit(
                        Formatting.RawNumberToDecimalForCurrency(Cost, Currency),
                        Currency, FormatingMode.DisplayZero);
            }
        }
    }

    [DataContract]
    public class SkinsInfo
    {
        [DataMember(Order = 1)]
        public SkinSettings SkinSettings { get; set; }
    }

    /// <summary>
    /// Wraps the category list so it matches the shape of the returned data.
    /// </summary>
    public class CasinoCategoriesWithGames
    {
        public List<CasinoCategory> CategoriesWithGames { get; set; }
    }

    /// <summary>
    /// Games holds the raw list, and GamesView holds a WPF view for display. The OrderIn values are
    /// plain ints, and this type does no sorting.
    /// </summary>
    public class CasinoCategory
    {
        public string CategoryName { get; set; }
        public string CategoryUrlThumb { get; set; }
        public int CategoryId { get; set; }
        public string Integrator { get; set; }
        public bool ShowInLobby { get; set; }
        public bool ShowInMainMenu { get; set; }
        public int OrderInMainMenu { get; set; }
        public bool ShowInTopMenu { get; set; }
        public int OrderInTopMenu { get; set; }
        public bool IsHighlighted { get; set; }
        public List<CasinoGame> Games { get; set; }
        /// <summary>
        /// A WPF ListCollectionView. This class never builds it from Games, so it stays null until
        /// something assigns it.
        /// </summary>
        public ListCollectionView GamesView { get; set; }
    }

    public class CasinoGame
    {
        public string Name { get; set; }
        public string GameCode { get; set; }
        public string UrlThumb { get; set; }
    }

    public class CasinoGameLaunchUrl
    {
        public string Url { get; set; }
        public string LobbyUrl { get; set; }
        public string Token { get; set; }
        public string GameCode { get; set; }
    }

    /// <summary>
    /// Both members use explicit DataMember Order values. Deposit and withdraw gateways arrive
    /// together in one object.
    /// </summary>
    [DataContract]
    public class GatewaysInfo
    {
        [DataMember(Order = 1)]
        public DepositResponse DepositResponse { get; set; }
        [DataMember(Order = 2)]
        public WithdrawResponse WithdrawResponse { get; set; }
    }

    public class DepositResponse
    {
        public List<GatewayResponse> DepositGateways { get; set; }
    }

    public class WithdrawResponse
    {
        public List<GatewayResponse> WithdrawGateways { get; set; }
    }

    /// <summary>
    /// The text fields are lists of LangId and Value pairs, one entry per language, so a caller
    /// must pick the entry for the current language. Fields describes the inputs the form shows.
    /// </summary>
    public class GatewayResponse
    {
        public string Name { get; set; }
        public List<DisplayName> DisplayName { get; set; }
        public List<Description> Description { get; set; }
        public List<AmountFieldHint> AmountFieldHint { get; set; }
        public int CurrencyId { get; set; }
        public int TrustLevel { get; set; }
        public bool OnlyVerified { get; set; }
        public bool ShowAmountField { get; set; }
        public bool ShowSubmit { get; set; }
        public bool OpenInBrowser { get; set; }
        public string SubmitUrl { get; set; }
        public string Logo { get; set; }
        public List<Field> Fields { get; set; }
    }

    /// <summary>
    /// DisplayName, Description, AmountFieldHint and Hint have the same two members but are
    /// separate types. A value of one can't be assigned where another is expected.
    /// </summary>
    public class DisplayName
    {
        public string LangId { get; set; }
        public string Value { get; set; }
    }

    public class Description
    {
        public string LangId { get; set; }
        public string Value { get; set; }
    }

    public class AmountFieldHint
    {
        public string LangId { get; set; }
        public string Value { get; set; }
    }

    public class Hint
    {
        public string LangId { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Regex holds a pattern as text and is not compiled or applied here. Values is an optional
    /// list of choices and may be null.
    /// </summary>
    public class Field
    {
        public string FieldName { get; set; }
        public List<Hint> Hint { get; set; }
        public string TypeOfView { get; set; }
        public string Regex { get; set; }
        public bool ShouldCacheIt { get; set; }
        public bool Required { get; set; }
        public bool IsAmountField { get; set; }
        public List<string> Values { get; set; }
        public string InputType { get; set; }
    }

    public class Tags
    {
        public bool Required { get; set; }
        public bool ShouldCacheIt { get; set; }
        public bool IsAmountField { get; set; }
    }

    /// <summary>
    /// Point and Size are qualified as System.Drawing because System.Windows, which is also
    /// imported, declares its own Point and Size. The counters are plain ints with no limits
    /// enforced here.
    /// </summary>
    public class CheatReportModel
    {
        public DateTime Date { get; set; }
        public int IdMember { get; set; }
        public int NbClickCount { get; set; }
        public System.Drawing.Point ClickCoordinate { get; set; }
        public int SeatIndex { get; set; }
        public System.Drawing.Size WindowSize { get; set; }
        public System.Drawing.Point WindowPosition { get; set; }
        public int SliderUsedCount { get; set; }
        public int MinMaxClickCount { get; set; }
        public int MinusPlusClickCount { get; set; }
        public int ValueEnteredFromKeyboardCount { get; set; }
    }

    public class CallTimeConfiguration
    {
        public int CallTimePercent { get; set; }
        public int CallTimeDuration { get; set; }
        public bool IsCallTime { get; set; }
    }

    /// <summary>
    /// CallTimeDuration is repeated here next to the table-level CallTimeConfiguration. This type
    /// does not derive CallTimeExpired from ActivatedAt.
    /// </summary>
    public class PlayerCallTime
    {
        public int IdPlayer { get; set; }
        public int IdTable { get; set; }
        public bool CanLeaveTable { get; set; }
        public bool IsActivated { get; set; }
        public DateTime ActivatedAt { get; set; }
        public int CallTimeDuration { get; set; }
        public bool CallTimeExpired { get; set; }
    }

    /// <summary>
    /// Marked [Serializable]. Options is a single string rather than a list, so any splitting into
    /// choices happens outside this type.
    /// </summary>
    [Serializable]
    public class ProfileFormElement
    {
        public string Name { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsMandatory { get; set; }
        public string Regex { get; set; }
        public string Options { get; set; }
    }

    public class BountySpellConfiguration
    {
        [DataMember]
        public int IdBountySpellTemplate { get; set; }
        [DataMember]
        public int MinPlayersRequredToActivateSpell { get; set; }
        [DataMember]
        public bool EnableSpellWithRebuy { get; set; }
    }

    /// <summary>
    /// Each variant maps to one entry holding per-language descriptions. PlayerSpell picks the
    /// first one whose Language equals Dic.Lang.
    /// </summary>
    [DataContract]
    public class BountySpellDescriptionModel
    {
        [DataMember]
        public BountySpellVariant Variant { get; set; }

        [DataMember]
        public List<BountySpellDescription> Descriptions { get; set; }
    }

    [DataContract]
    public class BountySpellDescription
    {
        [DataMember]
        public string Language { get; set; }

        [DataMember]
        public string CustomName { get; set; }

        [DataMember]
        public string Description { get; set; }
    }

    public class BountySpellExecutedModel
    {
        public int IdTournament { get; set; }
        public BountySpellVariant Spell { get; set; }
        public BountySpellPlayerModel InitiatorPlayer { get; set; }
        public List<BountySpellPlayerModel> AffectedPlayers { get; set; }
        public long Chips { get; set; }
        public long Value { get; set; }
        public string Text { get; set; }
    }

    public class BountySpellPlayerModel
    {
        public int IdPlayer { get; set; }
        public bool Affected { get; set; }
        public bool InvolvedInSpellExecution { get; set; }
        public bool UsedImmunity { get; set; }
        public string Name { get; set; }
        public long Chips { get; set; }
        public string AvatarURL { get; set; }
        public PlayerSpells PlayerSpells { get; set; }
    }

    public class MultiDayTournamentsConfiguration
    {
        public MultiDayTournamentLevel TournamentLevel { get; set; }
        public NextDayTournamentConfiguration NextDayTournamentConfiguration { get; set; }
        public bool CarryChipsToNewLevel { get; set; }
        public bool SumChips { get; set; }
        public MultiDayTournamentEndsOn TournamentEndsOn { get; set; }
        public int BlindLevelOrPlayersLeft { get; set; }
        public bool StartingChipsSetting { get; set; }
        public bool EnableMysteryBounty { get; set; }
        public int MysteryBountyId { get; set; }
        public MysteryBountyType MysteryBountyType { get; set; }
        public bool RandomizeBounty { get; set; }
    }

    public class NextDayTournamentConfiguration
    {
        public MultiDayTournamentLevel NextDayTournamentLevel { get; set; }
        public int NextDayTournamentId { get; set; }
        public string NextDayTournamentName { get; set; }
        public bool NextDayCarryChipsToNewLevel { get; set; }
        public bool NextDaySumChips { get; set; }
        public bool NextDayStartingChipsSetting { get; set; }
        public DateTime NextDayStarting { get; set; }
    }

    /// <summary>
    /// Members marked EmitDefaultValue = false are left out of the output when they hold their
    /// default value, such as 0, false or null. They come back as that same default when read.
    /// Name, IdPlayer and IdTable are always written.
    /// </summary>
    [DataContract]
    public class PlayerInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int IdPlayer { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long NbChips { get; set; }

        [DataMember]
        public int IdTable { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int PositionEnded { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long EndingPrice { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long Bounty { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long ExtraBounty { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long BountyEarned { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool CelebrityPlayer { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int NbRebuy { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int NbAddOn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public PlayerSpells PlayerSpells { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public MysteryBountyToken MysteryBountyToken { get; set; }

    }

    /// <summary>
    /// Status starts as NotActivated unless it is set. The two display properties below gate on
    /// ShowSpell and SpellVariant in the same way.
    /// </summary>
    [Serializable]
    public class PlayerSpell
    {

        public BountySpellVariant SpellVariant { get; set; }
        public SpellStatus Status { get; set; } = SpellStatus.NotActivated;
        public bool ShowSpell { get; set; }

        public List<int> UseSpellAgainst { get; set; }

        /// <summary>
        /// Resolution order: when ShowSpell is true and the variant is neither HiddenSpell, NoSpell
        /// nor 0, it returns the custom name for Dic.Lang, or the enum name if none matches.
        /// HiddenSpell gives "Hidden spell" whatever ShowSpell is. Everything else, such as NoSpell
        /// or a spell with ShowSpell false, gives null.
        /// </summary>
        public string SpellVariantDisplayName
        {
            get
            {
                if (ShowSpell && 
                    SpellVariant != BountySpellVariant.HiddenSpell && 
                    SpellVariant != BountySpellVariant.NoSpell && 
                      SpellVariant != 0)
                {
                    // Looks up the settings entry for this variant and takes the first description
                    // whose Language equals Dic.Lang. Any further descriptions for the same
                    // language are ignored.
                    var spellDescr = SettingsLocal.Current.BountySpellDescriptionModel[SpellVariant].Descriptions.FirstOrDefault(x => x.Language == Dic.Lang);
                    if (spellDescr != null)
                    {
                        return spellDescr.CustomName;
                    }


                    // Reached when no description matches the current language. The enum member's
                    // name is shown as is.
                    return SpellVariant.ToString();
                }

                if (SpellVariant ==BountySpellVariant.HiddenSpell)
                {
                    return "Hidden spell";
                }
                return null;
            }
        }
        /// <summary>
        /// Uses the same gate as SpellVariantDisplayName. When no description matches the language,
        /// it returns an empty string rather than the enum name, and it gives null for NoSpell, for
        /// 0 and for hidden-by-ShowSpell spells.
        /// </summary>
        public string SpellVariantDescription
        {
            get
            {
                if (ShowSpell &&
                    SpellVariant != BountySpellVariant.HiddenSpell &&
                    SpellVariant != BountySpellVariant.NoSpell &&
                      SpellVariant != 0)
                {
                    var spellDesc = SettingsLocal.Current.BountySpellDescriptionModel[SpellVariant].Descriptions.FirstOrDefault(x => x.Language == Dic.Lang);
                    if (spellDesc != null)
                    {
                        return spellDesc.Description;
                    }

                    return string.Empty;
                }
                // A hidden spell gets this fixed text even when ShowSpell is true, because the
                // first branch excludes HiddenSpell.
                if (SpellVariant == BountySpellVariant.HiddenSpell)
                {
                    return "This spell is currently unknown";
                }
                return null;
            }
        }

    }
    /// <summary>
    /// Holds one bounty spell plus a list of earned spells; both are null until set. Marked
    /// [Serializable] like PlayerSpell.
    /// </summary>
    [Serializable]
    public class PlayerSpells
    {
        public PlayerSpell BountySpell { get; set; }
        public List<PlayerSpell> EarnedSpells { get; set; }
    }
    /// <summary>
    /// The DataMember Order values fix the serialized order. IdMember is a long here, while other
    /// models use int for member ids.
    /// </summary>
    [DataContract]
    public class RAFBonus
    {
        [DataMember(Order = 1)]
        public long IdMember { get; set; }
        [DataMember(Order = 2)]
        public string Username { get; set; }
        [DataMember(Order = 3)]
        public bool DepositStatus { get; set; }
        [DataMember(Order = 4)]
        public int Progress { get; set; }
        [DataMember(Order = 5)]
        public bool Unlocked { get; set; }
        [DataMember(Order = 6)]
        public long ExpectedAmount { get; set; }
        [DataMember(Order = 7)]
        public Currency Currency { get; set; }
        [DataMember(Order = 8)]
        public Gift ReferrerGift { get; set; }
    }

    /// <summary>
    /// Uses public fields instead of properties. DataMember on a field serializes it the same way
    /// it would a property.
    /// </summary>
    [DataContract]
    public class EnabledForCurrency
    {
        [DataMember]
        public Currency Currency;

        [DataMember]
        public bool Enabled;
    }

    [DataContract]
    public class SeventyTwoInfo
    {
        [DataMember]
        public int IdPlayer { get; set; }

        [DataMember]
        public long SeventyTwoAmount { get; set; }
    }

    /// <summary>
    /// BigBlindMultiplier is a decimal, and the three booleans are independent switches with no
    /// checks between them here.
    /// </summary>
    public class SeventyTwoSideGameSettings
    {
        public bool SeventyTwoSideGameEnabled { get; set; }
        
        public decimal BigBlindMultiplier { get; set; }
        
        public bool OffsuitOnly { get; set; }

        public bool ExcludeShowdownsWins { get; set; }

        public bool ExcludePreFlopWins { get; set; }
    }

    /// <summary>
    /// Holds one filter set per lobby section plus the currency they apply to. Each set is null
    /// until assigned.
    /// </summary>
    public class TableFilters
    {
        public RingFilters RingFilters { get; set; }

        public SpinNGoFilters SpinNGoFilters { get; set; }

        public SitNGoFilters SitNGoFilters { get; set; }

        public PlayNowFilters PlayNowFilters { get; set; }
        
        public TournamentFilters TournamentFilters { get; set; }

        public Currency Currency { get; set; }
    }

    /// <summary>
    /// The five filter classes have the same three lists and implement IGameFilters, so code
    /// written against the interface can handle any section.
    /// </summary>
    public class RingFilters : IGameFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }

        public List<GameVariant> OmahaFilter { get; set; }

        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class SpinNGoFilters : IGameFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }

        public List<GameVariant> OmahaFilter { get; set; }

        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class SitNGoFilters : IGameFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }

        public List<GameVariant> OmahaFilter { get; set; }

        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class PlayNowFilters : IGameFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }

        public List<GameVariant> OmahaFilter { get; set; }

        public List<GameVariant> OtherGameFilter { get; set; }
    }

    public class TournamentFilters : IGameFilters
    {
        public List<GameVariant> HoldemFilter { get; set; }

        public List<GameVariant> OmahaFilter { get; set; }

        public List<GameVariant> OtherGameFilter { get; set; }
    }

    /// <summary>
    /// Wraps a single string. It does not override Equals, so List.Contains and similar checks
    /// compare references, not Variant text.
    /// </summary>
    public class GameVariant
    {
        public string Variant { get; set; }
    }

}
