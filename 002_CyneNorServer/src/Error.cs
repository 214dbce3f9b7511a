/*
 * Error codes grouped into numbered ranges by area, from account creation and login through
 * tables, tournaments, transfers, deposits and hand replay, plus phone verification and
 * transaction history states. Unnumbered members take the previous value plus one, and declaration
 * order does not always match numeric order.
 */
namespace CyneNorServer
{
    public enum Error
    {
        // "Common errors",
        NoError=0,

        // "Create account errors",
        CreateAccountEmailTaken=1,
        /// <summary>
        /// This follows 1, so UsernameTaken is 2 and the recaptcha and referral codes run 3 to 6,
        /// just before login starts at 7.
        /// </summary>
        CreateAccountUsernameTaken,

        CreateAccountRecaptchaMissing,
        CreateAccountRecaptchaMismatch,

        CreateAccountReferralRequired,
        CreateAccountReferralInvalid,

        // "Login errors",
        LoginConnectionDetectedInAnotherDevice=7,
        LoginConnectionFromAnotherDevice,
        LoginBlacklist,
        LoginUserNotFound,
        LoginWrongPassword,
        LoginEmailNotConfirmed,
        LoginAccountLocked,
        /// <summary>
        /// LoginRestrictedAccount is 14, directly below UpgradeRequired at 15.
        /// </summary>
        LoginRestrictedAccount,



        // "User configuration error",
        UpgradeRequired=15,
        SkinMismatch,
        ChangePasswordWrongOldPassword=17,        

        // "Buy chips errors",
        BuyChipsUnderMinimumBuyIn=20,
        BuyChipsOverMaximumBuyIn,
        BuyChipsInsuficientFunds,
        BuyChipsTournamentStarted,
        BuyChipsWhilePlaying,
        /// <summary>
        /// Buy chips codes run 20 to 25, ending with HitAndRun.
        /// </summary>
        HitAndRun,


        // "Table errors",
        TakeSeatNotAvailable=30,
        TakeSeatAlreadyTaken=31,
        TakeSeatInvalidPosition=32,

        NotConnected = 40,
        TipRejected=41,

        ChatRejected = 50,


        // "Table errors",
        TableIsStopped=59,
        TableDoesntExist=60,
        TournamentDoNotExist=61,
        TournamentRegistrationClose=62,
        TournamentRegistrationFull=63,
        TournamentRegistrationNotEnoughFund=64,
        /// <summary>
        /// Three registration codes use 160 to 162 instead of the 61 to 67 run around them.
        /// </summary>
        TournamentRegistrationRequireTicket=161,
        TournamentRegistrationPrivate=65,
        TournamentRegistrationRequestDeposit=66,
        TournamentRegistrationRequireRakeback=160,
        TournamentRegistrationNotStartedYet=67,
        TournamentRegistrationCannotUnregister=162,
        SameComputer=68,
        CollusionRestriction=69,
        PasswordMismatch=70,

        RebuyRejectedTooManyChips=71,
        RebuyRejectedMaxLimitAllowed=72,
        RebuyRejectedTimeLimit=73,
        RebuyRejectedCannotWhilePlaying=74,
        AddOnRejectedAlreadyTookThisBreak=75,
        ReEntryRejected=76,


        TransferP2PDisabled=80,
        TransferP2PLimitExceeding=81,

        GiftError=100,

        TdsWithdrawalRejectedBecauseMoneyInPlay=110,

        // "Email errors",
        EmailError=200,

        NotFound=201,

        // "Username errors",
        UsernameRejected=202,
        UsernameTooShort=203,
        UsernameTooLong=204,

        // "Password errors",
        PasswordTooShort=205,

        // "Confrim Email errors"
        AccountNotVerfied=206,

        PhoneNumberRequired=207,

        PhoneNumberAlreadyInUse=208,

        // "Deposit errors",
        DepositRequestAmountTooSmall=300,

        /// <summary>
        /// This is declared before 301 and 302, which appear below it.
        /// </summary>
        DepositRequestAmountTooBig=303,

        WithdrawalInProgress=301, // the player has already previously requested a withdrawal

        DepositRequestRestricted=302, // Each gateway has its own restriction, for example (PayMate will never authorize 2000$ of deposit per transaction)

        // "Hand replay",
        HandNumberNotDefined=400,
        HandNumberNotFound=401,
        HandNumberNotEnded=402,

        HandNumberAccessDenied=403,


        // Deposit errors
        InsuficientFunds=1001,

        /// <summary>
        /// This takes 1002, one above InsuficientFunds.
        /// </summary>
        InvalidParameters,

        // Bitcoin errors
        BitcoinError = 8000,


        /// <summary>
        /// 9999 is the highest code.
        /// </summary>
        Unknown=9999
    }


    /// <summary>
    /// Unverified is 0, Rejected 1, Locked 2, Verified 3 and Duplicated 4.
    /// </summary>
    public enum PhoneStatus
    {
        Unverified = 0,
        Rejected,
        Locked,
        Verified,
        Duplicated
    };

}

namespace CyneNorServer.Models
{
    /// <summary>
    /// This is declared in the Models namespace, unlike the other enums here.
    /// </summary>
    public enum TransactionsHistoryStatus
    {
        NotDefined = 0,
        Confirmed,
        Pending,
        Canceled
    }
}
