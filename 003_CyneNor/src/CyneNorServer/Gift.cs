/*
 * Holds a gift record for a data-contract serializer. Only the members marked DataMember are
 * written, in their Order values, so IdMember, Expiration, Date and the provider fields stay off
 * the wire. ProvidersStr reads and writes Provider as text.
 */
using System;
using System.Runtime.Serialization;

namespace CyneNorServer
{
    [DataContract]
    public class Gift
    {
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
        public int IdMember { get; set; }
        public DateTime Expiration { get; set; }
        public DateTime Date { get; set; }
        public string ProvidersStr
        {
            get => Provider.ToString();
            set
            {
                // An unparseable string sets Provider to the enum's default value, overwriting any
                // earlier one.
                GiftProviderType.TryParse(value, out GiftProviderType unit);
                Provider = unit;
            }
        }
        public GiftProviderType Provider { get; set; }

        public override string ToString()
        {
            return string.Format("Gift AmountTotal:{0} IdMember:{1} Type:{2} Currency:{3}", AmountTotal, IdMember, Type, Currency);
        }
    }
}
