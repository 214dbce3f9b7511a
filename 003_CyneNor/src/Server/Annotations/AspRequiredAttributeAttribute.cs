/*
 * Repeatable class-level marker naming one required attribute as a string, set by the constructor;
 * NotNull on the parameter adds no runtime check.
 */
using System;

namespace CyneNor.Server.Annotations
{
    /// <summary>
    /// ASP.NET MVC attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspRequiredAttributeAttribute : Attribute
    {
        public AspRequiredAttributeAttribute([NotNull] string attribute)
        {
            Attribute = attribute;
        }

        public string Attribute { get; private set; }
    }
}
