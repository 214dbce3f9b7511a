/*
 * Three WPF user controls show table state. ucPublicCard lays out a shared series of five card
 * slots, plus two more five-slot series that continue after the shared cards. ucStack draws a pile
 * of chip images whose height follows its Amount dependency property. ucWinner fills in one
 * winner's cards, name, avatar and winnings. Call SetCards before SetWinningCards, because the
 * losing series is marked from the cards its slots currently hold.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CyneNorServer;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for UCPublicCard.xaml
    /// </summary>
    public partial class ucPublicCard : UserControl
    {
        /// <summary>
        /// Each list holds the five slot controls of one series, in the order numbered 1 to 5 in
        /// the constructor, so index i is slot i of that series.
        /// </summary>
        private List<ucCard> lstCardCommunity;
        private List<ucCard> lstCardR2T1;
        private List<ucCard> lstCardR2T2;

        public ucPublicCard()
        {
            InitializeComponent();
            lstCardCommunity = new List<ucCard>()
            {
                cardFlop1,
                cardFlop2,
                cardFlop3,
                cardFlop4,
                cardFlop5
            };
            lstCardR2T1 = new List<ucCard>()
            {
                cardFlop1run2t1,
                cardFlop2run2t1,
                cardFlop3run2t1,
                cardFlop4run2t1,
                cardFlop5run2t1
            };
            lstCardR2T2 = new List<ucCard>()
            {
                cardFlop1run2t2,
                cardFlop2run2t2,
                cardFlop3run2t2,
                cardFlop4run2t2,
                cardFlop5run2t2
            };
        }

        public void SetCards(List<Card> communityCards,
            List<Card> run2TimeSeries1 = null, List<Card> run2TimeSeries2 = null)
        {
            // The two extra series start at the slot after the last shared card. Example: with 3
            // shared cards and a series of 2, slots 3 and 4 show that series' cards 0 and 1, and
            // slots 0 to 2 get null. A null shared list gives offset 0.
            var offset = communityCards == null ? 0 : communityCards.Count;
            SetCardsToSeries(lstCardCommunity, communityCards, 0);
            SetCardsToSeries(lstCardR2T1, run2TimeSeries1, offset);
            SetCardsToSeries(lstCardR2T2, run2TimeSeries2, offset);
        }

        private void SetCardsToSeries(List<ucCard> lstCardsHolder, List<Card> cards, int offset)
        {
            // Every slot is written, so a slot without a matching card gets SetCard(null) and
            // anything shown by an earlier call is replaced. The card index is i minus offset; a
            // negative index, one past the list end or a null list leaves the slot empty.
            for (int i = 0; i < lstCardsHolder.Count; i++)
            {
                Card card = null;
                var cardIndex = i - offset;
                if (cardIndex >= 0 && cards != null && cards.Count > cardIndex)
                {
                    card = cards[cardIndex];
                }
                lstCardsHolder[i].SetCard(card);
            }
        }

        /// <summary>
        /// Shared slots always get the winning cards. Only the series named by the argument also
        /// gets them. The other extra series is passed its own displayed cards as not involved. Any
        /// other series value updates only the shared slots.
        /// </summary>
        internal void SetWinningCards(List<Card> winningCards, CardsSeries series)
        {
            foreach (var card in lstCardCommunity)
            {
                card.SetWinningCards(winningCards);
            }

            if (series == CardsSeries.Series1)
            {
                foreach (var card in lstCardR2T1)
                {
                    card.SetWinningCards(winningCards);
                }
                // These cards come from what the slots show right now, so a prior SetCards call
                // decides the result.
                var lstR2T2Cards = GetCardSeries(lstCardR2T2);
                foreach (var card in lstCardR2T2)
                {
                    card.SetNotInvolvingCards(lstR2T2Cards);
                }
            }
            if (series == CardsSeries.Series2)
            {
                foreach (var card in lstCardR2T2)
                {
                    card.SetWinningCards(winningCards);
                }
                var lstR2T1Cards = GetCardSeries(lstCardR2T1);
                foreach (var card in lstCardR2T1)
                {
                    card.SetNotInvolvingCards(lstR2T1Cards);
                }
            }
        }

        /// <summary>
        /// Slots whose CurrentCard is null are skipped, so the list holds at most five cards and
        /// may be empty.
        /// </summary>
        List<Card> GetCardSeries(List<ucCard> ucCardSeries)
        {
            List<Card> lstCard = new List<Card>();
            foreach (var ucCard in ucCardSeries)
            {
                if (ucCard.CurrentCard != null)
                {
                    lstCard.Add(ucCard.CurrentCard);
                }
            }

            return lstCard;
        }
    }

    public partial class ucStack : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The change callback only asks for a redraw, because the pile itself is painted in
        /// OnRender.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AmountProperty =
            System.Windows.DependencyProperty.Register("Amount",
                typeof(long),
                typeof(ucStack),
                new System.Windows.PropertyMetadata(OnAmountChange)
                );

        /// <summary>
        /// Image drawn once per chip in OnRender; it is replaced through SetChipImage.
        /// </summary>
        private System.Windows.Media.ImageSource _imgSource;

        /// <summary>
        /// Текущее значение стэка
        /// </summary>
        public long Amount
        {
            get { return (long)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
        }

        private static void OnAmountChange(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            (d as ucStack)?.SetChipVisibility();
        }

        private void SetChipVisibility()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // In the bet-chip mode each chip sits 4 units above the one below it instead of 2.
            var chipHeight = SettingsUser.ChipMode == ChipImageMode.ImgCircleBetChip ? 4 : 2;
            // At most 11 chips are drawn however large Amount is, and none when Amount is 0 or
            // negative. Example: Amount 3 with a step of 2 draws 25 by 21 rectangles at y 27, 25
            // and 23, each later one higher up.
            for (var i = 0; i <= 10; ++i)
            {
                if (i >= Amount)
                {
                    break;
                }

                var rec = new Rect(0, (27 - (chipHeight * i)), 25, 21);
                drawingContext.DrawImage(_imgSource, rec);
            }
        }

        public void SetChipImage(System.Windows.Media.ImageSource source)
        {
            // This is a reference comparison, so passing the same source again skips the child
            // updates and the redraw.
            if (source == _imgSource)
                return;

            _imgSource = source;
            // Besides the drawn pile, every child of s is given the same source.
            foreach (var child in s.Children)
            {
                (child as Image).Source = source;
            }
            InvalidateVisual();
        }

        public ucStack()
        {
            InitializeComponent();
        }

        internal void SetAmount(long newValue, bool instant)
        {
            var d = TimeSpan.FromSeconds(.5);
            var amount = this.Amount;
            // Only an increase animates over half a second. Decreases, instant requests and
            // enabled hand logging jump straight to the new value with a zero duration.
            if (newValue < amount || instant || HandLogger.EnableHandLogging)
            {
                d = TimeSpan.Zero;
            }
            var sb = new System.Windows.Media.Animation.Storyboard();
            System.Windows.Media.Animation.Storyboard.SetTarget(sb, this);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(sb, new PropertyPath("Amount"));
            // The animation starts from the current Amount, and each value it produces goes
            // through OnAmountChange and triggers a redraw.
            var ani = new System.Windows.Media.Animation.Int64Animation(this.Amount, newValue, new Duration(d));
            sb.Children.Add(ani);
            sb.Begin();
        }

        private void UserControl_Unloaded(object sender,
System.Windows.RoutedEventArgs e)
        {
            // Clears the child image sources when the control is unloaded.
            foreach (var child in s.Children)
            {
                (child as Image).Source = null;
            }
        }
    }

    /// <summary>
    /// Interaction logic for ucWinner.xaml
    /// </summary>
    public partial class ucWinner : UserControl
    {
        public int IdPlayer { get; set; }
        public long MoneyWin { get; set; }

        public ucWinner()
        {
            InitializeComponent();
        }

        public void SetWinner(PlayerHand winner, Table context)
        {
            // IdPlayer is set right away, while everything else, including MoneyWin, is filled in
            // later on the dispatcher.
            IdPlayer = winner.IdPlayer;
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                SetCard(imgCard1, winner.Cards, 0);
                SetCard(imgCard2, winner.Cards, 1);
                SetCard(imgCard3, winner.Cards, 2);
                SetCard(imgCard4, winner.Cards, 3);
                SetCard(imgCard5, winner.Cards, 4);
                // The label is shown only when at least one breaker card exists. Up to four
                // breakers are displayed and any further ones are ignored.
                Util.SetVisibleDispatch(lblplusbreaker, winner.Breakers != null && winner.Breakers.Count > 0);
                SetCard(imgCardBreaker1, winner.Breakers, 0);
                SetCard(imgCardBreaker2, winner.Breakers, 1);
                SetCard(imgCardBreaker3, winner.Breakers, 2);
                SetCard(imgCardBreaker4, winner.Breakers, 3);
                lblType.Text = ResourceManager.HandTypeToString(winner.HandResult);
                var player = context.FindPlayer(winner.IdPlayer);
                // A player not found at the table gets a numbered placeholder name and no avatar.
                if (player == null)
                {
                    lblName.Content = "Player #" + winner.IdPlayer;
                    imgAvatar.Source = null;
                }
                else
                {
                    lblName.Content = player.Name;
                    imgAvatar.ImageUrl = ResourceManager.GetAvatarUrl(player);

                }
                MoneyWin = winner.MoneyWin;
                // A positive amount is shown with the table's currency unit along with the win
                // image. Zero or less hides the amount label.
                if (winner.MoneyWin > 0)
                {
                    lblAmount.Content = winner.MoneyWin.FormatNumberWithUnit(context.CurrencyPlay);
                    imgWin.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lblAmount.Visibility = System.Windows.Visibility.Hidden;
                }
            }));
        }

        private void SetCard(Image img, List<Card> cards, int index)
        {
            // A null list or an index past its end collapses the image, so it takes no layout
            // space.
            if (cards == null || cards.Count <= index)
            {
                img.Source = null;
                img.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            img.Source = cards[index].GetImage();
            img.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
