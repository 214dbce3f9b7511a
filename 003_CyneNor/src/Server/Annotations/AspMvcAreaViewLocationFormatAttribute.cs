/*
 * Repeatable assembly-level marker for one area view location format, stored by the constructor
 * and exposed through a getter with a private setter.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
{
    public AspMvcAreaViewLocationFormatAttribute(string format)
    {
        this.Format = format;
    }

    public string Format
    {
        get;
        private set;
    }
}
