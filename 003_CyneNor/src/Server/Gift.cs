/*
 * Holds one gift record as a data contract: the DataMember attributes put the serialized fields in
 * their Order sequence, Provider is carried as text through ProvidersStr, and ToString gives a
 * short log line.
 */
using System;
using System.Runtime.Serialization;

namespace CyneNor.Server
{
    [DataContract]
    public class Gift
    {
        /// <summary>
        /// No member uses Order 2, so the sequence starts 1, 3, 4.
        /// </summary>
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [DataMember(Order = 3)]
        public GiftType Type { get; set; }

        [DataMember(Order = 4)]
        public int Data { get; set; }

        [DataMember(Order = 5)]
        public Currency Currency { get; set; }

        [DataMember(Order = 6)]
        public long AmountTotal { get; set; }

        [DataMember(Order = 7)]
        public long AmountRemaining { get; set; }

        [DataMember(Order = 8)]
        public long PointsRequired { get; set; }

        [DataMember(Order = 9)]
        public int Progress { get; set; }

        [DataMember(Order = 10)]
        public int IdMember { get; set; }

        [DataMember(Order = 11)]
        public DateTime Expiration { get; set; }

        [DataMember(Order = 12)]
        public DateTime Date { get; set; }

        [DataMember(Order = 13)]
        public long? AmountUnlocked { get; set; }

        [DataMember(Order = 14)]
        public string Name { get; set; }

        // required for XML serializer
        public string ProvidersStr { get { return Provider.ToString(); } set { GiftProviderType p; Enum.TryParse(value, out p); Provider = p; } }
        /// <summary>
        /// Provider has no DataMember attribute; ProvidersStr sets it, and text that does not parse
        /// sets it to the enum's default value.
        /// </summary>
        public GiftProviderType Provider { get; set; }

        public override string ToString()
        {
            // Lists only four properties, leaving out the Id and all dates.
            return $"Gift AmountTotal:{AmountTotal} IdMember:{IdMember} Type:{Type} Currency:{Currency}";
        }

    }
}
