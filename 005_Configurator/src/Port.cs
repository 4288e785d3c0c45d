/*
 * Holds serial settings for named ports. Program keeps the shared port list, the project file name
 * and the project XML in static fields. Both getPort methods scan that list in order, matching
 * names without regard to case and returning the first match, or null if none matches.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Xml;

namespace Configurator
{
    public class Port : IPort
    {
        public string portname;
        public int baud;
        public Parity parity;
        public int databits;
        public StopBits stopbits;
        public bool isOffline;
        public XmlElement xml;

        public static Port getPort(string name)
        {
            for (var i = 0; i < Program.ports.Count; i++)
                if (string.Compare(Program.ports[i].portname, name, true) == 0) return Program.ports[i];

            return null;
        }
    }

    internal static class Program
    {
        public static List<Port> ports = new List<Port>();

        public static string projectFileName;

        public static XmlDocument project;

        public static Port getPort(string name)
        {
            for (var i = 0; i < ports.Count; i++)
                if (string.Compare(ports[i].portname, name, true) == 0) return ports[i];

            return null;
        }
    }

    
}
