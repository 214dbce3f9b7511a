/*
 * Defines the serializable message a client sends to the server: a Type plus generic slots (Str1
 * to Str4, Value to Value3, IdTable, IdTournament, HandNumber, Currency) whose meaning depends on
 * the type. Each static factory sets Type and packs its arguments into particular slots, so the
 * receiver must read the same slots for that type; for instance BuyChips puts the amount in Value2
 * while GetTables puts the currency in Value. Every slot but Type and MsgTypeLog is left out of
 * serialized output when it holds its default, so a zero or null argument arrives as the default.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace CyneNorServer
{
    [DataContract]
    public class ClientMsg
    {

        public ClientMsg() { }
        /// <summary>
        /// Lets factories preset Type and then fill other slots in an object initializer.
        /// </summary>
        private ClientMsg(ClientMsgType type)
        {
            this.Type = type;
        }

        [DataMember]
        public ClientMsgType Type { get; set; }
        [DataMember]
        public string MsgTypeLog
        {
            get { return this.Type.ToString(); }
            set { this.Type = (ClientMsgType)Enum.Parse(TypeClientMsgType, value); }
        }
        static System.Type TypeClientMsgType = typeof(ClientMsgType);

        [DataMember(EmitDefaultValue = false)]
        public string Str1 { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Str2 { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int IdTable { get; set; }

        [Obsolete("Typo use IdTournament")]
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
        public long HandNumber { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Currency Currency { get; set; }



        public static ClientMsg GetTournamentSummary(int idTournament)
        {
            return new ClientMsg { Type = ClientMsgType.GetTournamentSummary, IdTournament = idTournament };
        }
        public static ClientMsg MTTView(int idTournament, bool view,string password = null)
        {
            // Booleans travel as 1 or 0 in Value2; 0 is the default and is left out of the output,
            // reading back as 0.
            return new ClientMsg { Type = ClientMsgType.MTTView, IdTournament = idTournament, Value2 = view ? 1 : 0 ,Str1 = password};
        }
        public static ClientMsg MTTRegister(int idTournament, bool register)
        {
            return new ClientMsg { Type = ClientMsgType.MTTRegister, IdTournament = idTournament, Value2 = register ? 1 : 0 };
        }
        public static ClientMsg PayBBOnNextHand(int idTable, bool agree)
        {
            // Agreeing sends Value 0 and declining sends -1, the reverse of the 1/0 flags other
            // factories put in Value2.
            return new ClientMsg { Type = ClientMsgType.PayBBOnNextHand, IdTable = idTable, Value = agree ? 0 : -1 };
        }

        


        public static ClientMsg Disconnect()
        {
            return new ClientMsg(ClientMsgType.Disconnect);
        }

        public static ClientMsg GetTables(Currency currency, RefreshTableOption filter,NumberOfSeats filterSeats)
        {
            // Enum arguments are cast to integers to fit the numeric slots: currency in Value,
            // table filter in Value2, seat filter in Value3.
            return new ClientMsg(ClientMsgType.GetTables) { Value = (int)currency, Value2 = (int)filter,Value3 = (int)filterSeats };
        }
        
        public static ClientMsg Chat(int idTable, string text)
        {
            return new ClientMsg(ClientMsgType.Chat) { IdTable = idTable, Str1 = text };
        }

        public static ClientMsg JoinTable(int idTable, string password = null)
        {
            return new ClientMsg(ClientMsgType.JoinTable) { IdTable = idTable, Str1 = password };
        }

        public static ClientMsg LeaveTable(int idTable)
        {
            return new ClientMsg(ClientMsgType.LeaveTable) { IdTable = idTable };
        }

        public static ClientMsg TakeSeat(int idTable, int position)
        {
            return new ClientMsg(ClientMsgType.TakeSeat) { IdTable = idTable, Value2 = position };
        }


        public static ClientMsg ChangeStatus(int idTable, PlayerStatus status)
        {
            return new ClientMsg(ClientMsgType.ChangeStatus) { IdTable = idTable, Value2 = (int)status };
        }

        public static ClientMsg BuyChips(int idTable, long amount,int idTournament = 0)
        {
            // idTournament defaults to 0, the default value, so a call without it sends no
            // tournament id.
            return new ClientMsg(ClientMsgType.BuyChips) { IdTable = idTable, Value2 = amount,IdTournament = idTournament };
        }

        public static ClientMsg Bid(int idTable,long handNumber, long amount)
        {
            return new ClientMsg(ClientMsgType.Bid) { IdTable = idTable, Value2 = amount ,HandNumber = handNumber};
        }

        public static ClientMsg ShowCard(int idTable, long handNumber,bool showCard)
        {
            // Sent under the Muck type, with Value2 1 to show the cards and 0 otherwise.
            return new ClientMsg(ClientMsgType.Muck) { IdTable = idTable, Value2 = showCard ? 1 : 0 ,
                HandNumber = handNumber};
        }


        public static ClientMsg VerifyUsernameUnique(string username)
        {
            return new ClientMsg(ClientMsgType.AccountVerifyUsernameUnique) { Str1 = username };
        }

        public static ClientMsg VerifyEmailUnique(string email)
        {
            return new ClientMsg(ClientMsgType.AccountVerifyEmailUnique) { Str1 = email};
        }

        public static ClientMsg VerifyPhoneUnique(string phone)
        {
            return new ClientMsg(ClientMsgType.AccountVerifyPhoneUnique) { Str1 = phone };
        }
        public static ClientMsg AccountRequestSecurityCode(string email)
        {
            return new ClientMsg(ClientMsgType.AccountRequestSecurityCode) {Str1 = email };
        }
        public static ClientMsg AccountChangePassword(string password, string oldPassword)
        {
            // The new password goes in Str1 and the old one in Str2.
            return new ClientMsg(ClientMsgType.AccountChangePassword) { Str1 = password,Str2 = oldPassword};
        }



        public override string ToString()
        {
            // Lists only slots holding non-default values and skips Value, HandNumber, Currency
            // and IdTournement; e.g. Chat(5, "hi") gives "Chat IdTable: 5 Str1: hi " with a
            // trailing space.
            var result = new StringBuilder(string.Format("{0} ", Type));

            if (IdTable != default(int))
                result.AppendFormat("IdTable: {0} ", IdTable);

            if (IdTournament != default(int))
                result.AppendFormat("IdTournament: {0} ", IdTournament);

            if (Value2 != default(long))
                result.AppendFormat("Value2: {0} ", Value2);

            if (Value3 != default(long))
                result.AppendFormat("Value3: {0} ", Value3);


            if (Str1 != null)
                result.AppendFormat("Str1: {0} ", Str1);

            if (Str2 != null)
                result.AppendFormat("Str2: {0} ", Str2);

            if (Str3 != null)
                result.AppendFormat("Str3: {0} ", Str3);
            if (Str4 != null)
                result.AppendFormat("Str4: {0} ", Str4);

            return result.ToString();
        }
    }


}
