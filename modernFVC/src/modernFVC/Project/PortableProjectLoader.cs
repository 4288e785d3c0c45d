/*
 * Stores a whole project in one file as Base64 text of a BSON document wrapping an array of device
 * records, each carrying its settings XML inline. Save maps each Device to a DeviceDTO, wraps the
 * array in ContainerDTO and writes the encoded text. Open decodes it, clears the target list and
 * rebuilds each Device. It then swaps the settings for a fresh template chosen by DeviceType,
 * carrying the read values, and builds views through a UiThread made from the stored dispatcher.
 * ProjectDtoExtension converts DeviceType to and from the strings kept in the records.
 */
using Configurator;
using FvcLcpLib;
using FvcLcpLib.Service;
using modernFVC.Common;
using modernFVC.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using System.Xml;

namespace modernFVC.Project
{
    public class PortableProjectLoader : IProjectLoader
    {
        #region Properties

        /// <summary>
        /// Handed to each UiThread that Open creates.
        /// </summary>
        private Dispatcher _dispatcher;
        #endregion

        public PortableProjectLoader(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Returns true once the file is written and false on any exception, in which case no file
        /// is written. For example, a device whose settings are null throws on OuterXml. Every
        /// device is written, in list order, with its Port object embedded whole.
        /// </summary>
        public bool Save(string filePath, IReadOnlyList<Device> devices)
        {
            Console.WriteLine(filePath);
            try
            {
                var deviceDtos = new List<DeviceDTO>();
                foreach (var device in devices)
                {
                    // McFvc and configVersion are left unset; for mobile devices, Open rebuilds
                    // the FVC from the templates.
                    deviceDtos.Add(new DeviceDTO
                    {
                        address = device.address,
                        timeout = device.timeout,
                        TimeOut = device.TimeOut,
                        version3 = device.version3,
                        isMobile = device.isMobile,
                        settings = device.settings.OuterXml,
                        ApName = device.ApName,
                        Password = device.Password,
                        port = device.port,
                        Name = device.Name,
                        Comment = device.Comment,
                        IsWork = device.IsWork,
                        Retry = device.Retry,
                        CheckTimeOut = device.CheckTimeOut,
                        StartDelay = device.StartDelay,
                        HoldingCount = device.HoldingCount,
                        InputCount = device.InputCount,
                        MaxAddressRange = device.MaxAddressRange,
                        ReadSingle = device.ReadSingle,
                        WriteSingle = device.WriteSingle,
                        RetryDelay = device.RetryDelay,
                        Delay = device.Delay,
                        Protocol = (int)device.ConnectionProtocol,
                        type = device.DeviceType.ToDto()
                    });
                }
                // The content is serialized to BSON and then encoded as Base64, so the file holds
                // plain ASCII text.
                File.WriteAllText(filePath, ToBson(new ContainerDTO<DeviceDTO[]>(deviceDtos.ToArray())));
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when the text is not valid Base64 or BSON, when it holds no device array,
        /// or when a device fails to rebuild. The list is cleared only after the array is read, so
        /// an undecodable file leaves the list unchanged. A failure mid-loop leaves the devices
        /// added so far.
        /// </summary>
        public bool Open(string filePath, IList<Device> devices)
        {
            try
            {
                var devs = FromBson<ContainerDTO<DeviceDTO[]>>(File.ReadAllText(filePath)).Content;
                if (devs == null)
                    return false;
                devices.Clear();

                foreach (var dev in devs)
                {
                    var doc = new XmlDocument();
                    // Settings XML is parsed before the Device is built, so invalid XML throws and
                    // the whole Open returns false.
                    doc.LoadXml(dev.settings);
#pragma warning disable 618
                    // The Device gets a null project path, and IsOnline starts equal to IsWork.
                    var device = new Device(null)
                    {
                        address = dev.address,
                        timeout = dev.timeout,
                        version3 = dev.version3,
                        isMobile = dev.isMobile,
                        settings = doc,
                        ApName = dev.ApName,
                        Password = dev.Password,
                        port = dev.port,
                        Name = dev.Name,
                        Comment = dev.Comment,
                        IsWork = dev.IsWork,
                        IsOnline = dev.IsWork,
                        TimeOut = dev.TimeOut,
                        Retry = dev.Retry,
                        CheckTimeOut = dev.CheckTimeOut,
                        StartDelay = dev.StartDelay,
                        HoldingCount = dev.HoldingCount,
                        InputCount = dev.InputCount,
                        MaxAddressRange = dev.MaxAddressRange,
                        ReadSingle = dev.ReadSingle,
                        WriteSingle = dev.WriteSingle,
                        RetryDelay = dev.RetryDelay,
                        Delay = dev.Delay,
                        ConnectionProtocol = (DataFeeder.Protocol)dev.Protocol,
                        DeviceType = dev.fromDto(),
                    };
#pragma warning restore 618
                    var ui = new UiThread(_dispatcher);

                    // Mobile devices get a new FVC from the two embedded MC templates, with both
                    // setups parsed from the first.
                    if (device.isMobile)
                    {
                        string mc300Template = Properties.Resources.MCtemplate;
                        string mc304Template = Properties.Resources.MCtemplate3;
                        device.McFvc = new FVC(System.Xml.Linq.XDocument.Parse(mc300Template),
                            System.Xml.Linq.XDocument.Parse(mc304Template), null)
                        {
                            Setup1 = System.Xml.Linq.XDocument.Parse(mc300Template),
                            Setup2 = System.Xml.Linq.XDocument.Parse(mc300Template)
                        };
                        device.InitViews(ViewManager.GetMobileViews(device, ui));
                    }
                    else
                    {
                        var stationary = new XmlDocument();
                        // The template is chosen by DeviceType alone. Undefined, or any value
                        // without a case, leaves the stationary document with no content before
                        // CopyReadValues runs.
                        switch (device.DeviceType)
                        {
                            case DeviceType.fvc1:
                                stationary.LoadXml(Properties.Resources.template);
                                break;
                            case DeviceType.fvc3:
                                stationary.LoadXml(Properties.Resources.template3);
                                break;
                            case DeviceType.fvc0_m01:
                                stationary.LoadXml(Properties.Resources.template0_m01);
                                break;
                            case DeviceType.VFD1_m01:
                                stationary.LoadXml(Properties.Resources.templateVfd1_m01);
                                break;
                            case DeviceType.fvc_m01:
                                stationary.LoadXml(Properties.Resources.template_m01);
                                break;
                            case DeviceType.fvc3_m01:
                                stationary.LoadXml(Properties.Resources.template3_m01);
                                break;
                        }

                        // Read values from the stored settings are carried onto the template,
                        // which then becomes the device's settings.
                        XmlConfigHelper.CopyReadValues(device.settings, stationary);
                        device.settings = stationary;
                        device.InitViews(ViewManager.GetViews(device, ui));
                    }
                    devices.Add(device);
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Serializes the value with Json.NET's BSON writer into memory and returns the bytes as
        /// Base64. Wrapping arrays in ContainerDTO gives an object root, which FromBson can read
        /// without setting the reader to expect a root array.
        /// </summary>
        public static string ToBson<T>(T value)
        {
            using (MemoryStream ms = new MemoryStream())
            using (var writer = new BsonDataWriter(ms))
            {
                var ser = new JsonSerializer();
                ser.Serialize(writer, value);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Reverses ToBson by decoding Base64 and then reading BSON. Null values in the data are
        /// ignored, so the target keeps its initializer defaults; for example, a DeviceDTO with
        /// TimeOut null stays at 200. Invalid Base64 throws FormatException.
        /// </summary>
        public static T FromBson<T>(string base64data)
        {
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64data)))
            using (var reader = new BsonDataReader(ms))
            {
                var ser = new JsonSerializer() { NullValueHandling = NullValueHandling.Ignore };
                return ser.Deserialize<T>(reader);
            }
        }
    }

    /// <summary>
    /// Its only constructor takes the content, which Json.NET matches by name to the Content
    /// property when deserializing.
    /// </summary>
    public class ContainerDTO<T>
    {
        public T Content { get; set; }

        public ContainerDTO(T content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Flat record of one device, holding the fields PortableProjectLoader copies to and from
    /// Device.
    /// </summary>
    public class DeviceDTO
    {
        public int address { get; set; }
        public int timeout { get; set; }
        public bool version3 { get; set; }
        public string type { get; set; }
        public string configVersion { get; set; }
        public bool isMobile { get; set; }
        public string ApName { get; set; }
        public string Password { get; set; }
        public Port port { get; set; }
        /// <summary>
        /// A public field rather than a property; Json.NET still serializes it because it is
        /// public.
        /// </summary>
        public string settings;
#pragma warning disable 618
        /// <summary>
        /// Save never sets McFvc, so it is written as null.
        /// </summary>
        public IFVC McFvc { get; set; }

        public int Protocol { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public bool IsWork { get; set; }
        /// <summary>
        /// These initializer values remain when the data lacks the property or holds null: TimeOut
        /// 200, Retry 1, RetryDelay 200, Delay 1 and CheckTimeOut 500.
        /// </summary>
        public int TimeOut { get; set; } = 200;
        public int Retry { get; set; } = 1;
        public int RetryDelay { get; set; } = 200;
        public int Delay { get; set; } = 1;
        public int CheckTimeOut { get; set; } = 500;
        public int StartDelay { get; set; }
        public int HoldingCount { get; set; }
        public int InputCount { get; set; }
        public int MaxAddressRange { get; set; }
        public bool ReadSingle { get; set; }
        public bool WriteSingle { get; set; }
#pragma warning restore 618
    }

    /// <summary>
    /// Maps DeviceType to the strings stored in both project formats and back. Matching is
    /// case-sensitive, and any unknown string, such as "FVC1", maps to Undefined. Undefined maps to
    /// "undefined", which reads back as Undefined.
    /// </summary>
    public static class ProjectDtoExtension
    {
        /// <summary>
        /// Reads the record's type string; a null type falls to the default case and gives
        /// Undefined.
        /// </summary>
        public static DeviceType fromDto(this DeviceDTO dto)
        {
            switch (dto.type)
            {
                case "fvc1":
                    return DeviceType.fvc1;
                case "fvc3":
                    return DeviceType.fvc3;
                case "fvc_m01":
                    return DeviceType.fvc_m01;
                case "fvc3_m01":
                    return DeviceType.fvc3_m01;
                case "fvc0_m01":
                    return DeviceType.fvc0_m01;
                case "VFD1_m01":
                    return DeviceType.VFD1_m01;
                default:
                    return DeviceType.Undefined;
            }
        }

        /// <summary>
        /// Same mapping applied to a bare string, as used for the DeviceType attribute in the XML
        /// format.
        /// </summary>
        public static DeviceType fromDto(this string type)
        {
            switch (type)
            {
                case "fvc1":
                    return DeviceType.fvc1;
                case "fvc3":
                    return DeviceType.fvc3;
                case "fvc_m01":
                    return DeviceType.fvc_m01;
                case "fvc3_m01":
                    return DeviceType.fvc3_m01;
                case "fvc0_m01":
                    return DeviceType.fvc0_m01;
                case "VFD1_m01":
                    return DeviceType.VFD1_m01;
                default:
                    return DeviceType.Undefined;
            }
        }

        /// <summary>
        /// Every type not listed, including Undefined, maps to "undefined".
        /// </summary>
        public static string ToDto(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.fvc1:
                    return "fvc1";
                case DeviceType.fvc3:
                    return "fvc3";
                case DeviceType.fvc_m01:
                    return "fvc_m01";
                case DeviceType.fvc3_m01:
                    return "fvc3_m01";
                case DeviceType.fvc0_m01:
                    return "fvc0_m01";
                case DeviceType.VFD1_m01:
                    return "VFD1_m01";
                default:
                    return "undefined";
            }
        }
    }
}
