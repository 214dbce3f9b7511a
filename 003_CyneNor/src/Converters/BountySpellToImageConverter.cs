/*
 * Turns a PlayerSpell bound in the UI into a small spell icon or a large spell logo as an
 * ImageSource. Every picture is held in a static Lazy<ImageSource> built by CreateImage, so
 * Util.LoadEmbededImage runs for a path only when a conversion first needs that picture, and the
 * same ImageSource object is handed back after that. With no converter parameter, Convert first
 * masks a real spell whose ShowSpell is false behind the indicator image, then picks the plain,
 * active or inactive icon of the spell's variant from its Status. With the parameter "spell_logo"
 * it returns the variant's logo instead. ProvideValue hands out one shared instance, so markup can
 * use the class directly as an extension.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using CyneNor.Models;

namespace CyneNor.Converters
{
    /// <summary>
    /// Used both as a markup extension and as the IValueConverter it returns. Keeps no per-instance
    /// state, so one object can serve every binding.
    /// </summary>
    public class BountySpellToImageConverter : MarkupExtension, IValueConverter
    {
        #region Private Attribut ---------------------------------------------------------------------------------
        /// <summary>
        /// The only object ProvideValue ever returns. Convert reads nothing but its arguments and
        /// the static images, so every markup use shares this one instance.
        /// </summary>
        private static readonly BountySpellToImageConverter _instance = new BountySpellToImageConverter();

        /// <summary>
        /// Small icons for a spell slot. There is an indicator for a spell that is not to be
        /// revealed and a "more" image used for DoNotUse. Each of the seven spell variants then has
        /// a plain, an active and an inactive version, chosen by Status in Convert.
        /// </summary>
        private static readonly Lazy<ImageSource> _imgIndicator = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_indicator.png");
        private static readonly Lazy<ImageSource> _imgMore = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_more.png");
        private static readonly Lazy<ImageSource> _imgSuddenDeath = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_sudden_death_icon.png");
        private static readonly Lazy<ImageSource> _imgSuddenDeathActive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_sudden_death_icon_active.png");
        private static readonly Lazy<ImageSource> _imgSuddenDeathInactive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_sudden_death_icon_inactive.png");
        private static readonly Lazy<ImageSource> _imgRobAPlayer = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_rob_a_player_icon.png");
        private static readonly Lazy<ImageSource> _imgRobAPlayerActive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_rob_a_player_icon_active.png");
        private static readonly Lazy<ImageSource> _imgRobAPlayerInactive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_rob_a_player_icon_inactive.png");
        private static readonly Lazy<ImageSource> _imgResurrection = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_resurrecition_icon.png");
        private static readonly Lazy<ImageSource> _imgResurrectionActive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_resurrecition_icon_active.png");
        private static readonly Lazy<ImageSource> _imgResurrectionInactive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_resurrecition_icon_inactive.png");
        private static readonly Lazy<ImageSource> _imgSkipBlindOnce = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_skip_blinds_icon.png");
        private static readonly Lazy<ImageSource> _imgSkipBlindOnceActive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_skip_blinds_icon_active.png");
        private static readonly Lazy<ImageSource> _imgSkipBlindOnceInactive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_skip_blinds_icon_inactive.png");
        private static readonly Lazy<ImageSource> _imgRotateSeats = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_seat_change_icon.png");
        private static readonly Lazy<ImageSource> _imgRotateSeatsActive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_seat_change_icon_active.png");
        private static readonly Lazy<ImageSource> _imgRotateSeatsInactive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_seat_change_icon_inactive.png");
        private static readonly Lazy<ImageSource> _imgImmunity = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_immunity_icon.png");
        private static readonly Lazy<ImageSource> _imgImmunityActive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_immunity_icon_active.png");
        private static readonly Lazy<ImageSource> _imgImmunityInactive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_immunity_icon_inactive.png");
        private static readonly Lazy<ImageSource> _imgScanSpells = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_scan_icon.png");
        private static readonly Lazy<ImageSource> _imgScanSpellsActive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_scan_icon_active.png");
        private static readonly Lazy<ImageSource> _imgScanSpellsInactive = CreateImage("/SharedTheme;component/Images/BountySpells/Icons/spell_scan_icon_inactive.png");

        /// <summary>
        /// Large logos, one for each of the seven variants, returned only when the parameter is
        /// "spell_logo". HiddenSpell, NoSpell and DoNotUse have no logo and get null.
        /// </summary>
        private static readonly Lazy<ImageSource> _imgSuddenDeathLogo = CreateImage("/SharedTheme;component/Images/BountySpells/spell_sudden_death_logo.png");
        private static readonly Lazy<ImageSource> _imgRobAPlayerLogo = CreateImage("/SharedTheme;component/Images/BountySpells/spell_rob_a_player_logo.png");
        private static readonly Lazy<ImageSource> _imgResurrectionLogo = CreateImage("/SharedTheme;component/Images/BountySpells/spell_resurrection_logo.png");
        private static readonly Lazy<ImageSource> _imgSkipBlindOnceLogo = CreateImage("/SharedTheme;component/Images/BountySpells/spell_skip_blinds_logo.png");
        private static readonly Lazy<ImageSource> _imgRotateSeatsLogo = CreateImage("/SharedTheme;component/Images/BountySpells/spell_seat_change_logo.png");
        private static readonly Lazy<ImageSource> _imgImmunityLogo = CreateImage("/SharedTheme;component/Images/BountySpells/spell_immunity_logo.png");
        private static readonly Lazy<ImageSource> _imgScanSpellsLogo = CreateImage("/SharedTheme;component/Images/BountySpells/spell_scan_logo.png");

        /// <summary>
        /// Wraps the path in a Lazy so that building the static fields loads nothing. The first
        /// read of Value calls Util.LoadEmbededImage, and later reads return the cached result. A
        /// load failure therefore shows up at the first Convert that needs that image, not when the
        /// class is first touched.
        /// </summary>
        private static Lazy<ImageSource> CreateImage(string path)
        {
            return new Lazy<ImageSource>(() =>
            {
                return Util.LoadEmbededImage(path);
            });
        } 
        #endregion Private Attribut ---------------------------------------------------------------------------------

        /// <summary>
        /// Chooses between two tables of images: the small icons when parameter is null, and the
        /// logos when parameter is "spell_logo". Both tables are keyed by SpellVariant.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a PlayerSpell, null included, yields null rather than an
            // exception.
            var spell = value as PlayerSpell;
            if (spell == null)
            {
                return null;
            }
            if (parameter == null)
            {
                // A real spell that is not to be shown yet gets the indicator, so its variant is
                // not revealed. HiddenSpell and NoSpell are left to the switch below, where
                // HiddenSpell also gets the indicator and NoSpell reaches default and yields null.
                // Example: ShowSpell false with SpellVariant Immunity gives the indicator, not an
                // Immunity icon.
                if (spell.ShowSpell == false && spell.SpellVariant != BountySpellVariant.HiddenSpell && spell.SpellVariant != BountySpellVariant.NoSpell)
                {
                    return _imgIndicator.Value;
                }

                switch (spell.SpellVariant)
                {
                    case BountySpellVariant.HiddenSpell: return _imgIndicator.Value;
                    // Reached only when ShowSpell is true, because a hidden DoNotUse already
                    // returned the indicator above. Its Status is not consulted.
                    case BountySpellVariant.DoNotUse: return _imgMore.Value;
                    case BountySpellVariant.SuddenDeath:
                        // Each variant below makes the same three-way choice. Activated gives the
                        // active icon and NotActivated gives the plain icon. Any other Status
                        // value gives the inactive icon. Example: a SuddenDeath spell whose Status
                        // is neither Activated nor NotActivated gets the sudden-death inactive
                        // image.
                        if (spell.Status == SpellStatus.Activated)
                        {
                            return _imgSuddenDeathActive.Value;
                        }
                        else if (spell.Status != SpellStatus.NotActivated)
                        {
                            return _imgSuddenDeathInactive.Value;
                        }
                        else
                        {
                            return _imgSuddenDeath.Value;
                        }
                    // Same Status rule as SuddenDeath, with the RobAPlayer images.
                    case BountySpellVariant.RobAPlayer:
                        if (spell.Status == SpellStatus.Activated)
                        {
                            return _imgRobAPlayerActive.Value;
                        }
                        else if (spell.Status != SpellStatus.NotActivated)
                        {
                            return _imgRobAPlayerInactive.Value;
                        }
                        else
                        {
                            return _imgRobAPlayer.Value;
                        }
                    // Same Status rule, with the Resurrection images.
                    case BountySpellVariant.Resurrection:
                        if (spell.Status == SpellStatus.Activated)
                        {
                            return _imgResurrectionActive.Value;
                        }
                        else if (spell.Status != SpellStatus.NotActivated)
                        {
                            return _imgResurrectionInactive.Value;
                        }
                        else
                        {
                            return _imgResurrection.Value;
                        }
                    // Same Status rule, with the SkipBlindOnce images.
                    case BountySpellVariant.SkipBlindOnce:
                        if (spell.Status == SpellStatus.Activated)
                        {
                            return _imgSkipBlindOnceActive.Value;
                        }
                        else if (spell.Status != SpellStatus.NotActivated)
                        {
                            return _imgSkipBlindOnceInactive.Value;
                        }
                        else
                        {
                            return _imgSkipBlindOnce.Value;
                        }
                    // Same Status rule, with the RotateSeats images.
                    case BountySpellVariant.RotateSeats:
                        if (spell.Status == SpellStatus.Activated)
                        {
                            return _imgRotateSeatsActive.Value;
                        }
                        else if (spell.Status != SpellStatus.NotActivated)
                        {
                            return _imgRotateSeatsInactive.Value;
                        }
                        else
                        {
                            return _imgRotateSeats.Value;
                        }
                    // Same Status rule, with the Immunity images.
                    case BountySpellVariant.Immunity:
                        if (spell.Status == SpellStatus.Activated)
                        {
                            return _imgImmunityActive.Value;
                        }
                        else if (spell.Status != SpellStatus.NotActivated)
                        {
                            return _imgImmunityInactive.Value;
                        }
                        else
                        {
                            return _imgImmunity.Value;
                        }
                    // Same Status rule, with the ScanSpells images.
                    case BountySpellVariant.ScanSpells:
                        if (spell.Status == SpellStatus.Activated)
                        {
                            return _imgScanSpellsActive.Value;
                        }
                        else if (spell.Status != SpellStatus.NotActivated)
                        {
                            return _imgScanSpellsInactive.Value;
                        }
                        else
                        {
                            return _imgScanSpells.Value;
                        }
                    // NoSpell, and any other variant not listed here, yields no image.
                    default: return null;
                }
            }
            else
            {
                // Equals is called on the parameter object. A string parameter must therefore
                // match "spell_logo" exactly, case included. Any other text or type falls through
                // to the final null.
                if (parameter.Equals("spell_logo"))
                {
                    // Logos ignore ShowSpell and Status, so a masked spell still yields its real
                    // logo when asked this way.
                    switch (spell.SpellVariant)
                    {
                        case BountySpellVariant.SuddenDeath: return _imgSuddenDeathLogo.Value;
                        case BountySpellVariant.RobAPlayer: return _imgRobAPlayerLogo.Value;
                        case BountySpellVariant.Resurrection: return _imgResurrectionLogo.Value;
                        case BountySpellVariant.SkipBlindOnce: return _imgSkipBlindOnceLogo.Value;
                        case BountySpellVariant.RotateSeats: return _imgRotateSeatsLogo.Value;
                        case BountySpellVariant.Immunity: return _imgImmunityLogo.Value;
                        case BountySpellVariant.ScanSpells: return _imgScanSpellsLogo.Value;
                    }
                }
            }
            // Reached for a logo request with HiddenSpell, NoSpell or DoNotUse, or for a parameter
            // other than "spell_logo".
            return null;
        }

        /// <summary>
        /// Lets the class stand in a binding's Converter as a markup extension without a declared
        /// resource. Every use receives the shared _instance instead of a new object.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance;
        }

        /// <summary>
        /// Conversion is one-way. Turning an image back into a spell throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
