/*
 * Replay of one hand: an Error, its hand number and the ServerMsg list in list order.
 */
using System.Collections.Generic;

namespace CyneNor.Server.Models
{
    public class HandReplayData
    {
        public Error Error;
        public long HandNumber;
        public List<ServerMsg> Events = new List<ServerMsg>();
    }
}
