using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for Block.xaml
    /// </summary>
    public partial class Block : UserControl
    {
        public Block()
        {
            this.InitializeComponent();
        }
    }
}
