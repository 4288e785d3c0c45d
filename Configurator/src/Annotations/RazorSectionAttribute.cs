/*
 * Marker attribute with no members, for parameters and methods.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class RazorSectionAttribute : Attribute { }
}
