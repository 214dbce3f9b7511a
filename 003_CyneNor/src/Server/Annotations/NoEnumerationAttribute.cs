using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Indicates that argument to marked method should not be enumerated.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class NoEnumerationAttribute : Attribute
{
}
