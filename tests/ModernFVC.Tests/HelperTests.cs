/*
 * Checks three modernFVC helpers. XmlConfigHelper copies read values between two settings
 * documents. DeviceHelper.CheckIfRunning decides from drive registers whether a device is running.
 * CrashLog writes a report file and the message that points the user to it. The running check goes
 * through a real ModbusRTUCommunication to a StandInDrive whose registers the test sets first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using Configurator;
using Configurator.Communications;
using System.Xml;
using modernFVC.Common;
using modernFVC.Views.m01;
using TestSupport;
using Xunit;

namespace ModernFVC.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ReadValuesGoToTheParameterOfTheSameNumberAndIndex()
        {
            var from = new XmlDocument();
            from.LoadXml("<root><item><item number='1-20' read='5' read1='6' /><item number='5-13' regidx='1' read='8' /><item number='9-99' read='1' /></item></root>");
            var to = new XmlDocument();
            to.LoadXml("<root><item><item number='1-20' default='0' /><item number='5-13' regidx='0' /><item number='5-13' regidx='1' /></item></root>");

            // Values move only to items with the same number and register index, and an item
            // without regidx counts as index 0. Both read and read1 are copied.
            XmlConfigHelper.CopyReadValues(from, to);

            Assert.Equal("5", XmlConfigHelper.GetParam(to, "1-20", 0).GetAttribute("read"));
            Assert.Equal("6", XmlConfigHelper.GetParam(to, "1-20", 0).GetAttribute("read1"));
            // The source has 5-13 only at regidx 1, so the regidx 0 target gets nothing.
            Assert.False(XmlConfigHelper.GetParam(to, "5-13", 0).HasAttribute("read"));
            Assert.Equal("8", XmlConfigHelper.GetParam(to, "5-13", 1).GetAttribute("read"));
            // Numbers absent from the target are not added.
            Assert.Null(XmlConfigHelper.GetParam(to, "9-99", 0));
        }

        [Fact]
        public void EachDriveTypeIsRunningByItsOwnStatus()
        {
            using (var drive = new StandInDrive())
            {
                // Each call writes the state at 0x3000 and the status word at 50199, then asks
                // CheckIfRunning through a fresh link, so every case sees only its own values.
                bool Running(DeviceType type, ushort state, ushort fvcWord)
                {
                    drive.Set(0x3000, state);
                    drive.Set(50199, fvcWord);
                    using (var link = new ModbusRTUCommunication(type, drive.PortName, 9600, Parity.None, 8, StopBits.One, 1, 500))
                    {
                        // DataFeeder.Init shows WPF message boxes, so it cannot run under Mono: the
                        // link it would open is given to the feeder directly.
                        var feeder = new DataFeeder();
                        // The private field is looked up by its name as text. Renaming _comm in
                        // DataFeeder makes GetField return null and this line fail.
                        typeof(DataFeeder).GetField("_comm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(feeder, link);
                        return DeviceHelper.CheckIfRunning(new Device(null) { DeviceType = type }, feeder);
                    }
                }

                // The fvc m01 types go by register 0x3000, where 1 reads as running and 2 does
                // not. VFD1_m01 reads state 2 in the same register as running. fvc1 and fvc3 go by
                // bit 0x0800 of the status word. Each case sets the other register to a value that
                // would give the opposite answer.
                Assert.True(Running(DeviceType.fvc3_m01, 0x0001, 0));
                Assert.False(Running(DeviceType.fvc_m01, 0x0002, 0x0800));
                Assert.True(Running(DeviceType.VFD1_m01, 2, 0));
                Assert.False(Running(DeviceType.VFD1_m01, 3, 0x0800));
                Assert.True(Running(DeviceType.fvc1, 0, 0x0800));
                Assert.False(Running(DeviceType.fvc3, 0x0001, 0));
            }
        }

        [Fact]
        public void CrashReportIsWrittenToAFileTheUserIsToldOf()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var extra = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Приборов", "2") };

            // The folder does not exist yet, so Write must create it. It returns the path of the
            // file it wrote.
            var file = CrashLog.Write(folder, CrashLog.Format("окно программы", new InvalidOperationException("сбой"), DateTime.Now, extra));

            var text = File.ReadAllText(file);
            Assert.Contains("окно программы", text);
            // Extra pairs appear in the report as "key: value".
            Assert.Contains("Приборов: 2", text);
            Assert.Contains("сбой", text);
            Assert.Contains(file, CrashLog.UserMessage(file));
        }
    }
}
