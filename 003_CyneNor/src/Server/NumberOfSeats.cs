/*
 * These obsolete seat-count flags give one bit to each table size from 2 to 10 seats.
 */
namespace CyneNor.Server
{
    using System;

    [Flags]
    [Obsolete("Use the new ClientMsg.TableFilters to filter tables")]
    public enum NumberOfSeats
    {
        Seats2 = 0x01,
        Seats3 = 0x02,
        Seats4 = 0x04,
        Seats5 = 0x08,
        Seats6 = 0x10,
        Seats7 = 0x20,
        Seats8 = 0x40,
        Seats9 = 0x80,
        Seats10 = 0x100,
        /// <summary>
        /// SeatsAll is 0, so it sets no bit and HasFlag(SeatsAll) returns true for any value.
        /// </summary>
        SeatsAll = 0x00
    }
}
