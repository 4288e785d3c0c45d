using System;

namespace Configurator.Annotations
{
    /// <summary>
    ///     When applied to an attribute class, requires types marked with that attribute to derive from the specified type
    /// </summary>
    [BaseTypeRequired(typeof(Attribute))]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// The base type is kept as given; the attribute does not check it.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }

        [NotNull] 
        public Type BaseType { get; private set; }
    }
}
