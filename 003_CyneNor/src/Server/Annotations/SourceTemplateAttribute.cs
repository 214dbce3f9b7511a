using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Indicates that the marked method is a source template.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class SourceTemplateAttribute : Attribute
{
}

/// <summary>
/// Describes a macro for a source template or one of its parameters.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = true)]
public sealed class MacroAttribute : Attribute
{
    /// <summary>
    /// Macro expression.
    /// </summary>
    public string Expression { get; set; }

    /// <summary>
    /// Editing order of the parameter.
    /// </summary>
    public int Editable { get; set; }

    /// <summary>
    /// Name of the target parameter.
    /// </summary>
    public string Target { get; set; }
}
