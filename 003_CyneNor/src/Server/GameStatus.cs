/*
 * Stages of a hand run in order from waiting through the betting streets to showdown, followed by
 * draw rounds.
 */
namespace CyneNor.Server
{
    public enum GameStatus
    {
        Undefined,
        WaitingPlayers,
        PreFlop,
        Flop,
        Turn,
        River,
        Showdown,
        NoUsed,
        SeventhStreet,
        TripleDrawBettingRound1,
        /// <summary>
        /// The explicit 11 skips 10, after which the following members count on up to 15.
        /// </summary>
        ReplaceCards1 = 11,
        TripleDrawBettingRound2,
        ReplaceCards2,
        TripleDrawBettingRound3,
        ReplaceCards3,
        TripleDrawBettingRound4
    }
}
