/*
 * Marks the parameter of an assertion method whose value is checked. ConditionType says which
 * AssertionConditionType outcome (true, false, null or not null) the call requires before it
 * returns.
 */
using System;

namespace CyneNor.Server.Annotations;

/// <summary>
/// Indicates the condition parameter of the assertion method.
/// </summary>
/// <remarks>
/// Possible AssertionConditionType values are listed in the description of
/// the <see cref="T:CyneNor.Server.Annotations.AssertionConditionType" />
/// enumeration.
/// </remarks>
/// <example><code>
/// void Foo([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] object o1)
///      {
///     if (o1 == null) { } // Warning: Expression is always 'false'
/// }
/// </code></example>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class AssertionConditionAttribute : Attribute
{
    /// <summary>
    /// ConditionType is fixed here; an integer cast outside the four defined values is stored
    /// unchecked.
    /// </summary>
    public AssertionConditionAttribute(AssertionConditionType conditionType)
    {
        this.ConditionType = conditionType;
    }

    /// <summary>
    /// Specifies assertion type.
    /// </summary>
    public AssertionConditionType ConditionType
    {
        get;
        private set;
    }
}
