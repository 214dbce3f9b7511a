/*
 * Shows the local player's hole cards after they fold. Cards are redrawn each time hidden cards
 * are dealt to the local player; the control is shown when that player folds and hidden when the
 * game goes back to waiting for players.
 */
using CyneNor.Server;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CyneNor.uc
{
    public partial class ucFold : UserControl
    {
        public ucFold()
        {
            InitializeComponent();

            // Localized text is only loaded at run time, not in the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }

        private void Translate()
        {
            this.lblFold.Text = Dic.Get("TableYouFolded");
        }

        public void OnTableMsg(ServerMsg msg, Player me)
        {
            if (msg.Type == ServerMsgType.GameStatusChanged
                && msg.Value == (byte)GameStatus.WaitingPlayers)
            {
                this.SetVisible(false);
            }
            else if (msg.Type == ServerMsgType.SendCardHidden
                && msg.IdPlayer == OBROZO.Current.MyId)
            {
                // Keeps the first child of g and removes the cards added by the previous deal, so
                // the old cards are replaced, not stacked.
                if (this.g.Children.Count > 1)
                {
                    this.g.Children.RemoveRange(1, this.g.Children.Count - 1);
                }

                if (me.Cards != null)
                {
                    for (int i = 0; i < me.Cards.Count; i++)
                    {
                        var ucCard = new ucCard();
                        ucCard.SetCard(me.Cards, i, false);
                        ucCard.HorizontalAlignment = HorizontalAlignment.Left;
                        ucCard.Width = 54;
                        // Each card is shifted 20 pixels from the one before, so the 54-pixel
                        // cards overlap in a fan.
                        ucCard.Margin = new Thickness(20 * i, 0, 0, 0);

                        this.g.Children.Add(ucCard);
                    }
                }
            }
            else if (msg.Type == ServerMsgType.Fold
                && msg.IdPlayer == OBROZO.Current.MyId)
            {
                this.SetVisible(true);
            }
        }
    }
}
