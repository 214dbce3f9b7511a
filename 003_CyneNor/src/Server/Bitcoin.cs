/*
 * Provides a bitcoin-to-USD rate fetched over HTTP and cached in static fields shared by all
 * callers. A fetched rate is reused for five minutes. When a fetch fails or returns zero, the last
 * rate is returned if it is under a day old; otherwise the exception propagates.
 */
using System;

namespace CyneNor.Server
{
    public static class Bitcoin
    {
        static DateTime _dateExchangeRateUsd = DateTime.MinValue;
        static decimal? _lastExchangeRateUsd;

        public static decimal ExchangeRateUsd
        {
            get
            {
                if (_dateExchangeRateUsd.AddMinutes(5) > DateTime.Now)
                    return _lastExchangeRateUsd.Value;

                try
                {
                    decimal currentValue;
                    using (var wc = new System.Net.WebClient())
                        currentValue = (decimal)Utility.StrToDouble(wc.DownloadString("https://blockchain.info/q/24hrprice"));
                    // A zero reply is turned into an exception, so it takes the same stale-value
                    // fallback as a network or parse failure.
                    if (currentValue != 0)
                    {                        
                        _lastExchangeRateUsd = currentValue;
                        _dateExchangeRateUsd = DateTime.Now;
                        return currentValue;
                    }
                    else
                        throw new Exception("value returned is 0");
                }
                catch (Exception)
                {
                    if (_lastExchangeRateUsd != null && _dateExchangeRateUsd.AddDays(1) > DateTime.Now)
                        return _lastExchangeRateUsd.Value;
                    throw;
                }
            }
        }
    }
}
