/*
 * Drives both serial links, Modbus RTU and FC, against a StandInDrive opened on its own port,
 * through the shared IFVCSerialCommunication interface. WritesAndReadsBack writes one value of
 * each width at given parameter numbers and indices. It then reads them back through the link and,
 * for one value, directly from the drive's registers. The last test shows how each link reports a
 * device that never answers.
 */
using System;
using System.IO.Ports;
using Configurator;
using Configurator.Communications;
using OsmModbusController.Exceptions;
using TestSupport;
using Xunit;

namespace Libraries.Tests.ConfiguratorTests
{
    public class TransportTests
    {
        [Fact]
        public void ModbusWritesAndReadsBackEachType()
        {
            using (var drive = new StandInDrive())
            using (var link = new ModbusRTUCommunication(DeviceType.fvc1, drive.PortName, 9600, Parity.None, 8, StopBits.One, 1, 500))
                WritesAndReadsBack(drive, link);
        }

        [Fact]
        public void FcWritesAndReadsBackEachType()
        {
            // This drive is built with address 2 to match the link. The Modbus test uses the
            // default drive, which answers address 1.
            using (var drive = new StandInDrive(2))
            using (var link = new FCCommunication(drive.PortName, 9600, Parity.None, 8, StopBits.One, 2))
                WritesAndReadsBack(drive, link);
        }

        private static void WritesAndReadsBack(StandInDrive drive, IFVCSerialCommunication link)
        {
            link.WriteByte((ushort)1009, 0, 200);
            link.WriteUInt16(1019, 2, 65000);
            link.WriteInt16(1029, 0, -1234);
            link.WriteUInt32(1039, 0, 0x41424344);
            link.WriteInt32(1049, 1, -70000);
            // 50199 is the register ReadStatusWord returns; it is set directly on the drive rather
            // than through the link.
            drive.Set(50199, 0x0607);

            Assert.Equal(200, link.ReadByte(1009, 0));
            Assert.Equal(65000, drive.Get(1019, 2));
            Assert.Equal(65000, link.ReadUInt16(1019, 2));
            // Index 0 of 1019 stays zero, so the index selects separate storage rather than being
            // ignored.
            Assert.Equal(0, link.ReadUInt16(1019, 0));
            Assert.Equal(-1234, link.ReadInt16(1029, 0));
            Assert.Equal(0x41424344u, link.ReadUInt32(1039, 0));
            // The string read covers the same four bytes as the UInt32 above, highest byte first.
            Assert.Equal("ABCD", link.ReadString(1039, 0, 4));
            Assert.Equal(-70000, link.ReadInt32(1049, 1));
            Assert.Equal(0x0607, link.ReadStatusWord());
        }

        [Fact]
        public void NoAnswerFromAnotherAddressEndsInTimeout()
        {
            using (var drive = new StandInDrive())
            {
                // The link asks for address 5, which this drive does not answer. Modbus reports
                // DeviceIsNotRespondingException, while FC surfaces a TimeoutException wrapped in
                // an AggregateException.
                using (var modbus = new ModbusRTUCommunication(DeviceType.fvc_m01, drive.PortName, 9600, Parity.None, 8, StopBits.One, 5, 200))
                    Assert.Throws<DeviceIsNotRespondingException>(() => modbus.ReadUInt16(1009, 0));
                using (var fc = new FCCommunication(drive.PortName, 9600, Parity.None, 8, StopBits.One, 5))
                    Assert.IsType<TimeoutException>(Assert.Throws<AggregateException>(() => fc.ReadUInt16(1009, 0)).InnerException);
            }
        }
    }
}
