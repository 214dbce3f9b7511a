/*
 * Repeatable assembly-level marker that keeps a single master location format string, assigned in
 * the constructor and not changed afterwards by other code.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcMasterLocationFormatAttribute : Attribute
{
    public AspMvcMasterLocationFormatAttribute(string format)
    {
        this.Format = format;
    }

    public string Format
    {
        get;
        private set;
    }
}
