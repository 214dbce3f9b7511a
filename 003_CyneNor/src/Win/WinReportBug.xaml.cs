/*
 * Collects and sends a bug report. The user picks where the problem happened from a fixed list,
 * describes it and can attach a screenshot. Submit is enabled only when both a description and a
 * place are given. On submit, the screenshot is size-checked, compressed to JPEG and
 * base64-encoded, then sent with the other fields in one ReportBug ClientMsg through
 * OBROZO.Current. The server's ReportBugResponse comes back through OnServerMsg, where known error
 * codes show a message box before the window closes.
 */
using CyneNor.Server;
using System;
using System.IO;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyneNor.Win
{
    /// <summary>
    /// Interaction logic for WinReportBug.xaml
    /// </summary>
    public partial class WinReportBug : Window
    {
        /// <summary>
        /// Measured in kilobytes: the check compares against 5000 * 1024 = 5,120,000 bytes.
        /// </summary>
        const int MAX_FILESIZE = 5000; // 5 MB
        public WinReportBug()
        {
            InitializeComponent();
            Translate();

            Loaded += Win_Loaded;

            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            // Unsubscribing on Closed stops the shared OBROZO.Current event from calling into a
            // closed window.
            Closed += (s, e) => OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }

        private void Win_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);

            // These English strings are sent unchanged as Str1 of the report.
            cbGamePlaces.Items.Add("Login");
            cbGamePlaces.Items.Add("Lobby");
            cbGamePlaces.Items.Add("Game Rules");
            cbGamePlaces.Items.Add("Cash Game Table");
            cbGamePlaces.Items.Add("Tournament");
            cbGamePlaces.Items.Add("Cashier");
            cbGamePlaces.Items.Add("Menu");
            cbGamePlaces.Items.Add("Other");
        }
        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            // Other message types are ignored. Any error code not listed here shows no box, yet
            // every ReportBugResponse closes the window.
            if (msg.Type == ServerMsgType.ReportBugResponse)
            {
                if (msg.ErrorCode == Error.BugReportingBlocked)
                    WPFMessageBox.Show(this, "Send report is blocked.", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                else if (msg.ErrorCode == Error.BugReportingDisabled)
                    WPFMessageBox.Show(this, "Send report is disabled.", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                else if (msg.ErrorCode == Error.BugReportingException)
                    WPFMessageBox.Show(this, "Bug report not sent successfully. Please try again.", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                else if (msg.ErrorCode == Error.Unknown)
                    WPFMessageBox.Show(this, "Invalid report entry.", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                // The close is queued on the window's dispatcher after any message box has
                // returned.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
            }
        }
        private void Translate()
        {
            this.Title = Dic.Get("ReportBug");
            this.txtGamePlace.Text = Dic.Get("SelectReportBugPlace");
            this.txtEnterDescription.Text = Dic.Get("ReportBugEnterDescription");
            this.lblScreenshot.Text = Dic.Get("ScreenshotOptional");
            this.btnBrowse.Content = Dic.Get("GlobalBrowse");
            this.runImageFormats.Text = Dic.Get("AccountImageFormats");
            this.runImageSize.Text = Dic.Get("AccountImageSize");
            this.btnSubmit.Content = Dic.Get("GlobalSubmit");
            this.btnCancel.Content = Dic.Get("GlobalCancel");
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = false;
            dialog.InitialDirectory = @"C:\";
            dialog.Filter = "Image files (*.jpg;*.jpeg;*.png;*.tif;*.gif)|*.jpg;*.jpeg;*.png;*.tif;*.gif";
            // ShowDialog returns a nullable bool; only true (OK) replaces the path, so cancelling
            // keeps the earlier choice.
            if (dialog.ShowDialog() == true)
            {
                this.tbScreenshotPath.Text = dialog.FileName;
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button is re-enabled only on the two screenshot failures below. After a send
                // it stays disabled until the response closes the window.
                btnSubmit.IsEnabled = false; // so user can't click it multiple times

                string img64 = string.Empty;
                // Without a screenshot, Str3 is sent as an empty string.
                if (!string.IsNullOrEmpty(this.tbScreenshotPath.Text))
                {
                    // If the file is missing, reading Length throws, and the outer catch logs the
                    // error.
                    FileInfo fi = new FileInfo(this.tbScreenshotPath.Text);
                    // For example, a 6,000,000-byte file is over 5,120,000 and is rejected before
                    // it is loaded.
                    if (fi.Length > MAX_FILESIZE * 1024)
                    {
                        WPFMessageBox.Show(this, "Image size is larger then 5 MB!", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        tbScreenshotPath.Focus();
                        btnSubmit.IsEnabled = true;
                        return;
                    }
                    try
                    {
                        // The using block disposes the image after compression; any failure while
                        // loading or compressing lands in the catch below.
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(this.tbScreenshotPath.Text))
                            img64 = Convert.ToBase64String(Util.CompressToJpg(image));
                    }
                    catch
                    {
                        WPFMessageBox.Show(this, "Invalid screenshot file. Please try again.", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        tbScreenshotPath.Focus();
                        btnSubmit.IsEnabled = true;
                        return;
                    }
                }
                // The report travels as one message, and the reply arrives later through
                // Current_OnServerMsg.
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.ReportBug,
                    Str1 = this.cbGamePlaces.SelectedItem.ToString(),
                    Str2 = this.txtIssueDescription.Text,
                    Str3 = img64,
                    Str4 = "Windows", // platform
                    Str5 = Assembly.GetEntryAssembly().GetName().Version.ToString(4) // version
                });
            }
            catch (Exception ex)
            {
                Logger.Log("Problem to report bug.", ex, true);
            }
        }

        private void txtIssueDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both handlers apply the same rule, so changing either field re-checks whether Submit
            // can be used.
            this.btnSubmit.IsEnabled = this.txtIssueDescription.Text.Length > 0 && this.cbGamePlaces.SelectedItem != null;
        }

        private void cbGamePlaces_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.btnSubmit.IsEnabled = this.txtIssueDescription.Text.Length > 0 && this.cbGamePlaces.SelectedItem != null;
        }
    }
}
