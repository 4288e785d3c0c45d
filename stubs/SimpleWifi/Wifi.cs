// Stand-in for the SimpleWifi Wi-Fi adapter library (a host part, not served by any registry). The
// access points in range are the lines of the plain text file named by the environment variable
// FVC_WIFI, one a line: the name, a tab, the password (none after a name alone); with the variable
// unset none is in range. Joining one with its password notes its name for the process as
// AppDomain data "SimpleWifi.Joined", where the Wi-Fi panel link stand-in (FvcLcpLib) finds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleWifi
{
    public class Wifi
    {
        public List<AccessPoint> GetAccessPoints()
        {
            var file = Environment.GetEnvironmentVariable("FVC_WIFI");
            if (string.IsNullOrEmpty(file))
                return new List<AccessPoint>();
            return File.ReadAllLines(file).Where(line => line.Length > 0).Select(line => line.Split('\t'))
                .Select(fields => new AccessPoint { Name = fields[0], password = fields.ElementAtOrDefault(1) ?? "" }).ToList();
        }
    }

    public class AccessPoint
    {
        internal string password;

        public string Name { get; internal set; }

        /// <summary>Joins this access point when the password is its own.</summary>
        public bool Connect(AuthRequest request, bool overwriteProfile = false)
        {
            if ((request.Password ?? "") != password)
                return false;
            AppDomain.CurrentDomain.SetData("SimpleWifi.Joined", Name);
            return true;
        }
    }

    public class AuthRequest
    {
        public AuthRequest(AccessPoint accessPoint)
        {
        }

        public string Password { get; set; }
    }
}
