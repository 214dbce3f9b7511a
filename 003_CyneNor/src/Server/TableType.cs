/*
 * Table kinds as bit flags, so values combine: Ring | Tournament is 5.
 */
using System;

namespace CyneNor.Server
{
    [Flags]
    public enum TableType
    {
        Undefined = 0,
        Ring       = 1 << 0,
        SitnGo     = 1 << 1,
        Tournament = 1 << 2,
        PlayNow    = 1 << 3,
        SpinnGo    = 1 << 4
   }
}
