/*
 * Maps a bounty spell status to display text, parsing the value's string form into SpellStatus the
 * same way the brush converter does. Each listed status has a fixed English label. The converter
 * parameter matters only for NotActivated, where it chooses between tooltip wording and button
 * caption. ProvideValue returns one shared instance.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Models;

namespace CyneNor.Converters
{
    public class BountySpellStatusToTextConverter : MarkupExtension, IValueConverter
    {
        private static readonly BountySpellStatusToTextConverter _instance =
            new BountySpellStatusToTextConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The empty string is returned whenever parsing fails or the default branch is taken,
            // so the bound text renders blank.
            string text = string.Empty;

            if (Enum.TryParse(value.ToString(), out SpellStatus status))
            {
                switch (status)
                {
                    case SpellStatus.NotActivated:
                        // The comparison is exact and case-sensitive. A null, non-string or
                        // different parameter gives the "Use spell" caption, while "for_tooltip"
                        // gives "Available".
                        if (parameter is string s && s.Equals("for_tooltip"))
                        {
                            text = "Available";
                        }
                        else
                        {
                            text = "Use spell";
                        }
                        break;
                    case SpellStatus.Activated:
                        text = "Activated";
                        break;
                    case SpellStatus.Used:
                        text = "Used";
                        break;
                    case SpellStatus.TakenAway:
                        text = "Taken Away";
                        break;
                    case SpellStatus.Wasted:
                        text = "Wasted";
                        break;
                    case SpellStatus.UsedBigBlind:
                        text = "Used Big Blind";
                        break;
                    case SpellStatus.UsedSmallBlind:
                        text = "Used Small Blind";
                        break;
                    case SpellStatus.Disabled:
                        text = "Disabled";
                        break;
                    default:
                        break;
                }
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }
    }
}
