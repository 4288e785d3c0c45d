using System.Windows;
using Configurator;

namespace modernFVC.Views.m01
{
    /// <summary>
    /// Tells from the drive's status word whether it runs; a running drive takes no parameter
    /// writes.
    /// </summary>
    public static class DeviceHelper
    {
        /// <summary>
        /// The M01 and VFD1 drives report at 0x3000, read as their pages read it (M01: bit 0; VFD1:
        /// rotation forward or reverse); on the others bit 11 of the status word is set while the
        /// motor runs.
        /// </summary>
        public static bool CheckIfRunning(Device dev, DataFeeder feeder)
        {
            switch (dev.DeviceType)
            {
                case DeviceType.fvc_m01:
                case DeviceType.fvc3_m01:
                case DeviceType.fvc0_m01:
                    return new InverterStatus(feeder.ReadUInt16(0x3000)).IsRunning;
                case DeviceType.VFD1_m01:
                    var state = new VFD1.InverterStatus(feeder.ReadUInt16(0x3000));
                    return state.RotationForward || state.RotationReverse;
            }
            return ((feeder.ReadStatusWord() >> 11) & 1) == 1;
        }

        /// <summary>
        /// As <see cref="CheckIfRunning"/>, and tells the user that the write is refused.
        /// </summary>
        public static bool CheckAndHandleRunningState(Device dev, DataFeeder feeder)
        {
            if (!CheckIfRunning(dev, feeder))
                return false;
            MessageWindow.Show("Привод работает. Запись невозможна.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            return true;
        }
    }
}
