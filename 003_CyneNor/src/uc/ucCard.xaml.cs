/*
 * Displays one playing card with face and back images and binds its XAML to itself, raising
 * PropertyChanged for IsSelected. Callers assign a card through SetCard. After a hand,
 * SetWinningCards or SetNotInvolvingCards starts delayed storyboards on matching cards. These
 * animations are skipped while the control is not loaded or not visible, and also while hand
 * logging is on. With hand logging on, the control's Name and AutomationId are set to the card's
 * short notation instead. While loaded, the control listens for user settings being saved and
 * reloads both images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucCard.xaml
    /// </summary>
    public partial class ucCard : UserControl, INotifyPropertyChanged
    {
        public ucCard()
        {
            InitializeComponent();

            // Binding to itself lets the XAML bindings resolve to this control's properties, such
            // as IsSelected.
            this.DataContext = this;
        }

        public Server.Card CurrentCard { get; set; }

        private bool? _isSelected;
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                // PropertyChanged is raised only on a real change; null counts as a state distinct
                // from false.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        public void SetCard(IList<Server.Card> cards, int index, bool doFlipCardAnimation = false)
        {
            // A null list or an index past the end clears the card; for example, with 2 cards,
            // index 2 clears it.
            if (cards == null || index >= cards.Count)
            {
                this.SetCard(null, false);
            }
            else
            {
                SetCard(cards[index], doFlipCardAnimation);
            }
        }

        public void SetCard(Server.Card c, bool doFlipCardAnimation = false)
        {
            // A card with the same number and suit as the current one returns at once, so no flip
            // animation plays and no images reload. Replacing null with null still passes through
            // the clearing branch.
            if (CurrentCard != null && c != null && CurrentCard.Number == c.Number && CurrentCard.Suit == c.Suit)
                return;

            // store the card
            this.CurrentCard = c;

            // Update the visibility of the image
            if (c == null)
            {
                imageFace.Source = null;
                imageBack.Source = null;
                Util.SetVisible(imageRabbit, false);

                if (HandLogger.EnableHandLogging)
                {
                    // Clearing the name keeps automation lookups from finding the previous card.
                    this.Name = string.Empty;
                    AutomationProperties.SetAutomationId(this, string.Empty);
                }

                return;
            }

            // The flip is queued on the dispatcher, so it starts after the image sources below
            // have been assigned.
            if (doFlipCardAnimation && this.IsLoaded && this.IsVisible)
            {
                card.Dispatcher.BeginInvoke(() =>
                {
                    var storyboard = this.Resources["FlipCardAnimation"] as Storyboard;
                    if (storyboard != null)
                    {
                        storyboard.Begin(card);
                    }
                });
            }

            imageBack.Source = CardExt.ImageBack;
            imageFace.Source = CurrentCard.GetImage();
            Util.SetVisible(imageRabbit, c.IsRabbitHunting);

            if (HandLogger.EnableHandLogging)
            {
                this.Name = CurrentCard.ToShortNotation();
                AutomationProperties.SetAutomationId(this, CurrentCard.ToShortNotation());
            }
        }

        public void SetWinningCards(List<Server.Card> winningCards)
        {
            if (CurrentCard == null || !this.IsLoaded || !this.IsVisible)
                return;

            // The loop below iterates over a copy of the caller's list.
            var listWinning = winningCards == null ? null : winningCards.ToList();
            if (listWinning == null)
                return;

            var isWinner = false;

            foreach (var winningCard in listWinning)
            {
                // Cards match on number and suit only; null entries are skipped.
                if (winningCard != null && CurrentCard.Number == winningCard.Number && CurrentCard.Suit == winningCard.Suit)
                {
                    isWinner = true;
                    break;
                }
            }

            if (isWinner)
            {
                ShowAsWinner();
            }
        }

        private void ShowAsWinner()
        {
            if (HandLogger.EnableHandLogging)
                return;

            if(!this.IsLoaded || !this.IsVisible)
                return;

            // we want these animations to complete after showdown-timer,
            // so make them wait for one seconds less than showdown-timer
            var seconds = SettingsLocal.Current.TimeWaitWinnerOfPot - 1;

            if (seconds <= 0)
                seconds = 1;

            this.Dispatcher.BeginInvoke(() =>
            {
                Storyboard s = (Storyboard)this.Resources["PopUpAnimation"];
                // Only the storyboard's second child is delayed, so the XAML storyboard must hold
                // at least two children.
                s.Children[1].BeginTime = TimeSpan.FromSeconds(seconds);
                s.Begin(card);

                Storyboard s2 = (Storyboard)this.Resources["GlowAnimation"];
                s2.Children[1].BeginTime = TimeSpan.FromSeconds(seconds);
                s2.Begin(glow);
            });
        }

        public void SetNotInvolvingCards(List<Server.Card> notInvolvingCards)
        {
            if (CurrentCard == null || !this.IsLoaded || !this.IsVisible)
                return;

            var listNotInvolved = notInvolvingCards == null ? null : notInvolvingCards.ToList();
            if (listNotInvolved == null)
                return;

            var isNotInvolved = false;

            foreach (var notIncludedCard in listNotInvolved)
            {
                if (CurrentCard.Number == notIncludedCard.Number && CurrentCard.Suit == notIncludedCard.Suit)
                {
                    isNotInvolved = true;
                    break;
                }
            }

            if (isNotInvolved)
            {
                ShowAsNotInvolving();
            }
        }

        private void ShowAsNotInvolving()
        {
            if (HandLogger.EnableHandLogging)
                return;

            if(!this.IsLoaded || !this.IsVisible)
                return;

            // A fixed 3-second delay is applied to the second child of NotInvolvingAnimation.
            var seconds = 3;

            card.Dispatcher.BeginInvoke(() =>
            {
                Storyboard s = (Storyboard)this.Resources["NotInvolvingAnimation"];
                s.Children[1].BeginTime = TimeSpan.FromSeconds(seconds);
                s.Begin(card);
            });
        }

        private void Current_SettingsUserSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (CurrentCard == null)
                    return;

                // Both images are fetched again, so the card shows whatever GetImage and ImageBack
                // return after the settings save.
                imageFace.Source = CurrentCard.GetImage();
                imageBack.Source = CardExt.ImageBack;
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached on Loaded and removed on Unloaded, so unloaded cards do not
            // stay attached to the SettingsUser.Current instance.
            SettingsUser.Current.SettingsUserSaving += Current_SettingsUserSaving;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            SettingsUser.Current.SettingsUserSaving -= Current_SettingsUserSaving;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
