/*
 * Marker attribute with no members, allowed on methods and properties.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class AspDataFieldAttribute : Attribute { }
}
