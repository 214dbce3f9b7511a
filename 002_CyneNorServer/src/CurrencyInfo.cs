/*
 * Holds display and numeric settings for each supported Currency in the static All list and looks
 * them up by enum value through GetCurrencyInfo. The constructor derives Id and Code from the
 * enum, so every entry is keyed by its Currency; the lookup dictionary is built from All on first
 * use and reused afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CyneNorServer
{
    [DataContract]
    public class CurrencyInfo
    {
        [DataMember(EmitDefaultValue = false)]
        public int Id;

        /// <summary>
        /// USD
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Code;

        [DataMember(EmitDefaultValue = false)]
        public string Name;

        [DataMember(EmitDefaultValue = false)]
        public string Symbol;

        /// <summary>
        /// SymbolAfter and Multiplier lack EmitDefaultValue = false, so false and 0 are still
        /// serialized.
        /// </summary>
        [DataMember]
        public bool SymbolAfter;

        [DataMember]
        public int Multiplier;

        [DataMember(EmitDefaultValue = false)]
        public int NbDecimalVisible;

        [DataMember(EmitDefaultValue = false)]
        public string Iso;

        /// <summary>
        /// DepositMin and DepositMax are not set by the constructor; they stay 0 and are left out
        /// of output until assigned.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public decimal DepositMin;

        [DataMember(EmitDefaultValue = false)]
        public decimal DepositMax;

        public CurrencyInfo(Currency code, string name, string symbol, bool symbolAfter, int multipler, int nbDecimal, string isoCode = null)
        {
            Id = (int)code;
            Code = code.ToString();
            this.Name = name;
            this.Symbol = symbol;
            this.SymbolAfter = symbolAfter;
            this.Multiplier = multipler;
            this.NbDecimalVisible = nbDecimal;
            // Without an ISO code the enum name is reused, e.g. Euro gets Iso "Euro" while
            // IndianRupee gets "INR".
            this.Iso = isoCode ?? this.Code;
        }

        private static Dictionary<Currency, CurrencyInfo> _dic;
        static public CurrencyInfo GetCurrencyInfo(Currency currency)
        {
            // Built once from All, so entries added to All after the first lookup are not found;
            // duplicate Ids in All would make ToDictionary throw.
            if (_dic == null)
                _dic = All.ToDictionary((info) => (Currency)info.Id, info => info);

            // Throws KeyNotFoundException for a Currency with no entry in All.
            return _dic[currency];
        }

        /// <summary>
        /// Symbol may be empty, as for Chip and TDS; SymbolAfter is true only for the three crypto
        /// entries and Points.
        /// </summary>
        public static List<CurrencyInfo> All = new List<CurrencyInfo>
        {
            new CurrencyInfo(Currency.PlayMoney, "Play Money", "$", false, 10000, 2),

            new CurrencyInfo(Currency.USD, "United States Dollars", "$", false, 10000, 2),
            new CurrencyInfo(Currency.Euro, "Euro", "€", false, 10000, 2),
            new CurrencyInfo(Currency.IndianRupee, "Indian Rupees", "$", false, 100, 0, "INR"),

            new CurrencyInfo(Currency.TDS, "Tax deductible at source", "", false, 100, 0),

            new CurrencyInfo(Currency.ChipNoDecimal, "Chip", "", false, 100, 0),
            new CurrencyInfo(Currency.Chip, "Chip", "", false, 10000, 2),

            
            new CurrencyInfo(Currency.IRR, "Rial", "", false, 100, 0),
            new CurrencyInfo(Currency.AUD, "Australian Dollars", "$", false, 10000, 2),
            new CurrencyInfo(Currency.MNT, "Tögrög", "₮", false, 1, 0),
            new CurrencyInfo(Currency.UAH, "Ukrainian hryvnia", "₴", false, 100, 0),
            new CurrencyInfo(Currency.BRL, "Brazilian real", "B$", false, 10000, 2),
            new CurrencyInfo(Currency.TRY, "Turkish lira", "₺", false, 10000, 2),
            new CurrencyInfo(Currency.TND, "Tunisian dinar", "DT", false, 10000, 2),

            //Cryptocurrency
            new CurrencyInfo(Currency.Bitcoin, "Bitcoin", "mBTC", true, 100000, 3, "BTC"),
            new CurrencyInfo(Currency.BitcoinCash, "Bitcoin Cash", "mBCH", true, 100000, 1, "BCH"),
            new CurrencyInfo(Currency.Ethereum, "Ethereum", "mETH", true, 100000, 2, "ETH"),

            new CurrencyInfo(Currency.XGCS, "xGalaxy", "", false, 100, 0),
            // Points
            new CurrencyInfo(Currency.Points, "Points", "pts", true, 1, 0)
            ,new CurrencyInfo(Currency.Tournament, "Tournament", "", false, 1, 0)
        };

    }
}
