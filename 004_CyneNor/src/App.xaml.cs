using System;
using System.Windows;
using System.Windows.Threading;
using CyneNor.Server;
using System.Threading;

namespace CyneNor
{
    public partial class App : Application
    {
        public static readonly Mutex Mutex = new Mutex(false, @"Global\SINGLE_INSTANCE_MUTEX_POKER_GAMEWellaLix");

        public App()
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            ExceptionLog.OnException += ExceptionLog_OnException;

            foreach (string a in Environment.GetCommandLineArgs())
            {
                if (a != null && a.Replace("-", "") == "bot")
                {
                    HandLogger.EnableHandLogging = true;
                }
            }

            Formatting.SmartMode |= FormatingMode.ChipInK;

            CardExt.ThemeAssemblyName = "Theme";
            Util.ApplicationName      = "WellaLix";
            Util.Skin                 = "WellaLix";
            Dic.LangOverided          = SettingsProgram.GameLanguage;

            if (!SettingsProgram.IsDemoServer && !Mutex.WaitOne(0, false))
            {
                MessageBox.Show("Game is already running", "Cannot start game", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown(-13);
                return;
            }

            StartupUri = new Uri("WinLoginUI.xaml", UriKind.Relative);
        }

        private void ExceptionLog_OnException(string msg, Exception ex, bool critical)
        {
            if (critical)
            {
                WPFMessageBox.Show(ex.Message, msg, MessageBoxButton.OK, MessageBoxImage.Stop);
                Shutdown(-6);
            }
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            ExceptionLog.Log("Global App_DispatcherUnhandledException", ex, false);
            e.Handled = true;
        }
    }
}
