/*
 * Represents a directed pair of currencies, plus a decimal rate between them. Equality compares
 * From and To in order, so (A,B) and (B,A) differ. The hash of the two concatenated string forms
 * stays consistent with that equality.
 */
namespace CyneNor.Server
{
    public class ExchangeRate : CurrencyPair
    {
        public decimal Rate;

        public ExchangeRate()
        {
        }

        /// <summary>
        /// Copies only the two currencies; Rate stays zero until set.
        /// </summary>
        public ExchangeRate(CurrencyPair pair)
        {
            From = pair.From;
            To = pair.To;
        }
    }

    public class CurrencyPair
    {
        public Currency From;
        public Currency To;

        public CurrencyPair(Currency from, Currency to)
        {
            From = from;
            To = to;
        }

        public CurrencyPair()
        {
        }

        public override int GetHashCode()
        {
            var s = From.ToString() + To.ToString();
            return s.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as CurrencyPair;
            if (other == null)
            {
                return false;
            }

            return From == other.From && To == other.To;
        }
    }
}
