/*
 * Shows a text description of the player's best hand above a poker table. EvaluateHand decides
 * whether the control is shown at all. It hides it for missing or hidden cards, active hand
 * logging or a replay table, and otherwise fills lblCurrentHand from GetHandStrengthText. That
 * method builds a phrase from the hand type, a reference card, a plural suffix, a "high" word and
 * a flush suit. It then applies variant-specific forms and a "Lo:" or "Hi:" prefix. The three
 * label properties only affect the lblHandStrength heading and are independent of evaluation.
 */
using CyneNor.Server;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucHandStrength.xaml
    /// </summary>
    public partial class ucHandStrength : UserControl
    {
        #region Constructor
        public ucHandStrength()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the last assigned label text, even when it is empty and the label itself was left
        /// unchanged.
        /// </summary>
        private string _labelText = string.Empty;
        private Brush _labelBrush;
        private bool _isLabelVisible = true;

        [Description("Is \"Hand strength\" label visible")]
        [Browsable(true)]
        public bool IsLabelVisible
        {
            get { return _isLabelVisible; }
            set 
            {
                _isLabelVisible = value;
                Util.SetVisible(lblHandStrength, _isLabelVisible);
            }
        }

        [Browsable(true)]
        public string LabelText
        {
            get { return _labelText; }
            set
            {
                _labelText = value;
                // An empty string is stored but keeps the label's previous text; null is not equal
                // to string.Empty, so it is passed on to the label.
                if (value != string.Empty)
                {
                    lblHandStrength.Text = value;
                }
            }
        }

        [Browsable(true)]
        public Brush LabelBrush
        {
            get { return _labelBrush; }
            set
            {
                _labelBrush = value;
                // A null brush is stored, but the label keeps its previous foreground.
                if (_labelBrush != null)
                {
                    lblHandStrength.Foreground = _labelBrush;
                }
            }
        }
        #endregion

        #region Public methods
        public void EvaluateHand(Player player, Table table, List<Card> best, HandType handType, bool isHiLo = false, bool isHs2BadeuceyOrBadacey = false)
        {
            // Any of these conditions hides the whole control but leaves lblCurrentHand's old text
            // in place.
            if (player == null 
                || player.Cards == null 
                || HandLogger.EnableHandLogging
                || table.IsReplay)
            {
                Util.SetVisible(root, false);                
                return;
            }
            var cards = new List<Card>(player.Cards);
            // Fewer than two cards, or any face-down card, hides the control and also clears the
            // hand text.
            if (cards.Count <= 1 || cards.Any(c => c.IsHidden == true))
            {
                Util.SetVisible(root, false);
                lblCurrentHand.Text = null;
                return;
            }
            // With an empty best list, neither visibility nor text changes, so the control keeps
            // the state from the previous call; otherwise visibility follows the ShowHandStrenght
            // setting.
            if (best.Count > 0)
            {

                Util.SetVisible(root, SettingsProgram.ShowHandStrenght);
                lblCurrentHand.Text = GetHandStrengthText(table, best, handType, isHiLo, isHs2BadeuceyOrBadacey);
            }
        }
        public string GetHandStrengthText(Table table, List<Card> best, HandType handType, bool isHiLo, bool isHs2BadeuceyOrBadacey = false)
        {
            string handStrengthText = string.Empty;
            // A straight flush whose first card has Number 14 gets its own fixed text and skips
            // all the composition below, though the Lo/Hi prefix is still applied.
            if (handType == HandType.StraightFlush
                && best[0].Number == 14)
            {
                //Royal Flush
                handStrengthText = Dic.Get("HandRoyalFlush");
            }
            else
            {
                Card lastCard;
                // The card named in the text is the last card for Badugi or when the flag is set,
                // and the first card for every other case.
                if (table.Variant == VariantType2.Badugi
                    || isHs2BadeuceyOrBadacey)
                {
                    lastCard = best.Last();
                }
                else
                {
                    lastCard = best.First();
                }
                string hand = ResourceManager.HandTypeToString(handType);
                string cardNum = ResourceManager.HandCardToString(lastCard.Number);
                // The plural suffix is appended at the very end of the text. For TwoPair and
                // FullHouse it is also inserted after the first card name.
                string cardNumPlural = handType == HandType.Pair
                    || handType == HandType.Tripple
                    || handType == HandType.FourOfaKind
                    || handType == HandType.TwoPair
                    || handType == HandType.FullHouse
                    || handType == HandType.Flush ? "s" : string.Empty;
                // This adds a space and the "high" word for High, Straight, StraightFlush and
                // Flush.
                string cardNumHigh = handType == HandType.High
                    || handType == HandType.Straight
                    || handType == HandType.StraightFlush
                    || handType == HandType.Flush ? " " + Dic.Get("HandHigh") : string.Empty;

                string suite = handType == HandType.Flush ? string.Format(", {0}", lastCard.Suit) : string.Empty;
                if (handType == HandType.Pair)
                {
                    hand += " of ";
                }
                else
                {
                    hand += ", ";
                }
                // Example for TwoPair: hand ", " + name(best[0]) + "s " + name(best[2]) + "s".
                // This relies on best being grouped so index 2 starts the second pair; FullHouse
                // likewise reads index 3 for the pair.
                if (handType == HandType.TwoPair)
                {
                    cardNum = ResourceManager.HandCardToString(best[0].Number)
                        + cardNumPlural
                        + " "
                        + ResourceManager.HandCardToString(best[2].Number);
                }
                else if (handType == HandType.FullHouse)
                {
                    cardNum = ResourceManager.HandCardToString(best[0].Number)
                        + cardNumPlural
                        + " full of "
                        + ResourceManager.HandCardToString(best[3].Number);
                }
                // For a Razz High hand, all cards are listed by HandCardsToString. The plural
                // suffix is empty for High, so nothing is added.
                if ((table.Variant == VariantType2.Razz)
                    && handType == HandType.High)
                {
                    handStrengthText = ResourceManager.HandCardsToString(best) + cardNumPlural;
                }
                else
                {
                    handStrengthText = hand 
                        + cardNum
                        + cardNumHigh
                        + suite
                        + cardNumPlural;
                }
            }
            // A hi/lo low hand replaces everything built above with the space-separated card
            // numbers.
            if (isHiLo && handType == HandType.HiLoWin)
            {
                handStrengthText = string.Join(" ", best.Select(c => c.NumberToString()));
            }
            // Draw variants, Razz and hi/lo low hands get the "Lo:" prefix; any other hi/lo hand
            // gets "Hi:". Non-hi/lo hands in other variants get no prefix.
            if (table.Variant == VariantType2.TripleDraw
                || table.Variant == VariantType2.CapSingleDraw
                || table.Variant == VariantType2.SingleDraw
                || table.Variant == VariantType2.Razz
                || (isHiLo && handType == HandType.HiLoWin))
            {
                handStrengthText = "Lo:  " + handStrengthText;
            }
            else if (isHiLo)
            {
                handStrengthText = "Hi:  " + handStrengthText;
            }
            return handStrengthText;
        }
        #endregion
    }
}
