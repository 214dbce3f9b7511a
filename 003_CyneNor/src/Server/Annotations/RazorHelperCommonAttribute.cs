using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Razor attribute. Indicates that the marked method is a common helper.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class RazorHelperCommonAttribute : Attribute
{
}
