using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNor.Server.Models
{
    /// <summary>Bounty spell description model</summary>
    [DataContract]
    public class BountySpellDescriptionModel
    {
        /// <summary>Variant</summary>
        [DataMember]
        public BountySpellVariant Variant { get; set; }

        /// <summary>Descriptions</summary>
        [DataMember]
        public List<BountySpellDescription> Descriptions { get; set; }
    }

    /// <summary>Bountyspell description model</summary>
    [DataContract]
    public class BountySpellDescription
    {
        /// <summary>Language</summary>
        [DataMember]
        public string Language { get; set; }

        /// <summary>Custom name for internationalization</summary>
        [DataMember]
        public string CustomName { get; set; }

        /// <summary>Customer description for spell</summary>
        [DataMember]
        public string Description { get; set; }
    }
}
