using System;
using System.Windows.Controls;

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
    }
}
