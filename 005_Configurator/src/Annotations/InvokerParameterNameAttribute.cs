/*
 * Empty marker attribute that may be placed only on method parameters.
 */
using System;

namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }
}
