/*
 * Shared vocabulary for client and server: enumerations name message kinds, currencies, errors,
 * table, tournament and player states, and transaction categories, with two small interfaces and a
 * class of setting keys beside them. Nothing here runs; every member is a fixed number or string
 * that both sides must read the same way, so renumbering one changes the meaning of every integer
 * already stored or exchanged. Several enums are [Flags] and combine by bitwise OR, while the
 * others are plain sequences where 0 is the default of an unset field. Obsolete enums stay next to
 * their replacements, such as TournamentStatus beside TournamentStatus2, and the compiler warns
 * wherever they are still used.
 */
using System;
using System.Linq;

namespace CyneNorServer
{
    /// <summary>
    /// Flags to show what sort of balance account we stats are kept against.
    /// </summary>
    [Flags]
    public enum AccountType : int
    {
        /// <summary>
        /// Balance available to play with
        /// </summary>
        CashAvailable = 1,
        /// <summary>
        /// Balance currently being played with, on table
        /// </summary>
        CashOnTable = 2,
        /// <summary>
        /// Deposits and withdrawals goes via this balance
        /// </summary>
        CashOnHold = 4,
        /// <summary>
        /// Winning percentage from ongoing hands
        /// </summary>
        CashIncome = 8,
        /// <summary>
        /// Balance that is transfered to casino
        /// </summary>
        CashOnCasino = 16,
        /// <summary>
        /// Money that can be used to buyin for freeroll tournaments, special kind of cash
        /// </summary>
        Ticket = 32,

        /// <summary>
        /// Bits 64, 128 and 256 are unassigned, so PointsToUnlock stands apart from the cash and
        /// ticket bits 1 to 32. A mask such as CashAvailable | CashOnTable = 3 selects two balances
        /// at once, and (value &amp; PointsToUnlock) != 0 tests this one alone.
        /// </summary>
        PointsToUnlock = 512
    }

    /// <summary>
    /// When player wants to rebuy and have chips added automatically
    /// </summary>
    public enum AutoRebuyAddChipsTo : int
    {
        /// <summary>
        /// Always rebuy to table's minimum
        /// </summary>
        TableMinimum,
        /// <summary>
        /// Always rebuy to table's default
        /// </summary>
        TableDefault,
        /// <summary>
        /// Always rebuy to table's maximum
        /// </summary>
        TableMaximum
    }

    /// <summary>
    /// Player defines under which condition he wants to ask for rebuying (rebuy to get more chips)
    /// </summary>
    public enum AutoRebuyTrigger : int
    {
        /// <summary>
        /// No rebuys for this player
        /// </summary>
        Off,
        /// <summary>
        /// Only when player is out of chips
        /// </summary>
        OutOfChips,
        /// <summary>
        /// When player is out of chips or below the minimum allowed when be is not playing
        /// </summary>
        UnderTableMin,
        /// <summary>
        /// When player is out of chips or below the default while he is not playing
        /// </summary>
        UnderTableDefault,
        /// <summary>
        /// When player is out of chips or below the maximum allowed when he is not playing
        /// </summary>
        UnderTableMax
    }

    /// <summary>
    /// Identification of card's suit
    /// </summary>
    public enum CardSuit : int
    {
        /// <summary>
        /// Suits run 0 to 3 in this order, so a suit fits in two bits and Heart is also what an
        /// unset CardSuit reads.
        /// </summary>
        Heart = 0,
        Diamond = 1,
        Club = 2,
        Spade = 3
    }

    /// <summary>
    /// Message type that client are allowed to send
    /// </summary>
    public enum ClientMsgType : int
    {
        /// <summary>
        /// Zero is kept as Undefined, so a default message type is never read as a real request.
        /// Requests are grouped by topic: connection 1 to 5, table actions 10 to 28, lobby 100 to
        /// 107, watching a table 110 and 111, tournament views 120 to 129, account 200 to 215, and
        /// admin from 1000.
        /// </summary>
        Undefined = 0,
        Connect = 1,
        Disconnect = 2,
        Version = 3,
        Ping = 4,
        /// <summary>
        /// Not used yet
        /// </summary>
        MemberProfile = 5,

        // table request
        TakeSeat = 10,
        /// <summary>
        /// change between ready, sitout, sitout when is back, sitout at big blind
        /// </summary>
        ChangeStatus = 11,
        BuyChips = 12,
        /// <summary>
        /// Bid its used for fold, check, bet, call, raise, all-in, run it twice
        /// </summary>
        Bid = 13,
        /// <summary>
        /// reveal cards
        /// </summary>
        Muck = 14,
        PayBBOnNextHand = 15,
        SetRunItTwice = 16,
        /// <summary>
        /// Values 17 to 19 are not used, so table requests run 10 to 16 and then 20 to 28.
        /// </summary>
        Chat = 20,
        TableSetWaiting = 21,
        SitoutOnNextBb = 22,
        PlayStatisticsReset = 23,
        TipUpgrade = 24,
        TipChange = 25,
        SetMakeDeal = 26,
        ReturnCards = 27,
        AskRabbitHunting = 28,

        // lobby request
        GetTables = 100,
        GetTableSummary = 101,
        GetTournamentSummary = 102,
        GetTableDetail = 103,
        JoinTable = 104,
        LeaveTable = 105,
        PrivateTablePassword = 106,
        /// <summary>
        /// This is the request for which, according to PlayerStatus, the server picks the seat mode
        /// instead of the player.
        /// </summary>
        JoinPlayNow = 107,

        //at table but not sit in
        SetAutoReload = 110,
        SubscribeStatsPlayerOnline = 111,

        // MTT direct info
        MTTView = 120,
        MTTRegister = 121,
        /// <summary>
        /// Value 122 is skipped. The server's SetMTTAutoRebuyReponse and SetMTTAutoAddOnReponse are
        /// 1123 and 1124, these numbers plus 1000.
        /// </summary>
        SetMTTAutoRebuy = 123,
        SetMTTAutoAddOn = 124,
        SubscribeLiveLobby = 125,
        SubscribeLiveLobbySelected = 126,
        RequestBlindSchedule = 127,
        RequestMixedTablesDetails = 128,
        GetChatLobbyHistory = 129,

        //accountMsg
        AccountVerifyUsernameUnique = 200,
        AccountVerifyEmailUnique = 201,
        AccountVerifyPhoneUnique = 205,
        AccountVerifyGovernmentIdUnique = 214,

        /// <summary>
        /// Members are listed by topic, not by number: 205 and 214 sit with the uniqueness checks
        /// while 202 to 204 belong to the requests below. The compiler accepts two members with the
        /// same value, so scan the whole enum before picking a new number.
        /// </summary>
        AccountRequestSecurityCode=202,
        AccountChangePassword = 203,

        ImageUpload = 204,
        AvatarUpload = 206,
        AccountValidateReferralCode = 207,

        CheckPromoCode = 210,
        RequestPhoneCode = 211,
        SubmitPhoneCode = 212,
        AccountRequestEmailVerification = 213,

        AccountSetReferral = 215,

        /// <summary>
        /// Money requests use 300 to 399: play money 300, gifts 310, deposits 320 and 321,
        /// withdrawals 322 and 323, TDS transfers 330 and 331, history 332 and TransferMoney 399.
        /// </summary>
        RequestPlayMoney = 300,
        GiftUnlock = 310,
        DepositNetTeller = 320,
        DepositInitiate = 321,
        
        // withdrawal
        WithdrawalRequest = 322,
        WithdrawalCancel = 323,
        /// <summary>
        /// TDSTransferPreview and TDSTransfer have the same numbers, 330 and 331, as
        /// ServerMsgType.TDSTransferPreviewResponse and TDSTransferResponse, just as
        /// DepositInitiate 321 matches DepositInitiateResponse.
        /// </summary>
        TDSTransferPreview = 330,
        TDSTransfer = 331,

        RequestTransactionHistory = 332,
        TransferMoney = 399,
        HandReplay = 400,
        HandReplay2 = 401,
        HandHistory = 402,
        HandStrength = 403,
        FindPlayer = 404,

        /// <summary>
        /// Error.TableVariantIsNotMixedTable is also 500, but the two are separate types, so an
        /// equal number does not mean related entries.
        /// </summary>
        LogError = 500,
        CheatReport = 501,

        SetAutoMuck = 601,
        SetJumpToTable = 602,
        SetPlayerNotes = 603,
        /// <summary>
        /// These four members have no explicit value and take the numbers after 603:
        /// AddExchangeRate 604, RemoveExchangeRate 605, RequestSelfExclusion 606 and SetStraddle
        /// 607. Inserting a member above them shifts all four, and SetPlayerColor's explicit 608
        /// would then collide with SetStraddle.
        /// </summary>
        AddExchangeRate,
        RemoveExchangeRate,
        RequestSelfExclusion,
        SetStraddle,

        SetPlayerColor = 608,
        GetAuthToken = 900,
        InvalidateAuthToken = 901,

        Admin = 1000,
        AdminSetTableState = 1001,
    }

    /// <summary>
    /// Currency to use or to display.
    /// </summary>
    public enum Currency : int
    {
        /// <summary>
        /// Only used for maintenance purposes.
        /// </summary>
        Invalid = -2,
        /// <summary>
        /// Only used for maintenance purposes.
        /// </summary>
        All = -1,
        /// <summary>
        /// Play-money virtual currency.
        /// </summary>
        PlayMoney,
        /// <summary>Real currency.</summary>
        USD, 
        /// <summary>Real currency.</summary>
        Euro, 
        /// <summary>Real currency.</summary>
        IndianRupee = 4,
        /// <summary>House non-withdrawal balance.</summary>
        TDS,
        /// <summary>Cash-game chips, no decimal.</summary>
        ChipNoDecimal, 
        /// <summary>Cash-game chips, with decimal.</summary>
        Chip,
        /// <summary>Tournament chips (virtual).</summary>
        Tournament,
        /// <summary>Real currency.</summary>
        IRR,
        /// <summary>Real currency.</summary>
        AUD,
        /// <summary>Real currency.</summary>
        MNT,
        /// <summary>Real currency.</summary>
        UAH,
        /// <summary>Real currency.</summary>
        BRL,
        /// <summary>Real currency.</summary>
        TRY,
        /// <summary>Real currency.</summary>
        TND,
        /// <summary>Real currency.</summary>
        Bitcoin,
        /// <summary>Real currency.</summary>
        BitcoinCash,
        /// <summary>Real currency.</summary>
        Ethereum,
        /// <summary>Real currency.</summary>
        Toman,
        /// <summary>Real currency.</summary>
        BDT,
        /// <summary>Real currency.</summary>
        ILS,
        /// <summary>Not a currency anymore. Internal X-Gems game.</summary>
        XGCS = 40,
        /// <summary>Not a currency anymore. Internal Z4L game.</summary>
        Z4L = 41,
        /// <summary>Not a currency anymore. Internal TCJ game.</summary>
        TCJ = 42,
        /// <summary>Real currency.</summary>
        USDT = 43,
        /// <summary>Real currency.</summary>
        ZAR = 44,
        /// <summary>Real currency.</summary>
        BGN = 45,
        /// <summary>Real currency.</summary>
        VEF = 46,
        /// <summary>Real currency.</summary>
        ARS = 47,
        /// <summary>Real currency.</summary>
        LBP = 48,
        /// <summary>
        /// Points = 256 lies outside the run of currencies. Members without a number count up from
        /// the previous one: PlayMoney is 0 after All = -1, USD 1, Euro 2, then 3 is skipped
        /// because IndianRupee is pinned at 4. So TDS is 5, ChipNoDecimal 6, Chip 7, Tournament 8
        /// and so on up to ILS 21, after which XGCS restarts the explicit values at 40 and they run
        /// to LBP 48.
        /// </summary>
        Points = 256
    }

    /// <summary>
    /// Custom message is similar to a chat but sent from the server.
    /// The client will know how to handle those messages.
    /// </summary>
    public enum CustomMessageType : int
    {
        /// <summary>
        /// Generic is 0, so an unset CustomMessageType reads as Generic.
        /// </summary>
        Generic = 0,
        ServerMsg = 1,
        /// <summary>
        /// Value 2 is skipped here, and 6 and 7 are skipped between TableSummary and
        /// SitNGoSummaries. Apart from those gaps the numbers run without holes up to 37.
        /// </summary>
        MemberProfile = 3,
        /// <summary>
        /// message for client lobby 
        /// </summary>
        TableSummaries = 4,
        TableSummary = 5,
        SitNGoSummaries = 8,
        TournamentsSummaries = 9,

        TournamentSummary = 10,
        Gifts = 11,
        Settings = 12,
        TransactionsHistory = 13,
        TournamentInformation = 14,
        HandReplayData = 15,
        HandHistory = 16,
        LiveLobbyRing = 17,
        LiveLobbyRingSelected = 18,
        LiveLobbyTournament = 19,
        BlindInformation = 20,
        Tickets = 21,
        PlayerLevelStatus = 22,
        HandStrengthResponse = 23,
        AvatarUploadResponse = 24,
        FindPlayerResult = 25,
        MemberPreference = 26,
        Warning = 27,
        CurrenciesInfo = 28,
        GiftUnlocked = 29,
        ExchangeRate = 30,
        TournamentSummaryUpdated = 31,
        PlayerTrustLevel = 32,
        DepositCompleted = 33,
        WithdrawalCompleted = 34,
        SpinNGoSummaries = 35,
        MixTablesDetails = 36,
        MixTableVariantUpdate = 37

    }

    /// <summary>
    /// Codes are listed by topic, not in numeric order: LoginSelfExclusion 29 and LoginNotAnAdmin
    /// 26 sit in the login block, the registration codes 160 to 162 sit among the 60s, and
    /// DepositRequestAmountTooBig 303 comes before 301 and 302. Only the numbers matter to code
    /// that compares or stores them. A duplicate value compiles without complaint, so check every
    /// existing number before adding a code. NoError is 0, the default of an unset Error.
    /// </summary>
    public enum Error : int
    {
        NoError = 0,

        // create account
        CreateAccountEmailTaken = 1,
        CreateAccountUsernameTaken = 2,
        CreateAccountRecaptchaMissing = 3,
        CreateAccountRecaptchaMismatch = 4,
        CreateAccountReferralRequired = 5,
        CreateAccountReferralInvalid = 6,

        //login
        LoginConnectionDetectedInAnotherDevice=7,
        LoginConnectionFromAnotherDevice = 8,
        LoginBlacklist = 9,
        LoginUserNotFound = 10,
        LoginWrongPassword = 11,
        LoginEmailNotConfirmed = 12,
        LoginAccountLocked = 13,
        LoginRestrictedAccount = 14,
        LoginSelfExclusion = 29,
        LoginNotAnAdmin = 26,

        UpgradeRequired = 15,
        /// <summary>Application expect a different skin ID than the one provided from server.</summary>
        SkinMismatch = 16,
        ChangePasswordWrongOldPassword = 17,
        BlockedCountry = 18,
        /// <summary>Account created but blocked (admin panel or bad email domain)</summary>
        BlockedAccountCreated = 19,

        BuyChipsUnderMinimumBuyIn = 20,
        BuyChipsOverMaximumBuyIn = 21,
        BuyChipsInsuficientFunds=22,
        BuyChipsTournamentStarted = 23,
        BuyChipsWhilePlaying = 24,
        HitAndRun = 25,

        TakeSeatNotAvailable = 30,
        TakeSeatAlreadyTaken = 31,
        TakeSeatInvalidPosition = 32,
        JoinTableRejectedAlreadySit = 33,

        NotConnected = 40,
        TipRejected = 41,
        ChatRejected = 50,

        TableIsStopped = 59,
        TableDoesntExist = 60,
        TournamentDoNotExist = 61,
        TournamentRegistrationClose = 62,
        TournamentRegistrationFull = 63,
        TournamentRegistrationNotEnoughFund = 64,
        TournamentRegistrationRequireTicket = 161,
        TournamentRegistrationPrivate = 65,
        TournamentRegistrationRequestDeposit = 66,
        TournamentRegistrationRequireRakeback = 160,

        TournamentRegistrationNotStartedYet=67,
        TournamentRegistrationCannotUnregister = 162,
        SameComputer=68,
        CollusionRestriction = 69,

        PasswordMismatch = 70,

        RebuyRejectedTooManyChips = 71,
        RebuyRejectedMaxLimitAllowed = 72,
        RebuyRejectedTimeLimit = 73,
        RebuyRejectedCannotWhilePlaying = 74,
        AddOnRejectedAlreadyTookThisBreak = 75,

        TransferP2PDisabled =80,
        TransferP2PLimitExceeding=81,

        GiftError = 100,

        TdsWithdrawalRejectedBecauseMoneyInPlay = 110,

        EmailError = 200,
        NotFound = 201,

        UsernameRejected = 202,
        UsernameTooShort = 203,
        UsernameTooLong = 204,

        PasswordTooShort = 205,

        AccountNotVerfied = 206,

        PhoneNumberRequired = 207,
        PhoneNumberAlreadyInUse = 208,

        DepositRequestAmountTooSmall = 300,
        DepositRequestAmountTooBig = 303,

        WithdrawalInProgress = 301,
        DepositRequestRestricted = 302,
        WithdrawRequestAmountTooSmall = 310,
        WithdrawRequestAmountTooBig = 311,

        /// <summary>
        /// Hand-number errors 400 to 403 fall in the same range as ClientMsgType's hand replay and
        /// history requests, but the two enums are unrelated types.
        /// </summary>
        HandNumberNotDefined=400,
        HandNumberNotFound=401,
        HandNumberNotEnded=402,
        HandNumberAccessDenied=403,

        TableVariantIsNotMixedTable=500,

        /// <summary>
        /// From user to wallet transfer request is rejected due to not enough balance
        /// </summary>
        InsuficientFunds=1001,

        /// <summary>
        /// Server rejected one parameter
        /// </summary>
        InvalidParameters = 1002,

        BitcoinError = 8000,

        /// <summary>
        /// Unknown takes 9999, the largest value and far from every topic block.
        /// </summary>
        Unknown = 9999
    }

    /// <summary>
    /// How currency should be displayed.
    /// </summary>
    [Flags]
    public enum FormatingMode : int
    {
        /// <summary>
        /// For currencies with decimal, show full decimals "0.4400000000000002" or "0.02", for currencies without decimal, shows no decimal "4" or "2"
        /// </summary>
        None = 0,
        /// <summary>
        /// For currencies with decimal, remove any unnecessary zero, so 0.44 or 0.02. Will be 0.4 if DoNotDisplayFraction is in use
        /// </summary>
        SkipDecimalIfZero = 1,
        /// <summary>
        /// Will always diplay 0 if the value is zero, also 0.4 or 0.02 when combined with SkipDecimalIfZero
        /// </summary>
        DisplayZero = 4,
        /// <summary>
        /// Will add trailing 0 to make the display more aligned, so instead or 0.4 it will be 0.40, and instead of 2.3879596 it will be 2.39
        /// </summary>
        Pad = 8,
        /// <summary>
        /// Do not show decimals.
        /// </summary>
        DoNotDisplayFraction = 16
    }


    /// <summary>
    /// Current game status, for all-in without needing to display result it will be the first one e.g. PreFlop.
    /// </summary>
    public enum GameStatus : int
    {
        /// <summary>
        /// Values 1 to 8 cover waiting, the board streets, showdown and seventh street. Value 10 is
        /// not used. The triple-draw rounds take 9 and 11 to 16, switching between a betting round
        /// and a card replacement: Betting1 9, Replace1 11, Betting2 12 and so on to Betting4 16.
        /// Code that steps to the next status by adding 1 lands on 10 after
        /// TripleDrawBettingRound1.
        /// </summary>
        Undefined = 0,
        WaitingPlayers = 1,
        PreFlop = 2,
        Flop = 3,
        Turn = 4,
        River = 5,
        Showdown = 6,
        NoUsed = 7,
        SeventhStreet = 8,

        TripleDrawBettingRound1 = 9,
        ReplaceCards1 = 11,
        TripleDrawBettingRound2 = 12,
        ReplaceCards2 = 13,
        TripleDrawBettingRound3 = 14,
        ReplaceCards3 = 15,
        TripleDrawBettingRound4 = 16
    }

    /// <summary>
    /// Represents payment providers, can be a website that store virtual money or software or payment gateway like paypal and bank
    /// </summary>
    [Obsolete]
    public enum GatewayName : int
    {
        /// <summary>
        /// The enum carries [Obsolete] without a message, so every use compiles with a warning. Its
        /// values 0 to 24 are explicit and consecutive.
        /// </summary>
        Undefined = 0,
        PayUMoney = 1,
        /// <summary>
        /// Manual bank transfer, user need to indicate when transfer is done
        /// </summary>
        Bank = 2,
        Webmoney = 3,
        /// <summary>
        /// Through coinpayment, they will force to create an account but direct integration only need a key from both side, this is more natural than BitcoinThroughCoinpayment
        /// </summary>
        Bitcoin = 4,
        Mehrpal = 5,
        GoCashFree = 6,
        SpectroCoin = 7,
        Skrill = 8,
        Payostar = 9,
        /// <summary>
        /// Manual deposit and withdrawal, no need to connect an online payment
        /// </summary>
        Manual = 10,
        /// <summary>
        /// Direct integration with Coinbase, create an account or who already have one need to indicate their API key and when Coinbase create a new wallet your site need to be notify about it.
        /// </summary>
        Coinbase = 11,
        Ethereum = 12,
        CPC = 13,
        AstroPay = 14,
        GooglePay = 15,
        AppleyPay = 16,
        CoinGate = 17,
        Discord = 18,
        /// <summary>
        /// GatewayName.XGCS is 19 while Currency.XGCS is 40, so a cast between the two enums does
        /// not turn one into the other.
        /// </summary>
        XGCS = 19,
        RazorPay = 20,
        PerfectMoney = 21,
        PerfectMoneyVoucher = 22,
        Zipett = 23,
        IranianDirectPay = 24,
    }

    /// <summary>
    /// Gift provider has different way to ech if a player can get gift or not based on the provider
    /// </summary>
    public enum GiftProviderType
    {
        /// <summary>
        /// These members have no explicit value, so ChainOfReferer is 0, which is also the default,
        /// and Skin is 1. Reordering the two swaps their numbers.
        /// </summary>
        ChainOfReferer,
        Skin
    }

    /// <summary>
    /// Gift types are fixed and not configurable by skin maintainer.
    /// </summary>
    public enum GiftType : int
    {
        /// <summary>
        /// Gift kinds 1 to 5 do not line up with the TransactionLineType gift lines by a fixed
        /// offset. SignupBonus 1 and DepositBonus 2 match 60 and 61, but RakeBack 3 matches
        /// GiftRakeBackBonus 63 and ReferAFriendRegister 4 matches GiftReferAFriendRegister 62, so
        /// a conversion needs an explicit mapping.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// When the account is created the user is given some virutual money as welcome bonus.
        /// </summary>
        SignupBonus = 1,
        /// <summary>
        /// If a member received a deposit in the skin a certain percentage of the deposit might be given back
        /// </summary>
        DepositBonus = 2,
        /// <summary>
        /// Rakeback is given from time to time based on what the user played
        /// </summary>
        RakeBack = 3,
        /// <summary>
        /// Gift given when registration through refer-a-friend program
        /// </summary>
        ReferAFriendRegister = 4,
        /// <summary>
        /// Gift given when someone is using your refer-a-friend link to register
        /// </summary>
        ReferAFriendReferrer = 5,

    }

    /// <summary>
    /// Type of hand played determine the combination of cards used to get there.
    /// </summary>
    public enum HandType : int
    {
        /// <summary>
        /// Hidden is 0, for a hand whose category is not shown. Values 1 to 9 rise with the
        /// standard poker ranking from High to StraightFlush, so comparing two values orders the
        /// categories. The Badugi kinds start at 100 and rise with the number of cards, 1 to 4.
        /// That is also their order of strength in Badugi, and they form a scale of their own.
        /// </summary>
        Hidden = 0,
        High = 1,
        Pair = 2,
        TwoPair = 3,
        /// <summary>
        /// Three 'o Kind
        /// </summary>
        Tripple = 4,
        Straight = 5,
        Flush = 6,
        FullHouse = 7,
        FourOfaKind = 8,
        StraightFlush = 9,

        /// <summary>
        /// use with Badugi game
        /// </summary>
        OneCardBadugi = 100,
        /// <summary>
        /// use with Badugi game
        /// </summary>
        TwoCardsBadugi = 101,
        /// <summary>
        /// use with Badugi game
        /// </summary>
        ThreeCardsBadugi = 102,
        /// <summary>
        /// use with Badugi game
        /// </summary>
        FourCardsBadugi = 103
    }

    /// <summary>
    /// Implementers pair an optional display currency for chips with two chip exchange rates, one
    /// to the euro and one to USD. The nullable type lets ChipCurrencyDisplayAs hold no currency,
    /// and the rates are plain decimals with no range enforced here.
    /// </summary>
    public interface IChipCurrencyConversion
    {
        /// <summary>
        /// In which currency to convert chips to, do not change anything
        /// </summary>
        Currency? ChipCurrencyDisplayAs { get; set; }
        /// <summary>
        /// it is only show in admin GUI to convert chip to euro
        /// </summary>
        decimal ChipExchangeRateEur { get; set; }
        /// <summary>
        /// it is only show in admin GUI to convert chip to USD
        /// </summary>
        decimal ChipExchangeRateUsd { get; set; }
    }

    /// <summary>
    /// Code holding any custom message can read its CustomMessageType through this interface
    /// without knowing the concrete class. The interface declares only a getter, so it gives no way
    /// to change the kind.
    /// </summary>
    public interface ICustomMessage
    {
        CustomMessageType Type { get; }
    }

    /// <summary>
    /// Specifies the limit types of a game.
    /// </summary>
    public enum LimitType : int
    {
        /// <summary>Not defined.</summary>
        Undefined = 0,
        /// <summary>No limit.</summary>
        NoLimit = 1,
        /// <summary>Pot limit.</summary>
        PotLimit = 2,
        /// <summary>Fixed limit.</summary>
        FixedLimit = 4
    }

    /// <summary>
    /// Represent the email and other identity status of a player
    /// </summary>
    public enum MemberStatus : int
    {
        /// <summary>
        /// Unverified is 0, so a new or unset status starts out unverified. The three states run 0
        /// to 2.
        /// </summary>
        Unverified = 0,
        Pending = 1,
        Verified = 2,
    }

    /// <summary>
    /// Define how many seats maximum a table can have, this is used by the lobby to select which table to display
    /// </summary>
    [Obsolete("Use the new ClientMsg.TableFilters to filter tables")]
    [Flags]
    public enum NumberOfSeats
    {
        /// <summary>
        /// Each SeatsN is 1 shifted left by N - 2, so Seats6 is 1 &lt;&lt; 4 = 16 and Seats10 is
        /// 256. Sizes combine with |, for example Seats2 | Seats6 = 17. SeatsAll is 0 and has no
        /// bit, so (value &amp; SeatsAll) is always 0: test for it with == instead.
        /// </summary>
        Seats2 = 1,
        Seats3 = 2,
        Seats4 = 4,
        Seats5 = 8,
        Seats6 = 16,
        Seats7 = 32,
        Seats8 = 64,
        Seats9 = 128,
        Seats10 = 256,
        // fake entry
        SeatsAll = 0
    }

    /// <summary>
    /// Unverified is 0 and the default. Rejected, Locked, Verified and Duplicated follow as 1 to 4,
    /// so Verified is not the largest value and statuses cannot be ranked by number.
    /// </summary>
    public enum PhoneStatus : int
    {
        Unverified = 0,
        Rejected = 1,
        Locked = 2,
        Verified = 3,
        Duplicated = 4,
    }

    /// <summary>
    /// From what platform the client is connecting to the server, this must not be changed in future version to ensure backward compatibility
    /// </summary>
    public enum Platform : int
    {
        /// <summary>
        /// Unknown = 0 is what an unset Platform reads. Values 1 to 8 are explicit, so reordering
        /// the lines does not change them.
        /// </summary>
        Unknown = 0,
        Windows = 1,
        Html = 2,
        Android = 3,
        /// <summary>
        /// IPhone and pad
        /// </summary>
        iOs = 4,
        Api = 5,
        Admin = 6,
        Mac = 7,
        /// <summary>
        /// Simulation bot
        /// </summary>
        Bot = 8
    }

    /// <summary>
    /// Position of cards to specify which cards use
    /// </summary>
    public enum PlayerCards
    {
        First = 1,
        Second = 2,
        Third = 4,
        Fourth = 8,
        Fifth = 16
    }

    /// <summary>
    /// When player arrive in the table to play he must select his mode.
    /// When JoinPlayNow request is used, the selection is made by the server.
    /// </summary>
    public enum PlayerStatus : int
    {
        /// <summary>
        /// Not defined place holder.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Numbers are not in declaration order: SitoutNextBB is 8 but is declared before
        /// LeftNextHand 5, Cashier 6 and LeaveSeat 7. Each value from 0 to 8 is used once, so check
        /// the whole list before adding a status.
        /// </summary>
        Ready = 1,
        Sitout = 2,
        /// <summary>
        /// playe has been sitting out for too many hand ara has not deposited money
        /// </summary>
        Disconnected = 3,
        /// <summary>
        /// leave the seat at the end of the hand
        /// </summary>
        SitoutNextHand = 4,
        /// <summary>
        /// Sitout if selected between bid by one of the player and when he need to bid for small blind
        /// </summary>
        SitoutNextBB = 8,
        /// <summary>
        /// Leave the table at the end of the hand
        /// </summary>
        LeftNextHand = 5,
        /// <summary>
        /// Make dealer deposit all the money he has and leave the table when the hand is completed
        /// </summary>
        Cashier = 6,
        LeaveSeat = 7,
    }

    /// <summary>
    /// The message in the attribute appears in the compiler warning at each use. One int holds
    /// several filters: limit bits 1, 2 and 4, which have the same numbers as LimitType's NoLimit,
    /// PotLimit and FixedLimit; VariantHoldemRock at 8; stake bits 16 to 128; visibility bits 256
    /// to 2048; table-type and speed bits from 4096 to 262144; and variant bits from 524288 upward.
    /// </summary>
    [Obsolete("Use the new ClientMsg.TableFilters to filter tables")]
    [Flags]
    public enum RefreshTableOption
    {
        /// <summary>
        /// No Limit
        /// </summary>
        LimitNo = 1,
        /// <summary>
        /// Pot Limit
        /// </summary>
        LimitPot = 2,
        /// <summary>
        /// Fixed bet
        /// </summary>
        LimitFixed = 4,
        /// <summary>
        /// No limit or Pot Limit or Fixed bet
        /// </summary>
        LimitAny = 7,
        /// <summary>
        /// lowest table on the skin
        /// </summary>
        StakeMicro = 16,
        StakeLow = 32,
        StakeMed = 64,
        StakeHigh = 128,
        /// <summary>
        /// The four stake bits do not overlap, so adding them equals OR-ing them: 16 + 32 + 64 +
        /// 128 = 240. In the same way LimitAny is 1 | 2 | 4 = 7 and SpeedAny is 65536 | 131072 =
        /// 196608.
        /// </summary>
        StakeAny = 16 + 32 + 64 + 128,
        HideFull = 256,
        HideEmpty = 512,
        ShowPrivate = 1024,
        ShowOnlyWithTip = 2048,
        TypeRing = 4096,
        /// <summary>
        /// 1 person per table game
        /// </summary>
        TypeSitnGo = 8192,
        TypeTournament = 16384,
        /// <summary>
        /// table that fill up before starting
        /// </summary>
        TypePlayNow = 32768,
        /// <summary>
        /// TypeSpinNGo takes 262144, the bit above SpeedNormal 65536 and SpeedFast 131072, not the
        /// bit right after TypePlayNow.
        /// </summary>
        TypeSpinNGo = 262144,
        SpeedNormal = 65536,
        SpeedFast = 131072,
        SpeedAny = SpeedNormal | SpeedFast,
        /// <summary>
        /// Texas Hold'em
        /// </summary>
        VariantHoldem = 1048576,
        /// <summary>
        /// Pot Limit Omaha
        /// </summary>
        VariantOmaha = 2097152,
        /// <summary>
        /// Seven card stud
        /// </summary>
        Variant7Stud = 4194304,
        /// <summary>
        /// Omaha 5 card
        /// </summary>
        VariantOmaha5 = 8388608,
        VariantMixTable = 16777216,
        VariantOmahaHiLow = 33554432,
        VariantOmaha5HiLow = 67108864,
        VariantTriOmaha = 134217728,
        VariantOmaha6 = 536870912,
        VariantOmaha6HiLow = 1073741824,
        /// <summary>
        /// VariantHoldemRock uses 8, the free bit between LimitFixed 4 and StakeMicro 16, far below
        /// the other variant bits.
        /// </summary>
        VariantHoldemRock = 8,
        VariantTripleDraw =  524288,
        VariantBadeucey = 528384,

        VariantAny = 1878528008,
        /// <summary>
        /// FreerollOnly is 2^28, between VariantTriOmaha 2^27 and VariantOmaha6 2^29.
        /// </summary>
        FreerollOnly = 268435456,
    }

    /// <summary>
    /// These are the kinds of message the server sends. Blocks follow topics, not strict ranges:
    /// TournamentGameStart 200 sits next to GameStart 1, and the responses 321, 330, 331 and 400
    /// have the same numbers as the ClientMsgType requests DepositInitiate, TDSTransferPreview,
    /// TDSTransfer and HandReplay.
    /// </summary>
    public enum ServerMsgType : int
    {
        /// <summary>
        /// Info is 0, what an unset type reads. GameStart 0x1 and GameEnd 0x2 are the ordinary
        /// values 1 and 2 written in hex; the enum is not [Flags].
        /// </summary>
        Info = 0,
        GameStart = 0x1,
        TournamentGameStart = 200,

        GameEnd = 0x2,
        HandStart = 3,
        GameStatusChanged = 4,
        HandStartWithPlayers = 5,
        HandStartPlayerBalances = 6,
        TimeBankStatus = 8,
        TimeBankUsing = 9,

        // Bids
        Fold = 10,
        BidAnte = 11,
        BidSmallBlind = 12,
        BidBigBlind = 13,
        BidCheck = 14,
        BidBet = 15,
        BidCall = 16,
        BidRaise = 17,
        BidAllIn = 18,
        BidRock = 19,
        BidStraddle = 45,
        
        // info
        Dealer = 20,
        /// <summary>
        /// Rock 35, ReturnRock 36 and PotDonation 37 are listed between Dealer 20 and
        /// PlayerTurnChange 21, so list order says nothing about numbers here.
        /// </summary>
        Rock = 35,
        ReturnRock = 36,
        PotDonation = 37,
        PlayerTurnChange = 21,
        // bounty info
        BountyRingCollect = 68,
        BountyRingAward = 69,

        // triple draw
        PlayerTurnCardsReturnChange = 38,
        /// <summary>
        /// The triple-draw kinds are spread across the enum: 38, 41 and CardsReplaced 73.
        /// </summary>
        ReplaceCardsPeriodOver = 41,
        CardsReplaced = 73,

        SendCardHidden = 22,
        SendAllCardsToPlayer = 23,
        RevealCard = 24,
        MuckCard = 34,
        CardDiscard = 25,
        ReturnBackMoney = 26,
        MoveToPot = 27,
        RunningTwice = 28,
        CommunityCards = 29,
        PotResult = 30,
        WinnerByFold = 31,
        WinnerByStrongestHand = 32,
        WinnerSplit = 33,
        SkipNextHand = 39,

        //not display message, it is to go backward compatible with the older version of client so it can show a custom popup
        AskShowCard = 40,

        OfferRabbitHunting = 71,
        StartedRabbitHunting = 72,

        // player leave or set a special status
        PlayerBuyChips = 42,
        PlayerLeave = 43,
        PlayerStatus = 44,
        PlayerTakeSeat = 46,
        PlayerSetRunItTwice = 47,
        PrivateTablePasswordResponse = 48,
        PlayerPrivateData = 49,

        //special message for tournament to know state of a blind level or final of the tournament
        TournamentCanceled = 50,
        TournamentEndResult = 51,
        BlindLevel = 52,
        GamePause = 53,
        VariantChanged = 54,
        LimitChanged = 55,
        /// <summary>
        /// BlindChanged and MixTableHandIndex take 66 and 67 because 56 to 65 are used by the
        /// tournament kinds declared further down.
        /// </summary>
        BlindChanged = 66,
        MixTableHandIndex = 67,

        HandType = 70,
        PotSplitted = 80,
        EndOfHand = 81,
        PlayerPlayStatistic = 100,

        ExchangeRate = 101,


        MTTTableAssigned = 56,
        /// <summary>
        /// Announce that a player will have to sit down in the final table.
        /// </summary>
        FinalTableWaiting = 57,
        /// <summary>
        /// each player receive the final table to join
        /// </summary>
        FinalTable = 58,
        AskPlayerRebuy = 59,
        PlayerDoNotRebuy = 60,
        AskPlayerAddOn = 61,
        DealerTipStatus = 62,
        AskMakeDeal = 63,
        AskPlayerReEntry = 64,
        /// <summary>
        /// SpinNGoMultiplier has no explicit value, so it is 65, one more than AskPlayerReEntry.
        /// Moving it or inserting a member above it changes that number.
        /// </summary>
        SpinNGoMultiplier,

        DepositInitiateResponse = 321,
        TDSTransferPreviewResponse = 330,
        TDSTransferResponse = 331,

        // hand history
        HandReplay = 400,
        LastHandPlayed = 401,

        // Server msg type, range 1000 - 1999
        AuthToken = 900,
        PRIORITY_MESSAGE = 1000,
        Chat = 1001,

        // player's statistics
        StatsPlayerOnline = 1002,
        PlayerBalance = 1003,

        Reinstall = 1004,

        // tournament watiting
        PlayerWaiting = 1047,

        /// <summary>
        /// These two kinds still compile, with a warning that carries the given text. Their numbers
        /// 1070 and 1071 stay taken for as long as they are declared.
        /// </summary>
        [Obsolete("Use live lobby notification to know the status of the tournament")]
        MTTStarting = 1070,
        [Obsolete("Use live lobby notification to know the status of the tournament")]
        MTTBlindChanged = 1071,

        ConnectResponse = 2001,
        AppReadyToUse = 2002,

        // _New Account: 1100 - 1199
        AccountCreateResponse = 1100,
        AccountUsernameUniqueResponse = 1101,
        AccountEmailUniqueResponse = 1102,

        AccountPhoneUniqueResponse = 1108,
        AccountGovernmentIdUniqueResponse = 1010,
        AccountValidateReferralCodeResponse = 1109,

        AccountSecurityCodeVerified = 1103,
        AccountPasswordChangeResponse = 1104,
        AccountUpdateResponse = 1105,
        CheckPromoCodeResponse = 1106,
        AccountRequestSecurityCodeResponse = 1107,
        /// <summary>
        /// Several account responses are their ClientMsgType request plus 1000. SetMTTAutoRebuy 123
        /// and SetMTTAutoAddOn 124 become 1123 and 1124, and RequestPhoneCode 211, SubmitPhoneCode
        /// 212, AccountRequestEmailVerification 213 and AccountSetReferral 215 become 1211, 1212,
        /// 1213 and 1215.
        /// </summary>
        SetMTTAutoRebuyReponse = 1123,
        SetMTTAutoAddOnReponse = 1124,
        ImageUploadResponse = 1125,
        RequestPhoneCodeResponse = 1211,
        SubmitPhoneCodeResponse = 1212,
        AccountRequestEmailVerificationResponse = 1213,

        AccountSetReferralResponse = 1215,

        /// <summary>
        /// TipUpgradeResponse is ClientMsgType.TipUpgrade 24 plus 1200. The next three members have
        /// no value, so TipChangeResponse is 1225, RequestSelfExclusionResponse 1226 and
        /// MixTablesDetailsReponse 1227. A line inserted among them shifts the rest.
        /// </summary>
        TipUpgradeResponse = 1224,
        TipChangeResponse,

        RequestSelfExclusionResponse,

        MixTablesDetailsReponse,

        // _An: 1250 - 1299
        TransferMoneyResponse = 1250,

        // _Withdrawal: 1260 - 1299
        RequestWithdrawalResponse = 1260,

        // _Error: 1300 - 1399
        Error = 1300,

        // _Admin: 1400 - 1499
        AdminMsg = 1400,
        AdminShuttingDown = 1401,
        Debug = 1402,
        /// <summary>
        /// A message sent from the server to warn about errors (invalid message, ...) 
        /// </summary>
        MessageInfo = 1403,
        /// <summary>
        /// Pong 1502 falls between TournamentAddChipsResult 1501 and BuyChipsResponse 1503, even
        /// though it is declared before both.
        /// </summary>
        Pong = 1502,

        TournamentAddChipsResult = 1501,
        BuyChipsResponse = 1503,
        /// <summary>
        /// InfoTable to InfoCurrency take 9900 to 9903, the highest values here, one each for
        /// table, tournament, player and currency.
        /// </summary>
        InfoTable=9900,
        InfoTournament=9901,
        InfoPlayer=9902,
        InfoCurrency=9903
    }

    /// <summary>
    /// Name of entry in the server's string table
    /// </summary>
    public static class SettingsTag
    {
        /// <summary>
        /// Each value is the same text as its name. Because these are const, the compiler copies
        /// the string into every assembly that uses it, so a changed value reaches those assemblies
        /// only after they are rebuilt.
        /// </summary>
        public const string Currencies = "Currencies";
        public const string PlayMoneyGiven = "PlayMoneyGiven";
        public const string PointExchangeRatePoints = "PointExchangeRatePoints";
        public const string PointExchangeRateValue = "PointExchangeRateValue";
        public const string Banner1 = "Banner1";
        public const string Banner2 = "Banner2";
        public const string AddText = "AddText";
        public const string AddLink = "AddLink";
        public const string AddTextTournaments = "AddTextTournaments";
        public const string Welcome = "Welcome";
        public const string EmailTemplates = "EmailTemplates";
        public const string PopupTitle = "PopupTitle";
        public const string PopupBannerUrl = "PopupBannerUrl";
        public const string PopupDescription = "PopupDescription";
        public const string PopupIdTournament = "PopupIdTournament";
        public const string PopupExpiration = "PopupExpiration";
        public const string TimeToPlayFast = "TimeToPlayFast";
        public const string TimeToPlayNormal = "TimeToPlayNormal";
    }

    /// <summary>
    /// When sit and go are slow (in casino) or fast (in live) they have a different and unique id
    /// </summary>
    public enum SpeedType : int
    {
        /// <summary>
        /// Undefined is 0, and Normal 1 and Fast 2 follow in sequence. RefreshTableOption uses the
        /// bits 65536 and 131072 for the same two speeds, so converting between them needs a
        /// mapping.
        /// </summary>
        Undefined = 0,
        Normal = 1,
        Fast = 2
    }

    /// <summary>
    /// Define the level of player that have access to a table, this is used by the lobby to filter the tables displayed.
    /// </summary>
    public enum StakeType : int
    {
        /// <summary>
        /// Micro to High are 1 to 4 in that order. RefreshTableOption's stake bits follow from them
        /// as 16 &lt;&lt; (value - 1): Micro 1 gives 16, Med 3 gives 64 and High 4 gives 128.
        /// </summary>
        Undefined = 0,
        Micro = 1,
        Low = 2,
        Med = 3,
        High = 4
    }

    /// <summary>
    /// Bits combine, so a filter for ring and sit-and-go tables is Ring | SitnGo = 3. SpinnGo is
    /// written in hex, 0x10 = 16, the next bit after PlayNow 8. Shifting left by 12 turns Ring to
    /// PlayNow into RefreshTableOption's TypeRing to TypePlayNow, but SpinnGo gives 16 &lt;&lt; 12
    /// = 65536, which is SpeedNormal there. Undefined has no bit, so test for it with ==.
    /// </summary>
    [Flags]
    public enum TableType : int
    {
        Undefined = 0,
        Ring = 1,
        SitnGo = 2,
        Tournament = 4,
        PlayNow = 8,
        SpinnGo = 0x10
    }

    /// <summary>
    /// These members have no explicit value, so RegistrationOpen is 0 and Canceled is 3.
    /// TournamentStatus2 uses 2 and 6 for the same states, so moving from one enum to the other
    /// needs a mapping, not a cast.
    /// </summary>
    [Obsolete("use TournamentStatus2")]
    public enum TournamentStatus : int
    {
        /// <summary>
        /// register is opened
        /// </summary>
        RegistrationOpen,
        /// <summary>
        /// tournament has started
        /// </summary>
        Running,
        /// <summary>
        /// tournament finished normally
        /// </summary>
        Completed,
        /// <summary>
        /// tournament has been canceled (not enough player, technical issue, ...)
        /// </summary>
        Canceled
    }

    /// <summary>
    /// Hidden is 0, the default. Every other value equals the EventStatus number in its comment, 1
    /// to 6, and they run from announcement through the running phases to completion or
    /// cancellation.
    /// </summary>
    public enum TournamentStatus2 : int
    {
        Hidden = 0,
        /// <summary>
        /// EventStatus = 1 The event has been announced but not yet opened for couponing or registration 
        /// </summary>
        Announced = 1,
        /// <summary>
        /// EventStatus = 2 Registration/Ante-up/Couponing/First chance ante-up is open 
        /// </summary>
        RegistrationOpen = 2,
        /// <summary>
        /// EventStatus = 3 The event is running and registration, late-registration re-entry is open 
        /// </summary>
        RunningWithLateRegistration = 3,
        /// <summary>
        /// EventStatus = 4 The event is in progress with registration closed 
        /// </summary>
        RunningRegistrationClosed = 4,
        /// <summary>
        /// EventStatus = 5 A winner has been determined 
        /// </summary>
        Completed = 5,
        /// <summary>
        /// EventStatus = 6 The event has been canceled
        /// </summary>
        Canceled = 6
    }

    /// <summary>
    /// Describe the type of action that the transaction api record.
    /// 
    /// Connect API will list transctions to specific status based on parameters specified.
    /// Controls on what setting is enough to get a transaction line to contribute or be included as one of above are as follow. The PAID status is only determined by the object having status as DONE and also not exist any pending transaction lines for cancel or revert or refund for that specific item. If the item is cashier/cashout it can not be included in the list at all.
    /// </summary>
    public enum TransactionLineType : int
    {
        /// <summary>
        /// Categories are grouped in blocks: money in and out 1 to 5, table play 10 and 11, rake
        /// and tips 20 to 24, chip purchases and sales 30 to 36, tournaments 40 to 55, gifts and
        /// promotions 60 to 69, payouts 70 and 71, TDS transfers 80 and 81, and Rounding 100.
        /// Declaration order is not numeric order, as WithdrawCanceled 4 listed before Transfer 3
        /// shows.
        /// </summary>
        Undefined = 0,

        // player transaction are cash game buy on table, buyin tournament, buyin ticket?

        /// <summary>
        /// When a user give real money to the skin, negative value are also possible if the deposit is cancelled or reverted. When it is Reverted or Cancelled we return values to what was the original value. Deposit - Reverted, Deposit - Cancelled = -(amount)
        /// </summary>
        Deposit = 1,
        /// <summary>
        /// When a user get money back from the skin, this include "Sell Chips" a game in a table and losing chips back. The game balance system still show the money as on table.
        /// </summary>
        Withdraw = 2,
        /// <summary>
        /// When a deposit or withdraw is canceled we show entry to indicate that we canceled the entry, for withdraw the money is returned to the member's balance and for a deposit it set the balance to the value showed
        /// </summary>
        WithdrawCanceled = 4,
        /// <summary>
        /// Transfer are use to bypass the tip count. so not to make the member become a VIP because some else send him money. Member can send to anyone.
        /// </summary>
        Transfer = 3,
        /// <summary>
        /// This is the reverse of transfer, no need to use this. Use Transfer instead
        /// </summary>
        TransferFrom = 5,
        /// <summary>
        /// Cash Game
        /// Not Used Tournament - see TournamentEntryFee
        /// When a player sit in game to play the chips count
        /// </summary>
        Bet = 10,
        /// <summary>
        /// this is the opposite of bet, no need to use, use Bet instead
        /// </summary>
        Won = 11,
        /// <summary>
        /// Too much extract of client's revenue
        /// </summary>
        Rake = 20,
        /// <summary>
        /// When server expenses are greater than skin revenues.
        /// </summary>
        RakeExpense = 21,
        /// <summary>
        /// Points will be added to user account. Points are used for unlocking rewards or exchanged for products.
        /// </summary>
        RakePoints = 22,
        /// <summary>
        /// Playing with developer's chips
        /// </summary>
        Tip = 23,
        PotDonation = 24,
        BuyChips = 30,
        BuyChipsReload = 31,
        BuyChipsReloadAuto = 32,
        SellChips = 35,
        SellChipsRecovery = 36,
        TournamentEntryFee = 40,
        TournamentEntryFeeRefund = 41,
        /// <summary>
        /// when a tournament never start​, is canceled​
        /// </summary>
        TournamentEntryFeeRefundCancel = 42,
        /// <summary>
        /// when a tournament need to be stop​, canceled and restarted
        /// </summary>
        TournamentEntryFeeRefundReboot = 43,

        /// <summary>
        /// OneOff tournament normal payout distribution.
        /// </summary>
        TournamentWinner = 45,
        /// <summary>
        /// Percentage of buyin taken by the server for generating benefit
        /// </summary>
        TournamentHouseFee = 46,
        TournamentHouseFeeExpense = 47,
        TournamentHouseFeePoints = 48,

        /// <summary>
        /// TournamentOther keeps its value 49 and still compiles, with a warning that points to
        /// Rounding (100).
        /// </summary>
        [Obsolete("Use Rounding")]
        TournamentOther = 49,
        TournamentFreeRoll = 50,
        /// <summary>
        /// One-off payout to user for guarenteed tournaments (when gauranteed amount is greater than prize pool)
        /// </summary>
        TournamentGuaranteed = 51,
        /// <summary>
        /// Tournament guarenteed payout in cents or other lower value currency​
        /// </summary>
        TournamentSatellite = 54,
        /// <summary>
        /// During a tournament​ a member rebuy
        /// </summary>
        TournamentRebuy = 52,
        /// <summary>
        /// During a tournament​ a member gt an addon
        /// </summary>
        TournamentAddon = 53,
        /// <summary>
        /// SpinNGo 55 follows TournamentSatellite 54, which is listed above TournamentRebuy 52 and
        /// TournamentAddon 53.
        /// </summary>
        SpinNGo = 55,
        GiftSignupBonus = 60,
        GiftDepositBonus = 61,
        GiftReferAFriendRegister = 62,
        GiftRakeBackBonus = 63,
        GiftReferAFriendReferrer = 64,
        GiftOther = 69,
        /// <summary>
        /// PromoCode 65 and Ticket 66 sit inside the gift block, between GiftReferAFriendReferrer
        /// 64 and GiftOther 69.
        /// </summary>
        PromoCode = 65,
        Ticket = 66,
        /// <summary>
        /// if a player have in tournament ant it is at the final table he might be in the money​
        /// </summary>
        IncomePayout = 70,
        Rakeback = 71,

        /// <summary>
        /// TDSTransfer is 80 here, while ClientMsgType.TDSTransfer and
        /// ServerMsgType.TDSTransferResponse are 331. The enums are separate, and their numbers do
        /// not carry from one to another.
        /// </summary>
        TDSTransfer = 80,
        /// <summary>
        /// If a not sit tds will grow by 1.x% point (will grow progressively to double of the rake)​. Many of the credit of this balance is used to attract new members and make them start a new account.
        /// </summary>
        TDSTransferRetain = 81,

        /// <summary>
        /// Sometimes we need to correct the balance of a player by a very small amount, do not use if the rounding is not tiny.
        /// </summary>
        Rounding = 100
    }

    /// <summary>
    /// All is -1, which in two's complement has every bit set, while TexasHoldEm is 0 and has none.
    /// The others are single bits from 1 to 512. A bit test can therefore never pick out
    /// TexasHoldEm, and All matches every bit test.
    /// </summary>
    [Obsolete("Replaced with VariantType2")]
    public enum VariantType
    {
        All = -1,
        TexasHoldEm = 0,
        Omaha = 1,
        Omaha5 = 2,
        SevenStud = 4,
        TriOmaha = 8,
        Omaha6 = 16,
        TexasHoldEmRock = 32,

        TripleDraw = 64,
        Badugi = 128,

        /// <summary>
        /// MixTable 256 and Badeucey 512 are the highest bits here. RefreshTableOption uses
        /// different numbers for the same variants, such as VariantMixTable 16777216, so the values
        /// cannot be used in each other's place.
        /// </summary>
        MixTable = 256,
        Badeucey = 512
    }
}
