/*
 * Defines combinable bit-flag values, so Male | _30_45 gives 33.
 */
using System;

namespace CyneNor
{
    [Flags]
    public enum AvatarClass
    {
        Male = 1, 
        Female = 2,
        _18_30 = 16,
        _30_45 = 32,
        _45 = 64,
    }

}
