/*
 * Repeatable assembly-level marker holding one area master location format string, set once by the
 * constructor and read-only to other code.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
{
    public AspMvcAreaMasterLocationFormatAttribute(string format)
    {
        this.Format = format;
    }

    public string Format
    {
        get;
        private set;
    }
}
