using System.Collections.Generic;

namespace CyneNor.Server
{
    public class MixTableVariantBase
    {
        /// <summary>
        /// Id of the Table
        /// </summary>
        public int IdTable { get; set; }

        /// <summary>
        /// Variant at this time
        /// </summary>
        public VariantType2 CurrentVariant { get; set; }

        /// <summary>
        /// Which variant at this time : 0 for the first table, 1 for the second, ...
        /// </summary>
        public int RotateIndex { get; set; }

        /// <summary>
        /// After how many hands the variant should switch
        /// </summary>
        public int RotateEvery { get; set; }

        /// <summary>
        /// Number of hand played
        /// </summary>
        public int HandNumber { get; set; }

        /// <summary>
        /// NUmber of tables in rotation
        /// </summary>
        public int NumberOfTableInRotation { get; set; }

        #region current varient proprierties

        /// <summary>
        /// Limit Value of the Table
        /// </summary>
        public LimitType Limit { get; set; }

        /// <summary>
        /// Blind value of the Table
        /// </summary>
        public long Blind { get; set; }

        /// <summary>
        /// Force Bet min by Action
        /// </summary>
        public long Ante { get; set; }

        public long BringIn { get; set; }

        /// <summary>
        /// Cap on the number of raise 
        /// </summary>
        public long Cap { get; set; }

        /// <summary>
        /// Double Board option of the Table
        /// </summary>
        public bool OptionDoubleBoard { get; set; }

        /// <summary>
        /// Bring-In option of the Table
        /// </summary>
        public bool OptionBringIn { get; set; }

        #endregion
    }

    #region MixTableVariantUpdate

    public class MixTableVariantUpdate : MixTableVariantBase, ICustomMessage
    {
        public CustomMessageType Type => CustomMessageType.MixTableVariantUpdate;
    }

    #endregion

    #region MixTableVariantDetails

    /// <summary>
    /// All details of all variants on a mix table
    /// </summary>
    public class MixTableVariantDetails : MixTableVariantBase, ICustomMessage
    {
        /// <summary>
        /// List of variant on the current table
        /// </summary>
        public List<MixTable> Tables { get; set; }

        public CustomMessageType Type => CustomMessageType.MixTablesDetails;

        public class MixTable
        {
            /// <summary>
            /// Variant on this table
            /// </summary>
            public VariantType2 Variant { get; set; }

            #region current varient proprierties

            /// <summary>
            /// Limit Value of the Table
            /// </summary>
            public LimitType Limit { get; set; }

            /// <summary>
            /// Blind value of the Table
            /// </summary>
            public long Blind { get; set; }

            /// <summary>
            /// Force Bet min by Action
            /// </summary>
            public long Ante { get; set; }

            public long BringIn { get; set; }

            /// <summary>
            /// Cap on the number of raise 
            /// </summary>
            public long Cap { get; set; }

            /// <summary>
            /// Double Board option of the Table
            /// </summary>
            public bool OptionDoubleBoard { get; set; }

            /// <summary>
            /// Bring-In option of the Table
            /// </summary>
            public bool OptionBringIn { get; set; }

            #endregion
        }
    }
    #endregion
}
