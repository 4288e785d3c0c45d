/*
 * Marker attribute with no members, restricted to properties.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XamlItemBindingOfItemsControlAttribute : Attribute { }
}
