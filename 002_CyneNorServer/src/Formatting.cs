/*
 * Converts between stored integer amounts and displayed decimal amounts per currency, and formats
 * numbers, percentages, currency names, ISO codes, payout places and account labels as text. Each
 * currency has a multiplier that scales stored units. Parsing and formatting first pass chip
 * amounts through the optional chip exchange setting, then recurse in the display currency. The
 * static flags and setting are shared process-wide, so changing one alters every later call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyneNorServer
{
	public static class Formatting
	{
		/// <summary>
		/// When true, FormatNumberWithUnit returns the bare number with no symbol or unit suffix.
		/// </summary>
		public static bool NoCurrencySymbol = false;
		/// <summary>
		/// Mode used by the long FormatNumber overload when its smart flag is set.
		/// </summary>
		public static FormatingMode SmartMode = FormatingMode.SkipDecimalIfZero;
		/// <summary>
		/// When true, FormatNumber ignores the mode and prints the amount truncated to a whole
		/// number.
		/// </summary>
		public static bool NeverShowDecimal = false;
		/// <summary>
		/// Null disables chip conversion, and CurrencyConversion then always returns false.
		/// </summary>
		public static IChipCurrencyConversion ChipCurrencyConversionSetting = null;

		public static string FormatPercentage(decimal percent)
		{
			return FormatPercentage((double) percent);
		}

		public static string FormatPercentage(double percent)
		{
			// Uses the current culture's double formatting, so 0.125 becomes "12.5" and the
			// decimal separator follows that culture.
			return FormatPercentageNumber(percent).ToString();
		}

		public static decimal FormatPercentageNumber(decimal percent)
		{
			return percent * 100;
		}

		public static double FormatPercentageNumber(double percent)
		{
			return percent * 100;
		}

		public static double ParsePercentage(string input)
		{
			return ParsePercentage(input.StrToDouble());
		}

		public static decimal ParsePercentage(decimal input)
		{
			return input / 100;
		}

		public static double ParsePercentage(double input)
		{
			return input / 100;
		}

		public static long ParseNumber(string strAmount, Currency currency)
		{
			return ParseNumber(strAmount.StrToDecimal(), currency);
		}

		/// <summary>
		/// Returns stored units, so for USD "1.2345" gives 1.2345 * 10000 = 12345, and GameRounding
		/// then truncates that to 12300. The long cast also truncates any fraction below one stored
		/// unit.
		/// </summary>
		public static long ParseNumber(decimal amount, Currency currency)
		{
			decimal amountDisplay;
			Currency currencyDisplay;
			// For a chip amount with conversion set, the amount is divided by the rate and then
			// parsed with the display currency's multiplier and rounding.
			if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay, true) &&
				currencyDisplay != currency)
			{
				return ParseNumber(amountDisplay, currencyDisplay);
			}
			return GameRounding(currency, false, (long) (amount * Multiplier(currency)));
		}

		/// <summary>
		/// Convert number to another currency.
		/// </summary>
		/// <param name="reverse">True: convert to USD, false: display from USD</param>
		public static bool CurrencyConversion(Currency currency, decimal amount, out Currency currencyDisplay, out decimal amountDisplay, bool reverse = false)
		{
			// The outputs always echo the inputs unless a conversion succeeds, so callers can use
			// them even when false is returned.
			currencyDisplay = currency;
			amountDisplay = amount;

			// Zero is never converted, so a zero chip amount stays in chips.
			if (amount == 0)
			{
				return false;
			}

			if (currency == Currency.Chip)
			{
				if (ChipCurrencyConversionSetting != null &&
					ChipCurrencyConversionSetting.ChipCurrencyDisplayAs != null)
				{
					if (ChipCurrencyConversionSetting.ChipCurrencyDisplayAs == Currency.USD)
					{
						decimal rate = ChipCurrencyConversionSetting.ChipExchangeRateUsd;
						if (rate != 0)
						{
							// With a USD rate of 0.01, 500 chips display as 5, and reverse turns 5
							// back into 500.
							amountDisplay = reverse ? amount / rate : amount * rate;
							currencyDisplay = Currency.USD;
							return true;
						}
					}

					// Also reached when the USD branch was chosen but its rate was zero, and then
					// this test fails and false is returned.
					if (ChipCurrencyConversionSetting.ChipCurrencyDisplayAs == Currency.Euro)
					{
						decimal rate = ChipCurrencyConversionSetting.ChipExchangeRateEur;
						if (rate != 0)
						{
							amountDisplay = reverse ? amount / rate : amount * rate;
							currencyDisplay = Currency.Euro;
							return true;
						}
					}

				}
			}
			return false;
		}
		
		/// <summary>
		/// Number of fraction digits shown by FormatNumber when no small-value or skip-decimal rule
		/// applies.
		/// </summary>
		public static int DisplayDecimal(Currency currency)
		{
			switch(currency)
			{
				case Currency.Tournament:
				case Currency.Points:
				case Currency.IndianRupee:
				case Currency.TDS:
				case Currency.ChipNoDecimal:
				case Currency.IRR:
				case Currency.MNT:
				case Currency.UAH:
				case Currency.XGCS:
					return 0;
				case Currency.BitcoinCash:
					return 1;
				default:
					return 2;
			}
		}

		/// <summary>
		/// Multiplier to convert long to decimal
		/// </summary>
		public static long Multiplier(Currency currency)
		{
			// Stored units per whole unit. The default of 10000 means 12345 stored USD is 1.2345.
			switch (currency)
			{
				case Currency.IndianRupee:
				case Currency.TDS:
				case Currency.ChipNoDecimal:
				case Currency.IRR:
				case Currency.UAH:
				case Currency.XGCS:
					return 100;
				case Currency.Tournament:
				case Currency.MNT:
				case Currency.Points:
					return 1;
				case Currency.Bitcoin:
				case Currency.BitcoinCash:
					return 100000;
				case Currency.Ethereum:
					return 100000;
				default:
					return 10000;
			}
		}

		/// <summary>
		/// Base number for calculation rounding
		/// </summary>
		public static int GameRoundingBase(Currency currency)
		{
			// Granularity in stored units. With the default of 100 and a multiplier of 10000,
			// amounts round to hundredths of a whole unit.
			switch (currency)
			{
				case Currency.ChipNoDecimal:
				case Currency.Tournament:
				case Currency.MNT:
				case Currency.XGCS:
					return 1;
				case Currency.Points:
					return 1;
				case Currency.Bitcoin:
				case Currency.Ethereum:
					return 1000;
				default:
					return 100;
			}
		}

		/// <summary>
		/// Game rounding is 2 decimal for USD based game
		/// </summary>
		public static long GameRounding(Currency currency, bool isTournament, long value)
		{
			if(isTournament)
			{
				return value;
			}

			int gameRounding = GameRoundingBase(currency);
			if (gameRounding == 1)
				return value;
			// Integer division truncates toward zero, so 12399 becomes 12300 and -12399 becomes
			// -12300.
			return value/gameRounding*gameRounding;
		}

		public static long RakeRounding(Currency currency, bool isTournament, long value)
		{
			if (isTournament)
			{
				return value;
			}

			int gameRounding = GameRoundingBase(currency);
			if (gameRounding == 1)
				return value;
			// Unlike GameRounding this rounds to nearest, with decimal Math.Round sending
			// midpoints to even: 12350 gives 123.5, then 124, then 12400, while 12250 gives 12200.
			return ((long) (Math.Round((decimal) value/gameRounding)))*gameRounding;
		}

		public static string FormatCurrency(Currency currency)
		{
			if (CyneNor.Dic.Exist)
			{
				// Looks up the key "Currency" plus the enum name, for example "CurrencyUSD", and
				// skips the built-in names below.
				return CyneNor.Dic.Get("Currency" + currency);
			}
			switch (currency)
			{
				case Currency.PlayMoney:
					return "Play Money";
				case Currency.USD:
					return "United State Dollars";
				case Currency.IndianRupee:
					return "Indian Rupees";
				case Currency.IRR:
					return "Rial";
				case Currency.AUD:
					return "Australian Dollars";
				case Currency.MNT:
					return "Tögrög";
				case Currency.BitcoinCash:
					return "Bitcoin Cash";
				case Currency.UAH:
					return "Ukrainian hryvnia";
				case Currency.BRL:
					return "Brazilian real";
				case Currency.ChipNoDecimal:
					return "Chip";
				case Currency.XGCS:
					return "xGALAXY";
				default:
					return currency.ToString();
			}
		}

		public static string CurrencyIsoCode(Currency currency)
		{
			switch (currency)
			{
				case Currency.IndianRupee:
					return "INR";
				case Currency.Euro:
					return "EUR";
				case Currency.Bitcoin:
					return "BTC";
				case Currency.BitcoinCash:
					return "BCH";
				case Currency.Ethereum:
					return "ETH";
				case Currency.ChipNoDecimal:
				case Currency.Chip:
					return "CHIP";
				default:
					return currency.ToString();
			}
		}

		public static Currency IsoCodeToCurrency(string iso)
		{
			foreach (Currency c in Enum.GetValues(typeof(Currency)))
			{
				// Chip and ChipNoDecimal share "CHIP", so the one declared first in the enum wins.
				// The match ignores case using the current culture.
				if (CurrencyIsoCode(c).Equals(iso, StringComparison.CurrentCultureIgnoreCase))
				{
					return c;
				}
			}
			// Returned when no currency's code matches, including for a null input.
			return Currency.Invalid;
		}

		public static string FormatNumber(long amount, Currency currency, bool smart = false)
		{
			return FormatNumber(amount, currency, smart ? SmartMode : FormatingMode.None);
		}

		public static decimal NumberToDouble(long amountRaw, Currency currency)
		{
			return (decimal)amountRaw / Multiplier(currency);
		}

		public static Dictionary<Platform, decimal> NumberToDouble(
			Dictionary<Platform, decimal> amountsRaw, Currency currency)
		{
			var result = new Dictionary<Platform, decimal>();
			foreach (var platform in amountsRaw.Keys)
			{
				// Divides each platform's value by the currency multiplier into a new dictionary
				// and leaves the input unchanged.
				result.Add(platform, amountsRaw[platform] / Multiplier(currency));
			}

			return result;
		}
		public static long DoubleToNumber(decimal amountRaw, Currency currency)
		{
			// The cast truncates, so 1.23456 USD gives 12345.6 and then 12345.
			return (long)(amountRaw * Multiplier(currency));
		}

		public static string FormatNumber(long amountRaw, Currency currency, FormatingMode mode)
		{
			return FormatNumber(NumberToDouble(amountRaw, currency), currency, mode);
		}

		public static string FormatNumber(decimal amount, Currency currency, FormatingMode mode)
		{
			decimal amountDisplay;
			Currency currencyDisplay;
			if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay, false) &&
				currencyDisplay != currency)
			{
				return FormatNumber(amountDisplay, currencyDisplay, mode);
			}
			// Checked before the zero test, so zero prints as "0" here rather than null.
			if (NeverShowDecimal)
			{
				return ((int) amount).ToString("");
			}

			var culture = CultureInfo.InvariantCulture;
			// Without DisplayZero a zero amount yields null rather than text, and callers that
			// concatenate get an empty result.
			if (amount == 0 && !((mode & FormatingMode.DisplayZero) == FormatingMode.DisplayZero))
				return null;

			if ((mode & FormatingMode.SkipDecimalIfZero) == FormatingMode.SkipDecimalIfZero &&
				amount == Math.Round(amount))
			{
				// Whole amounts drop the fraction, so 1234 prints "1,234" with invariant grouping.
				return amount.ToString("n0", culture);
			}
			// Small non-zero values with more than two decimals get extra precision. 0.05678 USD
			// prints "0.0568", and in Bitcoin "n5" gives "0.05678" with trailing zeros trimmed.
			if (!mode.HasFlag(FormatingMode.DoNotDisplayFraction) && 
				Math.Abs(amount) < (decimal)0.1 && amount != 0 &&
				amount != Math.Round(amount, 2))
			{
				if (currency == Currency.Bitcoin || currency == Currency.Ethereum)
				{
					return RemoveEnding0(amount.ToString("n5", culture));
				}

				return amount.ToString("n4", culture);
			}
			int denimal = DisplayDecimal(currency);
			string text = amount.ToString("n"+denimal, culture);
			if ((mode & FormatingMode.Pad) == FormatingMode.Pad)
			{
				// Pads to a width of four fraction characters, so two-decimal currencies get two
				// spaces and zero-decimal ones get four.
				text += new string(' ', 4 - denimal);
			}

			if (currency == Currency.Bitcoin)
			{
				text = RemoveEnding0(text);
			}
			return text;
		}

		private static string RemoveEnding0(string input)
		{
			// Trims zeros first and then the point, so "1.50000" becomes "1.5" and "2.00000"
			// becomes "2".
			return input.TrimEnd('0').TrimEnd('.');
		}

		public static string FormatNumberWithUnit(long amount, Currency currency,
			FormatingMode mode = FormatingMode.None)
		{
			decimal amountDisplay;
			Currency currencyDisplay;
			// Unlike the decimal overload this checks only the conversion result, and the
			// converted value is cast to long and reformatted in the display currency's stored
			// units with the same mode.
			if (CurrencyConversion(currency, amount, out currencyDisplay, out amountDisplay, false))
			{
				return FormatNumberWithUnit((long) amountDisplay, currencyDisplay, mode);
			}
			// Converts stored units to a decimal by the multiplier before formatting. For example,
			// 12345 USD becomes 1.2345.
			return FormatNumberWithUnit(NumberToDouble(amount, currency), currency, mode);
		}

		public static string FormatNumberWithUnit(decimal amount, Currency currency,
			FormatingMode mode = FormatingMode.None)
		{
			if (amount == 0 && !((mode & FormatingMode.DisplayZero) == FormatingMode.DisplayZero))
				return null;

			if (amount < 0)
			{
				// Formats the absolute value and puts the sign before any symbol, so -5 USD with
				// mode None gives "-$5.00".
				return "-" + FormatNumberWithUnit(-amount, currency, mode);
			}

			string number = FormatNumber(amount, currency, mode);

			if (NoCurrencySymbol) return number;

			switch (currency)
			{
				case Currency.Euro:
					return "€" + number;
				case Currency.PlayMoney:
				case Currency.IndianRupee:
				case Currency.TDS:
				case Currency.ChipNoDecimal:
				case Currency.Chip:
				case Currency.Tournament:
				case Currency.IRR:
				case Currency.XGCS:
					return number;
				case Currency.Points:
					return number + " pts";
				case Currency.Ethereum:
					return number + " mETH";
				case Currency.Bitcoin:
					return number + " mBTC";
				case Currency.BitcoinCash:
					return number + " mBCH";
				case Currency.MNT:
					return "₮" + number;
				case Currency.UAH:
					return "₴" + number;
				case Currency.BRL:
					return "R$" + number;
				case Currency.TRY:
					return "₺" + number;
				default:
					// Every currency not listed above, USD and AUD among them, gets a dollar sign.
					return "$" + number;
			}
		}

		public static string Order(int iPosition)
		{
			string strPosition;
			switch (iPosition)
			{
				case 1:
					strPosition = CyneNor.Dic.Get("PayoutFirst");
					break;
				case 2:
					strPosition = CyneNor.Dic.Get("PayoutSecond");
					break;
				case 3:
					strPosition = CyneNor.Dic.Get("PayoutThird");
					break;
				case 4:
					strPosition = CyneNor.Dic.Get("PayoutFourth");
					break;
				case 5:
					strPosition = CyneNor.Dic.Get("PayoutFifth");
					break;
				case 6:
					strPosition = CyneNor.Dic.Get("PayoutSixth");
					break;
				case 7:
					strPosition = CyneNor.Dic.Get("PayoutSeventh");
					break;
				case 8:
					strPosition = CyneNor.Dic.Get("PayoutEight");
					break;
				case 9:
					strPosition = CyneNor.Dic.Get("PayoutNinth");
					break;
				case 10:
					strPosition = CyneNor.Dic.Get("PayoutTenth");
					break;
				default:
					// Positions outside 1 to 10, including zero and negatives, fall back to "#"
					// plus the number, for example "#11".
					strPosition = "#" + iPosition;
					break;
			}
			return strPosition;
		}

		public static string FormatAccount(AccountType accountType)
		{
			switch (accountType)
			{
				case AccountType.CashAvailable:
					return "Available";
				case AccountType.CashOnTable:
					return "On Table";
				case AccountType.CashOnHold:
					return "On Hold";
				case AccountType.CashIncome:
					return "Income";
				case AccountType.PointsToUnlock:
					return "Points";
				default:
					return accountType.ToString();
			}
		}

		public static decimal FormatNumberAjax(long amount, Currency currency)
		{
			// Zero returns early without the division, giving the same value as the general path.
			if (amount == 0) return 0;

			return (decimal)amount/Multiplier(currency);
		}
	}
}
