/*
 * Checks the rules the forms rest on. DataFeeder reads and writes settings items through the
 * drive; the tests cover ref following, mul scaling, register indices and failure messages. They
 * also check value conversion between codes and labels, change detection, and the device dialog's
 * checks. Each feeder from Cfg.OpenFeeder is released with Uninit after use.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Configurator;
using Xunit;

namespace WinForms.Tests
{
    /// <summary>The rules the forms' jobs rest on.</summary>
    public class RuleTests : ProgramTest
    {
        public RuleTests(DriveFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Parses a fragment under a throwaway root and returns its first element, so a test can
        /// work on an item outside the settings document.
        /// </summary>
        private static XmlElement Element(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<root>" + xml + "</root>");
            return (XmlElement)doc.DocumentElement.FirstChild;
        }

        [Fact]
        public void ReadFollowsRefAndScalesByMul()
        {
            Drive.Set32(3409, 1234);
            // A quick menu item holds only a ref. Reading it fills the read attribute of the item
            // it refers to, 3-41, which scales 1234 to "12.34".
            var quickMenuItem = (XmlElement)Cfg.settings.SelectSingleNode("//item[@id='qm1']/item/item[@ref='3-41']");
            var feeder = Cfg.OpenFeeder();
            Assert.True(feeder.ReadXmlData(new[] { quickMenuItem }));
            feeder.Uninit();
            Assert.Equal("12.34", Cfg.settings.SelectSingleNode("//item[@number='3-41']/@read").Value);
        }

        [Fact]
        public void WriteSetsIndexRegisterThenClearsWrite()
        {
            // The write value is divided by mul: 23.4 / 0.1 = 234, sent to index 2 of register
            // 1549. The write attribute is then emptied.
            var item = Element("<item type='uint16' dec='1549' mul='0.1' reg='8' regidx='2' write='23.4'/>");
            var feeder = Cfg.OpenFeeder();
            Assert.True(feeder.WriteXmlData(new[] { item }));
            feeder.Uninit();
            Assert.Equal(234, Drive.Get(1549, 2));
            Assert.Equal("", item.GetAttribute("write"));
        }

        [Fact]
        public void SilentDriveStopsTheListWithAMessage()
        {
            // No device answers at address 9. Reading fails, shows one message and leaves read
            // unset.
            Cfg.address = 9;
            var item = Element("<item type='uint16' dec='3409' mul='1'/>");
            var feeder = Cfg.OpenFeeder();
            var ok = true;
            Ui.Run(() => ok = feeder.ReadXmlData(new[] { item }));
            feeder.Uninit();
            Assert.False(ok);
            Assert.Single(Ui.Messages);
            Assert.Equal("", item.GetAttribute("read"));
        }

        [Fact]
        public void MissingPortGivesNoFeeder()
        {
            // With a port that does not exist, OpenFeeder shows one message and returns null
            // instead of a feeder.
            Cfg.port.portname = "/nonexistent/port";
            DataFeeder feeder = null;
            Ui.Run(() => feeder = Cfg.OpenFeeder());
            Assert.Null(feeder);
            Assert.Single(Ui.Messages);
        }

        [Fact]
        public void WriteRefusedWhileDriveRuns()
        {
            // Bit 11 in the status register makes a write be refused with one message, and the
            // register keeps its old value.
            Drive.Set(50199, 1 << 11);
            var f = Open<frmParams>(formType.Params);
            Ui.Get<TreeView>(f, "tvData").SelectedNode = Ui.Get<TreeView>(f, "tvData").Nodes[0].Nodes[1];
            Cfg.settings.SelectSingleNode("//item[@number='3-41']").Attributes.Append(Cfg.settings.CreateAttribute("write")).Value = "9";
            Ui.Click(f, "writeToolStripButton");
            // The status is cleared before the asserts, so a failing assert does not leave the
            // drive refusing writes.
            Drive.Set(50199, 0);
            Assert.Equal(new[] { "Устройство работает. Запись невозможна." }, Ui.Messages);
            Assert.NotEqual(900u, Drive.Get32(3409));
        }

        [Fact]
        public void ValuesConvertBetweenCodesAndLabels()
        {
            var item = Element("<item><value raw='10' value='Реверс'/></item>");
            Assert.Equal("Реверс", frmParams.ConvertToWorld(item, "10"));
            // _ConvertToWorld gives the combo form "[code]-label". ConvertToReal turns a label
            // back into its code and passes through a value that has no label.
            Assert.Equal("[10]-Реверс", frmParams._ConvertToWorld(item, "10"));
            Assert.Equal("10", frmParams.ConvertToReal(item, "Реверс"));
            Assert.Equal("7", frmParams.ConvertToReal(item, "7"));
        }

        [Fact]
        public void ChangedValuesKeepSignAndIgnoreLocale()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under en-US the comma is not the decimal separator. The comparison must still treat
            // "12,50" as equal to 12.5 and treat -5 as different from 5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var f = new frmParams();
                Assert.True((bool)Ui.Call(f, "AreDifferent", Element("<item read='-5' default='5'/>"), "read", "default"));
                Assert.False((bool)Ui.Call(f, "AreDifferent", Element("<item read='12.5' default='12,50'/>"), "read", "default"));
            }
            finally
            {
                // The caller's culture is restored even if an assert fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RemoteControlStopsPollingWhenPortIsMissing()
        {
            var f = Open<frmRemoteControl3>(formType.RemoteControl3);
            // When the port goes missing during polling, a tick turns the timer off.
            Cfg.port.portname = "/nonexistent/port";
            f.timer.Enabled = true;
            Ui.Run(() => f.timer_Tick(null, EventArgs.Empty));
            Assert.False(f.timer.Enabled);
        }

        [Fact]
        public void EditingKeepsTheDeviceType()
        {
            // A device of an earlier type must keep its type attribute when its settings dialog
            // opens.
            Cfg.version3 = false;
            Cfg.xml.SetAttribute("type", "ПЧВ2");
            using (var f = new frmSerialSettings(false) { cfgExist = Cfg })
            {
                f.Show();
                Assert.Equal("ПЧВ2", Ui.Get<ComboBox>(f, "comboType").Text);
            }
        }

        [Fact]
        public void ConnectionCheckRejectsSilentAddress()
        {
            Ui.Run(() => Start.EditDevice(true), onDialog: f =>
            {
                Ui.Get<ComboBox>(f, "portNameComboBox").SelectedItem = Drive.PortName;
                // Address 9 does not answer, so OK is refused with one message. Cancel then closes
                // the dialog, and the port keeps its single device.
                Ui.Get<TextBox>(f, "txtAddress").Text = "9";
                Ui.Get<Button>(f, "btnOK").PerformClick();
                Ui.Get<Button>(f, "btnCancel").PerformClick();
            });
            Assert.Equal(new[] { "Устройство не обнаружено" }, Ui.Messages);
            Assert.Single(Cfg.port.devices);
        }
    }
}
