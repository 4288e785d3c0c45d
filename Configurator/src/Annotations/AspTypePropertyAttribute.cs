/*
 * Property attribute holding one flag, CreateConstructorReferences, which is set once through the
 * constructor and is read-only from outside.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AspTypePropertyAttribute : Attribute
    {
        public AspTypePropertyAttribute(bool createConstructorReferences) => CreateConstructorReferences = createConstructorReferences;
        public bool CreateConstructorReferences { get; private set; }
    }
}
