/*
 * Device models the configurator distinguishes. Communication and helper code branch on these
 * values, and Undefined sits between named members, so fvc0_m01 is 5.
 */
namespace Configurator
{
    public enum DeviceType
    {
        fvc1,
        fvc3,
        fvc_m01,
        fvc3_m01,
        Undefined,
        fvc0_m01,
        VFD1_m01,
        PR100, PR200, PR200_11,
        TMTSV8, ToroidaSV8, ASU, U_F, ALSU, OMU,
        KFK, KFK_LN, KTF, KTM
    }
}
