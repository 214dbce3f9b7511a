using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            this.InitializeComponent();
        }
    }
}
