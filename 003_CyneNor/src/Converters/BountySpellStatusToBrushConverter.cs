/*
 * Maps a bounty spell status to the brush that paints it. The value's string form is parsed into
 * SpellStatus, so an enum value, its name or its number all work. NotActivated takes the
 * application's ThemeBrush resource and Activated is light yellow. Every other status, and any
 * value that does not parse, stays gray. ProvideValue returns one shared instance.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using CyneNor.Models;

namespace CyneNor.Converters
{
    public class BountySpellStatusToBrushConverter : MarkupExtension, IValueConverter
    {
        private static readonly BountySpellStatusToBrushConverter _instance =
           new BountySpellStatusToBrushConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Gray is the result the spent statuses and failed parses fall through to.
            Brush brush = Brushes.Gray;

            if (Enum.TryParse(value.ToString(), out SpellStatus status))
            {
                switch (status)
                {
                    case SpellStatus.NotActivated:
                        // If ThemeBrush is missing or is not a Brush, the as cast yields null, not
                        // gray.
                        brush = System.Windows.Application.Current.Resources["ThemeBrush"] as Brush;
                        break;
                    case SpellStatus.Activated:
                        brush = Brushes.LightYellow;
                        break;
                    case SpellStatus.Used:
                    case SpellStatus.TakenAway:
                    case SpellStatus.Wasted:
                    case SpellStatus.UsedBigBlind:
                    case SpellStatus.UsedSmallBlind:
                    case SpellStatus.Disabled:
                    default:
                        break;
                }
            }

            return brush;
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
