using System;

namespace CyneNor.Server.Annotations
{
    /// <summary>
    /// ASP.NET MVC attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class AspDataFieldsAttribute : Attribute
    {
    }
}
