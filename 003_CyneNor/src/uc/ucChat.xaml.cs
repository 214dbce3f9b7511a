/*
 * Provides chat input and a message list for a table or the lobby. Text is sent as table chat when
 * Context is set, and as lobby chat otherwise. Text beginning with "#!" goes out as admin or log
 * client messages rather than chat. Incoming server messages are added, updated in place or
 * deleted in chatPanel, keyed by ids carried in Value and Value2. While the box is empty and
 * unfocused it holds a watermark text, and Send is disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace CyneNor.uc
{
    public partial class ucChat : UserControl
    {
        public ucChat()
        {
            InitializeComponent();

            // The watermark is stored as real text; GotFocus and LostFocus swap it in and out.
            txtChat.Text = Dic.Get("TableChatWatermark");

            // Setting the watermark raises TextChanged, which enables Send, so Send is disabled
            // again afterwards.
            btnSend.IsEnabled = false;
        }

        public Table Context { private get; set; }

        public void SetEnable(bool isSitAtTable, bool someoneIsAllIn)
        {
            txtChat.IsEnabled = isSitAtTable && !someoneIsAllIn;

            if (!isSitAtTable)
            {
                // disable chat when you're watching a table
                txtDisableReason.Text = Dic.Get("TableChatDisabledNotSit");
                // The reason label is hidden when the local ChatTextDisabled setting is on, but
                // the panel is dimmed either way.
                Util.SetVisible(txtDisableReason, !SettingsLocal.Current.ChatTextDisabled);
                chatPanel.Opacity = 0.2;
            }
            else
            {
                if (someoneIsAllIn)
                {
                    // disable the chat when someone is all in
                    txtDisableReason.Text = Dic.Get("TableChatDisabledAllIn");
                    Util.SetVisible(txtDisableReason, !SettingsLocal.Current.ChatTextDisabled);
                    chatPanel.Opacity = 0.2;
                }
                else
                {
                    // enable the chat
                    txtDisableReason.Visibility = Visibility.Collapsed;
                    chatPanel.Opacity = 1;
                }
            }
        }

        private void txtChat_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SendChatMsg();
            }
        }

        private void SendChatMsg()
        {
            // Text is trimmed first, so whitespace-only input sends nothing and leaves the box
            // unchanged.
            var text = txtChat.Text.Trim();

            if (string.IsNullOrEmpty(text))
                return;

            // if your text message starts with #! then the message is a command
            // for the server
            if (text.StartsWith("#!"))
            {
                // The shutdown command must match exactly after trimming. Unrecognised "#!"
                // commands send nothing, but the box is still cleared.
                if (text == "#!shutdown")
                {
                    OBROZO.Current.Send(new Server.ClientMsg()
                    {
                        Type = Server.ClientMsgType.Admin,
                        Value = 1401
                    });
                }
                else if (text.StartsWith("#!broadcast"))
                {
                    // broadcast a message to all lobby users
                    var str1 = text.Substring("#!broadcast".Length);

                    OBROZO.Current.Send(new Server.ClientMsg()
                    {
                        Type = Server.ClientMsgType.Admin,
                        Value = 1400,
                        Str1 = str1,
                    });
                }
                else if (text.StartsWith("#!log"))
                {
                    var str1 = text.Substring("#!log".Length);

                    OBROZO.Current.Send(new Server.ClientMsg()
                    {
                        Type = Server.ClientMsgType.LogError,
                        Str1 = str1,
                    });
                }
            }
            else if (Context != null)
            {
                OBROZO.Current.SendTableChatMessage(Context.Id, text);
            }
            else
            {
                OBROZO.Current.SendLobbyChatMessage(text);
            }

            // Clearing the box raises TextChanged, which disables Send.
            txtChat.Text = string.Empty;
        }

        public void AddMessage(Server.ServerMsg msg)
        {
            // A non-zero Value2 first looks for an existing entry whose Id equals Value and
            // updates that entry in place. This check runs before the delete branch, so a delete
            // whose Value matches an entry updates that entry instead.
            if (msg.Value2 != 0)
            {
                foreach (ucChatMsg ctrl in chatPanel.Children)
                {
                    if (ctrl.Id == msg.Value)
                    {
                        // update if exists; Value is used as the message id
                        ctrl.SetMessage(msg, msg.PlayerData);

                        return;
                    }
                }
            }

            // When Value3 is 1, the entry whose Id equals Value2 is removed, searching from the
            // newest. If no entry matches, nothing changes.
            if (msg.Value3 == 1)
            {
                // this is a delete message
                for (int i = chatPanel.Children.Count - 1; i >= 0; i--)
                {
                    var ctrl = chatPanel.Children[i] as ucChatMsg;
                    if (ctrl.Id == msg.Value2)
                    {
                        chatPanel.Children.RemoveAt(i);
                        return;
                    }
                }

                // we did a delete, the chat is already scrolled to the end
                // and a delete request is always the most recent message being
                // removed so we are done
                return;
            }

            // A new entry takes Value as its Id, which later updates match against.
            var control = new ucChatMsg();
            control.Id = msg.Value;

            control.SetMessage(msg, msg.PlayerData);

            chatPanel.Children.Add(control);

            // scroll chat scrool viewer to end
            chatScrool.ScrollToEnd();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            SendChatMsg();
            // Focus returns to the box so the user can keep typing after clicking Send.
            txtChat.Focus();
        }

        private void txtChat_GotFocus(object sender, RoutedEventArgs e)
        {
            // The box is cleared only when it holds exactly the watermark, so real text survives
            // refocusing.
            if (txtChat.Text == Dic.Get("TableChatWatermark"))
                txtChat.Text = string.Empty;
        }

        private void txtChat_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtChat.Text))
            {
                txtChat.Text = Dic.Get("TableChatWatermark");
                btnSend.IsEnabled = false;
            }
        }

        private void txtChat_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtChat.Text))
            {
                btnSend.IsEnabled = false;
            }
            else
            {
                btnSend.IsEnabled = true;
            }
        }
    }
}
