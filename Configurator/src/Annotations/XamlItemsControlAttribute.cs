/*
 * Memberless marker attribute that may be placed only on classes.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlItemsControlAttribute : Attribute { }
}
