using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Indicates that the marked parameter is handled completely during the call.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class InstantHandleAttribute : Attribute
{
}
