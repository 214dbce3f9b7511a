/*
 * Produces the caption of a bet-sizing shortcut button from a pre-flop or post-flop option (first
 * value) and a game limit (second value). Captions for disabled, all-in and pot come localised
 * from Dic.Get, while blind multiples and pot fractions are fixed text. When the limit equals
 * "NL", the all-in option reads as all-in; under any other limit it reads as pot. Option types or
 * values that are not handled give an empty string.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Models;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class SliderShortcutButtonsToStringConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// ProvideValue returns this one instance to every XAML use.
        /// </summary>
        private static readonly SliderShortcutButtonsToStringConverter _instance = new SliderShortcutButtonsToStringConverter();

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An empty string is returned unchanged whenever no branch or case matches.
            var buttonContent = string.Empty;

            // The values array is indexed without a length check, so the binding must supply at
            // least two values. A null in either slot gives an empty caption.
            if (values[0] == null || values[1] == null) return buttonContent;

            // The pre-flop type is tested first; a value of any other type moves on to the
            // post-flop test, and anything else stays empty.
            if (values[0] is PreFlopOption)
            {
                var preFlopOption = (PreFlopOption)values[0];
                switch (preFlopOption)
                {
                    case PreFlopOption.Disabled:
                        buttonContent = Dic.Get("Disabled", null);
                        break;
                    case PreFlopOption.AllIn:
                        // Equals compares the bound object with the string "NL", so a limit that
                        // is not a string never matches and gets the pot caption.
                        buttonContent = values[1].Equals("NL") ? Dic.Get("PreBiddingAllIn", null) : Dic.Get("GlobalPot", null);
                        break;
                    case PreFlopOption.Pot:
                        buttonContent = Dic.Get("GlobalPot", null);
                        break;
                    case PreFlopOption.BB2:
                        // Blind multiples are fixed text and are not passed through Dic.Get.
                        buttonContent = "2BB";
                        break;
                    case PreFlopOption.BB3:
                        buttonContent = "3BB";
                        break;
                    case PreFlopOption.BB4:
                        buttonContent = "4BB";
                        break;
                    case PreFlopOption.BB5:
                        buttonContent = "5BB";
                        break;
                    case PreFlopOption.BB10:
                        buttonContent = "10BB";
                        break;
                }
            }
            else if (values[0] is PostFlopOption)
            {
                var postFlopOption = (PostFlopOption)values[0];
                switch (postFlopOption)
                {
                    case PostFlopOption.Disabled:
                        buttonContent = Dic.Get("Disabled", null);
                        break;
                    case PostFlopOption.AllIn:
                        // Same rule as the pre-flop branch: all-in is shown only under "NL", and
                        // every other limit shows pot.
                        buttonContent = values[1].Equals("NL") ? Dic.Get("PreBiddingAllIn", null) : Dic.Get("GlobalPot", null);
                        break;
                    case PostFlopOption.Pot:
                        buttonContent = Dic.Get("GlobalPot", null);
                        break;
                    case PostFlopOption.Pot14:
                        // The pot fractions are shown as plain ratios; for example, Pot14 shows
                        // "1/4".
                        buttonContent = "1/4";
                        break;
                    case PostFlopOption.Pot13:
                        buttonContent = "1/3";
                        break;
                    case PostFlopOption.Pot12:
                        buttonContent = "1/2";
                        break;
                    case PostFlopOption.Pot23:
                        buttonContent = "2/3";
                        break;
                    case PostFlopOption.Pot34:
                        buttonContent = "3/4";
                        break;
                    case PostFlopOption.CustomPercent:
                        // Fixed English text, not looked up through Dic.Get.
                        buttonContent = "Custom %";
                        break;
                }
            }

            return buttonContent;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Provides a value to be used for the XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
