/*
 * Represents a playing card that is serialized by data contract and read from or written as
 * two-character text. Ranks run 2 to 14, with the ace as 14. A Number of -1 marks text that could
 * not be read, and IsValid rejects such cards. Equality and hashing use only suit and number,
 * ignoring the visibility, hand and rabbit-hunting fields. ParseCards and ToShortNotations both
 * use rank-then-suit text, so one reads back what the other writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CyneNor.Server
{
    [Serializable]
    [DataContract]
    public class Card : IEqualityComparer<Card>
    {
        /// <summary>
        /// The ace ranks high as 14, and NumberLow maps it to AceLow, so code needing a low ace
        /// reads 1.
        /// </summary>
        public const int Ace = 14, AceLow = 1;

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public bool IsHidden;

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public int Number;

        [DataMember(Order = 2)]
        public CardSuit Suit;

        [DataMember(EmitDefaultValue = false, Order = 6)]
        public bool IsRabbitHunting
        {
            get; set;
        }

        [DataMember(Order = 4)]
        public long HandNumber;

        [DataMember(EmitDefaultValue = false, Order = 5)]
        public bool IsPublic;

        /// <summary>
        /// Keeps the raw text passed to the string constructor, even when parsing fails. It has no
        /// DataMember, so data-contract serialization leaves it out.
        /// </summary>
        public string OriginalInput;

        public int NumberLow
        {
            get
            {
                return Number == Ace ? AceLow : Number;
            }
        }

        public Card()
        {

        }

        public Card(int nb, CardSuit t, bool isPublic = true)
        {
            this.Number = nb;
            this.Suit = t;
            this.IsPublic = isPublic;
        }

        /// <summary>
        /// Parses rank then suit, so "Ah" gives 14 of hearts, and case is ignored for both. Null,
        /// or text that is not two characters after trimming, sets Number to -1 and leaves Suit
        /// untouched.
        /// </summary>
        public Card(string shortNotation)
        {
            OriginalInput = shortNotation;
            if (shortNotation == null)
            {
                this.Number = -1;
                return;
            }
            shortNotation = shortNotation.Trim();
            if (shortNotation.Length != 2)
            {
                this.Number = -1;
                return;
            }
            this.Number = StringToNumber(shortNotation[0]);
            this.Suit = StringToSuit(shortNotation[1]);
        }

        public static List<Card> ParseCards(string shortNotation)
        {
            if (string.IsNullOrWhiteSpace(shortNotation))
                return null;
            IEnumerable<string> strCards;
            // A two-character string or any text containing spaces is split on spaces. Otherwise
            // an even-length run such as "AhKd" is cut into "Ah" and "Kd". Odd lengths without
            // spaces return null. Tokens of the wrong length still become cards with Number -1, so
            // callers must check IsValid.
            if (shortNotation.Length == 2 || shortNotation.Contains(" "))
            {
                // Special case, to parse a single card
                strCards = shortNotation.Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            }            
            else if (shortNotation.Length % 2 == 0)
            {
                var list = new List<string>();
                for (int i = 0; i < shortNotation.Length; i = i + 2)
                    list.Add(shortNotation.Substring(i, 2));
                strCards = list;
            }
            else
                return null;
            var cards = strCards.Select(strCard => new Card(strCard)).ToList();
            return cards;
        }

        public bool IsValid
        {
            get
            {
                return (this.Number != -1 && this.Suit != Server.CardSuit.Unknown);
            }
        }

        public int DealerValue
        {
            get
            {
                // Orders by number first and suit second. The king of spades gives 13*10+4 = 134
                // and the ace of clubs 14*10+1 = 141, so any higher rank beats any suit. An
                // unlisted suit adds nothing.
                var nb = this.Number * 10;
                switch (this.Suit)
                {
                    case CardSuit.Heart:
                        nb += 3;
                        break;
                    case CardSuit.Diamond:
                        nb += 2;
                        break;
                    case CardSuit.Club:
                        nb += 1;
                        break;
                    case CardSuit.Spade:
                        nb += 4;
                        break;
                }
                return nb;
            }
        }
        /// <summary>
        /// Holds the offsets DealerValue adds for heart, diamond, club and spade, in that order.
        /// </summary>
        public static int[] SevenStudSuitRank = { 3, 2, 1, 4 };

        public override bool Equals(object obj)
        {
            Card o = obj as Card;
            if (o == null)
                return false;
            return this.Suit == o.Suit && this.Number == o.Number;
        }

        public override int GetHashCode()
        {
            // Cards that are Equal share suit and number, so they share this hash; for example,
            // suit value 2 with an ace gives 214.
            return ((int)Suit) * 100 + Number;
        }
        public static string ToShortNotations(IEnumerable<Card> cards)
        {
            return string.Join(" ", cards.Select(c => c.ToStringStandard()));
        }

        /// <summary>
        /// Puts the suit letter first, as in "hA", unlike ToStringStandard, so its output is not
        /// the form the string constructor reads.
        /// </summary>
        public string ToShortNotation()
        {
            return (SuitToText() + NumberToString());
        }

        public string NumberToString()
        {
            string str = Number.ToString();
            switch (Number)
            {
                case 10: str = "T"; break;
                case 11: str = "J"; break;
                case 12: str = "Q"; break;
                case 13: str = "K"; break;
                case 14: str = "A"; break;
            }
            return str;
        }

        /// <summary>
        /// Accepts the digits 2 to 9 and T, J, Q, K and A in either case. '0', '1' and any other
        /// character give -1.
        /// </summary>
        public static int StringToNumber(char letter)
        {
            if (char.IsDigit(letter))
            {
                var nbBase10 = int.Parse(letter.ToString());
                if (nbBase10 <= 1 || nbBase10 > 9)
                    return -1;
                return nbBase10;
            }


            switch (char.ToUpper(letter))
            {
                case 'T': return 10;
                case 'J': return 11;
                case 'Q': return 12;
                case 'K': return 13;
                case 'A': return 14;
            }
            return -1;
        }

        public string SuitToText()
        {
            switch (Suit)
            {
                case Server.CardSuit.Heart: return "h";
                case Server.CardSuit.Diamond: return "d";
                case Server.CardSuit.Club: return "c";
                case Server.CardSuit.Spade: return "s";
            }
            return "?";
        }

        public static CardSuit StringToSuit(char suit)
        {
            switch (char.ToLowerInvariant(suit))   
            {
                case 'h': return CardSuit.Heart;
                case 'd': return CardSuit.Diamond;
                case 'c': return CardSuit.Club;
                case 's': return CardSuit.Spade;
            }
            return CardSuit.Unknown;
        }

        public string SuitToString()
        {
            switch (Suit)
            {
                case Server.CardSuit.Heart: return "♥";
                case Server.CardSuit.Diamond: return "♦";
                case Server.CardSuit.Club: return "♣";
                case Server.CardSuit.Spade: return "♠";
            }
            // An unknown suit returns null, so ToString then shows the rank alone.
            return null;
        }

        public string ToStringStandard()
        {
            return NumberToString() + SuitToText();
        }
        public override string ToString()
        {
            // A card with Number 0, such as one built by the empty constructor, prints as hidden.
            if (Number == 0)
                return "[Hidden]";
            return NumberToString() + SuitToString();
        }

        /// <summary>
        /// Two nulls count as the same value and one null does not; otherwise suit and number
        /// decide.
        /// </summary>
        public static bool SameValue(Card x, Card y)
        {
            if (x == null && y == null)
                return true;
            if (x == null || y == null)
                return false;
            return x.Equals(y);
        }

        #region IEqualityComparer<Card> Members

        bool IEqualityComparer<Card>.Equals(Card x, Card y)
        {
            return x.Suit == y.Suit && x.Number == y.Number;
        }

        int IEqualityComparer<Card>.GetHashCode(Card obj)
        {
            // Hashes the display text, which depends only on number and suit, so it agrees with
            // the Equals above.
            return obj.ToString().GetHashCode();
        }
        #endregion
    }
}
