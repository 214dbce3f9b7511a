/*
 * Numeric codes for account balance kinds, client request types and tournament states. An
 * unnumbered member takes the previous value plus one, so each explicit number opens a new block
 * of codes.
 */
using System;

namespace CyneNorServer
{
    /// <summary>
    /// Each member is a single bit, so kinds combine by OR; CashAvailable | CashOnTable is 3, and
    /// bits 0x10 and 0x40 to 0x100 have no name.
    /// </summary>
    [Flags] // AccountType
    public enum AccountType
    {
        CashAvailable = 0x01,
        CashOnTable = 0x02,
        CashOnHold = 0x04,
        CashIncome = 0x8,
        Ticket=0x020,
        PointsToUnlock=0x200
    }

    public enum ClientMsgType
    {
        Undefined = 0,
        Connect,
        Disconnect,
        Version,
        Ping,
        MemberProfile,

        /// <summary>
        /// Table actions start at 10, so TipUpgrade is 24, TipChange 25 and SetMakeDeal 26, while 6
        /// to 9 are unused.
        /// </summary>
        TakeSeat=10,
        ChangeStatus,
        BuyChips,
        Bid,
        Muck,
        PayBBOnNextHand,
        SetRunItTwice,
        Chat=20,
        TableSetWaiting=21,
        SitoutOnNextBb=22,
        PlayStatisticsReset,
        TipUpgrade,
        TipChange,
        SetMakeDeal,

        GetTables=100,
        GetTableSummary,
        GetTournamentSummary,
        GetTableDetail,
        JoinTable,
        LeaveTable,
        PrivateTablePassword,
        SetAutoReload=110,
        SubscribeStatsPlayerOnline,

        MTTView = 120,
        MTTRegister,
        /// <summary>
        /// MTTRegister is 121, so 122 has no member here.
        /// </summary>
        SetMTTAutoRebuy=123,
        SetMTTAutoAddOn,
        SubscribeLiveLobby,
        SubscribeLiveLobbySelected,
        RequestBlindSchedule,

        AccountVerifyUsernameUnique=200,
        AccountVerifyEmailUnique,
        AccountRequestSecurityCode,
        AccountChangePassword,
        ImageUpload,
        AccountVerifyPhoneUnique,
        AvatarUpload,
        AccountValidateReferralCode,


        CheckPromoCode=210,
        RequestPhoneCode,
        SubmitPhoneCode,
        AccountRequestEmailVerification,
        AccountVerifyGovernmentIdUnique,
        AccountSetReferral,


        RequestPlayMoney=300,
        GiftUnlock=310,
        DepositNetTeller=320,
        DepositInitiate,
        WithdrawalRequest,
        WithdrawalCancel,
        
        TDSTransferPreview = 330,
        TDSTransfer,
        RequestTransactionHistory,
        ExchangeRate=340,
        
        TransferMoney=399,

        HandReplay=400,
        HandReplay2,
        HandHistory,
        HandStrength,
        FindPlayer,

        LogError=500,

        /// <summary>
        /// SetJumpToTable and SetPlayerNotes follow as 602 and 603.
        /// </summary>
        SetAutoMuck = 601,

        SetJumpToTable,

        SetPlayerNotes,

        Admin = 1000,

        AdminSetTableState = 1001
    }


    /// <summary>
    /// Using this type gives a compiler warning. Its values do not line up with TournamentStatus2,
    /// where RegistrationOpen is 2 rather than 0, so a cast between the two changes meaning.
    /// </summary>
    [Obsolete("use TournamentStatus2")]
    public enum TournamentStatus
    {
        RegistrationOpen,
        Running,
        Completed,
	    Canceled
    }

    public enum TournamentStatus2
    {
        Hidden,            // GAME_HIDDEN
        Announced,         // GAME_ANNOUNCED
        RegistrationOpen,  // GAME_CREATED  Registration still possible
        RunningWithLateRegistration,
        RunningRegistrationClosed,
        Completed,         // GAME_OVER
        Canceled           // GAME_CANCELED It will not run and so no annoucements, signal for people that have registered, the game is now canceled an money should be refound
    }
}
