using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucWinner.xaml
    /// </summary>
    public partial class ucWinner : UserControl
    {
        public ucWinner()
        {
            InitializeComponent();
        }

        public int IdPlayer { get; set; }

        public long MoneyWin { get; set; }

        public void SetWinner(PlayerHand winner, Table context)
        {
            this.IdPlayer = winner.IdPlayer;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetCard(imgCard1, winner.Cards, 0);
                SetCard(imgCard2, winner.Cards, 1);
                SetCard(imgCard3, winner.Cards, 2);
                SetCard(imgCard4, winner.Cards, 3);
                SetCard(imgCard5, winner.Cards, 4);

                Util.SetVisibleDispatch(lblplusbreaker, winner.Breakers != null && winner.Breakers.Count > 0);

                SetCard(imgCardBreaker1, winner.Breakers, 0);
                SetCard(imgCardBreaker2, winner.Breakers, 1);
                SetCard(imgCardBreaker3, winner.Breakers, 2);
                SetCard(imgCardBreaker4, winner.Breakers, 3);



                lblType.Text = ResourceManager.HandTypeToString(winner.HandResult);


                if (context.Variant == VariantType2.Badugi)
                {
                    foreach (Card c in winner.Cards)
                        this.lblType.Text += " " + c.ToStringStandard();
                }

                if (context.Variant == VariantType2.TripleDraw ||
                    context.Variant == VariantType2.SingleDraw ||
                    context.Variant == VariantType2.CapSingleDraw)
                {
                    this.lblType.Text = "Lo: " + this.lblType.Text;
                }


                Player winningPlayer = context.FindPlayer(winner.IdPlayer);
                if (winningPlayer == null)
                {
                    this.lblName.Content = "Player #" + winner.IdPlayer;
                    this.imgAvatar.Source = null;
                }
                else
                {
                    this.lblName.Content = winningPlayer.Name;
                    this.imgAvatar.ImageUrl = ResourceManager.GetAvatarUrl(winningPlayer);
                }


                MoneyWin = winner.MoneyWin;


                if (winner.MoneyWin > 0)
                {
                    this.lblAmount.Content = Formatting.FormatNumberWithUnit(winner.MoneyWin, context.CurrencyPlay);
                    this.imgWin.Visibility = Visibility.Visible;
                }
                else
                {
                    this.lblAmount.Visibility = Visibility.Hidden;
                }
            }));
        }

        // Helper function per assegnare l’immagine delle carte
        private void SetCard(Image img, List<Card> cards, int index)
        {
            if (cards == null || cards.Count <= index)
            {
                img.Source = null;
                img.Visibility = Visibility.Collapsed;
                return;
            }
            img.Source = cards[index].GetImage();
            img.Visibility = Visibility.Visible;
        }

    }
}
