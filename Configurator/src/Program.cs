/*
 * Keeps the loaded project document, its file name and the configured ports in static fields
 * shared by the program; getPort returns the first port whose name matches case-insensitively, or
 * null.
 */
using OsmModbusController;
using OsmModbusController.Exceptions;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml;

namespace Configurator
{
    static class Program
    {
        public static string projectFileName;
        public static XmlDocument project;
        public static List<Port> ports = new List<Port>();

        public static Port getPort(string name)
        {
            for (int i = 0; i < ports.Count; i++)
            {
                if (String.Compare(ports[i].portname, name, true) == 0)
                    return ports[i];
            }
            return null;
        }
    }
}
