/*
 * Supplies the bitcoin price in US dollars from a remote service, cached in static fields: a value
 * under five minutes old is reused, and a failed or zero fetch falls back to a cached value up to
 * one day old, else rethrows.
 */
using System;
using System.Net;

namespace CyneNorServer
{
    public static class Bitcoin
    {
        private static decimal? _lastExchangeRateUsd;
        private static DateTime _dateExchangeRateUsd = DateTime.MinValue;
        public static decimal ExchangeRateUsd
        {
            get
            {
                // _dateExchangeRateUsd starts at MinValue and is only set together with the value,
                // so the first call always fetches and .Value here is never null.
                if (_dateExchangeRateUsd.AddMinutes(5) > DateTime.Now)
                    return _lastExchangeRateUsd.Value;


                try
                {
                    string str;
                    using (var w = new WebClient())
                        str = w.DownloadString("https://blockchain.info/q/24hrprice");
                    var doubleValue = Utility.StrToDouble(str);
                    var valueConverted = (decimal)doubleValue;

                    if (valueConverted != 0)
                    {
                        _lastExchangeRateUsd = valueConverted;
                        _dateExchangeRateUsd = DateTime.Now;
                        return valueConverted;
                    }

                    // Throwing here sends a zero reply into the same fallback as a network or
                    // parse failure.
                    throw new Exception("value returned is 0");
                }
                catch (Exception)
                {
                    if (_lastExchangeRateUsd.HasValue && _dateExchangeRateUsd.AddDays(1) > DateTime.Now)
                    {
                        return _lastExchangeRateUsd.Value;
                    }


                    throw;
                }
            }
        }
    }

}
