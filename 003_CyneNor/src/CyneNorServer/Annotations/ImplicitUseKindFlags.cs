/*
 * Implicit use kind flags; Default, 7, combines Access, Assign and
 * InstantiatedWithFixedConstructorSignature (1|2|4).
 */
using System;

namespace CyneNorServer.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = 7,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
