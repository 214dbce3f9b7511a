/*
 * Models a playing card as a rank and a suit, parses it from two-character text such as "Ah", and
 * renders it in several text forms. Rank runs from 2 to 14, with the ace high. A Number of -1 or a
 * Suit of (CardSuit)(-1) marks an unparsable card, which IsValid reports. Equality and both hash
 * codes depend only on rank and suit, so IsHidden, HandNumber and the other flags never affect
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
namespace CyneNorServer {
	[System.Serializable()]
	[DataContract]
	public class Card : IEqualityComparer<Card> {
		public const int Ace = 14;
		public const int AceLow = 1;

		[DataMember(Order=3, EmitDefaultValue = false)]
		public bool IsHidden;

		[DataMember(Order=1, EmitDefaultValue = false)]
		public int Number;

		[DataMember(Order=2)]
		public CardSuit Suit;

		[DataMember(Order=4)]
		public long HandNumber;

		[DataMember(Order = 5, EmitDefaultValue = false)]
		public bool IsPublic; // Used when Private Cards are shown. IsPrivate doesn't exist as cards are either public or private

		public string OriginalInput;

		[DataMember(Order = 6, EmitDefaultValue = false)]
		public bool IsRabbitHunting { get; set; }

		/// <summary>
		/// Maps the ace (14) to 1 and leaves other ranks unchanged, for orderings where the ace
		/// counts low.
		/// </summary>
		public int NumberLow {
			get {
				if (Number == Ace) return AceLow;
				return Number;
			}
		}

		public Card() {
		}
		public Card(int nb, CardSuit t, bool isPublic = false) {
			Number = nb; Suit = t; IsPublic = isPublic;
		}

		/// <summary>
		/// After trimming, expects exactly a rank character then a suit character, e.g. " Td "
		/// gives Number 10, Suit Diamond. Null or any other length sets Number to -1 and leaves
		/// Suit at its default, while OriginalInput keeps the raw argument.
		/// </summary>
		public Card(string shortNotation) {
			OriginalInput = shortNotation;

			if (shortNotation == null) {
				Number = -1;
				return;
			}

			shortNotation = shortNotation.Trim();
			if (shortNotation.Length != 2) {
				Number = -1;
				return;
			}

			Number = StringToNumber(shortNotation[0]);
			Suit = StringToSuit(shortNotation[1]);
		}

		/// <summary>
		/// Spaced input, or a single two-character card, is split on spaces. Spaceless input of
		/// even length is cut into pairs ("AhKd" gives Ah, Kd). Blank input, or odd-length input
		/// without spaces, returns null. Bad pairs still become cards, with IsValid false.
		/// </summary>
		public static List<Card> ParseCards(string shortNotation) {
			if (string.IsNullOrWhiteSpace(shortNotation)) return null;
			List<string> listStrCards;
			if (shortNotation.Length == 2 || shortNotation.Contains(" "))
				listStrCards = shortNotation.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
			else if (shortNotation.Length % 2 == 0) {
				listStrCards = new List<string>();
				for (int i = 0; i < shortNotation.Length; i += 2) {
					listStrCards.Add(shortNotation.Substring(i, 2));
				}
			} else return null;
			
			return listStrCards.Select(strCard => new Card(strCard)).ToList();
		}

		public bool IsValid { get { return Number != -1 && Suit != (CardSuit)(-1); } }

		/// <summary>
		/// Orders by rank first, then by suit with spade over heart over diamond over club: the
		/// King of hearts gives 13*10+3 = 133, the King of spades 134.
		/// </summary>
		public int DealerValue {
			get {
				int val = Number * 10;
				switch (Suit) {
					case CardSuit.Heart: val += 3; break;
					case CardSuit.Diamond: val += 2; break;
					case CardSuit.Club: val += 1; break;
					case CardSuit.Spade: val += 4; break;
				}
				return val;
			}
		}

		public override bool Equals(Object obj) {
			if (obj == null) {
				return false;
			}
			Card c = obj as Card;
			if (c == null)
				return false;

			return (Suit == c.Suit) && (Number == c.Number);
		}

		public override int GetHashCode() {
			return (int)Suit * 100 + Number;
		}

		public static string ToShortNotations(IEnumerable<Card> cards) {
			return String.Join(" ", cards.Select(c => c.ToStringStandard()));
		}

		/// <summary>
		/// Puts the suit letter before the rank ("hA"), the reverse of ToStringStandard ("Ah"),
		/// which is the form ToShortNotations writes and ParseCards reads.
		/// </summary>
		public string ToShortNotation() {
			return SuitToText() + NumberToString();
		}

		public string NumberToString() {
			String strNumber = Number.ToString();
			switch (Number) {
				case 10: strNumber = "T"; break;
				case 11: strNumber = "J"; break;
				case 12: strNumber = "Q"; break;
				case 13: strNumber = "K"; break;
				case Ace: strNumber = "A"; break;
			}
			return strNumber;
		}

		/// <summary>
		/// Digits 2 to 9 map to themselves; '0', '1' and unknown letters give -1, so ten must be
		/// written T. Letters are case-insensitive.
		/// </summary>
		public static int StringToNumber(char letter) {
			if (Char.IsDigit(letter)) {
				int nb = int.Parse(letter.ToString());
				if (nb <= 1 || nb > 9) return -1;
				return nb;
			}

			switch (Char.ToUpper(letter)) {
				case 'T': return 10;
				case 'J': return 11;
				case 'Q': return 12;
				case 'K': return 13;
				case 'A': return Ace;
				default: return -1;
			}
		}

		public string SuitToText() {
			switch (Suit) {
				case CardSuit.Heart: return "h";
				case CardSuit.Diamond: return "d";
				case CardSuit.Club: return "c";
				case CardSuit.Spade: return "s";
				default: return "?";
			}
		}

		public static CardSuit StringToSuit(char suit) {
			switch (Char.ToLowerInvariant(suit)) {
				case 'h': return CardSuit.Heart;
				case 'd': return CardSuit.Diamond;
				case 'c': return CardSuit.Club;
				case 's': return CardSuit.Spade;
				default: return (CardSuit)(-1);
			}
		}

		public string SuitToString() {
			switch (Suit) {
				case CardSuit.Heart: return "♥";
				case CardSuit.Diamond: return "♦";
				case CardSuit.Club: return "♣";
				case CardSuit.Spade: return "♠";
			}
			return null;
		}

		/// <summary>
		/// For hand the User will have to pronounce, may cause error if user think about value but pronounce name
		/// </summary>
		public string ToStringStandard() {
			return NumberToString() + SuitToText();
		}

		/// <summary>
		/// Number 0, as on a default-constructed card, prints as [Hidden]; otherwise the rank is
		/// followed by a suit symbol.
		/// </summary>
		public override string ToString() {
			if (Number == 0) return "[Hidden]";
			return NumberToString() + SuitToString();
		}

		public static bool SameValue(Card x, Card y) {
			if (x == null && y == null) return true;
			if (x == null || y == null) return false;
			
			return x.Equals(y);
		}

		bool IEqualityComparer<Card>.Equals(Card x, Card y) {
			return x.Suit == y.Suit && x.Number == y.Number;
		}

		/// <summary>
		/// Hashes the ToString text, which depends only on the rank and suit that this comparer's
		/// Equals checks.
		/// </summary>
		int IEqualityComparer<Card>.GetHashCode(Card obj) {
			return obj.ToString().GetHashCode();
		}

		public static int[] SevenStudSuitRank = new[] { 3, 2, 1, 4 };

	}
}
