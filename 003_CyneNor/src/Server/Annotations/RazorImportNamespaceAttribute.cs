/*
 * Three markers: a repeatable assembly-level Razor attribute holding one namespace name set at
 * construction, and two data-less XAML markers. The first XAML marker is for classes treated as
 * ItemsControl types. The second is for properties that are their item bindings.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Razor attribute. Names a namespace imported by the views of the assembly.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class RazorImportNamespaceAttribute : Attribute
{
    public RazorImportNamespaceAttribute(string name)
    {
        Name = name;
    }

    public string Name
    {
        get;
        private set;
    }
}

/// <summary>
/// Indicates that the marked type should be treated as an ItemsControl-derived type.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class XamlItemsControlAttribute : Attribute
{
}

/// <summary>
/// Indicates that marked property is an item binding of ItemsControl subclass.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class XamlItemBindingOfItemsControlAttribute : Attribute
{
}
