/*
 * Turns a bound collection of earned PlayerSpell items into a shorter list for display, with the
 * binding's ConverterParameter choosing the mode. A null parameter or "player" keeps only
 * NotActivated and Activated spells. "player" and "tour_lobby" then cap the list at four entries
 * plus one DoNotUse marker item when more than four remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Models;

namespace CyneNor.Converters
{
    public class BountyEarnedSpellsToShortListConverter : MarkupExtension, IValueConverter
    {
        private static readonly BountyEarnedSpellsToShortListConverter _instance = new BountyEarnedSpellsToShortListConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other value type, including a plain List, yields null because only
            // ObservableCollection is accepted.
            ObservableCollection<PlayerSpell> earned = value as ObservableCollection<PlayerSpell>;
            if (earned == null)
            {
                return null;
            }

            // Copies into a new list so the removals below leave the bound collection untouched.
            List<PlayerSpell> earnedSp = earned.ToList();
            if (parameter == null || (parameter != null && parameter.Equals("player")))
            {
                earnedSp.RemoveAll(x => x.Status != SpellStatus.NotActivated && x.Status != SpellStatus.Activated);
            }

            if (earnedSp != null && earnedSp.Count > 4 && parameter != null)
            {
                // Example: six remaining spells with "player" become the first four plus one
                // DoNotUse item, five in all. A null parameter never truncates, and "tour_lobby"
                // truncates without filtering by status.
                if (parameter.Equals("player") || parameter.Equals("tour_lobby"))
                {
                    earnedSp.RemoveRange(4, earnedSp.Count - 4);
                    earnedSp.Add(new PlayerSpell { SpellVariant = BountySpellVariant.DoNotUse });
                }
            }

            return earnedSp;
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
