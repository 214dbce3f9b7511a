/*
 * Numeric codes for transaction kinds, gift sources and kinds, payment gateways, client platforms
 * and currencies.
 */
namespace CyneNorServer.Models
{
    /// <summary>
    /// Values start at 1, so the default value 0 has no name.
    /// </summary>
    public enum TransactionType
    {
	    Deposit=1,
	    Withdrawal=2,
		TransferIn=3,
		TransferOut=4
    }
}

namespace CyneNorServer
{
    public enum GiftProviderType
    {
        ChainOfReferer = 0,
        Skin
    }

    public enum GiftType
    {
        Unknown = 0,
        SignupBonus = 1,
        DepositBonus = 2,
        RakeBack = 3,
        ReferAFriendRegister = 4,
        ReferAFriendReferrer = 5,
    }

    /// <summary>
    /// Gateways are numbered 1 to 20 without gaps, and 0 has no name.
    /// </summary>
    public enum GatewayName
    {
        PayUMoney = 1,
        Bank = 2,
        Webmoney = 3,
        Bitcoin = 4,
        Mehrpal = 5,
        GoCashFree = 6,
        SpectroCoin = 7,
        Skrill = 8,
        Payostar = 9,
        Manual = 10,
        Coinbase = 11,
        Ethereum = 12,
        CPC = 13,
        AstroPay = 14,
        GooglePay = 15,
        AppleyPay = 16,
        CoinGate = 17,
        Discord = 18,
        XGCS = 19,
        RazorPay = 20
    }

    /// <summary>
    /// Unknown is 0 and the rest follow as 1 to 8.
    /// </summary>
    public enum Platform
    {
        Unknown = 0,
        Windows,
        Html,
        Android,
        iOs,
        Api,
        Admin,
        Mac,
        Bot
    }

    /// <summary>
    /// Invalid and All are negative, 3 and 19 to 39 are unused, and Points is 256 although the type
    /// is not marked as flags.
    /// </summary>
    public enum Currency
    {
        Invalid=-2,
        All=-1,
        PlayMoney=0,
        USD=1,
        Euro=2,
        IndianRupee=4,
        TDS=5,
        ChipNoDecimal=6,
        Chip=7,        
        Tournament=8,
        IRR=9,  // Rial Iran Kish
        AUD = 10,
        MNT = 11,  // Mongolian tugrik
        UAH = 12,  // Ukranian hryvna
        BRL = 13,  // Brazilian real
        TRY = 14,  // Turkish lira
        TND = 15,  // Tunisian dinar
        Bitcoin = 16,
        BitcoinCash = 17,
        Ethereum = 18,
        XGCS=40,
        Points=0x0100 // = 1<<8
    }
}
