using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Razor attribute. Indicates that the marked method writes raw markup.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.WebPages.WebPageBase.WriteLiteral(System.Object)</c>.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class RazorWriteLiteralMethodAttribute : Attribute
{
}
