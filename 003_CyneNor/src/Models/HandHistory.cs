/*
 * Models a history of played hands, each with its number, date, variant, table and tournament
 * names, player count, and amounts bet, won and for the blind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyneNor.Server;

namespace CyneNor.Models
{
    public class HandHistory
    {
        public List<HandPlayed> Hands = new List<HandPlayed>();
        public long NearHandNumber;
    }

    public class HandPlayed
    {
        public long HandNumber { get; set; }
        public DateTime Date { get; set; }
        public VariantType2 Variant { get; set; }
        public string TournamentName { get; set; }
        public string TableName { get; set; }
        public int IdTable { get; set; }
        public List<Card> Cards { get; set; }
        public int NbPlayers { get; set; }
        public long AmountBet { get; set; }
        public long AmountWon { get; set; }
        public long Blind { get; set; }

        public override string ToString()
        {
            // For example, hand 42 with two cards gives "#42" followed by each card's ToString,
            // each after a space; null Cards gives just "#42".
            StringBuilder sb = new StringBuilder(string.Format("#{0}", HandNumber));
            if (Cards != null)
            {
                foreach(var card in Cards)
                {
                    sb.Append(" " + card);
                }
            }

            return sb.ToString();
        }
    }
}
