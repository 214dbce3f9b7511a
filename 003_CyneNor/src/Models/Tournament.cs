/*
 * These two multi-day tournament enums, for how a day ends and the level, each default to an unset
 * member.
 */
namespace CyneNor.Models
{
    public enum MultiDayTournamentEndsOn
    {
        NotDefined,
        BlindLevel,
        PlayersLeft
    }

    public enum MultiDayTournamentLevel
    {
        NotSet,
        FirstLevel,
        MidLevel,
        TopLevel
    }
}
