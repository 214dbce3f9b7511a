using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Indicates that the marked method only passes its enumerable source on
/// with postponed enumeration.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class LinqTunnelAttribute : Attribute
{
}
