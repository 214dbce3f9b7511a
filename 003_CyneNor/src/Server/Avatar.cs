/*
 * Picks a random avatar image filename from a fixed set that is rebuilt on each call. The set has
 * six groups of sequentially numbered PNG names, 371 in all, and one is chosen uniformly with a
 * new Random.
 */
namespace CyneNor.Server
{
    using System.Collections.Generic;
    using System.Linq;
    using System;


    public static class Avatar
    {
        public static string GetRandomAvatar()
        {
            List<string> list = new List<string>();
            int i;
            // Numbers are left-padded to four digits, so i = 7 gives "1am1-0007.png". The last two
            // groups join prefix and number with an underscore rather than a hyphen.
            for (i = 1; i <= 75; i++)
                list.Add("1am1-" + i.ToString().PadLeft(4, '0') + ".png");
            for (i = 1; i <= 87; i++)
                list.Add("2am1-" + i.ToString().PadLeft(4, '0') + ".png");
            for (i = 1; i <= 99; i++)
                list.Add("3am1-" + i.ToString().PadLeft(4, '0') + ".png");
            for (i = 1; i <= 40; i++)
                list.Add("1af1-" + i.ToString().PadLeft(4, '0') + ".png");
            for (i = 1; i <= 40; i++)
                list.Add("2af1_" + i.ToString().PadLeft(4, '0') + ".png");
            for (i = 1; i <= 30; i++)
                list.Add("3af1_" + i.ToString().PadLeft(4, '0') + ".png");
            System.Random random = new System.Random();
            return list[random.Next(list.Count)];
        }
    }
    public class AvatarUploadResponse
    {
        public string AvatarUrl;
        public string AvatarFilename;
    }
}
