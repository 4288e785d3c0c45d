/*
 * Declares two empty marker attributes, one allowed only on methods and one only on parameters.
 */
using System;

namespace modernFVC.Annotations
{
    [AttributeUsage (AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : Attribute
    {
    }
    [AttributeUsage (AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : Attribute
    {
    }
}
