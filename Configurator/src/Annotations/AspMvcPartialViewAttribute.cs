/*
 * Memberless marker attribute allowed on methods and on parameters.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcPartialViewAttribute : Attribute { }
}
