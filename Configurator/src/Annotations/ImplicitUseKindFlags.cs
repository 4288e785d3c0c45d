/*
 * Flags enum whose bits combine. Default joins the lower three bits and leaves
 * InstantiatedNoFixedConstructorSignature (8) out.
 */
using System;
namespace Configurator.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature, // 7
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
