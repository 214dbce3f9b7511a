using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace CyneNor.Server
{
    /// <summary>
    /// Formatting is where all the functions that helps in formatting of numbers is,
    /// whether it is amounts, percentages, or currencies.
    /// </summary>
    public static class Formatting
    {
        #region Common
        #region Constants
        public static bool NoCurrencySymbol = false;
        public static FormatingMode SmartMode = FormatingMode.SkipDecimalIfZero;
        public static bool NeverShowDecimal = false;
        #endregion

        #region Currency Conversion setting
        public static IChipCurrencyConversion ChipCurrencyConversionSetting = null;
        #endregion
        #endregion

        #region Percentage Functions

        /// <summary>
        /// Formats the percentage.
        /// </summary>
        /// <param name="percent">The percent.</param>
        /// <returns></returns>
        public static string FormatPercentage(decimal percent)
        {
            return FormatPercentageNumber(percent).ToString();
        }

        public static string FormatPercentage(double percent)
        {
            return FormatPercentage((decimal)percent);
        }

        /// <summary>
        /// Formats the percentage and return number.
        /// </summary>
        /// <param name="percent">The percent.</param>
        /// <returns></returns>
        public static decimal FormatPercentageNumber(decimal percent)
        {
            return percent * 100.0m; // trunc should not needed with object.tostring();
        }

        public static double FormatPercentageNumber(double percent)
        {
            return percent * 100; // trunc should not needed with object.tostring();
        }

        /// <summary>
        /// Parses the percentage.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static double ParsePercentage(string input)
        {
            return ParsePercentage(Utility.StrToDouble(input));
        }

        public static decimal ParsePercentage(decimal input)
        {
            return input / 100.0m;
        }

        public static double ParsePercentage(double input)
        {
            return input / 100.0;
        }
        #endregion

        #region Amounts Functions

        //----------------------
        // Currently assuming only Chips to Cents
        #region Currency Converter
        //----------------------
        public static long ParseNumber(string strAmount, Currency currency)
        {
            return ParseNumber(Utility.StrToDecimal(strAmount), currency);
        }

        /// <summary>
        /// Converts the amount entered in the display currency into the actual currency
        /// ex: 15$ chip to store as cents.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static long ParseNumber(decimal amount, Currency currency)
        {
            decimal convertedAmount;
            Currency convertedCurrency;
            if (CurrencyConversion(currency, amount, out convertedCurrency, out convertedAmount, reverse: true))
            {
                if (convertedCurrency != currency)
                    return ParseNumber(convertedAmount, convertedCurrency);
            }

            return GameRounding(
                currency,
                false,
                (long)(amount * Multiplier(currency))
                );
        }

        /// <summary>
        /// Converts the amount to a different currency.
        /// </summary>
        /// <param name="currency">The currency.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="currencyDisplay">The currency display.</param>
        /// <param name="amountDisplay">The amount display.</param>
        /// <param name="reverse">if set to <c>true</c> [reverse].</param>
        /// <returns>true if currency change.</returns>
        public static bool CurrencyConversion(Currency currency, decimal amount, out Currency currencyDisplay, out decimal amountDisplay, bool reverse = false)
        {
            // set default
            currencyDisplay = currency;
            amountDisplay = amount;

            // do nothing if amount 0
            if (amount == decimal.Zero)
                return false;

            if (currency == Currency.Chip &&
                ChipCurrencyConversionSetting != null &&
                ChipCurrencyConversionSetting.ChipCurrencyDisplayAs != null)
            {
                // USD
                if (ChipCurrencyConversionSetting.ChipCurrencyDisplayAs == Currency.USD)
                {
                    var r = ChipCurrencyConversionSetting.ChipExchangeRateUsd;
                    if (r != decimal.Zero)
                    {
                        amountDisplay = reverse ? amount / r : amount * r;
                        currencyDisplay = Currency.USD;
                        return true;
                    }
                }

                // EUR
                if (ChipCurrencyConversionSetting.ChipCurrencyDisplayAs == Currency.Euro)
                {
                    var r = ChipCurrencyConversionSetting.ChipExchangeRateEur;
                    if (r != decimal.Zero)
                    {
                        amountDisplay = reverse ? amount / r : amount * r;
                        currencyDisplay = Currency.Euro;
                        return true;
                    }
                }
            }

            // no currency conversion done
            return false;
        }
        #endregion

        public static int DisplayDecimal(Currency currency)
        {
            return CurrencyInfo.GetCurrencyInfo(currency).NbDecimalVisible;
        }

        /// <summary>
        /// Returns the multiplier to get from the FormatingMode currency to the base currency (cents).
        /// Ex: to move from dollar to cents, you would multiply. Also, to move from a bitcoin to a micro-bitcoin.
        /// </summary>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static long Multiplier(Currency currency)
        {
            return CurrencyInfo.GetCurrencyInfo(currency).Multiplier;
        }

        /// <summary>
        /// If we are in a crypto environment, we need to round amount to be sure that no one get the exact amount
        /// because rake might be different between 2 network (different network have different coin, but the amount is relative to price).
        /// </summary>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static int GameRoundingBase(Currency currency)
        {
            var currencyInfo = CurrencyInfo.GetCurrencyInfo(currency);
            return (int)(currencyInfo.Multiplier / Math.Pow(10, currencyInfo.NbDecimalVisible));
        }

        public static long GameRounding(Currency currency, bool isTournament, long value)
        {
            if (isTournament)
                return value;

            // if divisor is 1, it has zero to do, exit. 
            var div = GameRoundingBase(currency);
            if (div == 1)
                return value;

            // rounding we got here is 
            // example for 3 decimals: 123456 / 1000 = 123
            // then to recalculate the base (1000) with the value rounded to 3 decimals: 123 * 1000 = 123000
            // so we get rid of the decimals, but we get the same base value
            // maybe there is better way to do this, but it works. it should always be superior to 0 and not below. simple!
            return value/div*div;
        }

        public static long RakeRounding(Currency currency, bool isTournament, long value)
        {
            if (isTournament)
                return value;

            // if divisor is 1, it has zero to do, exit. 
            var div = GameRoundingBase(currency);
            if (div == 1)
                return value;

            return (long)(Math.Round((value / (decimal)div)) * div);
        }
        #endregion

        #region Currency functions

        // i18n for names
        public static string FormatCurrency(this Currency currency)
        {
            if (CurrencyInfo.GetCurrencyInfo(currency) != null)
            {
                // prototype showing how to get the name from the currencyInfo directly.
                // this is used mostly with the API, where we have an access to a cache
                return CurrencyInfo.GetCurrencyInfo(currency).Name;
            }
            else if (Dic.Exist)
            {
                // new code: update currencies with a dictionnary
                return Dic.Get("Currency" + currency);
            }
            else
            {
                // the final value... 
                return CurrencyInfo.GetCurrencyInfo(currency)?.Name ?? currency.ToString();
            }
        }

        public static string CurrencyIsoCode(Currency currency)
        {
            return CurrencyInfo.GetCurrencyInfo(currency)?.Iso;
        }

        public static Currency IsoCodeToCurrency(string iso)
        {
            foreach (Currency item in Enum.GetValues(typeof(Currency)))
            {
                if (string.Equals(CurrencyIsoCode(item), iso, StringComparison.CurrentCultureIgnoreCase))
                    return item;
            }

            Currency currency;
            if (Enum.TryParse(iso, true, out currency))
                return currency;
            else
            {
                return Currency.Invalid;
            }
        }
        #endregion

        #region Number functions

        /// <summary>
        /// Formats an amount to be more human-friendly (ex: 2646 USD -> 26, because 26.46$).
        /// This is useful when a function doesn't know the currency in which the amount is
        /// given, mostly to update KOTH jackpot message, for example.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency.</param>
        /// <param name="smart">if set to <c>true</c> [smart].</param>
        /// <returns>amount</returns>
        public static string FormatNumber(this long amount, Currency currency, bool smart = false)
        {
            // this is a special function to hide the decimals if 0
            return Formatting.FormatNumber(amount, currency, smart ? Formatting.SmartMode : FormatingMode.None);
        }

        /// <summary>
        /// Converts the number saved internally to a decimal (2 decimal). this is useful for database
        /// .
        /// </summary>
        /// <param name="currency">The currency.</param>
        /// <param name="amountRaw">The amount raw.</param>
        /// <returns></returns>
        public static decimal RawNumberToDecimalForCurrency(long amountRaw, Currency currency)
        {
            return amountRaw / (decimal)Multiplier(currency);
        }

        public static Dictionary<Platform, decimal> RawNumberToDecimalForCurrency(Dictionary<Platform, decimal> amountsRaw, Currency currency)
        {
            Dictionary<Platform, decimal> res = new Dictionary<Platform, decimal>();
            foreach (Platform p in amountsRaw.Keys)
                res.Add(p, (amountsRaw[p] / Multiplier(currency)));
            return res;
        }

        public static long DoubleToNumber(this decimal amountRaw, Currency currency)
        {
            return (long)(amountRaw * Multiplier(currency));
        }

        /// <summary>
        /// Simply format a number (this is where we should do the i18n).
        /// </summary>
        /// <param name="amountRaw">The amount raw.</param>
        /// <param name="currency">The currency.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="blind">actual blind in chips - 0 will disable BB</param>
        /// <param name="stacksInBBs ">The state of the toogle "stacks in BBs"</param>
        /// <returns></returns>
        public static string FormatNumber(long amountRaw, Currency currency, FormatingMode mode, long blind, bool stacksInBBs)
        {
            if (stacksInBBs && blind != 0)
            {
                // the BB is the half of the blind, ex: 02 is 05, the equivalent is 01
                return FormatNumber(((decimal)amountRaw / (2 * blind)), Currency.BB, mode);
            }

            return FormatNumber(RawNumberToDecimalForCurrency(amountRaw, currency), currency, mode);
        }

        /// <summary>
        /// Simply format a number (this is where we should do the i18n).
        /// </summary>
        /// <param name="amountRaw">The amount raw.</param>
        /// <param name="currency">The price currency.</param>
        /// <param name="mode">The mode.</param>
        /// <returns></returns>
        public static string FormatNumber(long amountRaw, Currency currency, FormatingMode mode)
        {
            return FormatNumber(RawNumberToDecimalForCurrency(amountRaw, currency), currency, mode);
        }

        /// <summary>
        /// Takes a decimal and simply format it, considering the currency.
        /// should only be about i18n.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency.</param>
        /// <param name="mode">The mode.</param>
        /// <returns></returns>
        public static string FormatNumber(decimal amount, Currency currency, FormatingMode mode)
        {
            decimal amountDisplay;
            Currency currencyDisplay;
            if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay))
            {
                if (currencyDisplay != currency)
                    return FormatNumber(amountDisplay, currencyDisplay, mode);
            }

            if (NeverShowDecimal)
                return ((int)amount).ToString();

            // chips from a thousand on read as thousands: 15,500 -> 15.5K
            if (mode.HasFlag(FormatingMode.ChipInK) && Math.Abs(amount) >= 1000
                && (currency == Currency.Chip || currency == Currency.ChipNoDecimal || currency == Currency.Tournament))
                return (amount / 1000).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + "K";

            var invariant = System.Globalization.CultureInfo.InvariantCulture;

            // do nothing for zero
            if (amount == decimal.Zero && ((mode & FormatingMode.DisplayZero) != FormatingMode.DisplayZero))
                return null;

            // mostly converted my chips in points, to display correctly we must skip decimal.
            // points: ex -300,000,000.00 should be -300,000,000
            if ((mode & FormatingMode.SkipDecimalIfZero) == FormatingMode.SkipDecimalIfZero)
            {
                // it does not have decimal, remove decimal!
                if (amount == decimal.Round(amount, 0))
                    return amount.ToString("n0", invariant);
            }

            // very small number, display max precision
            // ex tournament payout 0.0035GC -> displayed: if < 1, 4 decimals, accept zero value
            // ex tournament payout 0.0035GC -> displayed: if > 1, normal conversion
            // note: this is for the GC - not tested with other currencies
            if (!mode.HasFlag(FormatingMode.DoNotDisplayFraction)
                && Math.Abs(amount) < 1M / 10M
                && amount != decimal.Zero
                && amount != Math.Round(amount, 2))
            {
                if (currency == Currency.Bitcoin || currency == Currency.Ethereum)
                {
                    // these needs more decimals
                    return RemoveEnding0(amount.ToString("n5", invariant));
                }
                // frmat like other detailed payout with 4 decimals
                return amount.ToString("n4", invariant);
            }

            var nbDecimal = Formatting.DisplayDecimal(currency);
            // number with i18n always have decimal, hence the zero
            var res = amount.ToString("n" + nbDecimal, invariant);
            if ((mode & FormatingMode.Pad) == FormatingMode.Pad)
                res += new string(' ', 4 - nbDecimal);

            // bitcoin, we remove the last 0
            if (currency == Currency.Bitcoin)
                res = RemoveEnding0(res);

            return res;
        }

        private static string RemoveEnding0(string input)
        {
            return input.TrimEnd(new char[] { '0' })
                .TrimEnd(new char[] { '.' });
        }

        /// <summary>
        /// Formats the amount with the correct win/loss and the correct currency.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency.</param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static string FormatNumberWithUnit(this long amount, Currency currency, FormatingMode mode = FormatingMode.None)
        {
            decimal amountDisplay;
            Currency currencyDisplay;
            if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay))
            {
                return FormatNumberWithUnit(amountDisplay / Multiplier(currencyDisplay), currencyDisplay, mode);
            }

            return FormatNumberWithUnit(RawNumberToDecimalForCurrency(amount, currency), currency, mode);
        }
        /// <summary>
        /// Formats the number with unit.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency.</param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static string FormatNumberWithUnit(decimal amount, Currency currency, FormatingMode mode = FormatingMode.None)
        {
            // do nothing for zero
            if (amount == decimal.Zero && ((mode & FormatingMode.DisplayZero) != FormatingMode.DisplayZero))
                return null;

            if (amount < decimal.Zero)
                return "-" + FormatNumberWithUnit(-amount, currency, mode);

            // ex: 4.00 USD
            string res = Formatting.FormatNumber(amount, currency, mode);

            // ex: 4.00
            if (Formatting.NoCurrencySymbol)
                return res;

            // append the symbol if set
            CurrencyInfo currencyInfo = CurrencyInfo.GetCurrencyInfo(currency);
            string currencyFormatting = currencyInfo?.Symbol;
            if (string.IsNullOrWhiteSpace(currencyFormatting))
                return res;

            // append currency formatting based on settings
            if (currencyInfo.SymbolAfter)
                return res + " " + currencyFormatting;
            else
                return currencyFormatting + SettingsProgram.CurrencySpacer + res;
        }
        #endregion

        #region Misc functions
        /// <summary>
        /// Shows the finishing positions.
        /// </summary>
        /// <param name="iPosition">The i position.</param>
        /// <returns></returns>
        public static string Order(int iPosition)
        {
            string strPosition;

            switch (iPosition)
            {
                case 1:
                    strPosition = Dic.Get("PayoutFirst");
                    break;
                case 2:
                    strPosition = Dic.Get("PayoutSecond");
                    break;
                case 3:
                    strPosition = Dic.Get("PayoutThird");
                    break;
                case 4:
                    strPosition = Dic.Get("PayoutFourth");
                    break;
                case 5:
                    strPosition = Dic.Get("PayoutFifth");
                    break;
                case 6:
                    strPosition = Dic.Get("PayoutSixth");
                    break;
                case 7:
                    strPosition = Dic.Get("PayoutSeventh");
                    break;
                case 8:
                    strPosition = Dic.Get("PayoutEight");
                    break;
                case 9:
                    strPosition = Dic.Get("PayoutNinth");
                    break;
                case 10:
                    strPosition = Dic.Get("PayoutTenth");
                    break;
                default:
                    strPosition = "#" + iPosition;
                    break;
            }

            return strPosition;
        }



        #endregion

        #region Account types
        public static string FormatAccount(AccountType accountType)
        {
            switch (accountType)
            {
                case AccountType.CashAvailable:
                    {
                        return "Available";
                    }
                case AccountType.CashOnTable:
                    {
                        return "On Table";
                    }
                case AccountType.CashOnHold:
                    {
                        return "On Hold";
                    }
                case AccountType.CashIncome:
                    {
                        return "Income";
                    }
                case AccountType.PointsToUnlock:
                    {
                        return "Points";
                    }
                default:
                    return accountType.ToString();
            }
        }
        #endregion

        #region Format for API
        /// <summary>
        /// Formats the number ajax.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency.</param>
        /// <returns></returns>
        public static decimal FormatNumberAjax(long amount, Currency currency)
        {
            if (amount == 0)
                return 0;
            return amount / (decimal)Multiplier(currency);
        }
        #endregion
    }
}
