/*
 * Marker attribute with no members, restricted to methods.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorHelperCommonAttribute : Attribute { }
}
