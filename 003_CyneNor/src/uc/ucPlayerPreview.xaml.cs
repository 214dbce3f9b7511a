using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// One seat of the table preview: the player's name and chips.
    /// </summary>
    public partial class ucPlayerPreview : UserControl
    {
        public ucPlayerPreview()
        {
            InitializeComponent();
        }
    }
}
