using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
public sealed class AspMvcActionSelectorAttribute : Attribute
{
}
