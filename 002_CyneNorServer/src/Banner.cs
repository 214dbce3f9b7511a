/*
 * Serializable data contract describing one banner; every member is left out of the output when it
 * holds its default, so false, null and zero are not sent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNorServer
{
    [DataContract, Serializable]
    public class Banner
    {
        [DataMember(EmitDefaultValue = false)]
        public bool Disabled { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Position { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Action { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Url { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int IdTourmanet { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Img { get; set; }

        /// <summary>
        /// Per-Platform image names, held alongside the single Img string.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Dictionary<Platform, string> Imgs { get; set; }
    }
}
