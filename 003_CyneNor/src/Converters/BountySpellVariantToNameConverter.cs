/*
 * Gives the display name of a bounty spell variant in the current language. Convert parses the
 * bound value's text as a BountySpellVariant and looks that variant up in
 * SettingsLocal.Current.BountySpellDescriptionModel. It returns the CustomName of the first
 * description whose Language equals Dic.LangOverided. If no description matches it falls back to
 * the enum name, and if the text is not a variant it returns a fixed marker string.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using CyneNor.Models;
using CyneNor.Server;

namespace CyneNor.Converters
{
    public class BountySpellVariantToNameConverter : MarkupExtension, IValueConverter
    {
        #region Private Attribut ---------------------------------------------------------------------------------
        private static readonly BountySpellVariantToNameConverter _instance = new BountySpellVariantToNameConverter(); 
        #endregion Private Attribut ---------------------------------------------------------------------------------

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parsing ToString text accepts both an enum value and its name as a string.
            // Enum.TryParse also succeeds for numeric text.
            if (Enum.TryParse(value.ToString(), out BountySpellVariant spellVariant))
            {
                // With several descriptions for one language only the first counts. With none,
                // FirstOrDefault gives null and the enum name is used.
                BountySpellDescription desc = SettingsLocal.Current.BountySpellDescriptionModel[spellVariant].Descriptions.FirstOrDefault(x => x.Language == Dic.LangOverided);
                if (desc != null)
                {
                    return desc.CustomName;
                }
                return spellVariant.ToString();
            }
            return "*** spell not found ***";
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
