/*
 * Holds flat device settings and maps device type strings to DeviceType values and back.
 * ContainerDTO simply wraps any content in one property. The two mappings are inverse only for the
 * five listed types. An unknown string becomes ErrorUndefined, and that maps back to "undefined",
 * so the original string is not restored.
 */
using Configurator;
using FvcLcpLib;

namespace modernFVC.Project
{
    public class ContainerDTO<T>
    {
        public T Content { get; set; }
        public ContainerDTO(T content)
        {
            Content = content;
        }
    }

    public class DeviceDTO
    {
        public int address { get; set; }
        /// <summary>
        /// This is separate from TimeOut below, which differs only in case. TimeOut defaults to
        /// 200, while this one starts at 0.
        /// </summary>
        public int timeout { get; set; }
        public bool version3 { get; set; }
        public string type { get; set; }
        public string configVersion { get; set; }
        /// <summary>
        /// Unlike the other members, this is a public field rather than a property.
        /// </summary>
        public string settings;

        public bool isMobile { get; set; }
        public string ApName { get; set; }
        public string Password { get; set; }

        public Port port { get; set; }
        public IFVC McFvc { get; set; }


        public int Protocol { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }

        public bool IsWork { get; set; }
        public int TimeOut { get; set; } = 200;
        public int Retry { get; set; } = 1;
        public int RetryDelay { get; set; } = 200;

        public int Delay { get; set; } = 1;

        public int StartDelay { get; set; }

        public int CheckTimeOut { get; set; } = 500;

        public int HoldingCount { get; set; }

        public int InputCount { get; set; }

        public int MaxAddressRange { get; set; }

        public bool ReadSingle { get; set; }

        public bool WriteSingle { get; set; }
    }

    public static class ProjectDtoExtension
    {
        /// <summary>
        /// Throws NullReferenceException when dto is null, since type is read directly.
        /// </summary>
        public static DeviceType FromDto(this DeviceDTO dto)
        {
            return dto.type.FromDto();
        }
        /// <summary>
        /// Matching is exact and case-sensitive. "vfd1_m01", "undefined" or a null string falls to
        /// default and yields ErrorUndefined.
        /// </summary>
        public static DeviceType FromDto(this string type)
        {
            switch (type)
            {
                case "fvc1":
                    return DeviceType.FVC1;
                case "fvc3":
                    return DeviceType.FVC3;
                case "fvc_m01":
                    return DeviceType.FVC_M01;
                case "fvc3_m01":
                    return DeviceType.FVC3_M01;
                case "VFD1_m01":
                    return DeviceType.VFD1_M01;
                default:
                    return DeviceType.ErrorUndefined;
            }
        }
        /// <summary>
        /// ErrorUndefined and any unlisted enum value give "undefined".
        /// </summary>
        public static string ToDto(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.FVC1:
                    return "fvc1";
                case DeviceType.FVC3:
                    return "fvc3";
                case DeviceType.FVC_M01:
                    return "fvc_m01";
                case DeviceType.FVC3_M01:
                    return "fvc3_m01";
                case DeviceType.VFD1_M01:
                    return "VFD1_m01";
                default:
                    return "undefined";
            }
        }
    }
}
