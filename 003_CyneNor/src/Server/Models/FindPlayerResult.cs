/*
 * Data contract answering a player search: it echoes the search text, flags whether the player
 * exists and is online, and carries lists of table and tournament summaries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNor.Server.Models
{
    [DataContract]
    public class FindPlayerResult
    {
        [DataMember]
        public string SearchText;

        [DataMember(EmitDefaultValue = true)]
        public bool Exist;

        [DataMember(EmitDefaultValue = true)]
        public bool Online;

        [DataMember]
        public List<TableSummary> Tables;

        [DataMember]
        public List<TournamentSummary> Tournaments;
    }
}
