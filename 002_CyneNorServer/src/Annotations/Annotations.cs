using System;
using System.Diagnostics.CodeAnalysis;

namespace CyneNorServer.Annotations
{
    /// <summary>
    /// Defines implicit assertion type. Consumed by ReSharper.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// Indicates that marked expression should be considered 'true'.
        /// </summary>
        IS_TRUE,

        /// <summary>
        /// Indicates that marked expression should be considered 'false'.
        /// </summary>
        IS_FALSE,

        /// <summary>
        /// Indicates that marked expression should be considered 'null'.
        /// </summary>
        IS_NULL,

        /// <summary>
        /// Indicates that marked expression should be considered 'not null'.
        /// </summary>
        IS_NOT_NULL,
    }

    /// <summary>
    /// Specify if the element will be access read/write in codebase.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// Assumed that a collection value can be only modified, but no data accesed.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Marked collection value supposed to be read.
        /// </summary>
        Read = 0x1,

        /// <summary>
        /// Marked collection value supposed to be modified, but it could happen that no data accessed (for instance,
        /// no need to access data to clean the collection).
        /// </summary>
        ModifyExistingContent = 0x2,

        /// <summary>
        /// Marked collection value updated with the values of other collection (i.e. can be considered
        /// <see cref="None" /> very likely to be the usage mistake).
        /// </summary>
        UpdatedContent = 0x6,
    }

    /// <summary>
    /// This attribute could be applyed to somewhat that has an usage strategy potentially missed
    /// by a static analyzer.
    /// </summary>
    /// <seealso cref="ImplicitUseTargetFlags"/>
    /// <seealso cref="AttributeTargets"/>
    /// <example><para>
    /// For example it is knowns, that any member (method or property) that declared without
    /// static modifier can be called from outside. Such member cannot be removed, but 
    /// does not mean that such member is entry-point, so it would be odd to use this 
    /// attribute there. 
    /// </para><para>
    /// On the other hand member with static modifier could also be an entry-point (or Main method, for example).
    /// It also worth to notice that such member may also use in Reflection, for example.
    /// </para></example>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Refers to Itself, which is declared below; constant values may reference later members.
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Target itself.
        /// </summary>
        Itself = 1,
        
        /// <summary>
        /// Members of target member.
        /// </summary>
        Members = 2,

        /// <summary>
        /// Target itself and it's members.
        /// </summary>
        WithMembers = Itself | Members
    }


    /// <summary>
    /// Default equals 7: Access, Assign and fixed-constructor instantiation together.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>Only entity marked with attribute considered for code inspection.</summary>
        Access = 1,
        /// <summary>Indicates implicit assignment to a member.</summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Indicates implicit instantiation of a type.</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }
}
