using System.Linq;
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
    }
}
