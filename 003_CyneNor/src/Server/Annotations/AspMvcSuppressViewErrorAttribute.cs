using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Allows disabling all inspections
/// for MVC views within a class or a method.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
public sealed class AspMvcSuppressViewErrorAttribute : Attribute
{
}
