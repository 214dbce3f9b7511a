/*
 * Defines plain data holders with no logic: payout rows, per-position prizes made of chips,
 * tickets and external points or tickets, and blind levels. A Level pairs a level number and start
 * value with a variant and limit type. TournamentSummary.LevelsForApps carries lists of Level.
 */
namespace CyneNor.Server;

public class PayoutStructure
{
	public int Position { get; set; }

	/// <summary>
	/// Declared as double here, while ChipsStruct.Percentage is an int.
	/// </summary>
	public double Percentage { get; set; }

	public long Amount { get; set; }
}

public class Prize
{
	public int Position { get; set; }

	public ChipsStruct Chips { get; set; }

	public TicketsStruct Tickets { get; set; }

	public ExternalPointsStruct ExternalPoints { get; set; }

	public ExternalTicketsStruct ExternalTickets { get; set; }
}

public class ChipsStruct
{
	public int Percentage { get; set; }

	public long Amount { get; set; }
}

public class TicketsStruct
{
	public string Name { get; set; }

	public long Amount { get; set; }
}

public class ExternalPointsStruct
{
	public int NumberOfPoints { get; set; }
}

public class ExternalTicketsStruct
{
	public string TicketId { get; set; }

	public string TicketName { get; set; }

	public int NumberOfTickets { get; set; }
}

public class Level
{
	public int LevelNumber { get; set; }

	public int StartWith { get; set; }

	public VariantType2 Variant { get; set; }

	public LimitType LimitType { get; set; }
}
