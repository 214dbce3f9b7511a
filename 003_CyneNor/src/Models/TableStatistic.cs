/*
 * Plain data classes for per-table play results, mystery bounty prize tables, bounty tokens and a
 * per-currency flag for hiding points. Only PlayStatistic computes anything: Gain is TotalWon
 * minus TotalBet, and AverageGain divides it by the number of hands played.
 */
using System;
using System.Collections.Generic;
using CyneNor.Common;
using CyneNor.Server;
using System.Windows;

namespace CyneNor.Models
{
	public class TableStatistic
	{
		public int TableId { get; set; }

		public List<PlayStatistic> PlayStatistics { get; set; }
	}

	public class PlayStatistic
	{
		public string Player { get; set; }

		public int NbHandsPlayed { get; set; }

		public int NbHandsWon { get; set; }

		public long TotalBet { get; set; }

		public long TotalWon { get; set; }

		public long Gain { get { return TotalWon - TotalBet; } }

		/// <summary>
		/// Zero hands give 0 instead of a division by zero. Integer division truncates toward zero,
		/// so a Gain of -7 over 2 hands gives -3.
		/// </summary>
		public long AverageGain { get { return NbHandsPlayed == 0 ? 0 : Gain / NbHandsPlayed; } }
	}

	public class PointsVisibility
	{
		public CyneNor.Server.Currency Currency { get; set; }

		public bool Hide { get; set; }
	}

	public class MysteryBountyPrizeTable
	{
		public int IdTournament { get; set; }

		public List<MysteryBountyPrize> PrizeTable { get; set; }
	}

	public class MysteryBountyPrize
	{
		/// <summary>
		/// Count, Percent and Prize are strings stored without parsing.
		/// </summary>
		public string Count { get; set; }

		public string Percent { get; set; }

		public string Prize { get; set; }
	}

	[Serializable]
	public class MysteryBountyToken
	{
		public int BountyToken { get; set; }

		public int EarnedTokens { get; set; }
	}
}
