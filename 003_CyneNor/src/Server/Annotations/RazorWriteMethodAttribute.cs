using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Razor attribute. Indicates that the marked method writes data into the <c>TextWriter</c>.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.WebPages.WebPageBase.Write(System.Object)</c>.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class RazorWriteMethodAttribute : Attribute
{
}
