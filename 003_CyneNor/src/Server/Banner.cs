namespace CyneNor.Server
{
    using System;
    using System.Collections.Generic;    
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public class Banner
    {
        #region Properties

        /// <summary>
        /// If true the banner is disabled
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool Disabled { get; set; }


        /// <summary>
        /// Position the banner need to be displayed
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Position { get; set; }

        /// <summary>
        /// ClickAction of the banner
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Action { get; set; }

        /// <summary>
        /// Url to use for ClickAction
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Url { get; set; }

        /// <summary>
        /// Tournament to use for ClickAction
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int IdTournament { get; set; }

        /// <summary>
        /// img
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Img { get; set; }


        /// <summary>
        /// imgs
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Dictionary<Platform, string> Imgs { get; set; }
        #endregion
        

    }
}
