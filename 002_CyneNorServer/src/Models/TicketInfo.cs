/*
 * Plain ticket record: name, value, currency, quantity and id, without data-contract attributes.
 */
namespace CyneNorServer.Models
{
    public class TicketInfo
    {
        public string Name { get; set; }
        public long Value { get; set; }
        public Currency Currency { get; set; }
        public int Qty { get; set; }
        public int Id { get; set; }
    }
}
