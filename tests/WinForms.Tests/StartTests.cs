/*
 * Tests the main window's project handling. A project file must fill Program.ports with devices
 * and their settings, each form must open as a tab titled with port and address, and the device
 * dialog must add, refuse or keep devices. Each test can dispose Start and build a new frmStart to
 * load or reload a project.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Configurator;
using Xunit;

namespace WinForms.Tests
{
    public class StartTests : ProgramTest
    {
        public StartTests(DriveFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void ExampleProjectFillsPortsDevicesAndSettings()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "example", "project.xml"))) dir = dir.Parent;
            Start.Dispose();
            Start = new frmStart(Path.Combine(dir.FullName, "example", "project.xml"));

            var cfg = Program.ports.Single().devices.Single();
            // The device's XML must belong to the loaded project document itself. Its settings
            // come from a separate file named after the project, port and address.
            Assert.Same(Program.project, cfg.xml.OwnerDocument);
            Assert.Equal("/tmp/fvc-drive/port", cfg.port.portname);
            Assert.True(cfg.version3);
            Assert.EndsWith("project_port_1.xml", cfg.settings.BaseURI);
        }

        [Fact]
        public void EachFormOpensAsTab()
        {
            // Each form is stored in Cfg.forms at its type's number and placed in a tab page with
            // the same text. The title ends with the port name and address 1.
            foreach (var type in frmStart.FormsFor(Cfg))
            {
                var form = Open<BaseForm>(type);
                Assert.Same(form, Cfg.forms[(int)type]);
                Assert.Equal(form.Text, ((TabPage)form.Parent).Text);
                Assert.EndsWith("[ " + Drive.PortName + ", 1 ]", form.Text);
            }
            // The form types of this device give 11 tabs. Closing all forms removes them all.
            Assert.Equal(11, frmStart.frmtabs.tabControl.TabCount);
            Assert.Empty(Ui.Messages);
            Cfg.CloseAllForms();
            Assert.Equal(0, frmStart.frmtabs.tabControl.TabCount);
        }

        [Fact]
        public void DeviceAddedOfflineIsSavedAndReopened()
        {
            Ui.Run(() => Start.EditDevice(true), onDialog: f =>
            {
                Ui.Get<ComboBox>(f, "portNameComboBox").SelectedItem = Drive.PortName;
                Ui.Get<TextBox>(f, "txtAddress").Text = "2";
                // With chkIgnore checked, address 2 is accepted even though no device answers
                // there.
                Ui.Get<CheckBox>(f, "chkIgnore").Checked = true;
                Ui.Get<Button>(f, "btnOK").PerformClick();
            });
            // Saving writes a settings file for the new device, and reopening the project restores
            // both addresses in order.
            Start.SaveProject();
            Assert.True(File.Exists(Path.Combine(Dir, "project_port_2.xml")));

            Start.Dispose();
            Start = new frmStart(ProjectFile);
            Assert.Equal(new[] { 1, 2 }, Program.ports.Single().devices.Select(d => d.address));
        }

        [Fact]
        public void DeviceAddedOnExistingPortAfterRefusedOkKeepsOnePort()
        {
            Ui.Run(() => Start.EditDevice(true), onDialog: f =>
            {
                // A port typed with no address is refused with one message. The second try on the
                // existing port must not leave the first port behind.
                Ui.Get<ComboBox>(f, "portNameComboBox").Text = "/dev/ttyS0";
                Ui.Get<Button>(f, "btnOK").PerformClick();
                Ui.Get<ComboBox>(f, "portNameComboBox").SelectedItem = Drive.PortName;
                Ui.Get<TextBox>(f, "txtAddress").Text = "2";
                Ui.Get<CheckBox>(f, "chkIgnore").Checked = true;
                Ui.Get<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal(new[] { "Адрес устройства не задан" }, Ui.Messages);
            // The tree must still hold one port node, now with devices 1 and 2.
            Assert.Single(Ui.Get<TreeView>(Start, "tvProject").Nodes);
            Assert.Equal(new[] { 1, 2 }, Program.ports.Single().devices.Select(d => d.address));
        }

        [Fact]
        public void DeviceNotAnsweringLeavesItsPortsLineSettings()
        {
            Ui.Run(() => Start.EditDevice(true), DialogResult.OK, f =>
            {
                Ui.Get<ComboBox>(f, "portNameComboBox").SelectedItem = Drive.PortName;
                Ui.Get<TextBox>(f, "txtAddress").Text = "2";
                // A baud rate chosen for a device that does not answer must not change the port's
                // 9600 setting, and no device is added.
                Ui.Get<ComboBox>(f, "baudRateComboBox").SelectedItem = "19200";
                Ui.Get<Button>(f, "btnOK").PerformClick();
                Ui.Get<Button>(f, "btnCancel").PerformClick();
            });
            Assert.Equal(new[] { "Устройство не обнаружено" }, Ui.Messages);
            Assert.Equal(9600, Cfg.port.baud);
            Assert.Single(Cfg.port.devices);
        }
    }
}
