using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
public sealed class AspMvcViewComponentViewAttribute : Attribute
{
}
