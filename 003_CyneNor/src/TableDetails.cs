/*
 * Plain data holder with no logic: a hand id, a pot, a dealer id and several lists of flags,
 * amounts and strings that callers fill and read directly.
 */
using System.Collections.Generic;

namespace CyneNor
{
    public class TableDetails
    {

        public long HandID { get; set; }
        public List<bool> InGame { get; set; }
        public List<decimal> Bets { get; set; }
        public List<decimal> Stacks { get; set; }
        public List<string> Names { get; set; }
        public List<bool> EmptySeats { get; set; }
        public List<string> Cards { get; set; }
        public decimal Pot { get; set; }
        public int DealerID { get; set; }

  

    }
}
