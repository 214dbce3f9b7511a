/*
 * Marker for constructors, methods and properties that states how a call touches collection
 * contents; the CollectionAccessType value is given once to the constructor and exposed read-only.
 */
using System;

namespace CyneNor.Server.Annotations
{
    /// <summary>
    /// Indicates how a method, constructor or property access affects
    /// the content of a collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class CollectionAccessAttribute : Attribute
    {
        /// <summary>
        /// Stores the value without checks; other code cannot change it afterwards.
        /// </summary>
        public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
        {
            this.CollectionAccessType = collectionAccessType;
        }

        /// <summary>
        /// Specifies whether invocation of marked method or property is readonly, modifying or unknown.
        /// </summary>
        public CollectionAccessType CollectionAccessType { get; private set; }
    }
}
