/*
 * Returns a random avatar image file name drawn uniformly from a fixed set of 371 names (75 + 87 +
 * 99 + 40 + 40 + 30) that is rebuilt on every call, using one static Random shared by all callers.
 */
using System;
using System.Collections.Generic;

namespace CyneNorServer
{
    public static class Avatar
    {
        private static readonly Random SharedRandom = new Random();
        private static readonly object SharedRandomLock = new object();

        public static string GetRandomAvatar()
        {
            List<string> avatars = new List<string>();
            for (int i = 1; i <= 75; i++)
            {
                // Numbers are zero-padded to four digits, so i = 7 gives "1am1-0007.png"; the last
                // two groups use an underscore instead of a hyphen.
                avatars.Add(string.Format("1am1-{0}.png", i.ToString().PadLeft(4, '0')));
            }

            for (int i = 1; i <= 87; i++)
            {
                avatars.Add(string.Format("2am1-{0}.png", i.ToString().PadLeft(4, '0')));
            }

            for (int i = 1; i <= 99; i++)
            {
                avatars.Add(string.Format("3am1-{0}.png", i.ToString().PadLeft(4, '0')));
            }

            for (int i = 1; i <= 40; i++)
            {
                avatars.Add(string.Format("1af1-{0}.png", i.ToString().PadLeft(4, '0')));
            }

            for (int i = 1; i <= 40; i++)
            {
                avatars.Add(string.Format("2af1_{0}.png", i.ToString().PadLeft(4, '0')));
            }

            for (int i = 1; i <= 30; i++)
            {
                avatars.Add(string.Format("3af1_{0}.png", i.ToString().PadLeft(4, '0')));
            }
            // One shared Random is used, so calls close together still get independent picks.
            lock (SharedRandomLock)
            {
                // Next(Count) returns 0 to 370, always a valid index; the lock is needed because a
                // System.Random instance is not safe for concurrent use.
                return avatars[SharedRandom.Next(avatars.Count)];
            }

        }
    }
}
