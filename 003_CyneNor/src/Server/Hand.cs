/*
 * Scores poker hands for many game variants and ranks them against each other. Analyse clears
 * earlier results and routes by Variant. Board games sort all cards and fill Type, Best and
 * Breaker. Omaha and TriOmaha build one sub-hand per allowed card combination, analyse those in
 * parallel and adopt the top one's results; hi-lo variants also fill LowCards and LowValue.
 * CompareTo reads those results and returns a negative number when this hand is stronger;
 * FindBestHand, FindBestHands and SameValueAs rely on it, so Analyse must run first. ChanceToWin
 * estimates winning odds by dealing random completions of the deck.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CyneNor.Server
{
    public class Hand : IComparable<Hand>
    {
        /// <summary>
        /// Highest NumberLow a card may have and still count toward a low hand; any card above it
        /// leaves LowValue at 0.
        /// </summary>
        private const int OmahaLowMaxCard = 8;
        /// <summary>
        /// Cards of the best qualifying low in sorted order, or null when there is none; only the
        /// hi-lo paths of Analyse fill it.
        /// </summary>
        public List<Card> LowCards;
        /// <summary>
        /// The NumberLow digits of the low cards read as one integer, so a smaller value is a
        /// better low; 0 means no qualifying low.
        /// </summary>
        public int LowValue = 0;

        /// <summary>
        /// Makes AnalyseBadugi sort by Number instead of NumberLow, and makes CompareTo rank Badugi
        /// cards by Number; the badugi validity test still uses NumberLow.
        /// </summary>
        public bool IsBaduceyBadugy { get; set; }

        /// <summary>
        /// Board size that ChanceToWin deals up to when it completes a simulated hand: none for
        /// draw and stud games, 3 for TriOmaha and 5 for every other variant.
        /// </summary>
        private int MaxNumberPublicCards
        {
            get
            {
                switch (Variant)
                {
                    case VariantType2.TripleDraw:
                    case VariantType2.Badugi:
                    case VariantType2.Badeucey:
                    case VariantType2.SevenStud:
                    case VariantType2.SevenStudHiLo:
                    case VariantType2.Razz:
                    case VariantType2.FiveCardDraw:
                    case VariantType2.SingleDraw:
                    case VariantType2.CapSingleDraw:
                    case VariantType2.Dramaha:
                    case VariantType2.TwoSevenDramaha:
                    case VariantType2.Dramadugi:
                    case VariantType2.CapDramaha:
                    case VariantType2.CapTwoSevenDramaha:
                    case VariantType2.CapDramadugi:
                        return 0;
                    case VariantType2.TriOmaha:
                        return 3;
                    default:
                        return 5;
                }
            }
        }

        /// <summary>
        /// Hole cards; Omaha, TriOmaha and Badugi analysis return without results when fewer than
        /// four are held.
        /// </summary>
        public List<Card> PlayerCards = new List<Card>();
        public List<Card> PublicCards = new List<Card>();
        /// <summary>
        /// Cards that make up the hand's Type, in the order CompareTo compares them; for board
        /// games Breaker holds the kickers that follow, up to five cards in total, or three for
        /// TriOmaha.
        /// </summary>
        public List<Card> Best = new List<Card>();
        public List<Card> Breaker = new List<Card>();

        public Hand(VariantType2 variant)
        {
            Variant = variant;
        }
        public VariantType2 Variant { get; set; }
        public HandType Type { get; set; }
        public Player Player { get; set; }
        /// <summary>
        /// Number of Breaker cards the most recent CompareTo had to read on this hand; it is
        /// written as a side effect of comparing and printed by ToStringDebug.
        /// </summary>
        public int BreakerUsed { get; set; }

        /// <summary>
        /// Resets Best, Breaker and the low results before dispatching, because several analysers
        /// only append to those lists. Type is not reset, so a variant that matches no case below
        /// keeps its previous Type.
        /// </summary>
        public void Analyse()
        {
            Best.Clear();
            Breaker.Clear();
            LowCards = null;
            LowValue = 0;

            switch (Variant)
            {
                case VariantType2.TexasHoldem:
                case VariantType2.CapTexasHoldem:
                case VariantType2.SixPlusHoldem:
                case VariantType2.TexasHoldemRock:
                    AnalyseCards();
                    break;
                case VariantType2.Poker3X4:
                    Analyse3x4();
                    break;
                case VariantType2.Omaha3:
                case VariantType2.Omaha:
                case VariantType2.OmahaHiLo:
                case VariantType2.Omaha5:
                case VariantType2.Omaha5HiLo:
                case VariantType2.Omaha6:
                case VariantType2.CapOmaha:
                case VariantType2.CapOmaha5:
                case VariantType2.CapOmaha6:
                case VariantType2.Omaha7:
                case VariantType2.CapOmaha7:
                case VariantType2.CapOmaha5HiLo:
                    AnalyseOmaha();
                    break;
                case VariantType2.SevenStud:
                case VariantType2.SevenStudHiLo:
                case VariantType2.Razz:
                    AnalyseSevenStud();
                    break;
                case VariantType2.TriOmaha:
                    AnalyseTriOmaha();
                    break;
                case VariantType2.TripleDraw:
                case VariantType2.Badeucey:
                case VariantType2.FiveCardDraw:
                case VariantType2.SingleDraw:
                case VariantType2.CapSingleDraw:
                case VariantType2.Dramaha:
                case VariantType2.TwoSevenDramaha:
                case VariantType2.Dramadugi:
                case VariantType2.CapDramaha:
                case VariantType2.CapTwoSevenDramaha:
                case VariantType2.CapDramadugi:
                    AnalyseTripleDraw();
                    break;
                case VariantType2.Badugi:
                    AnalyseBadugi();
                    break;
            }
        }

        /// <summary>
        /// Draw variants, Badeucey included, are scored as a plain high hand from the cards
        /// present.
        /// </summary>
        private void AnalyseTripleDraw()
        {
            AnalyseCards();
        }

        private void Analyse3x4()
        {
        }

        /// <summary>
        /// Scores a Badugi by finding the largest set of cards with no shared NumberLow and no
        /// shared suit, from four cards down to one, and keeps one such set in Best in ascending
        /// order. With fewer than four cards it returns, leaving Type unchanged and Best empty.
        /// </summary>
        private void AnalyseBadugi()
        {
            if (PlayerCards.Count < 4)
            {
                return;
            }

            // Works on a copy so that sorting does not reorder PlayerCards; candidates are built
            // from ascending indices, so each candidate list keeps this ascending order.
            List<Card> cards = new List<Card>(PlayerCards);

            if (IsBaduceyBadugy)
            {
                // They are sorted by highest card
                cards.Sort((c1, c2) => c1.Number.CompareTo(c2.Number));
            }
            else
            {
                // They are sorted by lowest card
                cards.Sort((c1, c2) => c1.NumberLow.CompareTo(c2.NumberLow));
            }

            bool isFourCardsBadugi = true;
            foreach (var card in cards)
            {
                // A card conflicts when any other card shares its NumberLow or its suit, and one
                // conflict rules out a four-card badugi.
                if (cards.Find(pc => (pc.NumberLow == card.NumberLow || pc.Suit == card.Suit) && pc != card) != null)
                {
                    isFourCardsBadugi = false;
                    break;
                }
            }

            if (isFourCardsBadugi)
            {
                Best.AddRange(cards);
                Type = HandType.FourCardsBadugi;
                return;
            }

            // We don't have a four cards badugi, let's try to find a three cards badugi
            var threeCardsBadugiCandidates = new List<List<Card>>();

            // Tries each of the four index triples of the sorted cards. For example, 2♠ 3♠ 5♥ 9♦
            // with distinct NumberLow values fails the four-card test on the shared spade, and
            // only triples (0,2,3) and (1,2,3) qualify.
            int i = 0;
            int j = 1;
            int k = 2;

            if (cards[i].NumberLow != cards[j].NumberLow &&
                cards[i].NumberLow != cards[k].NumberLow &&
                cards[j].NumberLow != cards[k].NumberLow &&
                cards[i].Suit != cards[j].Suit &&
                cards[i].Suit != cards[k].Suit &&
                cards[j].Suit != cards[k].Suit)
            {
                threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j], cards[k] });
            }

            i = 0;
            j = 1;
            k = 3;

            if (cards[i].NumberLow != cards[j].NumberLow &&
                cards[i].NumberLow != cards[k].NumberLow &&
                cards[j].NumberLow != cards[k].NumberLow &&
                cards[i].Suit != cards[j].Suit &&
                cards[i].Suit != cards[k].Suit &&
                cards[j].Suit != cards[k].Suit)
            {
                threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j], cards[k] });
            }

            i = 0;
            j = 2;
            k = 3;

            if (cards[i].NumberLow != cards[j].NumberLow &&
                cards[i].NumberLow != cards[k].NumberLow &&
                cards[j].NumberLow != cards[k].NumberLow &&
                cards[i].Suit != cards[j].Suit &&
                cards[i].Suit != cards[k].Suit &&
                cards[j].Suit != cards[k].Suit)
            {
                threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j], cards[k] });
            }


            i = 1;
            j = 2;
            k = 3;

            if (cards[i].NumberLow != cards[j].NumberLow &&
                cards[i].NumberLow != cards[k].NumberLow &&
                cards[j].NumberLow != cards[k].NumberLow &&
                cards[i].Suit != cards[j].Suit &&
                cards[i].Suit != cards[k].Suit &&
                cards[j].Suit != cards[k].Suit)
            {
                threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j], cards[k] });
            }

            if (threeCardsBadugiCandidates.Count > 0)
            {
                Type = HandType.ThreeCardsBadugi;
            }
            else
            {
                // May be there is a two cards badugi
                i = 0;
                // The candidate list is still empty here, so after these six index pairs it holds
                // only two-card sets.
                j = 1;

                if (cards[i].NumberLow != cards[j].NumberLow &&
                    cards[i].Suit != cards[j].Suit)
                {
                    threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j] });
                }


                i = 0;
                j = 2;

                if (cards[i].NumberLow != cards[j].NumberLow &&
                    cards[i].Suit != cards[j].Suit)
                {
                    threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j] });
                }


                i = 0;
                j = 3;

                if (cards[i].NumberLow != cards[j].NumberLow &&
                    cards[i].Suit != cards[j].Suit)
                {
                    threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j] });
                }


                i = 1;
                j = 2;

                if (cards[i].NumberLow != cards[j].NumberLow &&
                    cards[i].Suit != cards[j].Suit)
                {
                    threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j] });
                }


                i = 1;
                j = 3;

                if (cards[i].NumberLow != cards[j].NumberLow &&
                    cards[i].Suit != cards[j].Suit)
                {
                    threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j] });
                }


                i = 2;
                j = 3;

                if (cards[i].NumberLow != cards[j].NumberLow &&
                    cards[i].Suit != cards[j].Suit)
                {
                    threeCardsBadugiCandidates.Add(new List<Card> { cards[i], cards[j] });
                }


                if (threeCardsBadugiCandidates.Count > 0)
                {
                    Type = HandType.TwoCardsBadugi;
                }
                else
                {
                    // We have a one cards badugi
                    Type = HandType.OneCardBadugi;
                    // No two cards fit together, so the single card with the smallest NumberLow is
                    // the hand; Aggregate keeps the earlier card on a tie.
                    Best.Add(cards.Aggregate((c1, c2) => c1.NumberLow < c2.NumberLow ? c1 : c2));
                    return;
                }
            }

            // Find the lowest three card badugi
            List<Card> bestThreeCards = null;
            // Keeps the first candidate, then compares positions from the last index down to index
            // 1. It switches to a later candidate when the card at a position is a different card
            // with a lower NumberLow.
            foreach (var candidates in threeCardsBadugiCandidates)
            {
                if (bestThreeCards == null)
                {
                    bestThreeCards = candidates;
                }
                else
                {
                    // candidates are already sorted
                    for (i = bestThreeCards.Count - 1; i > 0; i--)
                    {
                        if (bestThreeCards[i] != candidates[i] &&
                            bestThreeCards[i].NumberLow > candidates[i].NumberLow)
                        {
                            bestThreeCards = candidates;
                        }
                    }
                }
            }

            Best.AddRange(bestThreeCards);
        }

        /// <summary>
        /// Scores TriOmaha as the best three-card hand made of two hole cards plus one board card,
        /// or of the two hole cards alone when there is no board. Four hole cards give six pairs,
        /// so a two-card board yields twelve sub-hands.
        /// </summary>
        private void AnalyseTriOmaha()
        {
            if (PlayerCards.Count < 4)
            {
                return;
            }

            var pairs = PlayerCards.Combinations(2).ToList();
            List<Hand> hands = new List<Hand>();
            foreach (var pair in pairs)
            {
                if (PublicCards == null || PublicCards.Count == 0)
                {
                    // Each sub-hand holds all its cards in PublicCards and owns its own lists, so
                    // the parallel analysis below shares no mutable state.
                    Hand h = new Hand(VariantType2.TriOmaha);
                    h.PublicCards.AddRange(pair);
                    hands.Add(h);
                }
                else
                {
                    foreach (var c in PublicCards)
                    {
                        Hand h = new Hand(VariantType2.TriOmaha);
                        h.PublicCards.AddRange(pair);
                        h.PublicCards.Add(c);
                        hands.Add(h);
                    }
                }
            }

            // Calls AnalyseCards directly, because Analyse would route a TriOmaha sub-hand back to
            // this method, which returns early since the sub-hand has no PlayerCards.
            Parallel.ForEach(hands, h => h.AnalyseCards());

            var bestHand = FindBestHand(hands);

            if (bestHand != null)
            {
                Type = bestHand.Type;
                // Takes over the winning sub-hand's lists by reference instead of copying them.
                Best = bestHand.Best;
                Breaker = bestHand.Breaker;
            }
            else
            {
                Type = HandType.High;
            }
        }

        /// <summary>
        /// Computes an eight-or-better low from PlayerCards plus PublicCards taken as one set. Any
        /// repeated Number or any card above OmahaLowMaxCard returns and leaves LowCards and
        /// LowValue as they were. Omaha sub-hands pass two hole cards plus three board cards; stud
        /// passes five-card subsets, or all its cards when it holds five or fewer.
        /// </summary>
        private void AnalyseLow()
        {
            // Without a board only stud hi-lo can form a low, so other variants return here.
            if (Variant != VariantType2.SevenStudHiLo && PublicCards.Count == 0)
            {
                return;
            }

            List<Card> cards = new List<Card>(PlayerCards.Count + PublicCards.Count);
            cards.AddRange(PlayerCards);
            cards.AddRange(PublicCards);

            HashSet<int> numbers = new HashSet<int>();
            foreach (var c in cards)
            {
                if (numbers.Contains(c.Number) || c.NumberLow > OmahaLowMaxCard)
                {
                    return;
                }
                numbers.Add(c.Number);
            }

            // Orders cards from high to low with an ace (Number 14) treated as 1, so the ace sorts
            // last as the smallest low card.
            cards.Sort((x, y) =>
            {
                int xNumber = x.Number, yNumber = y.Number;
                if (xNumber == 14)
                    xNumber = 1;
                if (yNumber == 14)
                    yNumber = 1;

                return xNumber == yNumber ? x.Suit - y.Suit : yNumber - xNumber;
            });

            LowCards = cards;
            // Concatenates the NumberLow values in that order. For example, 8,6,4,3,2 gives 86432
            // and 7,5,4,3,2 gives 75432, and the smaller number is the better low.
            LowValue = int.Parse(string.Join("", cards.Select(c => c.NumberLow.ToString())));
        }

        /// <summary>
        /// Scores the high hand from all cards. It sorts them by Number descending with suit as
        /// tie-break, lets FindHandType fill Best, then appends to Breaker the highest cards not in
        /// Best until five cards are used, or three for TriOmaha. It appends without clearing, so
        /// Breaker must already be empty, as Analyse or a fresh Hand ensures.
        /// </summary>
        private void AnalyseCards()
        {
            var cards = new List<Card>();
            if (PlayerCards != null && PlayerCards.Count > 0)
            {
                cards.AddRange(PlayerCards);
            }
            if (PublicCards != null && PublicCards.Count > 0)
            {
                cards.AddRange(PublicCards);
            }

            if (cards.Count == 0)
            {
                return;
            }

            cards.Sort((x, y) => x.Number == y.Number ? x.Suit - y.Suit : y.Number - x.Number);

            Type = FindHandType(cards, Variant, out Best);

            // For example, Best = K K leaves three kicker slots, so with A Q 9 7 4 left over
            // Breaker becomes A Q 9.
            int nbBreaker = (Variant == VariantType2.TriOmaha ? 3 : 5) - Best.Count;

            if (nbBreaker <= 0)
            {
                return;
            }
            foreach (var card in cards)
            {
                if (!Best.Contains(card))
                {
                    Breaker.Add(card);
                    nbBreaker--;
                    if (nbBreaker == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Scores Omaha as the best five-card hand made of exactly two hole cards and three board
        /// cards. Each hole-card pair is joined with each three-card board subset (smaller when the
        /// board is smaller) as a TexasHoldem sub-hand, so Analyse routes it to AnalyseCards. Four
        /// hole cards and five board cards give 6 × 10 = 60 sub-hands.
        /// </summary>
        private void AnalyseOmaha()
        {
            if (PlayerCards == null || PlayerCards.Count < 4 || PublicCards == null)
            {
                return;
            }

            var playerCardsPairs = PlayerCards.Combinations(2).ToList();
            var publicCardsGroup = PublicCards.Combinations(Math.Min(3, PublicCards.Count)).ToList();

            List<Hand> hands = new List<Hand>();
            foreach (var publicCards in publicCardsGroup)
            {
                var publicCardsList = publicCards.ToList();

                foreach (var playerCardsPair in playerCardsPairs)
                {
                    Hand h = new Hand(VariantType2.TexasHoldem);
                    h.PlayerCards = playerCardsPair.ToList();
                    // All pairs for one board subset share this list; AnalyseCards and AnalyseLow
                    // only copy from PublicCards, so the parallel work leaves it unchanged.
                    h.PublicCards = publicCardsList;
                    hands.Add(h);
                }
            }

            Parallel.ForEach(hands, h => 
            {
                h.Analyse();
                // IsHiLo is read from the outer hand, since each sub-hand's TexasHoldem variant is
                // never hi-lo.
                if (IsHiLo)
                {
                    h.AnalyseLow();
                }
            });

            var bestHand = FindBestHand(hands);
            if (bestHand != null)
            {
                Type = bestHand.Type;
                Best = bestHand.Best;
                Breaker = bestHand.Breaker;
            }
            else
            {
                Type = HandType.High;
            }

            if (IsHiLo)
            {
                // The low may come from a different sub-hand than the high; sub-hands with
                // LowValue 0 have no qualifying low and are skipped.
                var lowHand = hands.Where(h => h.LowValue != 0).OrderBy(c => c.LowValue).FirstOrDefault();
                if (lowHand != null)
                {
                    LowCards = lowHand.LowCards;
                    LowValue = lowHand.LowValue;
                }
            }
        }

        /// <summary>
        /// Stud hands score the high from every held card. For hi-lo with more than five cards, the
        /// low is the smallest LowValue over all five-card subsets, 21 of them for seven cards.
        /// Razz is not in IsHiLo, so only the high part runs for it.
        /// </summary>
        private void AnalyseSevenStud()
        {
            AnalyseCards();
            if (IsHiLo)
            {
                if (PlayerCards.Count > 5)
                {
                    var cases = PlayerCards.Combinations(5).ToList();

                    List<Hand> hands = new List<Hand>();
                    foreach (var c in cases)
                    {
                        // The SevenStudHiLo variant lets AnalyseLow proceed even though the subset
                        // has no board cards.
                        Hand h = new Hand(VariantType2.SevenStudHiLo);
                        h.PlayerCards.AddRange(c);
                        h.AnalyseLow();
                        hands.Add(h);
                    }

                    var lowHand = hands.Where(h => h.LowValue != 0).OrderBy(c => c.LowValue).FirstOrDefault();
                    if (lowHand != null)
                    {
                        LowCards = lowHand.LowCards;
                        LowValue = lowHand.LowValue;
                    }
                }
                else
                {
                    AnalyseLow();
                }
            }
        }

        /// <summary>
        /// Variants that also compute a low; AnalyseOmaha and AnalyseSevenStud check it.
        /// </summary>
        public bool IsHiLo
        {
            get { return Variant == VariantType2.OmahaHiLo || Variant == VariantType2.Omaha5HiLo || Variant == VariantType2.CapOmaha5HiLo || Variant == VariantType2.SevenStudHiLo; }
        }

        /// <summary>
        /// Returns the strongest hand and keeps the earliest one on a tie, since only a strictly
        /// negative CompareTo replaces it; an empty sequence gives null.
        /// </summary>
        public static Hand FindBestHand(IEnumerable<Hand> hands)
        {
            Hand bestHand = null;
            foreach (Hand h in hands)
            {
                if (bestHand == null)
                {
                    bestHand = h;
                }
                else
                {
                    if (h.CompareTo(bestHand) < 0)
                    {
                        bestHand = h;
                    }
                }
            }
            return bestHand;
        }

        /// <summary>
        /// Returns every hand tied with the strongest, in input order; a strictly better hand
        /// clears the collected list. Empty input gives an empty list.
        /// </summary>
        public static List<Hand> FindBestHands(IEnumerable<Hand> hands)
        {
            List<Hand> bestHands = new List<Hand>();
            foreach (Hand h in hands)
            {
                if (bestHands.Count == 0)
                {
                    bestHands.Add(h);
                }
                else
                {
                    int result = h.CompareTo(bestHands[0]);
                    if (result == 0)
                    {
                        bestHands.Add(h);
                    }
                    else if (result < 0)
                    {
                        bestHands.Clear();
                        bestHands.Add(h);
                    }
                }
            }
            return bestHands;
        }

        /// <summary>
        /// Fills best with the cards that define the hand and returns its type. The straight flush,
        /// flush and straight checks run first, and the first match returns. Only after them are
        /// ranks counted, from 14 down to 2, so higher groups enter best first. It expects cards
        /// sorted by Number descending, as AnalyseCards provides.
        /// </summary>
        private static HandType FindHandType(IList<Card> cards, VariantType2 variant, out List<Card> best)
        {
            int nbCardsBest = (variant == VariantType2.TriOmaha ? 3 : 5);

            var type = HandType.High;
            best = new List<Card>(nbCardsBest);

            if (CheckStraightFlush(cards, best, nbCardsBest))
            {
                return HandType.StraightFlush;
            }

            if (CheckFlush(cards, best, nbCardsBest))
            {
                return HandType.Flush;
            }

            if (CheckStraight(cards, best, nbCardsBest, variant))
            {
                return HandType.Straight;
            }

            Dictionary<int, int> values = new Dictionary<int, int>(cards.Count);
            foreach (var card in cards)
            {
                if (values.ContainsKey(card.Number))
                {
                    values[card.Number]++;
                }
                else
                {
                    values.Add(card.Number, 1);
                }
            }

            // For K K K 9 9 the kings set Tripple with best K K K, then the nines turn it into
            // FullHouse with five cards. For A A Q Q 5 5 the aces and queens fill four cards and
            // the fives are skipped, leaving TwoPair.
            for (int num = 14; num >= 2; num--)
            {
                int nb;
                values.TryGetValue(num, out nb);
                if (nb == 4)
                {
                    best.Clear();
                    foreach (Card c in cards)
                    {
                        if (c.Number == num)
                            best.Add(c);
                    }
                    return HandType.FourOfaKind;
                }
                else if (nb == 3)
                {
                    type = HandType.Tripple;
                    if (best.Count == 0)
                    {
                        foreach (Card c in cards)
                        {
                            if (c.Number == num)
                            {
                                best.Add(c);
                            }
                            if (best.Count == 3)
                            {
                                break;
                            }
                        }
                    }
                    else if (best.Count == 2 || best.Count == 3 || best.Count == 4) // Full more possibility
                    {
                        // A lower three of a kind completes a full house. After one higher pair
                        // its three cards go in front; after two higher pairs the second pair is
                        // dropped first; after a higher trips only two of its cards are appended.
                        if (best.Count == 4)
                        {
                            best.RemoveRange(2, 2);
                        }
                        bool insertFront = best.Count == 2;
                        foreach (Card c in cards)
                        {
                            if (c.Number == num)
                            {
                                if (insertFront)
                                {
                                    best.Insert(0, c);
                                }
                                else
                                {
                                    best.Add(c);
                                }
                                if (best.Count == 5)
                                {
                                    return HandType.FullHouse;
                                }
                            }
                        }
                    }
                }
                else if (nb == 2)
                {
                    // Once best holds four or five cards no further pair is added, so two pair
                    // stays at four cards and AnalyseCards adds one kicker.
                    if (best.Count != 4 && best.Count != 5)
                    {
                        if (type == HandType.High)
                        {
                            type = HandType.Pair;
                        }
                        else if (type == HandType.Pair)
                        {
                            type = HandType.TwoPair;
                        }
                        else if (type == HandType.Tripple)
                        {
                            type = HandType.FullHouse;
                        }

                        foreach (Card c in cards)
                        {
                            if (c.Number == num)
                            {
                                best.Add(c);
                            }
                        }
                    }
                }
            }

            // With no pattern and no group, the single highest card stands as Best, and
            // AnalyseCards turns the rest into kickers.
            if (best.Count == 0 && cards.Any())
            {
                best.Add(cards[0]);
            }

            return type;
        }

        /// <summary>
        /// Search for a straight flush
        /// </summary>
        private static bool CheckStraightFlush(IList<Card> cards, List<Card> cardsStraightFlush, int nbCards)
        {
            if (cards.Count < nbCards)
            {
                return false;
            }

            for (int i = 0; i < cards.Count - (nbCards - 2); i++) // Important : 5-2=3 not 5-1=4 (otherwise we bypass the A-2-3-4-5 straight) 
            {
                // Each card in turn starts a run, and the first run found is the highest because
                // cards are sorted descending. For A K 7 5 4 3 2 of one suit, the 5 at index 3
                // finds 4, 3, 2 and then the ace through NormalizedCard(1) = 14.
                Card seriesStart = cards[i];
                cardsStraightFlush.Clear();

                // Try to find all cards of the straight
                for (int j = 1; j < nbCards; j++)
                {
                    Card c =
                        cards.FirstOrDefault(
                            card =>
                            card.Number == NormalizedCard(seriesStart.Number - j) && card.Suit == seriesStart.Suit);

                    if (c != default(Card))
                    {
                        // First card of the straight ?
                        if (cardsStraightFlush.Count == 0)
                        {
                            cardsStraightFlush.Add(seriesStart);
                        }

                        cardsStraightFlush.Add(c);
                    }
                    else
                    {
                        break;
                    }
                }

                // seriesStart is added only once its first successor is found, so a completed run
                // holds exactly nbCards cards.
                if (cardsStraightFlush.Count >= nbCards)
                {
                    return true;
                }
            }

            // Clears a partial run so a failed search leaves the list empty, which FindHandType's
            // rank counting relies on.
            cardsStraightFlush.Clear();
            return false;
        }

        /// <summary>
        /// Search for a straight
        /// </summary>
        private static bool CheckStraight(IList<Card> cards, List<Card> cardsStraight, int nbCards, VariantType2 variant)
        {
            if (cards.Count < nbCards)
            {
                return false;
            }

            for (int i = 0; i < cards.Count - (nbCards - 2); i++) // Important : 5-2=3 not 5-1=4 (otherwise we bypass the A-2-3-4-5 straight) 
            {
                Card seriesStart = cards[i];
                cardsStraight.Clear();

                for (int j = 1; j < nbCards; j++)
                {
                    // Unlike the straight-flush search any suit matches, so the first card with
                    // each needed Number is taken.
                    Card c =
                        cards.FirstOrDefault(
                            card =>
                            card.Number == NormalizedCard(seriesStart.Number - j));

                    if (c != default(Card))
                    {
                        // First card of the straight ?
                        if (cardsStraight.Count == 0)
                        {
                            cardsStraight.Add(seriesStart);
                        }

                        cardsStraight.Add(c);
                    }
                    else
                    {
                        break;
                    }
                }

                if (cardsStraight.Count >= nbCards)
                {
                    // TriOmaha re-sorts the run by Number descending, which moves an ace found at
                    // the low end (Number 14) to the front; 3 2 A becomes A 3 2.
                    if (variant == VariantType2.TriOmaha)
                    {
                        cardsStraight.Sort((x, y) => - x.Number.CompareTo(y.Number));
                    }
                    return true;
                }
            }

            cardsStraight.Clear();
            return false;
        }

        /// <summary>
        /// Maps a step below 2 onto the ace's Number 14, so an ace can end a 5-4-3-2-A run; other
        /// values pass through unchanged.
        /// </summary>
        private static int NormalizedCard(int number)
        {
            return number == 1 ? 14 : number;
        }

        /// <summary>
        /// Counts cards per suit. For the first suit reached with at least nbCards cards, it copies
        /// the first nbCards of them, which are that suit's highest because the input is sorted
        /// descending. flushCards is left untouched when there is no flush.
        /// </summary>
        private static bool CheckFlush(IList<Card> cards, List<Card> flushCards, int nbCards)
        {
            Dictionary<CardSuit, int> suites = new Dictionary<CardSuit, int>();
            foreach (var card in cards)
            {
                if (suites.ContainsKey(card.Suit))
                {
                    suites[card.Suit]++;
                }
                else
                {
                    suites.Add(card.Suit, 1);
                }
            }

            foreach (var suit in suites.Keys)
            {
                if (suites[suit] >= nbCards)
                {
                    flushCards.Clear();
                    foreach (Card c in cards)
                    {
                        if (c.Suit == suit)
                        {
                            flushCards.Add(c);
                            if (flushCards.Count == nbCards)
                            {
                                break;
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets List.Sort and similar callers order hands; because a better hand compares lower, an
        /// ascending sort puts the strongest first.
        /// </summary>
        int IComparable<Hand>.CompareTo(Hand other)
        {
            return CompareTo(other);
        }

        public bool IsBetterThan(Hand other)
        {
            return CompareTo(other) < 0;
        }

        public bool IsBetterOrEqualThan(Hand other)
        {
            return CompareTo(other) <= 0;
        }

        /// <summary>
        /// Strength used when types differ. For most variants it is the HandType numeric value, so
        /// a higher enum value ranks higher. TriOmaha uses its own order, with Straight above Flush
        /// and Tripple above StraightFlush, and gives any other type 0.
        /// </summary>
        private int HandTypeRating
        {
            get
            {
                if (Variant == VariantType2.TriOmaha)
                {
                    switch (Type)
                    {
                        case HandType.High:
                            return 1;
                        case HandType.Pair:
                            return 2;
                        case HandType.Flush:
                            return 3;
                        case HandType.Straight:
                            return 4;
                        case HandType.StraightFlush:
                            return 5;
                        case HandType.Tripple:
                            return 6;
                        default:
                            return 0;
                    }
                }
                return (int)Type;
            }
        }

        /// <summary>
        /// less than 0 : this hand is better than the hand passed in argument; more than 0 : the other hand is better
        /// </summary>
        private int CompareTo(Hand other)
        {
            if (this == other)
                return 0;
            if (Best == null && other.Best == null)
            {
                return LowValue.CompareTo(other.LowValue);
            }
            // Different types are decided by rating alone: a TriOmaha Pair (rating 2) against a
            // Flush (rating 3) gives 3 - 2 = 1, so the other hand wins.
            if (Type != other.Type)
            {
                return other.HandTypeRating - HandTypeRating;
            }

            // Badugi hands of equal type compare their Best cards from the last, highest index
            // down, using Number or NumberLow according to this hand's IsBaduceyBadugy. 2 4 7
            // against 3 5 8 compares 7 with 8 and returns -1, so this hand wins.
            if( Variant == VariantType2.Badugi)
            {
                if (Type > other.Type)
                {
                    return -1;
                }

                for(int i = Best.Count - 1; i >= 0; --i)
                {
                    var bn = IsBaduceyBadugy ? other.Best[i].Number : other.Best[i].NumberLow;
                    var cn = IsBaduceyBadugy ? Best[i].Number : Best[i].NumberLow;
                    if(bn != cn)
                    {
                        return cn - bn;
                    }
                }

                return 0;
            }

            // Other variants walk Best and then Breaker position by position, and the first
            // differing Number decides; both hands record in BreakerUsed how many kickers were
            // read. A pair of kings with kickers A Q against A J is decided at position 3, where J
            // minus Q is negative and BreakerUsed becomes 2.
            int bestCount = Best.Count + Breaker.Count;
            for(int i = 0; i < bestCount; ++i)
            {
                Card ci;
                if (i < Best.Count)
                {
                    ci = Best[i];
                }
                else
                {
                    ci = Breaker[i - Best.Count];
                    BreakerUsed = (1 + i - Best.Count);
                }

                Card cO;
                if (i < other.Best.Count)
                {
                    cO = other.Best[i];
                }
                else
                {
                    cO = other.Breaker[i - other.Best.Count];
                    other.BreakerUsed = (1 + i - other.Best.Count);
                }

                if (ci.Number != cO.Number)
                {
                    return cO.Number - ci.Number;
                }
            }

            return 0;
        }

        /// <summary>
        /// True when neither hand ranks above the other; like CompareTo, it updates BreakerUsed on
        /// both hands.
        /// </summary>
        public bool SameValueAs(Hand h2)
        {
            int i = CompareTo(h2);
            if (i == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Estimates the share of random deals in which this hand ends at least tied for best
        /// against nbPlayers - 1 opponents. Deals run until 2000 are done or maxTime seconds have
        /// passed, with at least one deal; 1500 wins out of 2000 returns 0.75. Fewer than two
        /// players returns 1.
        /// </summary>
        public double ChanceToWin(int nbPlayers, double maxTime = 1.0f)
        {
            if (nbPlayers < 2)
            {
                return 1.0f;
            }

            var deckFullList = new List<Card>();

            foreach (CardSuit cs in Enum.GetValues(typeof(CardSuit)))
            {
                for (int i = 2; i <= 14; i++)
                {
                    Card c = new Card(i, cs, true);

                    // Fresh Card instances are checked with List.Contains, so known cards are left
                    // out only as far as Card equality matches equal cards.
                    if (!PlayerCards.Contains(c) && !PublicCards.Contains(c))
                    {
                        deckFullList.Add(c);
                    }
                }
            }

            var timer = new Stopwatch();
            timer.Start();

            var winCases = 0;
            var losCases = 0;

            Random rnd = new Random();

            do
            {
                if (_WouldThisHandWin(nbPlayers, deckFullList, rnd))
                {
                    winCases++;
                }
                else
                {
                    losCases++;
                }

                if ((winCases + losCases) >= 2000)
                {
                    break;
                }
            }
            while (timer.Elapsed.TotalSeconds <= maxTime);

            return winCases / (1.00 * (winCases + losCases));
        }

        /// <summary>
        /// Plays one random deal on a shuffled copy of the remaining cards. It completes the board
        /// to MaxNumberPublicCards, then this hand to VariantTypeUtil.NbCards cards, then deals
        /// each opponent the same count on the shared board. Stack.Pop throws
        /// InvalidOperationException if the stack runs out, so all hands and the board must fit in
        /// the remaining deck.
        /// </summary>
        private bool _WouldThisHandWin(int nbPlayers, IEnumerable<Card> cards, Random rnd)
        {
            Stack<Card> deck = new Stack<Card>();

            List<Card> cardList = new List<Card>(cards);

            while (cardList.Count > 0)
            {
                // Drawing a random remaining index each time builds a uniformly shuffled stack,
                // given that Random is uniform.
                int index = rnd.Next(cardList.Count);
                deck.Push(cardList[index]);
                cardList.RemoveAt(index);
            }

            int nbCardsNeeded = VariantTypeUtil.NbCards(Variant);

            var selfHand = new Hand(Variant);
            selfHand.PlayerCards = new List<Card>(PlayerCards);
            selfHand.PublicCards = new List<Card>(this.PublicCards);

            while (selfHand.PublicCards.Count < MaxNumberPublicCards)
            {
                selfHand.PublicCards.Add(deck.Pop());
            }

            while (selfHand.PlayerCards.Count < nbCardsNeeded)
            {
                selfHand.PlayerCards.Add(deck.Pop());
            }

            selfHand.Analyse();


            var hands = new List<Hand>();
            hands.Add(selfHand);

            for (int i = 1; i < nbPlayers; i++)
            {
                var playerHand = new Hand(Variant);

                while (playerHand.PlayerCards.Count < nbCardsNeeded)
                {
                    playerHand.PlayerCards.Add(deck.Pop());
                }

                // Opponents reference this simulated board list rather than a copy.
                playerHand.PublicCards = selfHand.PublicCards;
                playerHand.Analyse();
                hands.Add(playerHand);
            }

            var bestHand = FindBestHand(hands);

            // A tie with the best counts as a win, because FindBestHand keeps hands[0] on ties and
            // any hand of equal value makes SameValueAs true.
            return hands[0].SameValueAs(bestHand);
        }

        /// <summary>
        /// Shows the Type name followed by the Best cards; kickers are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Type.ToString() + " ");
            foreach (var c in Best)
            {
                sb.Append(" " + c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a fixed-column line: hole cards, a dash, board cards padded to column 30, Type
        /// padded to nine characters, then Best padded to column 70, then the kickers read by the
        /// last comparison.
        /// </summary>
        public string ToStringDebug()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var c in PlayerCards)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }
                sb.Append(c);
            }
            sb.Append(" - ");
            foreach (var c in PublicCards)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }
                sb.Append(c);
            }
            // Insert with a count adds that many spaces, and Math.Max keeps the count at zero when
            // the text already passes the column.
            sb.Insert(sb.Length, " ", Math.Max(0, 30 - sb.Length));

            sb.Append(" " + Type.ToString().PadRight(9) + " ");

            foreach (var c in Best)
            {
                sb.Append(" " + c);
            }

            sb.Insert(sb.Length, " ", Math.Max(0, 70 - sb.Length));

            if (BreakerUsed > 0)
            {
                sb.Append(" Breaker: ");
                for (int i = 0; i < BreakerUsed; i++)
                {
                    sb.Append(" " + Breaker[i]);
                }
            }

            return sb.ToString();
        }
    }
}
