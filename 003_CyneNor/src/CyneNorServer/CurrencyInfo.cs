/*
 * Describes each supported currency and looks it up by its Currency value. A currency's amounts
 * are stored as whole numbers equal to the shown amount times Multiplier, and NbDecimalVisible
 * digits are shown; for USD, 12.34 is stored as 123400. GetCurrencyInfo builds a dictionary from
 * the static All list on its first call and answers every later lookup from it.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace CyneNorServer
{
    [DataContract]
    public class CurrencyInfo
    {
        /// <summary>
        /// Id holds the Currency enum value as an int; the Currency property casts it back.
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        public int Id;
        [DataMember(EmitDefaultValue = false)]
        public string Code;
        [DataMember(EmitDefaultValue = false)]
        public string Name;
        [DataMember(EmitDefaultValue = false)]
        public string Symbol;
        /// <summary>
        /// No EmitDefaultValue setting is given, so false is still written when serializing, unlike
        /// the omitted zero or null members around it.
        /// </summary>
        [DataMember]
        public bool SymbolAfter;
        /// <summary>
        /// Raw stored units per one shown unit of the currency; Formatting divides raw amounts by
        /// it for display and multiplies parsed input by it.
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        public int Multiplier;
        [DataMember(EmitDefaultValue = true)]
        public int NbDecimalVisible;
        [DataMember(EmitDefaultValue = false)]
        public string Iso;
        /// <summary>
        /// With EmitDefaultValue false, a zero limit is left out of the serialized form.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public decimal DepositMin;
        [DataMember(EmitDefaultValue = false)]
        public decimal DepositMax;
        [DataMember(EmitDefaultValue = false)]
        public decimal WithdrawMin;
        [DataMember(EmitDefaultValue = false)]
        public decimal WithdrawMax;
        /// <summary>
        /// Internal has no DataMember, so it is never serialized; the table sets it on chips,
        /// points and similar non-money units.
        /// </summary>
        public bool Internal = false;

        public Currency Currency => (Currency)Id;

        public CurrencyInfo(Currency code, string name, string symbol, bool symbolAfter, int multipler, int nbDecimal, string isoCode = null)
        {
            Id = (int)code;
            Code = code.ToString();
            Name = name;
            Symbol = symbol;
            SymbolAfter = symbolAfter;
            Multiplier = multipler;
            NbDecimalVisible = nbDecimal;
            // Without an explicit ISO code the enum name is used, so USD gets "USD" while Euro is
            // given "EUR".
            this.Iso = isoCode ?? Code;
        }
        
        /// <summary>
        /// Built lazily from All and never rebuilt, so entries added to All after the first lookup
        /// are not found.
        /// </summary>
        static Dictionary<Currency, CurrencyInfo> _dic;

        public static CurrencyInfo GetCurrencyInfo(Currency currency)
        {
            if (_dic == null)
            {
                // ToDictionary throws on duplicate keys, so every entry in All needs a distinct
                // Id.
                _dic = All.ToDictionary(info => (Currency)info.Id, info => info);
            }
            // TryGetValue leaves info null for a currency with no entry in All, so callers must
            // handle null.
            _dic.TryGetValue(currency, out CurrencyInfo info);
            return info;
        }

        /// <summary>
        /// Table order does not matter for lookup; uniqueness of each Currency value does.
        /// </summary>
        public static List<CurrencyInfo> All = new List<CurrencyInfo>
        {
            new CurrencyInfo(Currency.PlayMoney, "Play Money", "$", false, 10*1000, 2) { Internal = true },
            new CurrencyInfo(Currency.USD, "United States Dollars", "$", false, 10*1000, 2),
            new CurrencyInfo(Currency.Euro, "Euro", "€", false, 10*1000, 2,"EUR"),
            new CurrencyInfo(Currency.IndianRupee, "Indian Rupees", "₹", false, 10*10, 0,"INR"),
            new CurrencyInfo(Currency.TDS, "Tax deductible at source", "", false, 100, 0) { Internal = true },
            new CurrencyInfo(Currency.ChipNoDecimal, "Chip", "", false, 100, 0) { Internal = true },
            new CurrencyInfo(Currency.Chip, "Chip", "", false, 10*1000, 2) { Internal = true },
            new CurrencyInfo(Currency.IRR, "Rial", "", false, 1*100, 0),
            new CurrencyInfo(Currency.AUD, "Australian Dollars", "$", false, 10*1000, 2),
            new CurrencyInfo(Currency.MNT, "Tögrög", "₮", false, 1, 0),
            new CurrencyInfo(Currency.UAH, "Ukrainian hryvnia", "₴", false, 1*100, 0),
            new CurrencyInfo(Currency.BRL, "Brazilian real", "B$", false, 10*1000, 2),
            new CurrencyInfo(Currency.TRY, "Turkish lira", "₺", false, 10*1000, 2),
            new CurrencyInfo(Currency.TND, "Tunisian dinar", "DT", false, 10*1000, 2),
            new CurrencyInfo(Currency.Bitcoin, "Bitcoin", "mBTC", true, 100 * 1000, 3, "BTC") ,
            new CurrencyInfo(Currency.BitcoinCash, "Bitcoin Cash", "mBCH", true, 100 * 1000, 1, "BCH") ,
            new CurrencyInfo(Currency.Ethereum, "Ethereum", "mETH", true, 100*1000, 2, "ETH"),
            new CurrencyInfo(Currency.Toman, "Toman", "", true, 1*100, 0),
            new CurrencyInfo(Currency.BDT, "Bangladeshi Takas", "৳", false, 1*100, 0),
            new CurrencyInfo(Currency.ILS, "shekel", "₪", false, 1*10000, 2),
            new CurrencyInfo(Currency.USDT, "Tether", "₮", false, 100, 0),
            new CurrencyInfo(Currency.ZAR, "South African Rand", "R", false, 10000, 2),

            new CurrencyInfo(Currency.BGN, "Bulgarian lev", "Лв", true, 10000, 2),
            new CurrencyInfo(Currency.VEF, "Bolívares", "Bs", false, 10*100, 1),
            new CurrencyInfo(Currency.ARS, "Argentine peso", "$Ar", false, 10*100, 1),
            new CurrencyInfo(Currency.LBP, "Lebanese pound", "LL ", false, 1, 0), //Large amount of money (200,000LL => ~$130)

            new CurrencyInfo(Currency.XGCS, "xGalaxy", "", false, 100, 0) {Internal=true},
            new CurrencyInfo(Currency.Z4L, "Z4L", "", false, 10000, 2) { Internal = true },
            new CurrencyInfo(Currency.TCJ, "TCJ", "", false, 100, 0) { Internal = true },
            new CurrencyInfo(Currency.Points, "Points", "pts", true, 1, 0) { Internal = true },
            new CurrencyInfo(Currency.Tournament, "Tournament", "", false, 1, 0) { Internal = true },
        };
    }
}
