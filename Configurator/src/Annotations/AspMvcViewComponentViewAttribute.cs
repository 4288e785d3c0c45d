/*
 * Marker attribute with no members, for methods and parameters.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewComponentViewAttribute : Attribute { }
}
