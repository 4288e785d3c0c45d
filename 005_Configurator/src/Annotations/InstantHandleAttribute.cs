using System;

namespace Configurator.Annotations
{
    /// <summary>
    ///     Indicates that parameter value should be enumerated just inside its method,
    ///     i.e. lambda invocation does not leak outside of method
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InstantHandleAttribute : Attribute
    {
    }
}
