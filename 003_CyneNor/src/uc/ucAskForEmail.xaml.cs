/*
 * Lets the user enter an email address and sends it to the server to start player alignment. Each
 * edit is trimmed, checked locally against an email pattern, and then sent for a server-side
 * uniqueness check that keeps the send button disabled until a reply arrives. Server replies come
 * through the shared OBROZO message event. A uniqueness reply only counts if it matches the text
 * currently typed. An alignment reply carrying an http or https URL opens that URL.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyneNor.Server;
using CyneNor.Services;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucAskForEmail.xaml
    /// </summary>
    public partial class ucAskForEmail : UserControl
    {
        public ucAskForEmail()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                Translate();
            }
            // The handler is attached for the life of the control; nothing here detaches it.
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
        }

        void Translate()
        {
        }

        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            // Replies are handled on the control's dispatcher, so the switch can safely touch the
            // error label, the button and the URL opener.
            Dispatcher.BeginInvoke(
                                () =>
                                {
                                    switch (msg.Type)
                                    {
                                        case ServerMsgType.AccountEmailUniqueResponse:
                                            ProcessAccountEmailUniqueResponse(msg);
                                            break;
                                        case ServerMsgType.PlayerAlignmentInitiateResponse:
                                            Uri url;
                                            // Only an absolute URL with the http or https scheme
                                            // is opened; any other text in the reply is silently
                                            // ignored.
                                            if (Uri.TryCreate(msg.Text, UriKind.Absolute, out url)
                                                && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
                                                Util.OpenUrl(url.AbsoluteUri); //open url
                                            break;
                                    }
                                });
        }

        private void ProcessAccountEmailUniqueResponse(ServerMsg msg)
        {
            // Replies for an address the user has since edited are dropped, so a late answer
            // cannot change the state of the newer text.
            if (msg.Text == txtEmailAddress.Text)
            {
                // A Value of 0 is shown as address already in use; any other value clears the
                // error and re-enables sending.
                if (msg.Value == 0)
                {
                    lblEmailError.Visibility = Visibility.Visible;
                    lblEmailError.Text = Dic.Get("AccountEmailInUse");
                    cmdSendEmailAddress.IsEnabled = false;
                }
                else
                {
                    lblEmailError.Visibility = Visibility.Collapsed;
                    cmdSendEmailAddress.IsEnabled = true;
                }
            }
        }

        private void cmdCancelAlignment_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void cmdSendEmailAddressForAlignment_Click(object sender, RoutedEventArgs e)
        {
            // The address is trimmed again here before sending; the control hides itself without
            // waiting for the reply.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.PlayerAlignmentInitiate, Str1 = txtEmailAddress.Text.Trim() });
            this.Visibility = Visibility.Collapsed;
        }

        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the element actually hit, so clicks inside the dialog content do
            // not count as a click on the backdrop and do not cancel.
            if (e.OriginalSource != Overlay)
                return;
            cmdCancelAlignment_Click(sender, e);
        }

        private void txtEmailAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            cmdSendEmailAddress.IsEnabled = true;
            // Assigning the trimmed value raises TextChanged again whenever trimming removed
            // characters.
            txtEmailAddress.Text = txtEmailAddress.Text.Trim();
            if (string.IsNullOrEmpty(txtEmailAddress.Text))
            {
                lblEmailError.Text = Dic.Get("AccountEmailEmptyError");
                lblEmailError.Visibility = Visibility.Visible;
                cmdSendEmailAddress.IsEnabled = false;
                return;
            }
            else if (!System.Text.RegularExpressions.Regex.IsMatch(txtEmailAddress.Text, @"^(([-._+0-9a-zA-Z'])+@(([0-9a-zA-Z])+([-0-9a-zA-Z])*\.)+[a-zA-Z]{2,9})$"))
            {
                lblEmailError.Text = Dic.Get("AccountInvalidEmail");
                lblEmailError.Visibility = Visibility.Visible;
                cmdSendEmailAddress.IsEnabled = false;
                return;
            }
            else //show lblEmailError = verifying
            {
                lblEmailError.Text = Dic.Get("AccountEmailVerifying") + "...";
                lblEmailError.Visibility = Visibility.Visible;
                // Sending stays disabled until ProcessAccountEmailUniqueResponse gets a nonzero
                // reply for this exact text.
                OBROZO.Current.Send(ClientMsg.VerifyEmailUnique(txtEmailAddress.Text));
                cmdSendEmailAddress.IsEnabled = false;
            }
        }
    }
}
