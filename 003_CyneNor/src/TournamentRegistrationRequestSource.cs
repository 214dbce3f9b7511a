/*
 * The window a tournament registration request came from, or None.
 */
namespace CyneNor
{
    public enum TournamentRegistrationRequestSource
    {
        None,
        WinLobby,
        WinTournamentLobby
    }
}
