using System;

namespace CyneNor.Annotations
{
    /// <summary>
    /// Indicates that a parameter or a method return value cannot be <c>null</c>.
    /// <para>Value of the parameter should be checked for <c>null</c>, explicitly or through <i>Debug.Assert</i> or <i>Code Contracts</i> mechanism.</para>
    /// <para>Method return value should be used (for example, in condition statement).</para>
    /// </summary>
    /// <example><code>
    /// public void Foo([NotNull] object arg) {
    ///     Debug.Assert(arg != null);
    /// }
    /// </code>
    /// <code>
    /// [NotNull]
    /// public object ReturnsNull() {
    ///     return null; // Warning: Possible 'null' assignment
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute
    {
        // This attribute is intended to mark publicly available API
        // which should not be removed and so is treated as used.
    }

    /// <summary>
    /// Indicates that code element can be null or whether the value of the marked type (or its derivatives)
    /// can be null. When applied to parameter it also indicates that method doesn't perform its own checks
    /// for nulls in all execution paths.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class CanBeNullAttribute : Attribute
    {
        // This attribute is intended to mark publicly available API
        // which should not be removed and so is treated as used.
    }

    /// <summary>
    /// Indicates the format string used in method, constructor or property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        public string FormatParameterName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        { }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }

    /// <summary>
    /// Annotates library code, describing how does the function or method changes program state.
    /// </summary>
    /// <description>
    /// E.g. method might be marked as "[ContractAnnotation("=> halt")]", if it alwasy 
    /// throws an exception and so stops code execution.
    /// </description>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public sealed class ContractAnnotationAttribute : Attribute
    {
        public ContractAnnotationAttribute([NotNull]string contract)
            : this(contract, false)
        {
        }

        public ContractAnnotationAttribute([NotNull]string contract, bool forceFullStates)
        {
            Contract = contract;
            ForceFullStates = forceFullStates;
        }

        public string Contract { get; private set; }

        public bool ForceFullStates { get; private set; }
    }
}
