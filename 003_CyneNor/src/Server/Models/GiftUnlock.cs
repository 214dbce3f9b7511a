/*
 * Custom message for an unlocked gift whose Type always returns GiftUnlocked, whatever its
 * currency, amount, gift type or id.
 */
using System;
using CyneNor.Server.Models;

namespace CyneNor.Server.Models
{
    public class GiftUnlock : ICustomMessage
    {
        public Currency Currency;
        public long Amount;
        public GiftType GiftType;
        public int GiftId;

        public CustomMessageType Type
        {
            get { return CustomMessageType.GiftUnlocked; }
        }
    }
}
