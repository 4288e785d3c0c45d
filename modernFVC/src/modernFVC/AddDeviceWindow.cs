using System.IO.Ports;
using System.Linq;
using Configurator;
using FvcLcpLib;
using SimpleWifi;

namespace modernFVC
{
    /// <summary>
    /// Joining a mobile drive: the computer joins the drive's Wi-Fi access point.
    /// </summary>
    public static class AddDeviceWindow
    {
        /// <summary>
        /// Joins the access point named <paramref name="apName"/> and returns whether the link to
        /// the drive is up. An access point that is not in range gives false.
        /// </summary>
        public static bool CheckConnection(IFVC fvc, Wifi wifi, string apName, string password, bool overwriteProfile)
        {
            var accessPoint = wifi.GetAccessPoints().FirstOrDefault(x => x.Name == apName);
            if (accessPoint == null)
                return false;
            if (!accessPoint.Connect(new AuthRequest(accessPoint) { Password = password }, overwriteProfile))
                return false;
            return fvc.isConnect;
        }

        /// <summary>
        /// The port's framing as four flags: parity on, odd parity (even when off), two stop bits,
        /// seven data bits (eight when off).
        /// </summary>
        public static void PortToSetup(Port port, bool[] setup)
        {
            setup[0] = port.parity != Parity.None;
            setup[1] = port.parity == Parity.Odd;
            setup[2] = port.stopbits == StopBits.Two;
            setup[3] = port.databits == 7;
        }

        public static void SetupToPort(Port port, bool[] setup)
        {
            port.parity = !setup[0] ? Parity.None : setup[1] ? Parity.Odd : Parity.Even;
            port.stopbits = setup[2] ? StopBits.Two : StopBits.One;
            port.databits = setup[3] ? 7 : 8;
        }
    }
}
