using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter or method is an MVC partial view.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
public sealed class AspMvcPartialViewAttribute : Attribute
{
}
