/*
 * Holds a member's table and display preferences as a serializable custom message of fixed type.
 * It covers play options, int-keyed player notes and colors, chosen currency pairs in a set
 * deduplicated by CurrencyPair equality, and a self-exclusion time.
 */
using System;
using System.Collections.Generic;

namespace CyneNor.Server
{
    [Serializable]
    public class MemberPreference : ICustomMessage
    {
        public int RunItTwice;
        public bool AutoMuck;
        public bool NeverRabbitHunt;
        public bool JumpToTable = true;
        public Dictionary<int, string> PlayerNotes;
        public Dictionary<int, string> PlayerColor;
        public HashSet<CurrencyPair> ExchangeRates;
        public DateTime SelfExclude;
        public bool RequestLogError;

        public CustomMessageType Type { get { return CustomMessageType.MemberPreference; } }

        public MemberPreference()
        {
        }
    }

}
