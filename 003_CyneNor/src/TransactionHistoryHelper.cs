/*
 * Asks the server for the rupee transaction history and receives it through the custom-message
 * event. The handler is attached before sending so the reply is not missed, and it reads the
 * payload as a list of history entries only for the matching message type.
 */
using System;
using System.Collections.Generic;

namespace CyneNor
{
    public static class TransactionHistoryHelper
    {
        public static void TestCode()
        {
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage; ;
            OBROZO.Current.Send(new CyneNor.Server.ClientMsg { Type = CyneNor.Server.ClientMsgType.RequestTransactionHistory,
                Currency = CyneNor.Server.Currency.IndianRupee
            });
        }

        private static void Current_OnCustomMessage(OBROZO sender, CyneNor.Server.CustomMessageType type, object msg)
        {
            if(type == CyneNor.Server.CustomMessageType.TransactionsHistory)
            {
                var t = msg as List<CyneNor.Server.Models.TransactionsHistory>;
                foreach(var transaction in t)
                {

                }
            }
        }
    }
}
