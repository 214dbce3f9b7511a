using Microsoft.Win32;
using CyneNor.Server;
using System;
using System.Diagnostics;
using System.IO;

namespace CyneNor
{
    /// <summary>
    /// Modifies the Browser feature control settings for the application
    /// so that the newest IE rendering engine is always used regardless
    /// of whether a DOCTYPE is present or not.
    ///
    /// Read more: http://msdn.microsoft.com/en-us/library/ee330730(v=VS.85).aspx#browser_emulation
    /// </summary>
    public class WebBrowserControlCompability
    {
        static bool _IsCompatiblitySet;

        /// <summary>
        /// Sets the feature controls.
        /// </summary>
        public static void MakeSureWebBrowserIsCompatible()
        {
            if (!_IsCompatiblitySet)
            {
                _IsCompatiblitySet = true;
                try
                {
                    SetBrowserFeatureControl();
                }
                catch (Exception ex)
                {
                    ExceptionLog.Log("error in setting browser feature setting", ex, false);
                }
            }
        }

        /// <summary>
        /// Set the FeatureControl to use the desired mode
        /// </summary>
        static void SetBrowserFeatureControl()
        {
            string appName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

            //Do not apply for visual studio
            if (string.Compare(appName, "devenv.exe", true) == 0 || string.Compare(appName, "XDesProc.exe", true) == 0)
            {
                return;
            }
            // http://msdn.microsoft.com/en-us/library/ee330730(v=vs.85).aspx#browser_emulation
            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", appName, GetBrowserEmulationMode());
            SetBrowserFeatureControlKey("FEATURE_AJAX_CONNECTIONEVENTS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_MANAGE_SCRIPT_CIRCULAR_REFS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_DOMSTORAGE", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_GPU_RENDERING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_IVIEWOBJECTDRAW_DMLT9_WITH_GDI", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_LEGACY_COMPRESSION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_LOCALMACHINE_LOCKDOWN", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_OBJECT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_BLOCK_LMZ_SCRIPT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_DISABLE_NAVIGATION_SOUNDS", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SCRIPTURL_MITIGATION", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_SPELLCHECKING", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_STATUS_BAR_THROTTLING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_TABBED_BROWSING", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_VALIDATE_NAVIGATE_URL", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_DOCUMENT_ZOOM", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_POPUPMANAGEMENT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBOC_MOVESIZECHILD", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_ADDON_MANAGEMENT", appName, 0);
            SetBrowserFeatureControlKey("FEATURE_WEBSOCKET", appName, 1);
            SetBrowserFeatureControlKey("FEATURE_WINDOW_RESTRICTIONS", appName, 0); 
            SetBrowserFeatureControlKey("FEATURE_XMLHTTP", appName, 1);
        }

        static void SetBrowserFeatureControlKey(string feature, string appName, uint value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(
                String.Concat(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\", feature), 
                RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                key.SetValue(appName, value, RegistryValueKind.DWord);
            }
        }

        static UInt32 GetBrowserEmulationMode()
        {
            int browserVersion = 7;
            using (var ieKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer",
                RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.QueryValues))
            {
                var version = ieKey.GetValue("svcVersion");
                if (null == version)
                {
                    version = ieKey.GetValue("Version");
                    if (null == version)
                        throw new System.ApplicationException("Microsoft Internet Explorer is required!");
                }
                int.TryParse(version.ToString().Split('.')[0], out browserVersion);
            }
             
            UInt32 mode = 10000; // Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 Standards mode. Default value for Internet Explorer 10.

            // Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode. Default value for applications hosting the WebBrowser Control.
            // Webpages containing standards-based !DOCTYPE directives are displayed in IE9 Standards mode. Default value for Internet Explorer 9.
            switch (browserVersion)
            {
                case 7:
                    mode = 7000;
                    break;
                case 8:
                    mode = 8000;
                    break;
                case 9:
                    mode = 9000;
                    break;
            }
            return mode;
        }
    }
}
