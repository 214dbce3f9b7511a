using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// The table's offer to tip the dealer, to strip or to replace her, at the prices the table window binds.
    /// </summary>
    public partial class ucStripDealer : UserControl
    {
        public ucStripDealer()
        {
            InitializeComponent();
        }

        public void Display(Table table)
        {
            txtStrip.Text = Dic.Get("Tip2Strip");
            txtReplace.Text = Dic.Get("TipToReplace");
            btnClose.Content = Dic.Get("GlobalCancel");
            Visibility = Visibility.Visible;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
