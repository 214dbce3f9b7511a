using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Razor attribute. Indicates that the marked property is a layout.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class RazorLayoutAttribute : Attribute
{
}
