/*
 * Serializable blind schedule for one tournament: a list of BlindAndTime levels, each with its
 * period, variant, blind, ante and start minute.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNor.Server.Models
{
    [DataContract]
    public class BlindInformation
    {
        [DataMember]
        public int IdTournament { get; set; }

        /// <summary>
        /// Deserialization does not run field initializers, so after reading a payload this list
        /// holds only what the payload carried.
        /// </summary>
        [DataMember]
        public List<BlindAndTime> Blinds = new List<BlindAndTime>();
    }

    [DataContract]
    public class BlindAndTime
    {
        [DataMember]
        public int Period { get; set; }

        [DataMember]
        public int Variant { get; set; }

        [DataMember]
        public long Blind { get; set; }

        /// <summary>
        /// Omitted from the output when zero, and a missing value reads back as 0.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long Ante { get; set; }

        [DataMember]
        public double PeriodStartMinutes { get; set; }
    }
}
