/*
 * Makes sure a WebView2 runtime is installed, checked at most once per process. It opens a
 * registry key under HKLM, using the WOW6432Node path on 64-bit Windows, and reads its "pv" value.
 * A missing key, a missing or non-string value, or a version whose major part is below 87 starts
 * an asynchronous download of the setup program into the temp folder. DownloadFileCompleted then
 * disposes the client and launches the setup, or reports the failure. Errors are logged or shown
 * in message boxes and are never passed on to the caller.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Windows;
using CyneNor.Server;
using Microsoft.Win32;

namespace CyneNor
{

  
    public class WebView2ControlCompability
    {
        private static string webView2SetupFileName = Path.GetTempPath() + @"MicrosoftEdgeWebview2Setup.exe";

        /// <summary>
        /// The flag is set before the check runs, so later calls do nothing even when the first
        /// check failed.
        /// </summary>
        private static bool _IsCompatiblitySet = false;
        public static void CheckIsWebView2Compatible()
        {
            if (!_IsCompatiblitySet)
            {
                _IsCompatiblitySet = true;
                try
                {
                    CheckWebView2();

                }
                catch (Exception ex)
                {
                    Logger.Log("Error checking WebView2 compatibility!", ex);

                }
            }
        }
        private static void CheckWebView2()
        {
            string Key = @"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
            // On 64-bit Windows the key is read from the WOW6432Node path instead.
            if (Environment.Is64BitOperatingSystem)
            {
                Key = @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
            }
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Key))
                {
                    if (regKey == null)
                    {
                        DownloadAndInstallWebView2();
                    }
                    else
                    {
                        var pvValue = regKey.GetValue("pv");

                        // A non-string value turns into null through "as" and triggers the
                        // install. A string that Version cannot parse throws, and the catch below
                        // shows its message. A pv whose first component is 86 also reinstalls.
                        if (string.IsNullOrEmpty(pvValue as string) || new Version(pvValue as string).Major < 87)
                        {
                            DownloadAndInstallWebView2();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, SettingsProgram.Name, MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }
        private static void DownloadAndInstallWebView2()
        {
            Uri url = new Uri("https://go.microsoft.com/fwlink/p/?LinkId=2124703");

            try
            {
                // An earlier download is deleted first, so an old file is not launched if this
                // download fails.
                if (File.Exists(webView2SetupFileName))
                {
                    File.Delete(webView2SetupFileName);
                }

                // The WebClient is not disposed here because the download is still running; the
                // completion handler disposes it.
                WebClient wc = new WebClient();

                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
                wc.DownloadFileAsync(url, webView2SetupFileName);
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message.ToString());
            }
        }
        private static void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            (sender as WebClient)?.Dispose();
            // If there was an error, this will not be null.
            if (e.Error == null)
            {
                // Starts the downloaded setup and returns at once, without waiting for the install
                // to finish.
                Process.Start(webView2SetupFileName);
            }
            else
            {
                WPFMessageBox.Show("Download failed!\n\nUnable to download WebView2 Setup, please check your connection", SettingsProgram.Name);
            }
        }
    }
}
