/*
 * Remembers the one pending tournament registration request, as a tournament id and a request
 * source, under a single lock. SetPending overwrites any earlier request. ShouldHandle lets every
 * source handle errors when nothing is pending or the id differs, and otherwise only the recorded
 * source. ClearIfMatch resets the entry to 0 and None for the matching id.
 */
namespace CyneNor
{
    public static class TournamentRegistrationRequestTracker
    {
        private static readonly object LockObject = new object();

        private static int _idTournament;
        private static TournamentRegistrationRequestSource _source;

        public static void SetPending(int idTournament, TournamentRegistrationRequestSource source)
        {
            lock (LockObject)
            {
                _idTournament = idTournament;
                _source = source;
            }
        }

        public static bool ShouldHandle(int idTournament, TournamentRegistrationRequestSource source)
        {
            lock (LockObject)
            {
                // With source None stored, every caller is told to handle the error, whatever id
                // is stored.
                if (_source == TournamentRegistrationRequestSource.None || _idTournament != idTournament)
                    return true;

                return _source == source;
            }
        }

        public static void ClearIfMatch(int idTournament)
        {
            lock (LockObject)
            {
                if (_idTournament != idTournament)
                    return;

                _idTournament = 0;
                _source = TournamentRegistrationRequestSource.None;
            }
        }
    }
}
