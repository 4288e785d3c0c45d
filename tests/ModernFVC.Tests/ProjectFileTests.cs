/*
 * Saves and opens device projects in two formats. PortableProjectLoader writes all devices with
 * their settings into one text file. OldProjectLoader writes an XML project that groups devices by
 * port, plus one settings file per device beside it. NewDevice builds a device with a fixed port,
 * timeout and name and the given settings, so the checks can compare against known values.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Xml;
using Configurator;
using modernFVC.Project;
using Xunit;

namespace ModernFVC.Tests
{
    public class ProjectFileTests
    {
        static Device NewDevice(DeviceType type, int address, string settings)
        {
            var doc = new XmlDocument();
            doc.LoadXml(settings);
            // Every device gets the same port values and the name "Насос " followed by its
            // address, which later checks read back.
            return new Device(null)
            {
                DeviceType = type,
                address = address,
                TimeOut = 700,
                port = new Port { portname = "COM3", baud = 19200, parity = Parity.Even, databits = 8, stopbits = StopBits.One },
                IsWork = true,
                Name = "Насос " + address,
                settings = doc
            };
        }

        [Fact]
        public void PortableProjectTextHoldsEachDeviceWithItsSettings()
        {
            // Opening builds the pages (WPF), which cannot load here, so the text is read back
            // through the loader's own conversion.
            var path = Path.GetTempFileName();
            var devices = new List<Device>
            {
                NewDevice(DeviceType.fvc1, 1, "<root><item name='g'><item number='3-41' read='5' /></item></root>"),
                NewDevice(DeviceType.VFD1_m01, 2, "<root />")
            };

            Assert.True(new PortableProjectLoader(null).Save(path, devices));
            // FromBson decodes the saved text back into the container of device records.
            var saved = PortableProjectLoader.FromBson<ContainerDTO<DeviceDTO[]>>(File.ReadAllText(path)).Content;

            // The type is stored by its enum name, and fromDto turns that name back into the
            // DeviceType. The settings are kept as XML text.
            Assert.Equal(new[] { "fvc1", "VFD1_m01" }, new[] { saved[0].type, saved[1].type });
            Assert.Equal(DeviceType.VFD1_m01, saved[1].fromDto());
            Assert.Equal(700, saved[0].TimeOut);
            Assert.Equal("Насос 2", saved[1].Name);
            Assert.Equal("COM3", saved[1].port.portname);
            var settings = new XmlDocument();
            settings.LoadXml(saved[0].settings);
            Assert.Equal("5", ((XmlElement)settings.SelectSingleNode("//item[@number='3-41']")).GetAttribute("read"));
        }

        [Fact]
        public void PortableProjectThatIsNoProjectIsRefused()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "not a project");
            var opened = new List<Device> { new Device(null) };

            // Text that is not a project makes Open return false and leaves the list as it was,
            // with its one device.
            Assert.False(new PortableProjectLoader(null).Open(path, opened));
            Assert.Single(opened);
        }

        [Fact]
        public void XmlProjectListsDevicesOfOnePortUnderOnePortElement()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "plant.xml");
            var devices = new List<Device>
            {
                NewDevice(DeviceType.fvc0_m01, 1, "<root />"),
                NewDevice(DeviceType.VFD1_m01, 5, "<root />")
            };
            // Both devices share one Port object, so the project writes a single port element
            // holding both.
            devices[1].port = devices[0].port;

            Assert.True(new OldProjectLoader(null).Save(path, devices));

            var doc = new XmlDocument();
            doc.Load(path);
            var ports = doc.SelectNodes("root/devices/port");
            Assert.Equal(1, ports.Count);
            var second = (XmlElement)ports[0].SelectSingleNode("device[@address='5']");
            Assert.Equal("VFD1_m01", second.GetAttribute("DeviceType"));
            Assert.Equal("700", second.GetAttribute("TimeOut"));
            // The settings file is named after the project, the port name and the address. The
            // type attribute holds a display name, while DeviceType holds the enum name. Saving
            // also records the project path on each device.
            Assert.Equal("plant_COM3_5.xml", second.GetAttribute("settings"));
            Assert.Equal(path, devices[1].projectFileName);
            Assert.Equal(DeviceType.VFD1_m01, second.GetAttribute("DeviceType").fromDto());
            Assert.Equal(new[] { "ПЧВ0[М01]", "VFD1" }, new[] { ((XmlElement)ports[0].SelectSingleNode("device[@address='1']")).GetAttribute("type"), second.GetAttribute("type") });
        }

        [Fact]
        public void XmlProjectNamedWithoutFolderKeepsSettingsBesideIt()
        {
            // FVC.exe project.xml, started in the project's folder.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var current = Directory.GetCurrentDirectory();
            // The current directory is process-wide, so it is restored in finally for the tests
            // that follow.
            Directory.SetCurrentDirectory(folder);
            try
            {
                Assert.True(new OldProjectLoader(null).Save("plant.xml", new List<Device> { NewDevice(DeviceType.fvc1, 1, "<root><item read='5' /></root>") }));
                var device = new Device("plant.xml");
                // The Device gets the relative project name, and LoadSettings finds the settings
                // file written beside it in the current folder, with its read value intact.
                device.LoadSettings("plant_COM3_1.xml");

                Assert.True(File.Exists(Path.Combine(folder, "plant_COM3_1.xml")));
                Assert.Equal("5", ((XmlElement)device.settings.SelectSingleNode("root/item")).GetAttribute("read"));
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }
    }
}
