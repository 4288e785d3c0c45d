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
        /// <summary>Bit 11 of the status word is set while the motor runs.</summary>
        public static bool CheckIfRunning(Device dev, DataFeeder feeder)
        {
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
