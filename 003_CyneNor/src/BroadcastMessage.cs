/*
 * Keeps a process-wide list of server broadcast messages in descending priority order, and treats
 * the first entry as the message to show. Expired entries are dropped by a one-shot timer.
 * AddMessage, RemoveTopMessage, RemoveMessage and the timer callback all change the list under
 * _lock. Each then re-arms the timer from the current top entry and raises MessageChanged after
 * releasing the lock.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CyneNor
{
    public class BroadcastMessage
    {
        public string Message { get; set; }
        public int Duration { get; set; } 
        public int IdTournamentTemplate { get; set; }   
        public int Priority { get; set; } 
        public DateTime DateExpired { get; set; }

        /// <summary>
        /// Shared by every caller and read or written only inside _lock. It is kept sorted so that
        /// index 0 holds the highest priority.
        /// </summary>
        private static readonly List<BroadcastMessage> _broadcastMessages = new List<BroadcastMessage>();
        private static readonly object _lock = new object();
        /// <summary>
        /// Created disabled, with Infinite due time and period; StartAutoExpiredTimer arms it for a
        /// single firing at a time.
        /// </summary>
        private static readonly Timer TimerAutoRemoveMessage = new Timer(_timerAutoRemoveMessage_Elapsed, null, Timeout.Infinite, Timeout.Infinite);

        public static event Action MessageChanged;

        //a duration of -1 means lasts 1 day
        public static void AddMessage(ServerMsg msg)
        {
            // Only the current top message is compared, so repeating the text of a lower-priority
            // message adds a second entry.
            if (GetTopMessage()?.Message == msg.Text)
                return;

            // Value is seconds to live, so 30 expires thirty seconds from now; -1 gives one day.
            var dateExpired = msg.Value == -1 ? DateTime.Now.AddDays(1) : DateTime.Now.AddSeconds(msg.Value);

            var bm = new BroadcastMessage()
            {
                Message = msg.Text,
                Duration = (int)msg.Value,
                IdTournamentTemplate = (int)msg.Value2,
                Priority = (int)msg.Value3,
                DateExpired = dateExpired
            };

            lock (_lock)
            {
                _broadcastMessages.Add(bm);
                // Higher priority comes first, so priorities 2 and 5 end up as [5, 2]. List.Sort
                // is not stable, so equal priorities have no guaranteed order.
                _broadcastMessages.Sort((a, b) => b.Priority.CompareTo(a.Priority));
                StartAutoExpiredTimer();
            }

            // Raised after the lock is released, so handlers don't run while other threads wait on
            // _lock.
            MessageChanged?.Invoke();
        }

        public static void RemoveTopMessage()
        {
            lock (_lock)
            {
                if (_broadcastMessages.Count > 0)
                {
                    _broadcastMessages.RemoveAt(0);
                }

                StartAutoExpiredTimer();
            }

            // Raised even when the list was already empty.
            MessageChanged?.Invoke();
        }

        public static void RemoveMessage(string text)
        {
            int count;
            lock (_lock)
            {
                count = _broadcastMessages.RemoveAll(m => m.Message == text);

                StartAutoExpiredTimer();
            }

            // Listeners are notified only when at least one message matched the text.
            if (count > 0)
            {
                MessageChanged?.Invoke();
            }
        }

        public static BroadcastMessage GetTopMessage()
        {
            lock (_lock)
            {
                return _broadcastMessages.FirstOrDefault();
            }
        }

        private static void StartAutoExpiredTimer()
        {
            // Monitor locks are re-entrant, so this works when called from inside the callers'
            // locked blocks.
            lock (_lock)
            {
                if (_broadcastMessages.Count == 0)
                {
                    TimerAutoRemoveMessage.Change(Timeout.Infinite, Timeout.Infinite); // nothing to expire
                    return;
                }

                // The due time comes from the expiry of the entry at index 0, which is the
                // highest-priority message.
                var nextExpiration = _broadcastMessages.First().DateExpired;
                int millisecondsUntilExpiration = (int)(nextExpiration - DateTime.Now).TotalMilliseconds;

                // A past expiry gives a zero or negative delay. Clamping to 1 ms makes the timer
                // fire almost at once, because Change rejects negative due times other than
                // Infinite.
                TimerAutoRemoveMessage.Change(dueTime: Math.Max(millisecondsUntilExpiration, 1), period: Timeout.Infinite);
            }
        }

        private static void _timerAutoRemoveMessage_Elapsed(object state)
        {
            lock (_lock)
            {
                // Removes every entry already past its expiry, not just the top one, then re-arms
                // for whichever entry is now first.
                _broadcastMessages.RemoveAll(b => b.DateExpired < DateTime.Now);
                StartAutoExpiredTimer(); // Schedule next expiration
            }

            MessageChanged?.Invoke();
        }
    }
}
