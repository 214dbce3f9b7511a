using System;

namespace CyneNor.Server.Annotations
{
    /// <summary>
    /// An entity marked with this attribute will be protected from code reformatting.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NoReorder : Attribute
    {
    }
}
