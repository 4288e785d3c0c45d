using System;

namespace Configurator.Annotations
{
    /// <summary>
    ///     Prevent from types equality checking
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute
    {
    }
}
