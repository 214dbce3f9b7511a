using System;

namespace CyneNor.Server.Annotations
{
    public enum AssertionConditionType {
		/// <summary>
		/// Marked parameter should be evaluated to true
		/// </summary>
        IS_TRUE = 0,

		/// <summary>
		/// Marked parameter should be evaluated to false
		/// </summary>
        IS_FALSE = 1,

        /// <summary>
        /// Marked parameter should be evaluated to null value
        /// </summary>
        IS_NULL = 2,

        /// <summary>
        /// Marked parameter should be evaluated to not null value
        /// </summary>
        IS_NOT_NULL = 3,
	}

    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// No mutation
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Value not changed
        /// </summary>
        Read = 1,

        /// <summary>
        /// Existed content is modified, no add or remove.
        /// </summary>
        ModifyExistingContent = 2,

        /// <summary>
        /// Some elements added or removed.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4,
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default behavior, implicit use is assumed for classes instantiated or methods used without explicit call
        /// </summary>
        Default = 7,

        /// <summary>
        /// Only entity marked with attribute considered used.
        /// </summary>
        Access = 1,
        
        /// <summary>
        /// Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

	[Flags]
	public enum ImplicitUseTargetFlags {

    	/// <summary>
    	/// Uses of entity with this attribute are implicit.
    	/// This is a default value for usage kind.
    	/// </summary>
        Default = 1,

        /// <summary>
        /// Uses of entity with this attribute are implicit.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Members of entity marked with attribute are considered used.
        /// </summary>
        Members = 2,

        /// <summary>
        /// Entity marked with attribute and all its members considered used.
        /// </summary>
        WithMembers = Itself | Members,
	}
}
