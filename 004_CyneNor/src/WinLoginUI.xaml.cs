using System;
using System.Windows;
using CyneNor.Server;
using CyneNor.Services;

namespace CyneNor
{
    /// <summary>
    /// The first window: logs the player in and hands over to the lobby.
    /// </summary>
    public partial class WinLoginUI : Window
    {
        private readonly LoginConnectionFlow _flow = new LoginConnectionFlow(OBROZO.Current);

        public WinLoginUI()
        {
            InitializeComponent();

            Title = SettingsProgram.Name;
            lblUserName.Text = Dic.Get("LoginUserName");
            lblPassword.Text = Dic.Get("LoginPassword");
            chkRememberMe.Content = Dic.Get("LoginRememberMe");
            cmdLogin.Content = Dic.Get("LoginButton");

            chkRememberMe.IsChecked = SettingsLocal.Current.RememberMe;
            if (SettingsLocal.Current.RememberMe)
            {
                txtUserName.Text = SettingsLocal.Current.Username;
                txtPassword.Password = SettingsLocal.Current.Password;
            }
        }

        private async void cmdLogin_Click(object sender, RoutedEventArgs e)
        {
            cmdLogin.IsEnabled = false;
            lblError.Text = Dic.Get("LoginConnectingToServer");

            await _flow.PrepareObrozoForLoginAsync();
            var obrozo = _flow.CurrentObrozo;
            MissionsService.Current.Initialize(obrozo);
            obrozo.OnConnected -= Obrozo_OnConnected;
            obrozo.OnConnected += Obrozo_OnConnected;
            obrozo.OnServerMsg -= Obrozo_OnServerMsg;
            obrozo.OnServerMsg += Obrozo_OnServerMsg;

            if (!await _flow.EnsureServerConnectionAsync())
            {
                ShowError(Dic.Get("LoginErrNoConnection"));
                return;
            }

            _flow.StartLoginAttemptTimeout(() => Dispatcher.BeginInvoke(new Action(() => ShowError(Dic.Get("LoginErrTimeout")))));
            obrozo.Connect(txtUserName.Text.Trim(), txtPassword.Password, SettingsProgram.Name, SettingsProgram.SkinId);
        }

        private void ShowError(string text)
        {
            _flow.CancelLoginAttemptTimeout();
            lblError.Text = text;
            cmdLogin.IsEnabled = true;
        }

        private void Obrozo_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            if (msg.Type != ServerMsgType.Error || sender.IsAuthenticated)
                return;

            // a refused login: the Error names its reason, shown as the LoginErr text of that name
            var name = ((Error)(int)msg.Value).ToString();
            msg.Handled();
            Dispatcher.BeginInvoke(new Action(() =>
                ShowError(Dic.Get("LoginErr" + (name.StartsWith("Login") ? name.Substring(5) : name), name))));
        }

        private void Obrozo_OnConnected(OBROZO sender, MemberProfile profile)
        {
            sender.OnConnected -= Obrozo_OnConnected;
            sender.OnServerMsg -= Obrozo_OnServerMsg;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _flow.CancelLoginAttemptTimeout();
                bool remember = chkRememberMe.IsChecked == true;
                SettingsLocal.Current.DontRememberMe = !remember;
                SettingsLocal.Current.Username = remember ? txtUserName.Text.Trim() : string.Empty;
                SettingsLocal.Current.Password = remember ? txtPassword.Password : string.Empty;
                SettingsLocal.Current.Save();

                var lobby = new WinLobbyUI();
                Application.Current.MainWindow = lobby;
                lobby.Show();
                Close();
            }));
        }
    }
}
