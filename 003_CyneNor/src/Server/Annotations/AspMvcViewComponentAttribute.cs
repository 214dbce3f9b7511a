using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AspMvcViewComponentAttribute : Attribute
{
}
