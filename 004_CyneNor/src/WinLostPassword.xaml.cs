using System;
using System.Windows;
using CyneNor.Server;

namespace CyneNor
{
    /// <summary>
    /// Changes the player's password, or in its other modes asks the server to mail a security code.
    /// </summary>
    public partial class WinLostPassword : Window
    {
        public WinLostPassword()
        {
            InitializeComponent();
        }

        public ActivationMode Mode { get; set; } = ActivationMode.LostPassword;

        public string Email
        {
            get { return txtEmail.Text; }
            set { txtEmail.Text = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = Dic.Get("LobbyChangePassword");
            Util.SetVisible(panelChangePassword, Mode == ActivationMode.ChangePassword);
            txtEmail.IsReadOnly = Mode == ActivationMode.ChangePassword;
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            if (Mode != ActivationMode.ChangePassword)
            {
                OBROZO.Current.Send(ClientMsg.AccountRequestSecurityCode(txtEmail.Text.Trim()));
            }
            else if (txtNewPassword.Password != txtConfirmPassword.Password)
            {
                lblResult.Text = "The new passwords differ.";
                return;
            }
            else
            {
                OBROZO.Current.Send(ClientMsg.AccountChangePassword(txtNewPassword.Password, txtOldPassword.Password));
            }
            cmdOk.IsEnabled = false;
        }

        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            Error error;
            if (msg.Type == ServerMsgType.AccountPasswordChangeResponse || msg.Type == ServerMsgType.AccountRequestSecurityCodeResponse)
                error = (Error)(int)msg.Value;
            else if (msg.Type == ServerMsgType.Error && (Error)(int)msg.Value == Error.ChangePasswordWrongOldPassword)
                error = Error.ChangePasswordWrongOldPassword;
            else
                return;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                cmdOk.IsEnabled = true;
                if (error != Error.NoError)
                    lblResult.Text = Dic.Get("Error" + error, error.ToString());
                else if (msg.Type == ServerMsgType.AccountPasswordChangeResponse)
                    Close();
                else
                    lblResult.Text = Dic.Get("LostPasswordCodeSent", "A security code was sent to your email.");
            }));
        }
    }
}
