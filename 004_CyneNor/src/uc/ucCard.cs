/*
 * Shows one playing card as an image and plays highlight animations on it when it is among a
 * hand's winning cards or among the cards left out of the result. SetCard stores the card in
 * CurrentCard and draws it. The two list-matching methods compare against that stored card. While
 * the control is loaded it listens for user settings being saved and redraws the current card's
 * image each time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Configuration;

using CyneNorServer;

namespace CyneNor.uc
{
    public partial class ucCard : UserControl
    {
        public ucCard()
        {
            this.InitializeComponent();
            if (Util.IsDesignMode()) return;
        }

        /// <summary>
        /// Redraws from CurrentCard, or clears the image when there is no card, whenever user
        /// settings are saved. BeginInvoke queues the change on the control's dispatcher instead of
        /// running it inside the saving handler.
        /// </summary>
        void Current_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                image.Source = CurrentCard == null ? null : CurrentCard.GetImage();
            }));
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Subscribed on Loaded and removed on Unloaded, so an unloaded card stops reacting.
            // Removing with a new delegate instance works because delegates compare equal by
            // target and method.
            SettingsUser.Current.SettingsSaving += new SettingsSavingEventHandler(Current_SettingsSaving);
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SettingsUser.Current.SettingsSaving -= new SettingsSavingEventHandler(Current_SettingsSaving);
        }

        /// <summary>
        /// Null means the slot is empty. The settings handler and both matching methods read this
        /// value, so it must stay in step with the image SetCard draws.
        /// </summary>
        public Card CurrentCard { get; set; }

        public void SetCard(IList<Card> cards, int index)
        {
            // A null list or an index past the end clears the slot rather than throwing. With 3
            // cards, index 3 gives 3 <= 3, so the slot is cleared; index 2 shows cards[2].
            if (cards == null || cards.Count <= index)
            {
                SetCard(null);
                return;
            }

            SetCard(cards[index]);
        }

        public void SetCard(Card c)
        {
            this.CurrentCard = c;

            if (c == null)
            {
                image.Source = null;
                return;
            }

            image.Source = this.CurrentCard.GetImage();
        }

        /// <summary>
        /// Matches by Number and Suit, not by reference, so card objects sent separately by the
        /// server still match. The lock serialises this with SetNotInvolvingCards on the same
        /// control. An empty slot or an empty list does nothing.
        /// </summary>
        internal void SetWinningCards(List<Card> winningCards)
        {
            lock (this)
            {
                if (this.CurrentCard == null) return;
                foreach (var c in winningCards)
                {
                    if (this.CurrentCard.Number == c.Number && this.CurrentCard.Suit == c.Suit)
                    {
                        ShowAsWinner();
                        // Returns on the first match so the animation starts at most once per
                        // call.
                        return;
                    }
                }
            }
        }

        public void ShowAsWinner()
        {
            // Animations are skipped entirely while hand logging is enabled.
            if (HandLogger.EnableHandLogging) return;
            
            // Both storyboards are looked up by key in this control's resources and started on the
            // dispatcher thread.
            card.Dispatcher.BeginInvoke(new Action(() =>
            {
                ((System.Windows.Media.Animation.Storyboard)this.Resources["PopUpAnimation"]).Begin(card);
                ((System.Windows.Media.Animation.Storyboard)this.Resources["GlowAnimation"]).Begin(glow);
            }));
        }

        internal void SetNotInvolvingCards(List<Card> notInvolvingCards)
        {
            lock (this)
            {
                if (this.CurrentCard == null) return;
                // Same value match as SetWinningCards, but it starts the not-involving animation
                // instead.
                foreach (var c in notInvolvingCards)
                {
                    if (this.CurrentCard.Number == c.Number && this.CurrentCard.Suit == c.Suit)
                    {
                        ShowAsNotInvolving();
                        return;
                    }
                }
            }
        }

        public void ShowAsNotInvolving()
        {
            if (HandLogger.EnableHandLogging) return;
            
            card.Dispatcher.BeginInvoke(new Action(() =>
            {
                ((System.Windows.Media.Animation.Storyboard)this.Resources["NotInvolvingAnimation"]).Begin(card);
            }));
        }
    }
}
