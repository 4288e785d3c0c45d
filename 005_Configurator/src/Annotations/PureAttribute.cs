using System;


namespace Configurator.Annotations
{
    /// <summary>
    ///     Indicates that method doesn't contain observable side effects
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute
    {
    }
}
