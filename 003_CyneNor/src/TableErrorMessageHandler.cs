/*
 * Shows table-related server errors in a table's message panel as server messages. TryHandle
 * returns true when it recognized the code and showed a message, and false for any other code so
 * the caller can handle it another way.
 */
using CyneNor;
using CyneNor.Server;
using CyneNor.uc;

namespace CyneNor
{
    static class TableErrorMessageHandler
    {

        /// <summary>
        /// Nine buy-in and rebuy codes always show fixed English text and ignore serverText. For
        /// HitAndRun, TableIsStopped and RabbitHuntingCharging, a non-empty serverText replaces the
        /// built-in fallback text.
        /// </summary>
        public static bool TryHandle(Error error, ucMessage messages, string serverText)
        {
            switch (error)
            {
                case Error.BuyChipsUnderMinimumBuyIn:
                    messages.SetMessage("Cannot buy chips under minimum buy-in", null, MessageType.ServerMessage, null);
                    return true;

                case Error.BuyChipsOverMaximumBuyIn:
                    messages.SetMessage("Cannot buy chips over maximum buy-in", null, MessageType.ServerMessage, null);
                    return true;

                case Error.BuyChipsInsuficientFunds:
                    messages.SetMessage("Cannot buy chips because of insufficient funds", null, MessageType.ServerMessage, null);
                    return true;

                case Error.BuyChipsTournamentStarted:
                    messages.SetMessage("Cannot buy chips because tournament has started", null, MessageType.ServerMessage, null);
                    return true;

                case Error.BuyChipsWhilePlaying:
                    messages.SetMessage("Cannot buy chips while playing", null, MessageType.ServerMessage, null);
                    return true;

                case Error.RebuyRejectedMaxLimitAllowed:
                    messages.SetMessage("Cannot rebuy because there is no rebuy available", null, MessageType.ServerMessage, null);
                    return true;

                case Error.RebuyRejectedTimeLimit:
                    messages.SetMessage("Cannot rebuy because you the time limit is expired", null, MessageType.ServerMessage, null);
                    return true;

                case Error.RebuyRejectedTooManyChips:
                    messages.SetMessage( "Cannot rebuy because you have too many chips", null, MessageType.ServerMessage, null);
                    return true;

                case Error.RebuyRejectedCannotWhilePlaying:
                    messages.SetMessage("Cannot rebuy while playing", null, MessageType.ServerMessage, null);
                    return true;

                // An empty or null server text falls back to the built-in sentence; any other text
                // is shown exactly as sent.
                case Error.HitAndRun:
                    messages.SetMessage(string.IsNullOrEmpty(serverText) ? "Hit and run detected!" : serverText, null, MessageType.ServerMessage, null);
                    return true;

                case Error.TableIsStopped:
                    messages.SetMessage(string.IsNullOrEmpty(serverText) ? "The table is stopped, nobody can sit down." : serverText, null, MessageType.ServerMessage, null);
                    return true;

                case Error.RabbitHuntingCharging:
                    messages.SetMessage(string.IsNullOrEmpty(serverText) ? "Rabbit hunting charging." : serverText, null, MessageType.ServerMessage, null);
                    return true;
            }

            // Codes without a case here are left untouched and reported as unhandled.
            return false;
        }
    }
}
