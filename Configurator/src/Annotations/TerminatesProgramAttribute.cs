/*
 * Memberless method attribute, marked obsolete in favour of ContractAnnotation with a halt
 * contract.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Method), Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    public sealed class TerminatesProgramAttribute : Attribute { }
}
