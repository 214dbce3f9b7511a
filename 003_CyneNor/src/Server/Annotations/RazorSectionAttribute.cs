/*
 * Razor marker for methods or parameters, carrying no data.
 */
using System;

namespace CyneNor.Server.Annotations;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
public sealed class RazorSectionAttribute : Attribute
{
}
