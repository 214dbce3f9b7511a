/*
 * Shows the connection screen. On its first Loaded it starts a background connect attempt and
 * polls OBROZO.Current.IsConnected for about 4 seconds. It then shows "Connected!" or an error
 * with a retry button. The retry count accumulates across attempts and appears in each error. The
 * screen hides itself when OBROZO reports a Settings custom message.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    public partial class ucConnecting : UserControl
    {
        public ucConnecting()
        {
            InitializeComponent();

            Translate();

            cmdRetry.Visibility = System.Windows.Visibility.Collapsed;
            lblError.Text = null;
            ucLoading.Visibility = Visibility.Collapsed;

            // The handler is added in the constructor and removed on Unloaded; loading the control
            // again does not re-add it.
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;

            this.Loaded += UcConnecting_Loaded;
            this.Unloaded += UcConnecting_Unloaded;
        }

        private void Translate()
        {
            lblConnecting.Text = Dic.Get("LoginConnectingToServer") + "...";
        }

        private void UcConnecting_Unloaded(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
        }

        private void Current_OnCustomMessage(OBROZO sender, Server.CustomMessageType type, object msg)
        {
            if (type == Server.CustomMessageType.Settings)
            {
                // A Settings message is what hides this screen; a successful connection only
                // changes the loading text.
                Util.SetVisibleDispatch(this, false);
            }
        }

        private int _nbRetryCount;
        private bool _loaded;

        private void UcConnecting_Loaded(object sender, RoutedEventArgs e)
        {
            // The _loaded guard starts the automatic attempt only once; later attempts come only
            // from the Retry button.
            if (!_loaded)
            {
                _loaded = true;

                // first connection attempt on load
                TryConnectAsync();
            }
        }

        private void TryConnectAsync()
        {
            imgError.Visibility = System.Windows.Visibility.Collapsed;
            cmdRetry.Visibility = System.Windows.Visibility.Collapsed;
            imgConnecting.Visibility = System.Windows.Visibility.Visible;
            ucLoading.Visibility = Visibility.Visible;
            lblError.Text = null;

            // The attempt runs as a background task, so the polling Sleep below does not block the
            // UI thread.
            Task.Factory.StartNew(TryConnect);
        }

        private void TryConnect()
        {
            try
            {
                OBROZO.Current.Connect(SettingsProgram.ServerIP, SettingsProgram.Port, true);

                // The count rises only after Connect returns. If Connect throws on the first try,
                // the error shows "#0".
                _nbRetryCount++;

                // wait for the confirmation
                var watch = new System.Diagnostics.Stopwatch();
                watch.Start();

                // IsConnected is polled every 10 ms, and polling stops once more than 4 seconds
                // have elapsed.
                while (!OBROZO.Current.IsConnected)
                {
                    System.Threading.Thread.Sleep(10);

                    // timeout
                    if (watch.Elapsed.TotalSeconds > 4)
                        break;
                }

                if (OBROZO.Current.IsConnected)
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        ucLoading.Content = "Connected!";
                    });
                }
                else
                {
                    // A timeout is turned into an exception so it reaches the same error display
                    // as a failed Connect.
                    throw new Exception("Delay too long to connect to the server");
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    // display the error message
                    lblError.Text = string.Format("#{0} {1}. {2}", _nbRetryCount, ex.Message, OBROZO.Current.LastError);
                    if (_nbRetryCount > 1)
                    {
                        lblError.Text += Environment.NewLine + Dic.Get("ErrorConnectionExtra");
                    }
                    imgConnecting.Visibility = Visibility.Collapsed;
                    imgError.Visibility = Visibility.Visible;

                    // ask for new connection retry
                    cmdRetry.Visibility = System.Windows.Visibility.Visible;
                });
            }
            finally
            {
                // The loading indicator and connecting image are hidden in every outcome, whether
                // the attempt succeeded or failed.
                Util.SetVisibleDispatch(ucLoading, false);
                Util.SetVisibleDispatch(imgConnecting, false);
            }
        }

        private void cmdRetry_Click(object sender, RoutedEventArgs e)
        {
            TryConnectAsync();
        }
    }
}
