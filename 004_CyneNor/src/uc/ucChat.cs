/*
 * Table chat panel. It enables or disables typing based on seat and all-in state and shows the
 * reason when typing is off. When Enter is pressed it sends the typed line to the server, either
 * as chat for the current table or as an admin command. Incoming server messages are appended as
 * message rows.
 */
using System;
using System.Windows.Controls;

using CyneNorServer;
using System.Windows.Input;

namespace CyneNor.uc
{
    public partial class ucChat : UserControl
    {
        public ucChat()
        {
            this.InitializeComponent();
        }

        public Table Context { private get; set; }

        /// <summary>
        /// Typing is allowed only when the user is seated and nobody is all in. In every other case
        /// a localized reason is shown.
        /// </summary>
        public void SetEnable(bool isSitAtTable, bool someoneIsAllIn)
        {
            txtChat.IsEnabled = isSitAtTable && !someoneIsAllIn;

            // Not being seated wins over the all-in reason. For example, isSitAtTable false with
            // someoneIsAllIn true shows the not-seated text.
            if (!isSitAtTable)
            {
                this.txtDisableReason.Text = Dic.Get("TableChatDisabledNotSit");
                this.txtDisableReason.Visibility = System.Windows.Visibility.Visible;
            }
            else if (someoneIsAllIn)
            {
                this.txtDisableReason.Text = Dic.Get("TableChatDisabledAllIn");
                this.txtDisableReason.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.txtDisableReason.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void txtChat_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SendMsg();
            }
        }

        private void SendMsg()
        {
            // Whitespace-only input sends nothing and leaves the box as it is.
            string chat = txtChat.Text.Trim();
            if (String.IsNullOrEmpty(chat)) return;

            // Lines starting with "#!" are treated as admin commands and are never sent as chat.
            // An unrecognised "#!" line sends nothing but is still cleared.
            if (chat.StartsWith("#!"))
            {
                if (chat == "#!shutdown")
                {
                    OBROZO.Current.Send(new ClientMsg
                        {
                            Type = ClientMsgType.MsgPoker,
                            Value = (long)ClientMsgPokerType.AdminShutdown
                        });
                }

                if (chat.StartsWith("#!broadcast"))
                {
                    // Everything after the prefix is sent, leading space included. "#!broadcast
                    // hi" gives " hi".
                    string q = chat.Substring("#!broadcast".Length);
                    OBROZO.Current.Send(new ClientMsg
                    {
                        Type = ClientMsgType.MsgPoker,
                        Value = (long)ClientMsgPokerType.AdminBroadcast,
                        Str1 = q
                    });
                }
            }
            else
            {
                // Sends the untrimmed box text. Context must already be assigned, because its Id
                // selects the table.
                OBROZO.Current.Chat(Context.Id, txtChat.Text);
            }

            txtChat.Text = String.Empty;
        }

        public void AddMessage(ServerMsg msg)
        {
            var ucChat = new ucChatMsg();
            ucChat.SetMessage(msg, msg.PlayerData);
            chatPanel.Children.Add(ucChat);

            // Scrolls to the newest message after every append, even if the user had scrolled up.
            chatScrool.ScrollToEnd();
        }
    }
}
