/*
 * Attribute for methods, constructors and properties that stores a CollectionAccessType. That
 * flags enum combines bits, so UpdatedContent is ModifyExistingContent (2) plus the extra bit 4.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public sealed class CollectionAccessAttribute : Attribute
    {
        public CollectionAccessAttribute(CollectionAccessType collectionAccessType) => CollectionAccessType = collectionAccessType;
        public CollectionAccessType CollectionAccessType { get; private set; }
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = ModifyExistingContent | 4 // 6
    }
}
