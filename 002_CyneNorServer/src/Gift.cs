/*
 * Holds a gift record for a member: its type, data value, currency, total and remaining amounts,
 * points needed, and provider. Only members marked DataMember are serialized, so IdMember, the
 * dates and Provider stay out of the contract.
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
		public int IdMember { get; set; }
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
		public DateTime Expiration { get; set; }

		public DateTime Date { get; set; }

		/// <summary>
		/// Text form of Provider. An unparsable value makes TryParse yield the enum's default,
		/// which then replaces Provider.
		/// </summary>
		public string ProvidersStr
		{
			get { return Provider.ToString(); }
			set
			{
				GiftProviderType providers;
				Enum.TryParse(value, out providers);
				Provider = providers;
			}
		}

		public GiftProviderType Provider { get; set; }

		public override string ToString()
		{
			return string.Format("Gift AmountTotal:{0} IdMember:{1} Type:{2} Currency:{3}", AmountTotal, IdMember, Type, Currency);
		}
	}
}
