/*
 * Method attribute with no members, declared with Inherited set to true.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public sealed class LinqTunnelAttribute : Attribute { }
}
