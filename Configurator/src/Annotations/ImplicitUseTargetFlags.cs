/*
 * Flags enum in which WithMembers sets both the Itself and Members bits.
 */
using System;
namespace Configurator.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself, // 1
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members // 3
    }
}
