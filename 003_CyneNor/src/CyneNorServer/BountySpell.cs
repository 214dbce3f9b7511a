/*
 * Holds a player's bounty spells and turns each spell into display text. PlayerSpell stores the
 * variant, whether it may be shown, its status and its target player ids. Its two text properties
 * look up the entry for the current language in Dic.Lang, within the locally held settings for
 * that variant, and fall back when no entry matches. PlayerSpells pairs the spell captured by a
 * knockout with the list of all earned spells.
 */
using CyneNor;
using System;
using CyneNor.Server.Models;
using System.Linq;
using System.Collections.Generic;

namespace CyneNorServer
{
    /// <summary>Player spell</summary>
    [Serializable]
    public class PlayerSpell
    {
        public PlayerSpell() 
        { }

        /// <summary>Spell variant.</summary>
        public BountySpellVariant SpellVariant { get; set; }

        /// <summary>Show the spell variant to the player. If false player is presented with a question mark.</summary>
        public bool ShowSpell { get; set; }

        /// <summary>Spell is activated until a player is chosen.</summary>
        public SpellStatus Status { get; set; } = SpellStatus.NotActivated;

        /// <summary>Player ids which the spell is used against.</summary>
        public List<int> UseSpellAgainst { get; set; }

        public string SpellVariantDisplayName
        {
            // Returns null for NoSpell, DoNotUse or any spell with ShowSpell false, and the fixed
            // label for HiddenSpell. A shown real spell gets its localized CustomName, or else its
            // enum name, so Immunity with no entry for the current language yields "Immunity".
            get
            {
                // Make sure it is a valid spell for the player.
                if (!ShowSpell || SpellVariant == BountySpellVariant.HiddenSpell || SpellVariant == BountySpellVariant.NoSpell || SpellVariant == BountySpellVariant.DoNotUse)
                {
                    if (SpellVariant == BountySpellVariant.HiddenSpell)
                    {
                        return "Hidden spell";
                    }

                    return null;
                }

                var description = SettingsLocal.Current.BountySpellDescriptionModel[SpellVariant].Descriptions.FirstOrDefault(x => 
                    x.Language == Dic.Lang);
                
                if (description != null)
                {
                    return description.CustomName;
                }

                return SpellVariant.ToString();
            }
        }

        public string SpellVariantDescription
        {
            // Filters the same way as SpellVariantDisplayName, but with no entry for the current
            // language it returns an empty string, not the enum name, so null means only a
            // non-spell or unshown spell.
            get
            {
                // Make sure it is a valid spell for the player.
                if (!ShowSpell || SpellVariant == BountySpellVariant.HiddenSpell || 
                    SpellVariant == BountySpellVariant.NoSpell || SpellVariant == BountySpellVariant.DoNotUse)
                {
                    if (SpellVariant == BountySpellVariant.HiddenSpell)
                    {
                        return "This spell is currently unknown";
                    }

                    return null;
                }

                var description = SettingsLocal.Current.BountySpellDescriptionModel[SpellVariant].Descriptions.FirstOrDefault(x =>
                    x.Language == Dic.Lang);

                if (description != null)
                {
                    return description.Description;
                }

                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Player spells with BountySpell variants
    /// </summary>
    [Serializable]
    public class PlayerSpells
    {
        /// <summary>This is the bounty spell that was captured by knocking out another player.</summary>
        public PlayerSpell BountySpell { get; set; }

        /// <summary>A list of all spells that the player has earned.</summary>
        public List<PlayerSpell> EarnedSpells { get; set; }
    }
}
