/*
 * Models a playing card as a rank (2 to 14 when parsed, ace high) plus a suit, parses and prints
 * two-character notations such as "Ah", and supplies value equality. Parsing never throws on bad
 * input: an unknown rank sets Number to -1 and an unknown suit sets Suit to (CardSuit)(-1), which
 * IsValid detects. ParseCards cuts a string into two-character tokens and builds one Card per
 * token through the string constructor.
 */
using System;
using System.Runtime.Serialization;
namespace CyneNorServer
{
    [Serializable,DataContract]
    public class Card : System.Collections.Generic.IEqualityComparer<Card>
    {
        public const int Ace = 14;
        public const int AceLow = 1;
        
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public int Number;

        [DataMember(Order = 2)]
        public CardSuit Suit;

        [DataMember(Order = 3,EmitDefaultValue=false)]
        public bool IsHidden;


        /// <summary>
        /// Maps the ace to 1 for ace-low use; every other rank is returned unchanged.
        /// </summary>
        public int NumberLow { get { return Number == Ace ? AceLow : Number; } }

        /// <summary>
        /// Keeps the raw text given to the string constructor, before trimming.
        /// </summary>
        public string OriginalInput;
        public Card()
        {
        }

        public Card(int nb, CardSuit t)
        {
            Number = nb;
            Suit = t;
        }

        /// <summary>
        /// If invalid, Number is -1
        /// </summary>
        public Card(string shortNotation)
        {
            OriginalInput = shortNotation;

            if (shortNotation == null)
            {
                Number = -1;
                return;
            }
            shortNotation = shortNotation.Trim();

            if (shortNotation.Length != 2)
            {
                Number = -1;
                return;
            }

            // Rank and suit are parsed independently, so "Ax" gets Number 14 but an invalid suit;
            // check IsValid rather than Number alone.
            Number = StringToNumber(shortNotation[0]);
            Suit = StringToSuit(shortNotation[1]);
        }

        public static System.Collections.Generic.List<Card> ParseCards(string shortNotation)
        {
            if (String.IsNullOrWhiteSpace(shortNotation))
                return null;

            System.Collections.Generic.IEnumerable<string> cards;
            // A two-character input or any input with spaces is split on spaces; otherwise an
            // even-length run like "AhKd" is cut into "Ah" and "Kd", and an odd-length run without
            // spaces returns null.
            if (shortNotation.Length == 2 || shortNotation.Contains(" "))
            {
                cards = shortNotation.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }
            else if (shortNotation.Length % 2 == 0)
            {
                var result = new System.Collections.Generic.List<string>();
                for (int i = 0; i < shortNotation.Length; i += 2)
                {
                    result.Add(shortNotation.Substring(i, 2));
                }
                cards = result;
            }
            else
            {
                return null;
            }

            // Invalid tokens are kept as cards with Number -1, not dropped, so callers must check
            // IsValid on each result.
            return new System.Collections.Generic.List<Card>(System.Linq.Enumerable.Select(cards, (strCard) => new Card(strCard)));
        }

        /// <summary>
        /// Joins cards in rank-then-suit form, so two cards give "Ah Ts", which ParseCards reads
        /// back into the same cards.
        /// </summary>
        public static string ToShortNotations(System.Collections.Generic.IEnumerable<Card> cards) {
            return String.Join(" ",
     System.Linq.Enumerable.Select(cards, c => c.ToStringStandard()));
        }

        public bool IsValid { get { return (Number != -1 && Suit != ((CardSuit)(-1))); } }
        public int DealerValue
        {
            get
            {
                // Rank times ten plus a suit weight (club 1, diamond 2, heart 3, spade 4), giving
                // one number that orders by rank and then suit; e.g. ace of spades is 144 and two
                // of clubs is 21.
                int i = Number * 10;
                switch (Suit)
                {
                    case CardSuit.Heart:
                        i = i + 3;
                        break;
                    case CardSuit.Diamond:
                        i = i + 2;
                        break;
                    case CardSuit.Club:
                        i = i + 1;
                        break;
                    case CardSuit.Spade:
                        i = i + 4;
                        break;
                    default:
                        break;
                }
                return i;
            }
        }

        bool System.Collections.Generic.IEqualityComparer<Card>.Equals(Card x, Card y)
        {
            return x.Suit == y.Suit && x.Number == y.Number;
        }

        int System.Collections.Generic.IEqualityComparer<Card>.GetHashCode(Card obj)
        {
            // Hashes the ToString text, which depends only on rank and suit, so cards equal under
            // this comparer hash alike.
            return obj.ToString().GetHashCode();
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var card = obj as Card;
            if (card == null)
                return false;

            return Suit == card.Suit && Number == card.Number;
        }

        public override int GetHashCode()
        {
            // Consistent with Equals since only Suit and Number feed it; e.g. ace of spades gives
            // 3 * 100 + 14 = 314.
            return (int)Suit * 100 + Number;
        }


        /// <summary>
        /// 2h
        /// </summary>
        /// <returns>2h</returns>
        public string ToStringStandard()
        {
            return String.Format("{0}{1}", NumberToString(), SuitToText());
        }
        /// <summary>
        /// sA
        /// </summary>
        public string ToShortNotation()
        {
            // Suit first, e.g. "hA", the reverse of ToStringStandard; ParseCards does not read
            // this order.
            return String.Format("{0}{1}", SuitToText(), NumberToString());
        }

        public string NumberToString()
        {
            var s = Number.ToString();

            switch (Number)
            {
                case 10:
                    s = "T";
                    break;
                case 11:
                    s = "J";
                    break;
                case 12:
                    s = "Q";
                    break;
                case 13:
                    s = "K";
                    break;
                case Ace:
                    s = "A";
                    break;
            }

            return s;
        }
        public static int StringToNumber(char letter)
        {
            if (Char.IsDigit(letter))
            {
                var nb = Int32.Parse(letter.ToString());
                // Digits 2 to 9 are ranks; '0' and '1' are rejected with -1, since ten is written
                // as 'T'.
                return nb <= 1 || nb > 9 ? -1 : nb;
            }

            switch (Char.ToUpper(letter))
            {
                case 'T':
                    return 10;
                case 'J':
                    return 11;
                case 'Q':
                    return 12;
                case 'K':
                    return 13;
                case 'A':
                    return Ace;
            }

            return -1;
        }

        public string SuitToText()
        {
            switch (Suit)
            {
                case CardSuit.Heart:
                    return "h";
                case CardSuit.Diamond:
                    return "d";
                case CardSuit.Club:
                    return "c";
                case CardSuit.Spade:
                    return "s";
            }


            return "?";
        }

        public static CardSuit StringToSuit(char suit)
        {
            switch (Char.ToLowerInvariant(suit))
            {
                case 'h':
                    return CardSuit.Heart;
                case 'd':
                    return CardSuit.Diamond;
                case 'c':
                    return CardSuit.Club;
                case 's':
                    return CardSuit.Spade;
            }

            // Out-of-range value used as the invalid-suit marker that IsValid checks.
            return (CardSuit)(-1);
        }

        public string SuitToString()
        {
            switch (Suit)
            {
                case CardSuit.Heart:
                    return "♥";
                case CardSuit.Diamond:
                    return "♦";
                case CardSuit.Club:
                    return "♣";
                case CardSuit.Spade:
                    return "♠";
            }

            return null;
        }



        public override string ToString()
        {
            // A default-constructed card has Number 0 and prints as hidden.
            if (Number == 0)
                return "[Hidden]";
            // Prints with suit symbols, e.g. "A♥"; an invalid suit adds nothing because
            // SuitToString returns null.
            return NumberToString() + SuitToString();
        }

        public static bool SameValue(Card x, Card y)
        {
            // Null-safe comparison: two nulls match, one null does not, otherwise Equals compares
            // rank and suit.
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            return x.Equals(y);
        }
    }
    public enum CardSuit
    {
        Heart,
        Diamond,
        Club,
        Spade
    }


}
