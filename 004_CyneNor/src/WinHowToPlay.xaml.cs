/*
 * Opens the rules, hand rankings and rake pages in the system browser, with the constructor
 * setting each link's target and one shared handler launching it.
 */
using System.Windows;
using System;
using System.Diagnostics;
using System.Windows.Navigation;

namespace CyneNor
{
    public partial class WinHowToPlay : Window
    {
        public WinHowToPlay()
        {
            InitializeComponent();

            linkRules.NavigateUri = new Uri("http://demo.cardroom.example/html/rules.html");
            linkHandRankings.NavigateUri = new Uri("http://demo.cardroom.example/html/handrankings.html");
            linkRakeInfo.NavigateUri = new Uri("http://demo.cardroom.example/html/rakestructure.html");
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the OS open the URI with its default handler instead of
            // treating it as a program to run.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking it handled stops the Hyperlink from attempting navigation itself.
            e.Handled = true;
        }
    }
}
