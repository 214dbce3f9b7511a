/*
 * Lays out the shared board in three rows of five card slots: the common cards and two optional
 * alternative runs. SetCards places each list into its row, with each run shifted right by the
 * number of common cards. It sets a flip flag on one slot per row and plays a deal sound.
 * SetWinningCards later passes the winning cards to the common row and to the chosen run. It
 * passes the other run its own dealt cards through SetNotInvolvingCards.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CyneNor.uc
{
    public partial class ucPublicCard : UserControl
    {
        /// <summary>
        /// The slot lists are filled once in the constructor, in left-to-right order, and every
        /// method indexes them by that position.
        /// </summary>
        List<ucCard> commUcCards;
        List<ucCard> r2tUcCards1;
        List<ucCard> r2tUcCards2;

        public ucPublicCard()
        {
            InitializeComponent();
            commUcCards = new List<ucCard>() { ucCardFlop1, ucCardFlop2, ucCardFlop3, ucCardFlop4, ucCardFlop5 };
            r2tUcCards1 = new List<ucCard>() { ucCardFlop1s1, ucCardFlop2s1, ucCardFlop3s1, ucCardFlop4s1, ucCardFlop5s1 };
            r2tUcCards2 = new List<ucCard>() { ucCardFlop1s2, ucCardFlop2s2, ucCardFlop3s2, ucCardFlop4s2, ucCardFlop5s2 };
        }

        /// <summary>
        /// With 3 common cards and 2 cards in r2tCards1, the common row fills slots 0–2 and leaves
        /// 3–4 empty. The first run leaves slots 0–2 empty and puts its two cards in slots 3 and 4.
        /// The flip flag goes only to a row that is the last one supplied: the common row when
        /// neither run is given, and the first run when the second is null.
        /// </summary>
        public void SetCards(List<Card> commCards, List<Card> r2tCards1 = null, List<Card> r2tCards2 = null)
        {
            int commCardsCount = commCards == null ? 0 : commCards.Count();
            SetCardsToSeries(commUcCards, commCards, 0, (r2tCards1 == null && r2tCards2 == null));
            SetCardsToSeries(r2tUcCards1, r2tCards1, commCardsCount, r2tCards2 == null);
            SetCardsToSeries(r2tUcCards2, r2tCards2, commCardsCount, true);

            // The sound depends only on the common cards and the first run, so a call that brings
            // only r2tCards2 plays nothing.
            if ((commCards != null && commCards.Count() > 0) || (r2tCards1 != null && r2tCards1.Count() > 0))
                SoundPlay.Play(SoundName.DealCard, this);
        }

        /// <summary>
        /// Every slot is written on each call. Slots outside the shifted range receive a null card,
        /// which replaces what they held before. The flag is true only for the slot whose index
        /// equals the last position of cards, and only when flipAnimate is set.
        /// </summary>
        private void SetCardsToSeries(List<ucCard> ucCards, List<Card> cards, int offset, bool flipAnimate)
        {
            for (int i = 0; i < ucCards.Count(); i++)
            {
                Card card = null;
                int index = i - offset;
                if (index >= 0 && cards != null && cards.Count() > index)
                {
                    card = cards[index];
                }
                ucCards[i].SetCard(card, ((cards != null && cards.Count() - 1 == index) && flipAnimate));
            }
        }

        /// <summary>
        /// The common row always gets the winning cards. Any series value other than Serie1 or
        /// Serie2 touches only the common row.
        /// </summary>
        public void SetWinningCards(List<Card> winningCards, CardsSeries series)
        {
            foreach (var item in commUcCards)
            {
                item.SetWinningCards(winningCards);
            }

            if (series == CardsSeries.Serie1)
            {
                foreach (var serie in r2tUcCards1)
                {
                    serie.SetWinningCards(winningCards);
                }

                var cardSeries2 = GetCardSeries(r2tUcCards2);
                foreach (var serie in r2tUcCards2)
                {
                    serie.SetNotInvolvingCards(cardSeries2);
                }
            }

            if (series == CardsSeries.Serie2)
            {
                foreach (var serie in r2tUcCards2)
                {
                    serie.SetWinningCards(winningCards);
                }

                var cardSeries1 = GetCardSeries(r2tUcCards1);
                foreach (var serie in r2tUcCards1)
                {
                    serie.SetNotInvolvingCards(cardSeries1);
                }
            }
        }

        /// <summary>
        /// Reads back the cards currently shown in a row, in slot order, and skips empty slots.
        /// </summary>
        private List<Card> GetCardSeries(List<ucCard> ucCardSeries)
        {
            List<Card> ret = new List<Card>();
            foreach (var item in ucCardSeries)
            {
                if (item.CurrentCard != null)
                    ret.Add(item.CurrentCard);
            }
            return ret;
        }
    }
}
