/*
 * Property-level marker whose one flag, CreateConstructorReferences, is fixed by the constructor
 * and read-only to other code.
 */
using System;

namespace CyneNor.Server.Annotations
{
    /// <summary>
    /// ASP.NET MVC attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AspTypePropertyAttribute : Attribute
    {
        public bool CreateConstructorReferences { get; private set; }

        public AspTypePropertyAttribute(bool createConstructorReferences)
        {
            CreateConstructorReferences = createConstructorReferences;
        }
    }
}
