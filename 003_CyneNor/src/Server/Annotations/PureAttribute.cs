using System;

namespace CyneNor.Server.Annotations
{
    /// <summary>
    /// Indicates that the marked method makes no observable state changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute
    {
    }
}
