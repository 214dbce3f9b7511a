using System.Windows;
using CyneNor.Services;

namespace CyneNor
{
    public partial class WinMissionsLobby : Window
    {
        public WinMissionsLobby()
        {
            InitializeComponent();
            DataContext = MissionsService.Current;
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            MissionsService.Current.Refresh();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            MissionsService.Current.Start();
        }
    }
}
