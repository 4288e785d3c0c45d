/*
 * Reads and writes a project as XML grouped by serial port, with each device's settings in a
 * separate XML file beside the project. Save starts from the embedded main resource and adds one
 * port element per distinct port name, with one device element per address under it. It writes
 * each device's settings file first and the project file last. Open walks the same port/device
 * structure and rebuilds each Device, filling absent attributes with defaults, then loads its
 * settings file. It replaces those settings with a fresh template carrying the read values and
 * builds views through a UiThread made from the constructor's dispatcher.
 */
using Configurator;
using FvcLcpLib;
using FvcLcpLib.Service;
using modernFVC.Common;
using modernFVC.Properties;
using modernFVC.ViewModels;
using modernFVC.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Threading;
using System.Xml;

namespace modernFVC.Project
{
    public class OldProjectLoader : IProjectLoader
    {
        /// <summary>
        /// Handed to every UiThread that Open creates; Save does not use it.
        /// </summary>
        private Dispatcher dispatcher;
        public OldProjectLoader(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }
        /// <summary>
        /// Returns true once the project file is saved and false if any step throws. Settings files
        /// already written for earlier devices stay on disk in that case.
        /// </summary>
        public bool Save(string filePath, IReadOnlyList<Device> devices)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Starting from the embedded main template means a port element already in it with
                // a matching name is updated in place rather than duplicated.
                doc.LoadXml(Resources.main);
                // Collects distinct ports by name, keeping the first device's Port object. For
                // example, devices on COM1, COM2, COM1 give two ports, and the port-level baud and
                // parity come from the first COM1 device.
                List<Port> ports = new List<Port>();
                foreach(Device dev in devices)
                {
                    if (ports.FirstOrDefault(x => x.portname == dev.port.portname) == null)
                        ports.Add(dev.port);
                }
                foreach (Port port in ports)
                {
                    // Looks up an existing port element by exact name; when none exists, a new one
                    // is created and appended under root/devices.
                    var xport = doc.SelectSingleNode("root/devices/port[@name='" + port.portname + "']") as XmlElement;
                    if (xport == null)
                    {
                        XmlNode devicesNode = doc.SelectSingleNode("root/devices");
                        xport = doc.CreateElement("port");
                        devicesNode?.AppendChild(xport);
                    }
                    xport?.SetAttribute("name", port.portname);
                    xport?.SetAttribute("baud", port.baud.ToString());
                    // Parity, data bits and stop bits are stored as integer codes, which Open
                    // casts back to Parity and StopBits.
                    xport?.SetAttribute("parity", Convert.ToInt32(port.parity).ToString());
                    xport?.SetAttribute("databits", Convert.ToInt32(port.databits).ToString());
                    xport?.SetAttribute("stopbits", Convert.ToInt32(port.stopbits).ToString());
                    // A second pass over all devices picks those on this port, so each device
                    // lands under the element for its own port name.
                    foreach (Device dev in devices)
                    {
                        if (dev.port.portname != port.portname)
                            continue;
                        // An existing device element with the same address is reused, so two
                        // devices sharing a port and address write into one element and the later
                        // one's attributes win.
                        XmlElement device = xport.SelectSingleNode("device[@address='" + dev.address + "']") as XmlElement;
                        if (device == null)
                        {
                            device = xport?.OwnerDocument?.CreateElement("device");
                            if (device != null)
                                xport.AppendChild(device);
                        }
                        device?.SetAttribute("type", dev.DevicetypeString);
                        device?.SetAttribute("address", dev.address.ToString());
                        device?.SetAttribute("timeout", dev.timeout.ToString());
                        // The settings file name is the project name plus port and address. For
                        // example, project C:\p\plant.xml with COM3 and address 5 gives
                        // plant_COM3_5.xml, stored in the project's folder.
                        string fileName = Path.GetFileNameWithoutExtension(Path.GetFileName(filePath)) + "_" + dev.port.portname + "_" + dev.address + ".xml";
                        device?.SetAttribute("settings", fileName);
                        // Records the project path on the device as a side effect, even if the
                        // save fails afterwards.
                        dev.projectFileName = filePath;
                        // Writes the settings XML next to the project file. A device with no
                        // settings gets no file, though its element still names one.
                        dev.settings?.Save(Path.GetDirectoryName(Path.GetFullPath(filePath)) + "\\" + fileName);
                        // The device element also carries its port values and every tuning value,
                        // so Open can read each device back. XML attributes are case-sensitive, so
                        // "timeout" and "TimeOut" are stored separately.
                        device.SetAttribute("address", dev.address.ToString());
                        device.SetAttribute("name", dev.port.portname);
                        device.SetAttribute("baud", dev.port.baud.ToString());
                        device.SetAttribute("parity", Convert.ToInt32(dev.port.parity).ToString());
                        device.SetAttribute("databits", Convert.ToInt32(dev.port.databits).ToString());
                        device.SetAttribute("devicename", dev.Name);
                        device.SetAttribute("Comment", dev.Comment);
                        device.SetAttribute("IsWork", dev.IsWork.ToString());
                        device.SetAttribute("TimeOut", dev.TimeOut.ToString());
                        device.SetAttribute("Retry", dev.Retry.ToString());
                        device.SetAttribute("RetryDelay", dev.RetryDelay.ToString());
                        device.SetAttribute("Delay", dev.Delay.ToString());
                        device.SetAttribute("CheckTimeOut", dev.CheckTimeOut.ToString());
                        device.SetAttribute("StartDelay", dev.StartDelay.ToString());
                        device.SetAttribute("HoldingCount", dev.HoldingCount.ToString());
                        device.SetAttribute("InputCount", dev.InputCount.ToString());
                        device.SetAttribute("MaxAddressRange", dev.MaxAddressRange.ToString());
                        device.SetAttribute("ReadSingle", dev.ReadSingle.ToString());
                        device.SetAttribute("WriteSingle", dev.WriteSingle.ToString());
                        device.SetAttribute("isMobile", dev.isMobile.ToString());
                        // Protocol is written as its decimal integer value, which Open reads back
                        // with int.Parse.
                        device.SetAttribute("Protocol", ((int)dev.ConnectionProtocol).ToString("D"));
                        device.SetAttribute("ApName", dev.ApName);
                        device.SetAttribute("Password", dev.Password);
                        // DeviceType is stored as its ToDto string, for example fvc3_m01, and read
                        // back with fromDto.
                        device.SetAttribute("DeviceType", dev.DeviceType.ToDto());
                    }
                }
                // The project file itself is written only here, so an exception in any earlier
                // step leaves it untouched.
                doc.Save(filePath);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Appends to the given list without clearing it. It returns false when the file cannot be
        /// loaded or a device attribute fails to convert; for example, a missing address gives an
        /// empty string, and Convert.ToInt32 then throws. Devices added before such a failure stay
        /// in the list.
        /// </summary>
        public bool Open(string filePath, IList<Device> devices)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                // A file without port elements loops zero times, so Open returns true and adds
                // nothing.
                XmlNodeList portNodes = doc.SelectNodes("root/devices/port");
                if(portNodes == null)
                    return false;
                foreach (XmlElement port in portNodes)
                {
                    XmlNodeList list = port.SelectNodes("device");
                    if (list != null)
                    {
                        foreach (XmlElement node in list)
                        {
#pragma warning disable 618
                            // TimeOut comes from its own attribute, or from "timeout" in files
                            // without one. Any type string containing '3' selects version3.
                            Device device = new Device(filePath)
                            {
                                address = Convert.ToInt32(node.GetAttribute("address")),
                                timeout = Convert.ToInt32(node.GetAttribute("timeout")),
                                TimeOut = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("TimeOut"), node.GetAttribute("timeout"))),
                                version3 = node.GetAttribute("type").Contains("3")
                            };

                            // A new Port is built for every device, so devices under one port
                            // element do not share a Port instance.
                            Port p = new Port();
                            p.portname = port.GetAttribute("name");
                            p.baud = Convert.ToInt32(port.GetAttribute("baud"));
                            p.databits = Convert.ToInt32(port.GetAttribute("databits"));
                            // The integer codes are cast straight to the enums; an out-of-range
                            // number is not rejected by the cast.
                            p.stopbits = (StopBits)Convert.ToInt32(port.GetAttribute("stopbits"));
                            p.parity = (Parity)Convert.ToInt32(port.GetAttribute("parity"));
#pragma warning restore 618
                            // Keeps a reference to the source port element on the Port.
                            p.xml = port;
                            device.port = p;
                            device.Name = node.GetAttribute("devicename");
                            device.Name = node.GetAttribute("devicename");
                            device.Comment = node.GetAttribute("Comment");
                            // Missing or empty attributes fall back to fixed defaults. For
                            // example, an element without RetryDelay gets 200, and one without
                            // MaxAddressRange gets 12.
                            device.IsWork = Convert.ToBoolean(ReplaceIfNull(node.GetAttribute("IsWork"), "True"));
                            // A device starts online exactly when it is marked as working.
                            device.IsOnline = device.IsWork;
                            device.Retry = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("Retry"), "1"));
                            device.RetryDelay = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("RetryDelay"), "200"));
                            device.Delay = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("Delay"), "1"));
                            device.CheckTimeOut = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("CheckTimeOut"), "300"));
                            device.StartDelay = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("StartDelay"), "300"));
                            device.HoldingCount = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("HoldingCount"), "4"));
                            device.InputCount = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("InputCount"), "4"));
                            device.MaxAddressRange = Convert.ToInt32(ReplaceIfNull(node.GetAttribute("MaxAddressRange"), "12"));
                            device.ReadSingle = Convert.ToBoolean(ReplaceIfNull(node.GetAttribute("ReadSingle"), "False"));
                            device.WriteSingle = Convert.ToBoolean(ReplaceIfNull(node.GetAttribute("WriteSingle"), "False"));
                            device.isMobile = Convert.ToBoolean(ReplaceIfNull(node.GetAttribute("isMobile"), "False"));
                            // When the attribute is absent, Protocol defaults to 0. A non-numeric
                            // value makes int.Parse throw, and the whole Open then returns false.
                            device.ConnectionProtocol = (DataFeeder.Protocol)int.Parse(ReplaceIfNull(node.GetAttribute("Protocol"), "0"));
                            device.ApName = node.GetAttribute("ApName");
                            device.Password = node.GetAttribute("Password");
#pragma warning disable 618
                            // A missing or empty DeviceType attribute (older projects) gives fvc3
                            // when version3, else fvc1, as MainWindow.Template does.
                            var type = node.GetAttribute("DeviceType");
                            if (!string.IsNullOrEmpty(type))
                                device.DeviceType = type.fromDto();
                            else
                                device.DeviceType = device.version3 ? DeviceType.fvc3 : DeviceType.fvc1;
#pragma warning restore 618
                            UiThread uiThread;


                            // A settings file that cannot be loaded is reported through
                            // MessageWindow.Show with the exception text, and only this device is
                            // skipped; the rest of the project keeps loading.
                            try
                            {
                                device.LoadSettings(node.GetAttribute("settings"));
                            }
                            catch (Exception e)
                            {
                                MessageWindow.Show("Ошибка чтения архива", e.Message);
                                continue;
                            }

                            // A UiThread is created per device, and only after its settings have
                            // loaded.
                            uiThread = new UiThread(dispatcher);

                            // Mobile devices get a new FVC built from the two embedded MC
                            // templates, with both setups parsed from the first. Here the loaded
                            // settings are not copied into a template as in the stationary branch.
                            if (device.isMobile)
                            {
                                string mc300Template = Resources.MCtemplate;
                                string mc304Template = Resources.MCtemplate3;
                                device.McFvc = new FVC(System.Xml.Linq.XDocument.Parse(mc300Template),
                                    System.Xml.Linq.XDocument.Parse(mc304Template), null)
                                {
                                    Setup1 = System.Xml.Linq.XDocument.Parse(mc300Template),
                                    Setup2 = System.Xml.Linq.XDocument.Parse(mc300Template)
                                };
                                device.InitViews(ViewManager.GetMobileViews(device, uiThread));
                            }
                            else
                            {
                                // The template is chosen by DeviceType, and by version3 for the
                                // others. Values read from the loaded settings are copied onto the
                                // fresh template, which then replaces them.
                                XmlDocument stationary = new XmlDocument();
                                stationary.LoadXml(MainWindow.Template(device));
                                XmlConfigHelper.CopyReadValues(device.settings, stationary);
                                device.settings = stationary;
                                // After the copy, pending write values become read values, and
                                // empty read values take their template defaults.
                                SetDefaultValues(device, device.settings);
                                device.InitViews(ViewManager.GetViews(device, uiThread));
                            }
                            // Only devices whose settings loaded reach the list.
                            devices.Add(device);
                        }
                    }
                }
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Treats null and empty alike, which matters because XmlElement.GetAttribute returns an
        /// empty string for an absent attribute.
        /// </summary>
        private string ReplaceIfNull(string str, string def)
        {
            if (string.IsNullOrEmpty(str))
                return def;
            return str;
        }
        /// <summary>
        /// Walks the top-level item groups that have no id and updates each child item in place.
        /// For example, write 5, read 3, default 1 becomes read 5 with write empty. An item with
        /// write empty, read empty and default 1 becomes read 1.
        /// </summary>
        private void SetDefaultValues(Device dev, XmlDocument doc)
        {
            XmlNodeList list = doc.SelectNodes("root/item");
            foreach (XmlElement group in list)
            {
                // Groups carrying an id attribute are skipped; only items of groups without an id
                // are touched.
                if (group.GetAttribute("id").Length != 0) continue;
                XmlElement[] items = MainWindow.NodeToArray(group.SelectNodes("item"));
                if (items.Length == 0) continue;
                foreach (XmlElement item in items)
                {
                    // Items whose modify attribute equals this literal keep all their values
                    // unchanged.
                    if (DataFeeder.GetItemAttribute(item, "modify") == "НЕТ") continue;
                    string default_value = DataFeeder.GetItemAttribute(item, "default");
                    string write_value = DataFeeder.GetItemAttribute(item, "write");
                    if (!string.IsNullOrEmpty(write_value))
                    {
                     DataFeeder.SetItemAttribute(item, "read", write_value);
                     DataFeeder.SetItemAttribute(item, "write", "");
                    }
                    // Checked after the write promotion, so a promoted write value is never
                    // replaced by the default.
                    if (!string.IsNullOrEmpty(default_value) && string.IsNullOrEmpty(DataFeeder.GetItemAttribute(item, "read")))
                        DataFeeder.SetItemAttribute(item, "read", default_value);
                }
            }
        }
        /// <summary>
        /// Copies the description attribute onto each item in groups without an id, taking it from
        /// the template item with the same number and array index. A lookup error for one item is
        /// printed to the console, and that item is skipped.
        /// </summary>
        private void SetDescriptionValues(XmlDocument doc, XmlDocument template)
        {
            XmlNodeList list = doc.SelectNodes("root/item");
            foreach (XmlElement group in list)
            {
                if (group.GetAttribute("id").Length != 0) continue;
                XmlElement[] items = MainWindow.NodeToArray(group.SelectNodes("item"));
                if (items.Length == 0) continue;
                foreach (XmlElement item in items)
                {
                    try
                    {
                        XmlElement templateItem = XmlConfigHelper.GetParam(template, XmlConfigHelper.GetNumber(item), XmlConfigHelper.GetArrayIndex(item));
                        if (templateItem != null)
                            DataFeeder.SetItemAttribute(item, "description", DataFeeder.GetItemAttribute(templateItem, "description"));
                    }
                    catch(Exception e) { Console.WriteLine(e); }
                }
            }
        }
    }
}
