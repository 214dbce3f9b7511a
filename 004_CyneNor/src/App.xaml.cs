/*
 * Prepares the WPF application before its first window opens: logging, two exception hooks,
 * command-line switches, a service locator serving one event aggregator, formatting and skin
 * globals, and a machine-wide single-instance check. Unless the demo server is set, a second copy
 * finds the mutex held and shuts down with code -13 instead of showing the login window. Critical
 * exceptions reported through ExceptionLog end the program with code -6.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using Prism.Events;
using System.Windows.Threading;
using CyneNor.Server;
using System.Threading;

namespace CyneNor
{
    public partial class App : Application
    {
        /// <summary>
        /// Created unowned, and the Global\ prefix makes the name visible across all sessions on
        /// the machine, so the check also covers other logged-on users.
        /// </summary>
        public static readonly Mutex Mutex = new Mutex(false, @"Global\SINGLE_INSTANCE_MUTEX_POKER_GAMEWellaLix");

        // the one event aggregator of the program, handed out by the service locator
        private static readonly IServiceLocator Locator = new EventAggregatorLocator();

        public App()
        {
            LogUtil.SetupLogging();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            ExceptionLog.OnException += ExceptionLog_OnException;

            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                // Every dash is stripped before comparing, so -bot, --bot and bare bot all switch
                // on hand logging.
                if (a != null && a.Replace("-", "") == "bot")
                {
                    HandLogger.EnableHandLogging = true;
                }
                // -server host[:port] points the client at another game server, e.g. -server localhost:14445
                if (a == "-server" && i + 1 < args.Length)
                {
                    // The pre-increment consumes the host argument so the loop skips it; with no
                    // colon only the host changes and the port keeps its setting.
                    string[] server = args[++i].Split(':');
                    SettingsProgram.ServerIP = server[0];
                    if (server.Length > 1)
                        SettingsProgram.Port = int.Parse(server[1]);
                }
            }

            // Must run before anything resolves services through ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => Locator);

            Formatting.SmartMode |= FormatingMode.ChipInK;

            CardExt.ThemeAssemblyName = "Theme";
            Util.ApplicationName      = "WellaLix";
            Util.Skin                 = "WellaLix";
            Dic.LangOverided          = SettingsProgram.GameLanguage;

            // WaitOne(0) tests without blocking, and a true result means this process now owns the
            // mutex.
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

        private sealed class EventAggregatorLocator : ServiceLocatorImplBase
        {
            private readonly IEventAggregator _eventAggregator = new EventAggregator();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                // Any type the aggregator instance implements yields the same single instance, and
                // the key is ignored.
                if (serviceType.IsInstanceOfType(_eventAggregator))
                    return _eventAggregator;
                throw new ActivationException("No " + serviceType + " is registered");
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return serviceType.IsInstanceOfType(_eventAggregator) ? new object[] { _eventAggregator } : new object[0];
            }
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            ExceptionLog.Log("Global App_DispatcherUnhandledException", ex, false);
            // Marking the exception handled lets the program keep running once it is logged.
            e.Handled = true;
        }
    }
}
