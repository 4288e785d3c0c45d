/*
 * Memberless marker attribute that may be placed only on properties.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : Attribute { }
}
