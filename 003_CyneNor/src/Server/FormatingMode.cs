/*
 * Formatting option flags can be combined, with None as 0 and bit 0x02 unassigned.
 */
namespace CyneNor.Server
{
    using System;

    [Flags]
    public enum FormatingMode
    {
        None = 0x00,
        SkipDecimalIfZero = 0x01,
        DisplayZero = 0x04,
        Pad = 0x08,
        DoNotDisplayFraction = 0x10,
        ChipInK = 0x20
    }
}
