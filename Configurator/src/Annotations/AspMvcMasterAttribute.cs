/*
 * Parameter-only marker attribute with no properties or constructor arguments.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute { }
}
