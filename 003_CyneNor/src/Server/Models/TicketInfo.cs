/*
 * Ticket record with id, name, value, currency, quantity and an expiration kept as text; its
 * Emotiken currency is a plain int, not Currency.
 */
namespace CyneNor.Server.Models
{
    public class TicketInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long Value { get; set; }
        public Currency Currency { get; set; }
        public string ExpirationDate { get; set; }
        public int Qty { get; set; }
        public int EmotikenValue { get; set; }
        public string EmotikenName { get; set; }
        public int EmotikenCurrency { get; set; }
    }
}
