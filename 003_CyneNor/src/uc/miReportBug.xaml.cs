/*
 * A menu item for bug reporting. It is shown only when the profile's bug-reporting status is
 * Enabled at construction. On click it opens the report dialog or shows a message, depending on
 * the status at that moment.
 */
using CyneNor.Win;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for miReportBug.xaml
    /// </summary>
    public partial class miReportBug : MenuItem
    {
        public miReportBug()
        {
            InitializeComponent();

            this.Header = Dic.Get("ReportBug");

            // Evaluated once in the constructor. Visibility does not follow later status changes.
            var show = (OBROZO.Current.Profile.BugReportingStatus == Server.BugReportingStatus.Enabled);
            Util.SetVisible(this, show);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The status is read again here, so a status that changed since construction gets a
            // message instead of the dialog. Any other value does nothing.
            switch (OBROZO.Current.Profile.BugReportingStatus)
            {
                case Server.BugReportingStatus.Enabled:
                    var w = new WinReportBug();
                    w.Owner = Application.Current.MainWindow;
                    // A modal dialog owned by the main window, so it stays above the main window
                    // and blocks it until closed.
                    w.ShowDialog();
                    break;

                case Server.BugReportingStatus.Blocked:
                    WPFMessageBox.Show(Application.Current.MainWindow, Dic.Get("BugAlreadyReported"), Dic.Get("ReportBug"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    break;

                case Server.BugReportingStatus.Disabled:
                    WPFMessageBox.Show(Application.Current.MainWindow, Dic.Get("GlobalDisabled"), Dic.Get("ReportBug"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    break;
            }
        }
    }
}
