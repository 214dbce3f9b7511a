/*
 * Describes a purchasable package: which currency and how much of it is bought, and the cost in
 * which currency. Price converts the raw CostAmount to a decimal for its currency and formats it
 * with the unit in DisplayZero mode. Clone is a shallow memberwise copy, so reference-typed
 * members are shared with the original.
 */
using System;
using CyneNor.Server;

namespace CyneNor.Model
{
    public class CurrencyPackage : ICloneable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public CyneNor.Server.Currency CurrencyToBuy { get; set; }
        public int CurrencyToBuyCount { get; set; }
        public Int64 CostAmount { get; set; }
        public CyneNor.Server.Currency Currency { get; set; }

        public string Price
        {
            get
            {
                return CyneNor.Server.Formatting.FormatNumberWithUnit(
                    CyneNor.Server.Formatting.RawNumberToDecimalForCurrency(CostAmount, Currency),
                    Currency,FormatingMode.DisplayZero);
            }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
