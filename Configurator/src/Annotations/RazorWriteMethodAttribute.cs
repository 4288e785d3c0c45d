/*
 * Memberless marker attribute that can be applied only to methods.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : Attribute { }
}
