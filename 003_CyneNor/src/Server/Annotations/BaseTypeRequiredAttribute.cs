/*
 * Marker placed on attribute classes to state a base type that anything they decorate must derive
 * from or implement. It marks itself as requiring an Attribute base, and AllowMultiple lets one
 * attribute name several required types.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// When applied to a target attribute, specifies a requirement for any type marked
/// with the target attribute to implement or inherit specific type or types.
/// </summary>
/// <example><code>
/// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
/// public class ComponentAttribute : Attribute
/// {}
///
/// [Component] // ComponentAttribute requires implementing IComponent interface
/// public class MyComponent : IComponent
/// {}
/// </code></example>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
[BaseTypeRequired(typeof(Attribute))]
public sealed class BaseTypeRequiredAttribute : Attribute
{
    /// <summary>
    /// The constructor does no check of its own; a null baseType is stored as given.
    /// </summary>
    public BaseTypeRequiredAttribute([NotNull] Type baseType)
    {
        this.BaseType = baseType;
    }

    [NotNull]
    public Type BaseType
    {
        get;
        private set;
    }
}
