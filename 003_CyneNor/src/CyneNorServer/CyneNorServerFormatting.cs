/*
 * Converts between stored long amounts and shown decimal text, parses user input back into stored
 * amounts, and rounds game and rake amounts to the currency's smallest visible step, all using the
 * per-currency figures from CurrencyInfo.GetCurrencyInfo. When ChipCurrencyConversionSetting names
 * USD or Euro with a nonzero rate, Chip amounts are redirected through CurrencyConversion:
 * formatting multiplies by the rate and parsing divides by it, then both continue in the target
 * currency. The static fields NoCurrencySymbol, SmartMode and NeverShowDecimal are shared by every
 * formatting call. The rest maps percentages, payout positions, account types and gateway ids to
 * text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CyneNorServer;
using System.Globalization;

namespace CyneNorServer
{
    public static class Formatting
    {
        /// <summary>
        /// While null, or while its ChipCurrencyDisplayAs is null, Chip amounts are formatted and
        /// parsed as Chip.
        /// </summary>
        public static IChipCurrencyConversion ChipCurrencyConversionSetting;


        /// <summary>
        /// Convert percentage rate to be presented
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        static public string FormatPercentage(decimal percent)
        {
            // A rate of 0.125 becomes 12.500m, because decimal multiplication keeps the scale, and
            // is printed with the current culture as "12.500".
            return FormatPercentageNumber(percent).ToString();
        }

        /// <summary>
        /// Convert percentage rate to be presented
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        static public string FormatPercentage(double percent)
        {
            return FormatPercentage((decimal)percent);
        }

        /// <summary>
        /// Convert percentage rate to be presented as number
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        static public decimal FormatPercentageNumber(decimal percent)
        {
            return percent * 100m;
        }

        /// <summary>
        /// Convert percentage rate to be presented as number
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        static public double FormatPercentageNumber(double percent)
        {
            return percent * 100d;
        }

        /// <summary>
        /// Converts the input percent from presentation rate to real
        /// </summary>
        /// <param name="input">The presented percent rate as string</param>
        /// <returns>The real rate</returns>
        static public double ParsePercentage(string input)
        {
            // Inverse of FormatPercentageNumber: a shown 12.5 becomes the rate 0.125.
            return ParsePercentage(Utility.StrToDouble(input));
        }

        /// <summary>
        /// Converts the input percent from presentation rate to real
        /// </summary>
        /// <param name="input">The presented percent rate</param>
        /// <returns>The real rate</returns>
        static public decimal ParsePercentage(decimal input)
        {
            return input / 100m;
        }

        /// <summary>
        /// Converts the input percent from presentation rate to real
        /// </summary>
        /// <param name="input">The presented percent rate</param>
        /// <returns>The real rate</returns>
        static public double ParsePercentage(double input)
        {
            return input / 100d;
        }

        /// <summary>
        /// Convert claimed number to system number
        /// </summary>
        /// <param name="strAmount">The claimed number as string</param>
        /// <returns>The system number</returns>
        static public long ParseNumber(string strAmount, Currency currency)
        {
            var amount = Utility.StrToDecimal(strAmount);
            return ParseNumber(amount, currency);
        }

        /// <summary>
        /// Turns a shown amount into a stored raw amount, scaled by the currency's Multiplier and
        /// truncated to its smallest visible step.
        /// </summary>
        static public long ParseNumber(decimal amount, Currency currency)
        {
            decimal amountDisplay;
            Currency currencyDisplay;

            // With a Chip-to-USD rate of 0.5, an amount of 10 becomes 20 and is then parsed as
            // USD; the recursion stops because USD is never converted.
            if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay, reverse: true) && currencyDisplay != currency)
            {
                return ParseNumber(amountDisplay, currencyDisplay);
            }

            // The long cast drops any fraction of a raw unit, and GameRounding then truncates. For
            // example, USD 12.345 gives 123450, which becomes 123400.
            return GameRounding(currency, false, (long)(amount * Multiplier(currency)));
        }

        /// <summary>
        /// Returns true only when a conversion was applied. That needs Chip as the currency, a
        /// nonzero amount, and a setting whose ChipCurrencyDisplayAs is USD or Euro with a nonzero
        /// matching rate. Otherwise the outputs equal the inputs.
        /// </summary>
        public static bool CurrencyConversion(Currency currency, decimal amount, out Currency currencyDisplay, out decimal amountDisplay, bool reverse = false)
        {
            currencyDisplay = currency;
            amountDisplay = amount;
            if (amount == 0)
                return false;

            if (currency == Currency.Chip && ChipCurrencyConversionSetting?.ChipCurrencyDisplayAs != null)
            {
                if (ChipCurrencyConversionSetting.ChipCurrencyDisplayAs == Currency.USD)
                {
                    var exchangeRate = ChipCurrencyConversionSetting.ChipExchangeRateUsd;
                    // The zero check keeps the reverse path from dividing by zero; with a zero
                    // rate nothing is converted.
                    if (exchangeRate != 0)
                    {
                        amountDisplay = reverse ? amount / exchangeRate : amount * exchangeRate;
                        currencyDisplay = Currency.USD;
                        return true;
                    }
                }

                if (ChipCurrencyConversionSetting.ChipCurrencyDisplayAs == Currency.Euro)
                {
                    var exchangeRate = ChipCurrencyConversionSetting.ChipExchangeRateEur;
                    if (exchangeRate != 0)
                    {
                        amountDisplay = reverse ? amount / exchangeRate : amount * exchangeRate;
                        currencyDisplay = Currency.Euro;
                        return true;
                    }
                }
            }

            return false;
        }

        static public int DisplayDecimal(Currency currency)
        {
            // GetCurrencyInfo returns null for a currency missing from CurrencyInfo.All, so this
            // and Multiplier throw NullReferenceException for such a currency.
            return CurrencyInfo.GetCurrencyInfo(currency).NbDecimalVisible;
        }

        static public long Multiplier(Currency currency)
        {
            return CurrencyInfo.GetCurrencyInfo(currency).Multiplier;
        }

        static public int GameRoundingBase(Currency currency)
        {
            var iInfo = CurrencyInfo.GetCurrencyInfo(currency);
            // Raw units in one step of the last shown digit: USD 10000 / 10^2 = 100, MNT 1 / 10^0
            // = 1, BitcoinCash 100000 / 10^1 = 10000.
            return (int)(iInfo.Multiplier / Math.Pow(10.0, iInfo.NbDecimalVisible));
        }

        /// <summary>
        /// Rounds the value based on the currency type and tournement or game.
        /// </summary>
        static public long GameRounding(Currency currency, bool isTournament, long value)
        {
            // Tournament amounts are never rounded.
            if (isTournament)
                return value;

            int nRounding = GameRoundingBase(currency);
            if (nRounding == 1)
                return value;
            else
                return (value / nRounding) * nRounding;
        }

        /// <summary>
        /// Rounds the value based on the currency type and tournement or game.
        /// </summary>
        static public long RakeRounding(Currency currency, bool isTournament, long value)
        {
            if (isTournament)
                return value;
            
            int nRounding = GameRoundingBase(currency);
            if (nRounding == 1)
                return value;
            else
                return (long)(Math.Round((decimal)value / nRounding) * nRounding);

        }

        static public string FormatCurrency(Currency currency)
        {
            // When a localization dictionary exists, the key is "Currency" plus the enum name, for
            // example "CurrencyUSD"; otherwise the table Name is used, or the enum name for an
            // unlisted currency.
            if (CyneNor.Dic.Exist)
                return CyneNor.Dic.Get("Currency" + currency.ToString());
            else
                return CurrencyInfo.GetCurrencyInfo(currency)?.Name ?? currency.ToString();
        }

        static public string CurrencyIsoCode(Currency currency)
        {
            return CurrencyInfo.GetCurrencyInfo(currency)?.Iso;
        }

        static public Currency IsoCodeToCurrency(string iso)
        {
            // Scans every enum value and returns the first whose ISO code matches in the current
            // culture, ignoring case; unlisted values have a null code and never match.
            foreach (Currency curr in Enum.GetValues(typeof(Currency)))
            {
                if (string.Equals(CurrencyIsoCode(curr), iso, System.StringComparison.CurrentCultureIgnoreCase))
                    return curr;
            }

            // Falls back to the enum name, so "Euro" resolves even though its ISO code is "EUR";
            // Enum.TryParse also accepts numeric strings.
            if (Enum.TryParse<Currency>(iso, true, out Currency c))
                return c;

            return Currency.Invalid;
        }

        public static bool NoCurrencySymbol = false;
        /// <summary>
        /// Mode applied when a caller passes smart = true to the bool overload of FormatNumber.
        /// </summary>
        public static FormatingMode SmartMode = FormatingMode.SkipDecimalIfZero;
        /// <summary>
        /// When set, every amount is printed as a truncated integer, zero included, before any mode
        /// flag is checked.
        /// </summary>
        public static bool NeverShowDecimal = false;

        public static string FormatNumber(long amount, Currency currency, bool smart = false)
        {
            return FormatNumber(amount, currency, smart ? SmartMode : FormatingMode.None);
        }

        public static decimal RawNumberToDecimalForCurrency(long amountRaw, Currency currency)
        {
            // USD 123400 becomes 12.34.
            return (decimal)amountRaw / Multiplier(currency);
        }

        public static Dictionary<Platform, decimal> RawNumberToDecimalForCurrency(Dictionary<Platform, decimal> amountsRaw, Currency currency)
        {
            var resp = new Dictionary<Platform, decimal>();
            foreach (Platform key in amountsRaw.Keys)
            {
                // Values are divided by the multiplier into a new dictionary; the input is not
                // changed.
                resp.Add(key, amountsRaw[key] / Multiplier(currency));
            }
            return resp;
        }

        public static long DoubleToNumber(decimal amountRaw, Currency currency)
        {
            // Truncates like ParseNumber but skips its chip conversion and game rounding.
            return (long)(amountRaw * Multiplier(currency));
        }

        static public string FormatNumber(long amountRaw, Currency currency, FormatingMode mode)
        {
            return FormatNumber(RawNumberToDecimalForCurrency(amountRaw, currency), currency, mode);
        }

        static public string FormatNumber(decimal amount, Currency currency, FormatingMode mode)
        {
            decimal amountDisplay;
            Currency currencyDisplay;

            // The recursive call formats the converted value in USD or Euro, and since only Chip
            // converts, the recursion is one level deep.
            if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay) && currencyDisplay != currency)
            {
                return FormatNumber(amountDisplay, currencyDisplay, mode);
            }

            if (NeverShowDecimal)
                return ((int)amount).ToString();

            var currCult = CultureInfo.InvariantCulture;
            // Zero gives null, not "0", unless DisplayZero is set.
            if (amount == 0 && (mode & FormatingMode.DisplayZero) != FormatingMode.DisplayZero)
                return null;
            // Whole amounts lose their decimals with invariant grouping: 1234.00 becomes "1,234".
            if ((mode & FormatingMode.SkipDecimalIfZero) == FormatingMode.SkipDecimalIfZero && amount == Math.Round(amount, 0))
                return amount.ToString("n0", currCult);

            // Tiny amounts that would lose digits at two decimals get more: 0.0123 becomes
            // "0.0123". For Bitcoin and Ethereum it becomes "0.01230", trimmed to "0.0123".
            if (!mode.HasFlag(FormatingMode.DoNotDisplayFraction)
                && Math.Abs(amount) < 0.1M && amount != 0 && amount != Math.Round(amount, 2))
            {
                if (currency == Currency.Bitcoin || currency == Currency.Ethereum)
                    return RemoveEnding0(amount.ToString("n5", currCult));
                else
                    return amount.ToString("n4", currCult);
            }

            int nDisp = DisplayDecimal(currency);
            var strTemp = amount.ToString("n" + nDisp, currCult);
            // Pads to a four-decimal width, so USD gets two spaces; this needs nDisp at most 4,
            // and the table's largest is 3.
            if ((mode & FormatingMode.Pad) == FormatingMode.Pad)
                strTemp += new string(' ', 4 - nDisp);
            // Bitcoin's three decimals are trimmed, so 1.500 becomes "1.5" and 2.000 becomes "2".
            if (currency == Currency.Bitcoin)
                strTemp = RemoveEnding0(strTemp);
            return strTemp;
        }

        private static string RemoveEnding0(string input)
        {
            // The input must contain a decimal point, as both callers ensure; otherwise zeros
            // before it would be trimmed as well.
            return input.TrimEnd('0').TrimEnd('.');
        }

        static public string FormatNumberWithUnit(long amount, Currency currency, FormatingMode mode = FormatingMode.None)
        {
            decimal amountDisplay;
            Currency currencyDisplay;

            // The converted amount is still a raw count; the long cast drops any fraction before
            // it is formatted in the target currency.
            if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay))
            {
                return FormatNumberWithUnit((long)amountDisplay, currencyDisplay, mode);
            }

            return FormatNumberWithUnit(RawNumberToDecimalForCurrency(amount, currency), currency, mode);
        }

        static public string FormatNumberWithUnit(decimal amount, Currency currency, FormatingMode mode = FormatingMode.None)
        {

            if (amount == 0 && (mode & FormatingMode.DisplayZero) != FormatingMode.DisplayZero)
                return null;
            // The sign goes before the symbol: USD -12.5 becomes "-$12.50".
            if (amount < 0)
                return "-" + FormatNumberWithUnit(-amount, currency, mode);

            var result = FormatNumber(amount, currency, mode);
            if (NoCurrencySymbol)
                return result;
            var currInfo = CurrencyInfo.GetCurrencyInfo(currency);
            // Symbol and position come from the currency passed in, even when FormatNumber has
            // shown the amount converted to USD or Euro.
            var unit = currInfo?.Symbol;
            if (string.IsNullOrWhiteSpace(unit))
                return result;
            // A trailing symbol is separated by a space, as in "1.5 mBTC"; a leading one is not,
            // as in "$12.50".
            return currInfo.SymbolAfter ? $"{result} {unit}" : $"{unit}{result}";
        }

        static public string Order(int iPosition)
        {
            switch (iPosition)
            {
                case 1:
                    return CyneNor.Dic.Get("PayoutFirst");
                case 2:
                    return CyneNor.Dic.Get("PayoutSecond");
                case 3:
                    return CyneNor.Dic.Get("PayoutThird");
                case 4:
                    return CyneNor.Dic.Get("PayoutFourth");
                case 5:
                    return CyneNor.Dic.Get("PayoutFifth");
                case 6:
                    return CyneNor.Dic.Get("PayoutSixth");
                case 7:
                    return CyneNor.Dic.Get("PayoutSeventh");
                case 8:
                    return CyneNor.Dic.Get("PayoutEight");
                case 9:
                    return CyneNor.Dic.Get("PayoutNinth");
                case 10:
                    return CyneNor.Dic.Get("PayoutTenth");
                default:
                    // Positions outside 1 to 10, including zero and negatives, print as "#11",
                    // "#0" or "#-1".
                    return "#" + iPosition.ToString();
            }
        }

        static public string FormatAccount(AccountType accountType)
        {
            switch (accountType)
            {
                // The named of these should match the values of AccountType enumeration.
                case AccountType.CashAvailable: return "Available";
                case AccountType.CashOnTable: return "On Table";
                case AccountType.CashOnHold: return "On Hold";
                case AccountType.CashIncome: return "Income";
                case AccountType.PointsToUnlock: return "Points";
            }

            // Types without a case above print their enum name.
            return accountType.ToString();
        }

        static public decimal FormatNumberAjax(long amount, Currency currency)
        {
            // Zero returns early without looking up the multiplier, so it works even for an
            // unlisted currency.
            if (amount == 0)
                return 0;
            return (decimal)amount / Multiplier(currency);
        }
    }

    public static class GatewayNameUtil
    {
        public static string GetGatewayName(string input, int intInput = 0)
        {
            // A nonzero intInput takes precedence over the string; otherwise the string is parsed
            // with 0 as the fallback.
            int iValue = intInput == 0 ? Utility.StrToInt(input, 0) : intInput;
            if (iValue != 0)
            {
                // Casting and ToString give the enum name, or the number as text for an undefined
                // value.
                return ((GatewayName)iValue).ToString();
            }

            // Non-numeric or zero input comes back unchanged.
            return input;
        }

    }
}
