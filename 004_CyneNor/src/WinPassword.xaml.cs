/*
 * Asks for a private table or tournament password and reports success through DialogResult.
 * Callers set IdTable and IdTournement before showing the window. OK sends them with the trimmed
 * password and disables itself until a PrivateTablePasswordResponse arrives. The window listens
 * between Loaded and Unloaded. A Value of 1 closes the dialog, and any other value re-enables OK,
 * paints the box with the ForegroundFire brush, clears it and refocuses it for another try.
 */
using CyneNor.Server;
using System;
using System.Windows;

namespace CyneNor
{
    public partial class WinPassword : Window
    {
        public WinPassword()
        {
            InitializeComponent();

            txtPassword.Focus();

            Translate();
        }

        private void Translate()
        {
            // All three texts are looked up by key through Dic.
            Title = Dic.Get("LobbyPasswordRequired");
            lblRequestPassword.Content = Dic.Get("LobbyPasswordRequiredInfo");
            cmdOk.Content = Dic.Get("GlobalOk");
        }

        public int IdTable { get; set; }
        public int IdTournement { get; set; }

        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            if (msg.Type == ServerMsgType.PrivateTablePasswordResponse)
            {
                // The controls belong to the UI thread, so the reaction is queued onto it rather
                // than run in the caller's thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (msg.Value == 1)
                    {
                        // In WPF, setting DialogResult throws InvalidOperationException unless the
                        // window was opened with ShowDialog.
                        DialogResult = true;
                        Close();
                    }
                    else
                    {
                        cmdOk.IsEnabled = true;
                        txtPassword.Background = (System.Windows.Media.Brush)FindResource("ForegroundFire");
                        txtPassword.Password = string.Empty;
                        txtPassword.Focus();
                    }
                }));
            }
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            // Because of Trim, leading and trailing spaces are never part of the sent password.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.PrivateTablePassword, IdTable = IdTable, IdTournament = IdTournement, Str1 = txtPassword.Password.Trim() });
            // Disabled so that no second request goes out before a reply, and it is enabled again
            // only on a rejected password.
            cmdOk.IsEnabled = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }
    }
}
