/*
 * Serves a USD price fetched as text from a public web endpoint and cached in static fields. A
 * value under five minutes old is reused. A zero result or a failed fetch falls back to a cached
 * value under one day old; otherwise the exception propagates.
 */
using System;

namespace CyneNorServer {


	public static class Bitcoin {

		static decimal? _lastExchangeRateUsd;
		static DateTime _dateExchangeRateUsd = DateTime.MinValue;

		public static decimal ExchangeRateUsd {
			get {
				if (_dateExchangeRateUsd.AddMinutes(5) > DateTime.Now) return _lastExchangeRateUsd.Value;
				try {
					decimal successValue;
					using (var wc = new System.Net.WebClient())
						successValue = (decimal)wc.DownloadString("https://blockchain.info/q/24hrprice").StrToDouble();
					if (successValue != 0) {
						_lastExchangeRateUsd = successValue;
						_dateExchangeRateUsd = DateTime.Now;
						return successValue;
					}
					throw new Exception("value returned is 0");
				} catch (Exception) {
					if (_lastExchangeRateUsd.HasValue && _dateExchangeRateUsd.AddDays(1) > DateTime.Now) return _lastExchangeRateUsd.Value;
					throw;
				}
			}
		}
	}
}
