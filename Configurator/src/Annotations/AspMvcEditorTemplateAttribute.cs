/*
 * Memberless marker attribute that may be applied only to parameters.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute { }
}
