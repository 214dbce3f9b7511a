/*
 * Numeric codes for table and hand state, game variants, limits, seat counts, player status,
 * server message kinds and table-list filters. Several types are bit sets whose members combine
 * with OR, and RefreshTableOption packs several such groups into one integer at fixed bit offsets.
 * Most other types are plain sequences, where an unnumbered member takes the previous value plus
 * one.
 */
using System;

namespace CyneNorServer
{
    // Online table status
    public enum GameStatus
    {
        /// <summary>
        /// Street values rise from PreFlop 2 to Showdown 6, but SeventhStreet is 8, so it sorts
        /// after Showdown in any numeric comparison.
        /// </summary>
        Undefined = 0,
        WaitingPlayers = 1,
        PreFlop = 2,
        Flop = 3,
        Turn = 4,
        River = 5,
        Showdown = 6,
        NoUsed = 7,
        SeventhStreet = 8
    }

    /// <summary>
    /// This type is not marked as flags; value 3 has no member, and MixTable is 256.
    /// </summary>
    public enum VariantType
    {
        All = -1,
        TexasHoldEm = 0,
        Omaha,
        Omaha5,
        SevenStud=4,
        TriOmaha=0x08,
        MixTable=0x100
    }

    /// <summary>
    /// The nonzero values equal the LimitNo, LimitPot and LimitFixed bits of RefreshTableOption.
    /// </summary>
    public enum LimitType
    {
        Undefined = 0,
        NoLimit = 1,
        PotLimit = 2,
        FixedLimit = 4        
    }

    /// <summary>
    /// Ring | Tournament is 5. Shifting these values left by 12 gives the TypeRing, TypeSitnGo and
    /// TypeTournament bits of RefreshTableOption.
    /// </summary>
    [Flags]
    public enum TableType
    {
        Undefined = 0,
        Ring = 1,
        SitnGo = 2,
        Tournament = 4
    }

    public enum PlayerStatus
    {
        Undefined = 0,
        Ready = 1,
        Sitout = 2,
        Disconnected = 3,
        SitoutNextHand = 4,
        LeftNextHand = 5,
        Cashier = 6,
        LeaveSeat = 7
    }

    public enum ServerMsgType
    {
        // Don't remove
        Info,

        GameStart,

        /// <summary>
        /// Members up to HandStartPlayerBalances are numbered implicitly from Info at 0, so GameEnd
        /// is 2 and HandStartPlayerBalances is 6. Removing or reordering one shifts all that
        /// follow, and 7 is unused.
        /// </summary>
        [Obsolete("Use the Live lobby notification to determine the new status of the tournament")]
        GameEnd,
        HandStart,
        GameStatusChanged,

        // The message contains player cards
        HandStartWithPlayers,
        // Ths message contains balance of players
        HandStartPlayerBalances,

        TimeBankStatus=8,
        TimeBankUsing,
        
        Fold=10,
        BidAnte=11,
        BidSmallBlind = 12,
        BidBigBlind = 13,
        BidCheck = 14,
        BidBet = 15,
        BidCall = 16,
        BidRaise = 17,
        BidAllIn = 18,

        Dealer=20,
        PlayerTurnChange,

        SendCardHidden=22,
        SendAllCardsToPlayer=23,
        RevealCard=24,
        /// <summary>
        /// Declaration order does not follow value order here: MuckCard 34 sits between RevealCard
        /// 24 and CardDiscard 25.
        /// </summary>
        MuckCard=34,
        CardDiscard=25,
        ReturnBackMoney=26,
        MoveToPot=27,
        RunningTwice=28,
        CommunityCards=29,
        PotResult=30,

        WinnerByFold = 31,
        WinnerByStrongestHand = 32,
        WinnerSplit = 33,

        SkipNextHand=39,
        AskShowCard=40,
        PlayerBuyChips=42,
        PlayerLeave=43,
        PlayerStatus=44,
        PlayerTakeSeat=46,
        PlayerSetRunItTwice=47,
        PrivateTablePasswordResponse=48,
        TournamentCanceled=50,
        TournamentEndResult=51,
        BlindLevel=52,
        GamePause=53,
        VariantChanged=54,
        LimitChanged=55,
        MTTTableAssigned = 56,
        FinalTableWaiting = 57,
        FinalTable = 58,
        AskPlayerRebuy = 59,
        PlayerDoNotRebuy = 60,
        AskPlayerAddOn = 61,
        DealerTipStatus = 62,
        AskMakeDeal = 63,
        AskPlayerReEntry = 64,

        DepositInitiateResponse=321,

        TDSTransferPreviewResponse = 330,
        TDSTransferResponse = 331,

        HandReplay=400,
        LastHandPlayed=401,

        HandType=70,
        PotSplitted=80,
        EndOfHand=81,
        
        PlayerPlayStatistic=100,
        ExchangeRate=101,

        PRIORITY_MESSAGE=1000,
        /// <summary>
        /// Chat, StatsPlayerOnline, PlayerBalance and Reinstall take 1001 to 1004.
        /// </summary>
        Chat,
        StatsPlayerOnline,
        PlayerBalance,
        Reinstall,
        PlayerWaiting=1047,

        [Obsolete("Use live lobby notification to know the status of the tournament")]
        MTTStarting=1070,

        [Obsolete("Use live lobby notification to know the status of the tournament")]
        MTTBlindChanged=1071,

        ConnectResponse=2001,

        AccountCreateResponse=1100,
        AccountUsernameUniqueResponse=1101,
        AccountEmailUniqueResponse=1102,
        AccountPhoneUniqueResponse=1108,
        /// <summary>
        /// This value is 1010, outside the 1100 block used by the neighbouring account responses.
        /// </summary>
        AccountGovernmentIdUniqueResponse = 1010,
        AccountValidateReferralCodeResponse=1109,

        AccountSecurityCodeVerified=1103,
        AccountPasswordChangeResponse=1104,
        AccountUpdateResponse=1105,
        CheckPromoCodeResponse=1106,
        AccountRequestSecurityCodeResponse=1107,

        SetMTTAutoRebuyReponse = 1123,
        SetMTTAutoAddOnReponse = 1124,

        ImageUploadResponse=1125,


        RequestPhoneCodeResponse = 1211,
        SubmitPhoneCodeResponse = 1212,
        AccountRequestEmailVerificationResponse = 1213,
        AccountSetReferralResponse = 1215,

        TipUpgradeResponse = 1224,
        TipChangeResponse = 1225,

        TransferMoneyResponse=1250,

        RequestWithdrawalResponse=1260,

        Error=1300,

        AdminMsg = 1400,
        AdminShuttingDown,
        Debug,
        MessageInfo,

        /// <summary>
        /// Pong is 1502 and is declared before TournamentAddChipsResult at 1501.
        /// </summary>
        Pong=1502,
        TournamentAddChipsResult=1501,

        InfoTable=9900,
        InfoTournament,
        InfoPlayer,
        InfoCurrency
    }

    public enum MemberStatus
    {
        Unverified = 0, 
        Pending = 1,
        Verified = 2
    }

    /// <summary>
    /// Each seat count has one bit, from Seats2 at bit 0 to Seats10 at bit 8, so Seats6 | Seats9 is
    /// 0x90. SeatsAll is 0, the empty set, and Enum.HasFlag(SeatsAll) returns true for every value.
    /// </summary>
    [Flags]
    public enum NumberOfSeats
    {
        Seats2 = 1, // Heads-up
        Seats3 = 0x02,
        Seats4 = 0x04,
        Seats5 = 0x08,
        Seats6 = 0x010,
        Seats7 = 0x020,
        Seats8 = 0x40,
        Seats9 = 0x80,
        Seats10 = 0x100,
        SeatsAll = 0,
    }

    /// <summary>
    /// The bit groups are limits in bits 0 to 2 (LimitAny 7), stakes in bits 4 to 7 (StakeAny
    /// 0xF0), hide and show options in bits 8 to 11, table types in bits 12 to 14, speeds in bits
    /// 16 and 17, variants in bits 20 to 27 (VariantAny 0xFF00000) and FreerollOnly at bit 28, so
    /// no two groups overlap.
    /// </summary>
    [Flags]
    public enum RefreshTableOption
    {
        LimitNo=1,
        LimitPot=2,
        LimitFixed=4,
        LimitAny = LimitNo | LimitPot | LimitFixed,
        StakeMicro=0x010,
        StakeLow=0x20,
        StakeMed=0x40,
        StakeHigh=0x80,
        StakeAny=StakeMicro | StakeLow | StakeMed | StakeHigh,
        HideFull=0x100,
        HideEmpty=0x200,
        ShowPrivate=0x400,
        ShowOnlyWithTip=0x800,
        TypeRing=0x01 << 12,
        TypeSitnGo=0x02 << 12,
        TypeTournament=0x04 << 12,
        SpeedNormal=0x10 << 12,
        SpeedFast=0x20 << 12,
        SpeedAny=SpeedNormal | SpeedFast,
        VariantHoldem = 0x01 << 20,
        VariantOmaha = 0x02<<20,
        Variant7Stud=0x04<<20,
        VariantOmaha5=0x08<<20,
        VariantMixTable = 0x10<<20,
        VariantOmahaHiLow=0x20<<20,
        VariantOmaha5HiLow=0x40<<20,
        VariantTriOmaha = 0x80<<20,
        VariantAny= VariantHoldem | VariantOmaha | Variant7Stud | VariantOmaha5 | VariantMixTable | VariantOmahaHiLow | VariantOmaha5HiLow | VariantTriOmaha,
        FreerollOnly=0x10000000
    }

    /// <summary>
    /// Trigger values 2 to 4 are each 2 above the AutoRebuyAddChipsTo member for the same table
    /// level.
    /// </summary>
    public enum AutoRebuyTrigger
    {
        Off = 0,
        OutOfChips = 1,
        UnderTableMin=2,
        UnderTableDefault=3,
        UnderTableMax=4,
    }

    public enum AutoRebuyAddChipsTo
    {
        TableMinimum = 0,
        TableDefault = 1,
        TableMaximum = 2,
    }
}
