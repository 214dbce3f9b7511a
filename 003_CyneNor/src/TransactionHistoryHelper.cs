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
            OBROZO.Current.Send(new CyneNorServer.ClientMsg { Type = CyneNorServer.ClientMsgType.RequestTransactionHistory,
                Currency = CyneNorServer.Currency.IndianRupee
            });
        }

        private static void Current_OnCustomMessage(OBROZO sender, CyneNorServer.CustomMessageType type, object msg)
        {
            if(type == CyneNorServer.CustomMessageType.TransactionsHistory)
            {
                var t = msg as List<CyneNorServer.Models.TransactionsHistory>;
                foreach(var transaction in t)
                {

                }
            }
        }
    }
}
