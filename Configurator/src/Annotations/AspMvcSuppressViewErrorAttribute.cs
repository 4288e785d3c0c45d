/*
 * Marker attribute with no members, for methods and classes.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class AspMvcSuppressViewErrorAttribute : Attribute { }
}
