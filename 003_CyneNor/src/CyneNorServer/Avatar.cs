/*
 * Returns one avatar file name chosen uniformly from a list rebuilt on every call. The list holds
 * six numbered series, each name a prefix plus a four-digit zero-padded index plus .png, 371 names
 * in all (75+87+99+40+40+30).
 */
using System.Collections.Generic;
using System;

namespace CyneNorServer {
	public static class Avatar {
		public static string GetRandomAvatar() {
			List<string> avatar = new List<string>();
			for (int i = 1; i <= 75; i++) {
				// For example, i = 7 yields 1am1-0007.png.
				avatar.Add("1am1-" + i.ToString().PadLeft(4, '0') + ".png");
			}
			for (int i = 1; i <= 87; i++) {
				avatar.Add("2am1-" + i.ToString().PadLeft(4, '0') + ".png");
			}
			for (int i = 1; i <= 99; i++) {
				avatar.Add("3am1-" + i.ToString().PadLeft(4, '0') + ".png");
			}
			for (int i = 1; i <= 40; i++) {
				avatar.Add("1af1-" + i.ToString().PadLeft(4, '0') + ".png");
			}
			for (int i = 1; i <= 40; i++) {
				avatar.Add("2af1_" + i.ToString().PadLeft(4, '0') + ".png");
			}
			for (int i = 1; i <= 30; i++) {
				avatar.Add("3af1_" + i.ToString().PadLeft(4, '0') + ".png");
			}
			Random rnd = new Random();
			return avatar[rnd.Next(avatar.Count)];
		}
	}
}
