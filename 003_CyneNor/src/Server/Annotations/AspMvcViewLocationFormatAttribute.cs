/*
 * Repeatable assembly-level marker for one view location format string; the constructor stores it,
 * and nothing else in the class changes it.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcViewLocationFormatAttribute : Attribute
{
    public AspMvcViewLocationFormatAttribute(string format)
    {
        this.Format = format;
    }

    public string Format
    {
        get;
        private set;
    }
}
