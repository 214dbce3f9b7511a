/*
 * Displays one chat message as a sender label and text. The label is the player's name if known,
 * then "Player #id" for a nonzero id, otherwise "System".
 */
using System.Windows.Controls;

using CyneNorServer;

namespace CyneNor.uc
{
    public partial class ucChatMsg : UserControl
    {
        public ucChatMsg()
        {
            this.InitializeComponent();
        }

        public void SetMessage(ServerMsg msg, Player p)
        {
            if (p == null)
            {
                if (msg.IdPlayer != 0)
                {
                    this.lblName.Text = "Player #" + msg.IdPlayer.ToString();
                }
                else
                {
                    this.lblName.Text = "System";
                }
            }
            else
            {
                this.lblName.Text = p.Name;
            }
            this.lblMsg.Text = msg.Text;
        }
    }
}
