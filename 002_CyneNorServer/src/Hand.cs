/*
 * Scores poker hands for several variants and estimates winning odds by simulation. Analyse resets
 * the result lists, then either ranks the combined cards directly (hold'em, stud) or builds one
 * sub-hand per allowed choice of hole and board cards (Omaha, Tri-Omaha), analyses those in
 * parallel and copies the best sub-hand's Type, Best and Breaker. FindHandType fills Best with the
 * cards that make the hand type from a list sorted high to low, and AnalyseCards tops it up with
 * kickers in Breaker. CompareTo ranks analysed hands by type rating, then card by card through
 * Best and Breaker, and ChanceToWin repeats random deals through that comparison.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace CyneNorServer
{
  public class Hand : IComparable<Hand>
  {
    /// <summary>
    /// Low hands accept only cards whose NumberLow is at most this value; AnalyseLow gives up on
    /// any higher card.
    /// </summary>
    private const int OmahaLowMaxCard = 9 - 1;
    public List<Card> PlayerCards = new List<Card>();
    public List<Card> PublicCards = new List<Card>();
    /// <summary>
    /// Cards that form the hand type, in comparison order; Breaker holds the kickers that complete
    /// the hand to five cards, or three in Tri-Omaha.
    /// </summary>
    public List<Card> Best = new List<Card>();
    public List<Card> Breaker = new List<Card>();
    /// <summary>
    /// Set only when a qualifying low exists; LowValue stays 0 otherwise, and a smaller nonzero
    /// LowValue is a better low.
    /// </summary>
    public List<Card> LowCards;
    public int LowValue;
    /// <summary>
    /// How many board cards a simulated deal fills in: none for seven-card stud, where every card
    /// goes to the player, three for Tri-Omaha and five otherwise.
    /// </summary>
    private int MaxNumberPublicCards
    {
      get
      {
        switch (Variant)
        {
          case VariantType.SevenStud:
            return 0;
          case VariantType.TriOmaha:
            return 3;
          default:
            return 5;
        }
      }
    }

    public Hand(VariantType variant, bool hiLo)
    {
      Variant = variant;
      IsHiLo = hiLo;
    }

    public VariantType Variant { get; set; }
    public bool IsHiLo { get; set; }

    public HandType Type { get; set; }

    public Player Player { get; set; }

    public int BreakerUsed { get; set; }

    /// <summary>
    /// Must run after PlayerCards and PublicCards are set and before any comparison; variants not
    /// listed leave Type as it was.
    /// </summary>
    public void Analyse()
    {
      Best.Clear();
      Breaker.Clear();
      LowCards = null;
      LowValue = 0;
      switch (Variant)
      {
        case VariantType.TexasHoldEm:
          AnalyseCards();
          break;
        case VariantType.Omaha:
        case VariantType.Omaha5:
          AnalyseOmaha();
          break;
        case VariantType.SevenStud:
          AnalyseCards();
          break;
        case VariantType.TriOmaha:
          AnalyseTriOmaha();
          break;
      }
    }

    private void AnalyseTriOmaha()
    {
      // With fewer than four hole cards nothing is computed and Type keeps its previous value.
      if (PlayerCards.Count < 4)
      {
        return;
      }
      // Each two-card hole subset is joined with one board card to form a three-card hand, so four
      // hole cards and three board cards give 6 × 3 = 18 hands; with an empty board the pair alone
      // is scored.
      List<IEnumerable<Card>> playerCardsCombinations = Combinator.Combinations(PlayerCards, 2).ToList();
      List<Hand> hands = new List<Hand>();
      foreach (var cards in playerCardsCombinations)
      {
        if (PublicCards == null || PublicCards.Count == 0)
        {
          var hand = new Hand(VariantType.TriOmaha, false);
          hand.PublicCards.AddRange(cards);
          hands.Add(hand);
        }
        else
        {
          foreach (Card card in PublicCards)
          {
            var hand = new Hand(VariantType.TriOmaha, false);
            hand.PublicCards.AddRange(cards);
            hand.PublicCards.Add(card);
            hands.Add(hand);
          }
        }
      }
      // Each sub-hand owns its own lists, so the parallel analysis shares no mutable state.
      Parallel.ForEach(hands, (h) => h.AnalyseCards());
      var best = FindBestHand(hands);
      if (best != null)
      {
        Type = best.Type;
        Best = best.Best;
        Breaker = best.Breaker;
      }
      else
      {
        Type = HandType.High;
      }
    }

    private void AnalyseLow()
    {
      // Without board cards there is no low; a paired number or a card above OmahaLowMaxCard
      // returns early, leaving LowValue at 0.
      if (PublicCards.Count == 0)
        return;
      List<Card> low = new List<Card>(PlayerCards.Count + PublicCards.Count);
      low.AddRange(PlayerCards);
      low.AddRange(PublicCards);
      HashSet<int> numbersSet = new HashSet<int>();
      foreach (Card c in low)
      {
        if (numbersSet.Contains(c.Number) || c.NumberLow > OmahaLowMaxCard)
          return;
        numbersSet.Add(c.Number);
      }
      // Sorts high to low with the ace counted as 1, so it ends last; numbers are distinct here,
      // so the suit tie-break is never reached.
      low.Sort((x, y) =>
        {
          int xNumber = (x.Number == 14 ? 1 : x.Number);
          int yNumber = (y.Number == 14 ? 1 : y.Number);
          return xNumber == yNumber ? (int)x.Suit - (int)y.Suit : yNumber - xNumber;
        });
      LowCards = low;
      // The digits are concatenated into one integer so lows compare numerically: NumberLow values
      // 7,5,4,2,1 give 75421, which beats 85321.
      string lowStr = string.Join("", low.Select(c => c.NumberLow.ToString()));
      LowValue = int.Parse(lowStr);
    }

    private void AnalyseCards()
    {
      var pc = new List<Card>(PlayerCards.Count + PublicCards.Count);
      pc.AddRange(PlayerCards);
      pc.AddRange(PublicCards);
      // Descending by number with suit as tie-break; FindHandType and the kicker fill below rely
      // on this order to take the highest cards first.
      pc.Sort((x, y) => x.Number != y.Number ? y.Number - x.Number : (int)x.Suit - (int)y.Suit);

      Type = FindHandType(pc, Variant, out Best);
      // Kickers fill the hand to five cards (three in Tri-Omaha): a pair from seven cards gets the
      // three highest cards not in Best. Breaker is appended to, not cleared, so it relies on
      // Analyse or a fresh Hand.
      int nbCardsWithBreaker = (Variant == VariantType.TriOmaha ? 3 : 5);
      int bestCount = Best.Count;
      int nbNeeded = nbCardsWithBreaker - bestCount;
      if (nbNeeded <= 0)
        return;
      foreach (Card c in pc)
      {
        if (!Best.Contains(c))
        {
          Breaker.Add(c);
          --nbNeeded;
          if (nbNeeded == 0)
            break;
        }
      }
    }

    private void AnalyseOmaha()
    {
      // Enumerate
      // cards from player = 2
      List<IEnumerable<Card>> pcCombinations = Combinator.Combinations(PlayerCards, 2).ToList();
      // cards from public board = 3
      List<IEnumerable<Card>> sCombinations = Combinator.Combinations(PublicCards, Math.Min(3, PublicCards.Count)).ToList();
      // With four hole cards and a five-card board this makes 6 × 10 = 60 sub-hands, each exactly
      // two hole and three board cards; a board of fewer than three cards is used whole.
      List<Hand> hands = new List<Hand>();

      foreach (IEnumerable<Card> s in sCombinations)
      {
        List<Card> sts = s.ToList();
        foreach (var cf in pcCombinations)
        {
          // Sub-hands are plain hold'em without hi-lo so Analyse scores just these five cards; the
          // low is computed separately below. Sub-hands from one board subset share the same sts
          // list, which is only read.
          Hand h = new Hand(VariantType.TexasHoldEm, false);
          h.PlayerCards = cf.ToList();
          h.PublicCards = sts;
          hands.Add(h);
        }
      }
      // Compute results
      Parallel.ForEach(hands, h =>
      {
        h.Analyse(); // single hand analize for HoldEm
        if (IsHiLo)
          h.AnalyseLow();
      });
      // Best hand chosen from all combinations
      var best = FindBestHand(hands);
      if (best != null)
      {
        Type = best.Type;
        Best = best.Best;
        Breaker = best.Breaker;
      }
      else
      {
        Type = HandType.High;
      }
      if (IsHiLo)
      {
        // The best low is the smallest nonzero LowValue across all sub-hands; if none qualifies,
        // LowCards and LowValue keep their reset values.
        var winningLow = hands.Where(h => h.LowValue != 0).OrderBy(c => c.LowValue).FirstOrDefault();
        if (winningLow != null)
        {
          LowCards = winningLow.LowCards;
          LowValue = winningLow.LowValue;
        }
      }
    }

    /// <summary>
    /// A negative CompareTo means stronger, so this keeps the strongest; on a tie the earlier hand
    /// stays, and an empty sequence gives null.
    /// </summary>
    public static Hand FindBestHand(IEnumerable<Hand> hands)
    {
      Hand bestHand = null;
      foreach (Hand h in hands)
      {
        if (bestHand == null)
          bestHand = h;
        else if (h.CompareTo(bestHand) < 0)
        {
          bestHand = h;
        }
      }
      return bestHand;
    }

    #region Static Getters

    private static HandType FindHandType(IList<Card> cards, VariantType variant, out List<Card> best)
    {
      // Runs and flushes need five cards, or three in Tri-Omaha. The straight flush, flush and
      // straight checks return before any group is counted.
      int nbCardStraight = (variant == VariantType.TriOmaha ? 3 : 5);
      HandType handType = HandType.High;
      best = new List<Card>(nbCardStraight);

      // Check for series

      if (CheckStraightFlush(cards, best, nbCardStraight))
        return HandType.StraightFlush;

      if (CheckFlush(cards, best, nbCardStraight))
        return HandType.Flush;

      if (CheckStraight(cards, best, nbCardStraight, variant))
        return HandType.Straight;

      // Check for card groups
      var numberOccurences = new Dictionary<int, int>(cards.Count);
      foreach (Card c in cards)
      {
        if (numberOccurences.ContainsKey(c.Number))
          numberOccurences[c.Number]++;
        else
          numberOccurences.Add(c.Number, 1);
      }

      // Walks numbers from ace down so the highest groups are found first; Best ends with one
      // quad, or with up to two groups totalling at most five cards.
      for (int i = 14; i >= 2; i--)
      {
        int count;
        numberOccurences.TryGetValue(i, out count);
        if (count == 4)
        {
          best.Clear();
          foreach (Card c in cards)
          {
            if (c.Number == i)
            {
              best.Add(c);
            }
          }
          return HandType.FourOfaKind;
        }
        else if (count == 3)
        {
          handType = HandType.Tripple;
          if (best.Count == 0)
          {
            // add 3 cards, we get triple
            foreach (Card c in cards)
            {
              if (c.Number == i)
              {
                best.Add(c);
                if (best.Count == 3)
                  break;
              }
            }
          }
          else if (best.Count == 2 || best.Count == 3 || best.Count == 4)
          {
            // A higher pair or trips is already held: with two higher pairs the lower pair is
            // dropped, and trips go in front of a held pair, e.g. K K Q Q then 7 7 7 becomes 7 7 7
            // K K. Below higher trips only two of these cards are added, stopping at five.
            if (best.Count == 4)
              best.RemoveRange(2, 2);
            bool insertAtStart = (best.Count == 2);
            foreach (Card c in cards)
            {
              if (c.Number == i)
              {
                if (insertAtStart)
                  best.Insert(0, c);
                else
                  best.Add(c);
                if (best.Count == 5)
                  return HandType.FullHouse;
              }
            }
          }
        }
        else if (count == 2 && best.Count != 4 && best.Count != 5)
        {
          // A pair is added only while Best holds fewer than four cards, so a third pair is
          // ignored; the type steps from High to Pair to TwoPair, or from Tripple to FullHouse.
          switch (handType)
          {
            case HandType.High:
              handType = HandType.Pair;
              break;
            case HandType.Pair:
              handType = HandType.TwoPair;
              break;
            case HandType.Tripple:
              handType = HandType.FullHouse;
              break;
          }
          // add pair
          foreach (Card c in cards)
          {
            if (c.Number == i)
            {
              best.Add(c);
            }
          }
        }
      }
      // No group at all: the first card, the highest after sorting, stands alone in Best.
      if (best.Count == 0 && cards.Any())
        best.Add(cards[0]);
      return handType;
    }

    private static bool CheckStraightFlush(IList<Card> cards, List<Card> cardsStraightFlush, int nbCards)
    {
      if (cards.Count < nbCards)
        return false;
      // Start positions run one past the last that still has nbCards-1 cards after it, so a low
      // run such as 5-4-3-2 can be completed by an ace from the top of the list.
      for (int i = 0; i < cards.Count - (nbCards - 2); i++)
      {
        Card seriesStart = cards[i];
        cardsStraightFlush.Clear();
        for (int j = 1; j < nbCards; j++)
        {
          // Looks for each lower number in the same suit; subtracting from 5 reaches 1, which
          // NormalizedCard turns into the ace, completing 5-4-3-2-A.
          Card next = cards.FirstOrDefault(c => c.Number == NormalizedCard(seriesStart.Number - j) && c.Suit == seriesStart.Suit);
          if (next == null)
            break;
          if (cardsStraightFlush.Count == 0)
            cardsStraightFlush.Add(seriesStart);
          cardsStraightFlush.Add(next);
        }
        if (cardsStraightFlush.Count >= nbCards)
          return true;
      }
      cardsStraightFlush.Clear();
      return false;
    }

    private static bool CheckStraight(IList<Card> cards, List<Card> cardsStraight, int nbCards, VariantType variant)
    {
      if (cards.Count < nbCards)
        return false;
      for (int i = 0; i < cards.Count - (nbCards - 2); i++)
      {
        Card seriesStart = cards[i];
        cardsStraight.Clear();
        for (int j = 1; j < nbCards; j++)
        {
          Card next = cards.FirstOrDefault(c => c.Number == NormalizedCard(seriesStart.Number - j));
          if (next == null)
            break;
          if (cardsStraight.Count == 0)
            cardsStraight.Add(seriesStart);
          cardsStraight.Add(next);
        }
        if (cardsStraight.Count >= nbCards)
        {
          if (variant == VariantType.TriOmaha)
          {
            // Only in Tri-Omaha the run is re-sorted high to low, so a 3-2-A run is stored and
            // compared ace first.
            cardsStraight.Sort((x, y) => -x.Number.CompareTo(y.Number));
          }
          return true;
        }
      }
      cardsStraight.Clear();
      return false;
    }

    /// <summary>
    /// Make Ace count as high or low depending on the card number.
    /// </summary>
    private static int NormalizedCard(int number)
    {
      if (number == 1)
        return 14; // Ace
      return number;
    }

    private static bool CheckFlush(IList<Card> cards, List<Card> flushCards, int nbCards)
    {
      var suitOccurences = new Dictionary<CardSuit, int>();
      foreach (Card c in cards)
      {
        if (suitOccurences.ContainsKey(c.Suit))
          suitOccurences[c.Suit]++;
        else
          suitOccurences.Add(c.Suit, 1);
      }
      foreach (CardSuit suit in suitOccurences.Keys)
      {
        // With seven or fewer cards at most one suit can reach five, so dictionary key order does
        // not change the result; the first nbCards cards of that suit, the highest in sorted
        // input, are kept.
        if (suitOccurences[suit] >= nbCards)
        {
          flushCards.Clear();
          foreach (Card card in cards)
          {
            if (card.Suit == suit)
            {
              flushCards.Add(card);
              if (flushCards.Count == nbCards)
                break;
            }
          }
          return true;
        }
      }
      return false;
    }

    #endregion Getters

    /// <summary>
    /// Explicit interface version, so sorting a list of hands puts the strongest first.
    /// </summary>
    int IComparable<Hand>.CompareTo(Hand other)
    {
      return CompareTo(other);
    }

    public bool IsBetterThan(Hand other)
    {
      return CompareTo(other) < 0;
    }

    /// <summary>
    /// Tri-Omaha uses its own order where a straight beats a flush and any other type rates 0;
    /// other variants use the numeric value of HandType.
    /// </summary>
    private int HandTypeRating
    {
      get
      {
        // For Tri-omaha, straight > flush
        if (Variant == VariantType.TriOmaha)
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
        else
          return (int)Type;
      }
    }

    private int CompareTo(Hand other)
    {
      if (this == other)
        return 0;
      if (Best == null && other.Best == null)
      {
        return LowValue.CompareTo(other.LowValue);
      }
      // Different types: a higher rating gives a negative result, meaning this hand wins.
      if (Type != other.Type)
        return other.HandTypeRating - HandTypeRating;
      // Same type: compare Best then Breaker card by card by number only. E.g. pairs of kings with
      // kickers A 9 5 and A 9 4 first differ at the fifth card, 4 − 5 = −1, so the first hand
      // wins.
      int nbCards = Best.Count + Breaker.Count;
      for (int i = 0; i < nbCards; i++)
      {
        Card card;
        if (i < Best.Count)
          card = Best[i];
        else
        {
          card = Breaker[i - Best.Count];
          // Records how many kickers each hand needed, which ToStringDebug shows, so a comparison
          // writes to both hands.
          BreakerUsed = 1 + (i - Best.Count);
        }
        Card otherCard;
        if (i < other.Best.Count)
          otherCard = other.Best[i];
        else
        {
          otherCard = other.Breaker[i - other.Best.Count];
          other.BreakerUsed = 1 + (i - other.Best.Count);
        }
        if (card.Number != otherCard.Number)
          return otherCard.Number - card.Number;
      }
      return 0;
    }

    public bool SameValueAs(Hand h2)
    {
      return CompareTo(h2) == 0;
    }

    public double ChanceToWin(int nbPlayers, double maxTime = 1.0)
    {
      // Against no opponents the hand always wins.
      if (nbPlayers < 2)
        return 1;
      List<Card> remaining = new List<Card>();
      // Builds the unseen cards: every suit with numbers 2 to 14, less those already held or on
      // the board, matched through List.Contains.
      foreach (CardSuit suit in Enum.GetValues(typeof(CardSuit)))
      {
        for (int number = 2; number <= 14; number++)
        {
          Card c = new Card(number, suit);
          if (!PlayerCards.Contains(c) && !PublicCards.Contains(c))
            remaining.Add(c);
        }
      }
      Stopwatch sw = new Stopwatch();
      sw.Start();
      int nbSuccess = 0;
      int nbTests = 0;
      Random rnd = new Random();
      // Runs at least one trial, so nbTests is never zero, and stops after 2000 trials or maxTime
      // seconds; 1200 wins in 2000 trials returns 0.6. Ties count as wins.
      do
      {
        if (_WouldThisHandWin(nbPlayers, remaining, rnd))
          ++nbSuccess;
        ++nbTests;
        if (nbTests >= 2000)
          break;
      } while (sw.Elapsed.TotalSeconds <= maxTime);
      return nbSuccess / (double)nbTests;
    }

    private bool _WouldThisHandWin(int nbPlayers, IEnumerable<Card> cards, Random rnd)
    {
      // Shuffle deck
      Stack<Card> deck = new Stack<Card>();
      List<Card> unusedCards = new List<Card>(cards);

      // Draws cards at random without replacement, giving a shuffled stack of the unseen cards.
      while (unusedCards.Count > 0)
      {
        // Take a random card
        int idx = rnd.Next(unusedCards.Count);
        deck.Push(unusedCards[idx]);
        unusedCards.RemoveAt(idx);
      }
      int nbCards = VariantTypeUtil.NbCards(Variant);

      // Works on copies so this hand's own card lists are untouched by the simulated deal.
      Hand playerHand = new Hand(Variant, IsHiLo);
      playerHand.PlayerCards = new List<Card>(PlayerCards);
      playerHand.PublicCards = new List<Card>(PublicCards);

      // Completes the board, then this player's hole cards, before any opponent is dealt.
      while (playerHand.PublicCards.Count < MaxNumberPublicCards)
        playerHand.PublicCards.Add(deck.Pop());
      while (playerHand.PlayerCards.Count < nbCards)
        playerHand.PlayerCards.Add(deck.Pop());
      playerHand.Analyse();
      List<Hand> hands = new List<Hand>();
      hands.Add(playerHand);
      for (int i = 1; i < nbPlayers; i++)
      {
        Hand h = new Hand(Variant, IsHiLo);
        while (h.PlayerCards.Count < nbCards)
          h.PlayerCards.Add(deck.Pop());
        // Every opponent shares the player's board list.
        h.PublicCards = playerHand.PublicCards;
        h.Analyse();
        hands.Add(h);
      }
      Hand winning = FindBestHand(hands);
      // Hand 0 is the player; an equal-valued best hand counts as a win.
      return hands[0].SameValueAs(winning);
    }

    public override string ToString()
    {
      var sb = new System.Text.StringBuilder();
      sb.Append(Type + " ");
      foreach (Card card in Best)
        sb.Append(" " + card);
      return sb.ToString();
    }

    public string ToStringDebug()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      foreach (Card card in PlayerCards)
      {
        if (sb.Length > 0)
          sb.Append(" ");
        sb.Append(card);
      }
      sb.Append(" - ");
      foreach (Card card in PublicCards)
      {
        if (sb.Length > 0)
          sb.Append(" ");
        sb.Append(card);
      }
      // Pads to column 30 after the cards and to column 70 after the best cards so rows line up;
      // kickers are shown only as far as the last comparison used them.
      sb.Insert(sb.Length, " ", Math.Max(0, 30 - sb.Length));
      sb.Append(" " + Type.ToString().PadRight(9) + " ");
      foreach (Card card in Best)
        sb.Append(" " + card);
      sb.Insert(sb.Length, " ", 70 - sb.Length);
      if (BreakerUsed > 0)
      {
        sb.Append(" Breaker: ");
        for (int i = 0; i < BreakerUsed; ++i)
          sb.Append(" " + Breaker[i]);
      }
      return sb.ToString();
    }
  }
}
