/*
 * Implicit use target flags; Default equals Itself, and WithMembers (3) is Itself plus Members.
 */
using System;

namespace CyneNorServer.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        WithMembers = 3
    }
}
