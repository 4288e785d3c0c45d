// Stand-in for the SimpleWifi Wi-Fi adapter library (a host part, not served by any registry): it
// reports the machine's Wi-Fi adapter as absent, so it lists no access point and joins none.
using System.Collections.Generic;

namespace SimpleWifi
{
    public class Wifi
    {
        public List<AccessPoint> GetAccessPoints() => new List<AccessPoint>();
    }

    public class AccessPoint
    {
        public string Name { get; internal set; }

        /// <summary>Joins this access point; without an adapter nothing is joined.</summary>
        public bool Connect(AuthRequest request, bool overwriteProfile = false) => false;
    }

    public class AuthRequest
    {
        public AuthRequest(AccessPoint accessPoint)
        {
        }

        public string Password { get; set; }
    }
}
