using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using NetSparkleUpdater.UI.WPF;
using CyneNor;
using CyneNor.Server;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

public class UpdateManager
{
    private SparkleUpdater _sparkle;

    public UpdateManager()
    {
        #region appcast update and signature info
        string appcastUrl = "https://" + SettingsProgram.ServerIP + "/Appcast_" + SettingsProgram.Name + ".xml";
        string publicKey = "PLNqt3EjK833gNLgPz67PsBlP8tmhSQaWE2/4fPH7q8=";
        #endregion

        System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().ManifestModule.FullyQualifiedName);

        #region sparkle options
        SecurityMode securityMode = SecurityMode.OnlyVerifySoftwareDownloads;
        IUIFactory uIFactory = new UIFactory(IconUtilities.ToImageSource(icon))
        {
            ProcessWindowAfterInit = (Window window, UIFactory factory) =>
            {
                TextBlock.SetFontWeight(window, FontWeights.Normal);
                TextBlock.SetFontSize(window, 16);
                TextBlock.SetForeground(window, Brushes.DimGray);
                window.Background = Brushes.White;
            },
        };
        _sparkle = new SparkleUpdater(appcastUrl,
            new Ed25519Checker(securityMode, publicKey))
        {
            RelaunchAfterUpdate = true,
            UIFactory = uIFactory,
            UseNotificationToast = false,
            CustomInstallerArguments = "/silent"
        };
        #endregion

        _sparkle.UIFactory.HideSkipButton = true;
        _sparkle.UIFactory.HideReleaseNotes = true;
        _sparkle.UIFactory.HideRemindMeLaterButton = true;
        _sparkle.AppCastHelper.SignatureFileExtension = "txt";
        _sparkle.CloseApplicationAsync += (() =>
        {
            Util.DeleteTxtFilesFromExecutionFolder();
            Application.Current.Dispatcher.Invoke(new Action((() =>
            {
                Application.Current.Shutdown();
            })));
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Silently check for updates and inform user if there is any in less specific way 
    /// </summary>
    public async Task CheckForUpdatesAsync()
    {
        UpdateInfo info = await _sparkle.CheckForUpdatesQuietly();
        if (info.Status == UpdateStatus.UpdateAvailable)
        {
            if (info.Updates?.Count > 0)
            {
                AppCastItem lastUpdate = info.Updates[0];
                Logger.DebugLog($"Update found {lastUpdate.Title} [{lastUpdate.PublicationDate}]");
                await _sparkle.CheckForUpdatesAtUserRequest();
            }
        }
    }
}
