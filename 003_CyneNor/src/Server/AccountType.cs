/*
 * Account balance kinds are bit flags so they can be combined, and bits 0x40 through 0x100 are
 * unassigned.
 */
namespace CyneNor.Server
{
    using System;

    [Flags]
    public enum AccountType
    {
        CashAvailable = 0x01,
        CashOnTable = 0x02,
        CashOnHold = 0x4,
        CashIncome = 0x8,
        CashOnCasino = 0x10,
        Ticket = 0x20,
        PointsToUnlock = 0x200,
        CashDollarAvailable = 0x400,
        CashDollarOnTable = 0x800
    }
}
