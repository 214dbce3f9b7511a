/*
 * Wraps a TournamentSummary as a custom message tagged TournamentSummaryUpdated.
 */
using System;

namespace CyneNor.Server
{
	[Serializable]
	public class TournamentSummaryUpdate: ICustomMessage
	{
		public CustomMessageType Type => CustomMessageType.TournamentSummaryUpdated;
		public TournamentSummary Summary { get; set; }
	}
}
