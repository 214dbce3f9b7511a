using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC master.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AspMvcMasterAttribute : Attribute
{
}
