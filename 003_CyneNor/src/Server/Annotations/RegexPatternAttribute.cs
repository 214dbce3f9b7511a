using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Indicates that marked parameter is used as regular expression.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class RegexPatternAttribute : Attribute
{
}
