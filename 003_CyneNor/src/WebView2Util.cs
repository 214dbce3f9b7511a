/*
 * Prepares the process for WebView2. It prepends the bundled native folder that matches the
 * process bitness to PATH so the native loader can be found. Then, on a background task, it checks
 * the registry and Program Files for an installed runtime and, if none is found, downloads and
 * starts the bootstrapper installer without waiting for it. InitializeWebView2 creates a control's
 * core and navigates it, returning success as a bool and logging failures instead of throwing.
 * Calling the check first lets the PATH change apply before the core loads.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace CyneNor
{
    public static class WebView2Util
    {
        /// <summary>
        /// Set on the first call to CheckAndInstallWebView2Silently so that later calls return at
        /// once.
        /// </summary>
        private static bool _checkedAlready;

        public static void CheckAndInstallWebView2Silently()
        {
            if (_checkedAlready)
                return;

            // Set before any work is done, so a failed PATH setup or install check is not retried
            // within this process.
            _checkedAlready = true;

            try
            {
                // The process bitness, not the OS bitness, picks the folder: a 32-bit process on
                // 64-bit Windows uses win-x86.
                string runtimeId = Environment.Is64BitProcess ? "win-x64" : "win-x86";
                string nativeFolder = Path.Combine(Util.AssemblyDirectory, "runtimes", runtimeId, "native");

                string path = Environment.GetEnvironmentVariable("PATH");
                // Prepended so the bundled native folder is searched before every other PATH
                // entry; only this process's environment changes.
                Environment.SetEnvironmentVariable("PATH", nativeFolder + ";" + path);
            }
            catch (Exception ex)
            {
                Server.Logger.Log("Failed to set PATH for WebView2 native loader", ex);
            }

            // Fire-and-forget: the caller returns before the check finishes, and exceptions inside
            // the task are logged rather than surfaced.
            Task.Run(() =>
            {
                try
                {
                    if (!IsWebView2Installed())
                        DownloadAndInstallRuntimeSilently();
                }
                catch (Exception ex)
                {
                    Server.Logger.Log("WebView2 pre-check failed", ex);
                }
            });
        }

        private static bool IsWebView2Installed()
        {
            string[] keys = new string[]
            {
                @"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}",
                @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"
            };

            for (int i = 0; i < keys.Length; i++)
            {
                // Registry errors are swallowed so the next key, and then the folder check, still
                // get a chance.
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keys[i]))
                    {
                        if (key == null)
                            continue;

                        object value = key.GetValue("pv");
                        if (value != null)
                        {
                            if (Version.TryParse(value.ToString(), out Version version))
                                if (version.Major >= 87)
                                    return true;
                        }
                    }
                }
                catch
                {
                }
            }

            string pfx86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string edgeWebView = Path.Combine(pfx86, "Microsoft", "EdgeWebView", "Application");
            if (Directory.Exists(edgeWebView))
                return true;

            return false;
        }

        private static void DownloadAndInstallRuntimeSilently()
        {
            // Uses a fixed file name in the temp folder; a leftover copy from an earlier run is
            // deleted first so the download writes a fresh file.
            string bootstrapPath = Path.Combine(Path.GetTempPath(), "MicrosoftEdgeWebview2Setup.exe");

            try
            {
                if (File.Exists(bootstrapPath))
                    File.Delete(bootstrapPath);

                // The download blocks the calling thread; here that is the background task started
                // by CheckAndInstallWebView2Silently.
                using (WebClient client = new WebClient())
                    client.DownloadFile("https://go.microsoft.com/fwlink/p/?LinkId=2124703", bootstrapPath);

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = bootstrapPath;
                // Runs a quiet install without restarting. Process.Start returns once the
                // installer launches, not when it finishes, so the runtime may still be absent
                // when a control first initializes.
                psi.Arguments = "/install /quiet /norestart";
                psi.UseShellExecute = true;

                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Server.Logger.Log("WebView2 runtime silent install failed", ex);
            }
        }

        /// <summary>
        /// Awaits core creation with the default environment (null), then navigates. A missing
        /// loader DLL and any other failure are logged under different messages, and both return
        /// false instead of throwing.
        /// </summary>
        public static async Task<bool> InitializeWebView2(WebView2 browser, string url)
        {
            try
            {
                await browser.EnsureCoreWebView2Async(null);
                browser.CoreWebView2.Navigate(url);
                return true;
            }
            catch (DllNotFoundException ex)
            {
                Server.Logger.Log("Missing WebView2Loader.dll", ex);
            }
            catch (Exception ex)
            {
                Server.Logger.Log("WebView2 failed to load", ex);
            }

            return false;
        }
    }
}
