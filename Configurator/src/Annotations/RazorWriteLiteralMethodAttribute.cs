/*
 * Method-only marker attribute that carries no data at all.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteLiteralMethodAttribute : Attribute { }
}
