/*
 * Empty marker attribute that may be placed only on methods.
 */
using System;

namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SourceTemplateAttribute : Attribute
    {
    }
}
