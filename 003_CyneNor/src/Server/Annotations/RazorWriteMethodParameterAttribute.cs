using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Razor attribute. Indicates which argument is passed to <c>TextWriter</c>.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.WebPages.WebPageBase.Write(System.Object)</c>.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class RazorWriteMethodParameterAttribute : Attribute
{
}
