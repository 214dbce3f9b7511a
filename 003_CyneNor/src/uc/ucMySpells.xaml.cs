using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CyneNor.Models;

namespace CyneNor.uc
{
    /// <summary>
    /// The player's bounty spells at a tournament table.
    /// </summary>
    public partial class ucMySpells : UserControl
    {
        public event Action OnRotateSeatsSpellActivated;

        public ucMySpells()
        {
            InitializeComponent();
        }

        public void SetSpells(PlayerSpells spells)
        {
            icSpells.ItemsSource = spells == null ? null
                : new[] { spells.BountySpell }.Concat(spells.EarnedSpells ?? Enumerable.Empty<PlayerSpell>()).Where(s => s != null && s.ShowSpell).ToList();
        }

        private void Spell_Click(object sender, RoutedEventArgs e)
        {
            var spell = (PlayerSpell)((FrameworkElement)sender).DataContext;
            if (spell.SpellVariant == BountySpellVariant.RotateSeats && spell.Status == SpellStatus.NotActivated)
                OnRotateSeatsSpellActivated?.Invoke();
        }
    }
}
