/*
 * Repeatable assembly-level marker for one partial view location format; Format is assigned only
 * in the constructor and read back later.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
{
    public AspMvcPartialViewLocationFormatAttribute(string format)
    {
        this.Format = format;
    }

    public string Format
    {
        get;
        private set;
    }
}
