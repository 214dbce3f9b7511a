using System;
using System.Collections.Generic;
using System.Linq;
using CyneNor.Server;

namespace CyneNor.GameServer
{
    /// <summary>The record of one dealt hand, the source of hand replays and of the players' recent hands.</summary>
    public sealed class HandRecord
    {
        public long Number { get; set; }

        public DateTime Date { get; } = DateTime.UtcNow;

        public HashSet<int> Players { get; } = new HashSet<int>();

        /// <summary>The messages of the hand as dealt, hole cards included.</summary>
        public List<ServerMsg> Events { get; } = new List<ServerMsg>();

        /// <summary>The hand as the given player saw it: other players' hole cards stay hidden unless shown.</summary>
        public List<ServerMsg> EventsFor(int idPlayer)
        {
            return Events.Select(e => e.Type == ServerMsgType.SendCardHidden && e.IdPlayer != idPlayer
                ? new ServerMsg(e.Type, e.IdPlayer) { IdTable = e.IdTable, IdTournament = e.IdTournament, Cards = Hidden(e.Cards.Count), AllCards = Hidden(e.Cards.Count) }
                : e).ToList();
        }

        public static List<Card> Hidden(int count)
        {
            return Enumerable.Range(0, count).Select(_ => new Card { IsHidden = true }).ToList();
        }
    }
}
