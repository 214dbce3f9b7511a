/*
 * A menu item whose visibility follows the showLeaderboard skin setting and which opens the
 * leaderboard link in an internal browser window. Visibility is recomputed on every
 * settings-change event.
 */
using CyneNor.Server;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for miLoaderboard.xaml
    /// </summary>
    public partial class miLeaderboard : MenuItem
    {
        public miLeaderboard()
        {
            InitializeComponent();

            Header = Dic.Get("LobbyLeaderboard");
            OBROZO.Current.OnSkinSettingsChanged += Current_OnSkinSettingsChanged;
            Click += MiLeaderboard_Click;
        }

        private void Current_OnSkinSettingsChanged()
        {
            // A null SkinSettings hides the item.
            bool shouldShow = OBROZO.Current.SkinSettings != null && OBROZO.Current.SkinSettings.showLeaderboard;
            Util.SetVisibleDispatch(this, shouldShow);
        }

        private void MiLeaderboard_Click(object sender, RoutedEventArgs e)
        {
            // Re-checks settings and link at click time, so a missing link makes the click do
            // nothing.
            if (!string.IsNullOrEmpty(OBROZO.Current.SkinSettings?.leaderboardLink))
            {
                Util.DisplayUrlInInternalBrowser(OBROZO.Current.SkinSettings.leaderboardLink, Application.Current.MainWindow, false, 800, 700, Dic.Get("LobbyLeaderboard"));
            }
        }
    }
}
