/*
 * Payment gateway identifiers are marked Obsolete so that uses are flagged as deprecated, and they
 * are numbered explicitly from Undefined at 0 through 24.
 */
namespace CyneNor.Server
{
    using System;

    [Obsolete]
    public enum GatewayName
    {
        /// <summary>
        /// Every member carries an explicit number, so stored or transmitted values stay stable
        /// even if members are reordered.
        /// </summary>
        Undefined = 0,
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
        RazorPay = 20,
        PerfectMoney = 21,
        PerfectMoneyVoucher = 22,
        Zipett = 23,
        IranianDirectPay = 24
    }
}
