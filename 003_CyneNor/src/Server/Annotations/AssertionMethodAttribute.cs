using System;

namespace CyneNor.Server.Annotations
{
    /// <summary>
    /// Indicates that the marked method is assertion method i.e.
    /// it doesn't return if the parameter corresponding
    /// to provided argument doesn't have expected value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AssertionMethodAttribute : Attribute
    {
    }
}
