/*
 * Extension helpers that branch on DeviceType. One probes the link by reading a device-specific
 * 16-bit register, and the other tells whether a device type has two setups. Both throw a plain
 * Exception for any type they do not list.
 */
using System;
using System.Windows;
using Configurator.Communications;

namespace Configurator.Helpers
{
    public static class ConnectionHelper
    {
        public static void CheckConnectionByStateWord(this DataFeeder df, DeviceType fvcType)
        {
            switch (fvcType)
            {
                case DeviceType.fvc1:
                    // The value read is discarded, so only whether the read completes matters.
                    // 50199 matches the status register the communication classes read.
                    df.ReadUInt16(50199, 0);
                    break;
                case DeviceType.fvc3:
                    df.ReadUInt16(50199, 0);
                    break;
                case DeviceType.fvc_m01:
                    df.ReadUInt16(12290, 0);
                    break;
                case DeviceType.fvc3_m01:
                    df.ReadUInt16(22784, 0);
                    break;
                default:
                    // Unlike IsExistTwoSetups, this also throws for fvc0_m01 and VFD1_m01.
                    throw new Exception();
            }
        }

        /// <summary>
        /// Only fvc1 and fvc3 return true, and the four m01 types return false.
        /// </summary>
        public static bool IsExistTwoSetups(this Device device)
        {
            switch (device.DeviceType)
            {
                case DeviceType.fvc1:
                    return true;
                case DeviceType.fvc3:
                    return true;
                case DeviceType.fvc_m01:
                    return false;
                case DeviceType.fvc3_m01:
                case DeviceType.fvc0_m01:
                case DeviceType.VFD1_m01:
                    return false;
                default:
                    throw new Exception();
            }
        }
    }
}
