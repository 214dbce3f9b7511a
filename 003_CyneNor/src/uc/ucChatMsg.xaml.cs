/*
 * Renders one chat entry with sender name, avatar, text and local time, styled by who sent it. Id
 * is the key ucChat uses to update or delete the entry.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyneNor.uc
{
    public partial class ucChatMsg : UserControl
    {
        public ucChatMsg()
        {
            InitializeComponent();
        }

        public long Id { get; set; }

        public void SetMessage(Server.ServerMsg msg, Server.Player p)
        {
            // Without player data, a non-zero IdPlayer shows a numbered placeholder name, while
            // zero is styled as the administrator in green.
            if (p == null)
            {
                // its an admin?
                if (msg.IdPlayer != 0)
                {
                    lblName.Text = "Player #" + msg.IdPlayer.ToString();
                }
                else
                {
                    // admin text!
                    lblName.Text = "Administrator";
                    lblName.Foreground = Brushes.LimeGreen;
                    Baloon.Background = Brushes.LimeGreen;
                    lblMsg.Foreground = Brushes.Black;
                }
            }
            else
            {
                imgAvatar.ImageUrl = ResourceManager.GetAvatarUrl(p);
                lblName.Text = p.Name;

                // A message whose IdPlayer equals our own id gets a dark balloon with white text.
                if (OBROZO.Current.MyId == msg.IdPlayer)
                {
                    // highlight our own message
                    Baloon.Background = Brushes.DarkGray;
                    lblMsg.Foreground = Brushes.White;
                }
            }

            // set the chat message
            lblMsg.Text = msg.Text;

            // convert the time
            if (!string.IsNullOrEmpty(msg.Date))
            {
                // The date is parsed with en-US rules whatever the user's locale, converted to
                // local time and shown with the current culture's short date and time pattern. On
                // failure, the time is blanked and the raw string is logged. An empty Date leaves
                // lblTime unchanged, so an updated entry keeps its earlier time.
                try
                {
                    lblTime.Text = DateTime.Parse(msg.Date, new CultureInfo("en-US")).ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
                }
                catch
                {
                    lblTime.Text = string.Empty;
                    Server.Logger.Log("Cannot parse chat Date string: " + msg.Date);
                }
            }
        }
    }
}
