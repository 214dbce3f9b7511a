using System.Runtime.Serialization;

namespace CyneNor.Server.Models
{
    /// <summary>
    /// Seventy two info
    /// </summary>
    [DataContract]
    public class SeventyTwoInfo
    {
        /// <summary>Id of player</summary>
        [DataMember] 
        public int IdPlayer { get; set; }

        /// <summary>Seventy two amount in chips</summary>
        [DataMember]
        public long SeventyTwoAmount { get; set; }
    }
}
