/*
 * Holds chip exchange rates to EUR and USD, plus an optional display currency.
 */
namespace CyneNor.Server
{
    public interface IChipCurrencyConversion
    {
        Currency? ChipCurrencyDisplayAs { get; set; }

        decimal ChipExchangeRateEur { get; set; }

        decimal ChipExchangeRateUsd { get; set; }
    }
}
