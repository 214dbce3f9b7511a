/*
 * Defines a request message that a client serializes: a ClientMsgType plus general-purpose string,
 * id and numeric slots whose meaning depends on the type. Static factory methods fill the slots
 * for each request, most often putting a flag, amount, seat or status in Value2. Slots marked
 * EmitDefaultValue false are left out of output when they are zero or null, so a receiver sees the
 * default. ToString builds a one-line log text from the non-empty slots.
 */
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;

namespace CyneNorServer {
	[DataContract]
	public class ClientMsg {
		/// <summary>
		/// Cached enum type for the Enum.Parse call in the MsgTypeLog setter.
		/// </summary>
		private static readonly System.Type TypeClientMsgType = typeof(ClientMsgType);

		public ClientMsg() {
		}
		
		private ClientMsg(ClientMsgType type) {
			Type = type;
		}

		[DataMember]
		public ClientMsgType Type { get; set; }
		
		/// <summary>
		/// Serializes the type a second time, as its enum name. Setting it parses the name back
		/// into Type, and Enum.Parse throws on a name that is not a ClientMsgType member.
		/// </summary>
		[DataMember]
		public string MsgTypeLog {
			get => Type.ToString();
			set => Type = (ClientMsgType)System.Enum.Parse(TypeClientMsgType, value);
		}
		
		[DataMember(EmitDefaultValue = false)]
		public string Str1 { get; set; }
		
		[DataMember(EmitDefaultValue = false)]
		public string Str2 { get; set; }
		
		[DataMember(EmitDefaultValue = false)]
		public int IdTable { get; set; }

		/// <summary>
		/// Both tournament id members are serialized independently; the factories here fill only
		/// IdTournament.
		/// </summary>
		[System.Obsolete("Typo use IdTournament")]
		[DataMember(EmitDefaultValue = false)]
		public int IdTournement { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public int IdTournament { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public long Value { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public long Value2 { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public long Value3 { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public string Str3 { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public string Str4 { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Str5 { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public long HandNumber { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public Currency Currency { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public TableFilters Filters { get; set; }

		/// <summary>
		/// Lobby table filter criteria sent as the Filters member, held as public fields with no
		/// data contract attributes of their own.
		/// </summary>
		public class TableFilters {
			public TableType TableType;
			public List<VariantType2> Variants;
			public List<StakeType> Stakes;
			public List<LimitType> Limits;
			public List<SpeedType> Speeds;
			public List<int> NbSeats;
			public bool HideFull;
			public bool HideEmpty;
			public bool ShowPrivate;
			public bool FreerollOnly;
			public bool ShowOnlyWithTip;
			public bool IsLegacyRequest;
		}


		public static ClientMsg GetTournamentSummary(int idTournament) {
			return new ClientMsg { Type = ClientMsgType.GetTournamentSummary, IdTournament = idTournament };
		}

		/// <summary>
		/// Value2 carries the view flag as 1 or 0, and Str1 an optional password.
		/// </summary>
		public static ClientMsg MTTView(int idTournament, bool view, string password = null) {
			return new ClientMsg {
				Type = ClientMsgType.MTTView,
				IdTournament = idTournament,
				Value2 = view ? 1 : 0,
				Str1 = password
			};
		}

		public static ClientMsg MTTRegister(int idTournament, bool register) {
			return new ClientMsg {
				Type = ClientMsgType.MTTRegister,
				IdTournament = idTournament,
				Value2 = register ? 1 : 0
			};
		}

		/// <summary>
		/// Agreeing sends Value 0 and declining sends -1. Because Value omits its default, an
		/// agreeing message carries no Value at all.
		/// </summary>
		public static ClientMsg PayBBOnNextHand(int idTable, bool agree) {
			return new ClientMsg {
				Type = ClientMsgType.PayBBOnNextHand,
				IdTable = idTable,
				Value = agree ? 0 : -1
			};
		}

		public static ClientMsg Disconnect() { return new ClientMsg(ClientMsgType.Disconnect); }

		public static ClientMsg Chat(int idTable, string text) {
			return new ClientMsg(ClientMsgType.Chat) {
				IdTable = idTable, 
				Str1 = text
			};
		}

		public static ClientMsg JoinTable(int idTable, string password = null) {
			return new ClientMsg(ClientMsgType.JoinTable) {
				IdTable = idTable, 
				Str1 = password
			};
		}

		public static ClientMsg LeaveTable(int idTable) {
			return new ClientMsg(ClientMsgType.LeaveTable) {
				IdTable = idTable
			};
		}

		/// <summary>
		/// Value2 carries the seat position.
		/// </summary>
		public static ClientMsg TakeSeat(int idTable, int position) {
			return new ClientMsg(ClientMsgType.TakeSeat) {
				IdTable = idTable,
				Value2 = position
			};
		}

		/// <summary>
		/// Value2 carries the status as its integer enum value.
		/// </summary>
		public static ClientMsg ChangeStatus(int idTable, PlayerStatus status) {
			return new ClientMsg(ClientMsgType.ChangeStatus) {
				IdTable = idTable,
				Value2 = (int)status
			};
		}

		/// <summary>
		/// Value2 carries the chip amount; IdTournament stays 0, and so is omitted, unless it is
		/// given.
		/// </summary>
		public static ClientMsg BuyChips(int idTable, long amount, int idTournament = 0) {
			return new ClientMsg(ClientMsgType.BuyChips) {
				IdTable = idTable,
				Value2 = amount,
				IdTournament = idTournament
			};
		}

		/// <summary>
		/// Value2 carries the amount, and HandNumber ties the bid to one hand.
		/// </summary>
		public static ClientMsg Bid(int idTable, long handNumber, long amount) {
			return new ClientMsg(ClientMsgType.Bid) {
				IdTable = idTable,
				Value2 = amount,
				HandNumber = handNumber
			};
		}

		/// <summary>
		/// Sent as a Muck message, with Value2 set to 1 to show the cards and 0 otherwise.
		/// </summary>
		public static ClientMsg ShowCard(int idTable, long handNumber, bool showCard) {
			return new ClientMsg(ClientMsgType.Muck) {
				IdTable = idTable,
				Value2 = showCard ? 1 : 0,
				HandNumber = handNumber
			};
		}

		/// <summary>
		/// Str1 carries the cards to return as text, and HandNumber the hand.
		/// </summary>
		public static ClientMsg ReturnCards(int idTable, long handNumber, string cardsToReturn) {
			return new ClientMsg(ClientMsgType.ReturnCards) {
				IdTable = idTable,
				Str1 = cardsToReturn,
				HandNumber = handNumber,
			};
		}

		public static ClientMsg VerifyUsernameUnique(string username) {
			return new ClientMsg(ClientMsgType.AccountVerifyUsernameUnique) { Str1 = username };
		}

		public static ClientMsg VerifyEmailUnique(string email) {
			return new ClientMsg(ClientMsgType.AccountVerifyEmailUnique) { Str1 = email };
		}

		public static ClientMsg VerifyPhoneUnique(string phone) {
			return new ClientMsg(ClientMsgType.AccountVerifyPhoneUnique) { Str1 = phone };
		}

		public static ClientMsg AccountRequestSecurityCode(string email) {
			return new ClientMsg(ClientMsgType.AccountRequestSecurityCode) { Str1 = email };
		}

		/// <summary>
		/// Str1 carries the new password and Str2 the old one.
		/// </summary>
		public static ClientMsg AccountChangePassword(string password, string oldPassword) {
			return new ClientMsg(ClientMsgType.AccountChangePassword) { Str1 = password, Str2 = oldPassword };
		}

		/// <summary>
		/// Starts with the type name and appends each non-zero id, Value2 and Value3, and each
		/// non-null Str1 to Str4. Value, HandNumber, Str5, Currency and Filters are not written.
		/// For example, a chat at table 5 gives "Chat IdTable: 5 Str1: hi ".
		/// </summary>
		public override string ToString() {
			StringBuilder b = new StringBuilder($"{Type} ");

			if (IdTable != 0) b.AppendFormat("IdTable: {0} ", IdTable);
			if (IdTournament != 0) b.AppendFormat("IdTournament: {0} ", IdTournament);
			if (Value2 != 0) b.AppendFormat("Value2: {0} ", Value2);
            if (Value3 != 0) b.AppendFormat("Value3: {0} ", Value3);
            if (Str1 != null) b.AppendFormat("Str1: {0} ", Str1);
			if (Str2 != null) b.AppendFormat("Str2: {0} ", Str2);
			if (Str3 != null) b.AppendFormat("Str3: {0} ", Str3);
			if (Str4 != null) b.AppendFormat("Str4: {0} ", Str4);

			return b.ToString();
		}
	}
}
