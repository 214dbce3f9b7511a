/*
 * Fills an About window with localized captions, the program name, the web site and the entry
 * assembly's version, and opens the site link in the default browser through the shell. The window
 * joins auto-logoff once it is loaded.
 */
using CyneNor.Server;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CyneNor.Win
{
    /// <summary>
    /// Interaction logic for WinAbout.xaml
    /// </summary>
    public partial class WinAbout : Window
    {
        public WinAbout()
        {
            InitializeComponent();
            Translate();

            Loaded += Win_Loaded;
        }

        private void Win_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);
        }

        private void Translate()
        {
            this.Title = Dic.Get("About");
            this.btnOK.Content = Dic.Get("GlobalOk");
            this.txtAppName.Text = SettingsProgram.Name;
            this.txtWebSite.Text = SettingsProgram.WebSite;
            // ToString(4) prints all four version parts, major.minor.build.revision.
            this.txtVersion.Text = Assembly.GetEntryAssembly().GetName().Version.ToString(4);
            // Uri's constructor throws if WebSite is not a valid absolute address.
            this.hyperlink.NavigateUri = new Uri(SettingsProgram.WebSite);
            this.hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // https://learn.microsoft.com/en-us/dotnet/api/system.windows.documents.hyperlink.requestnavigate
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the request handled stops WPF from also trying to navigate.
            e.Handled = true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
