/*
 * Drives each configuration form through its toolbar buttons, editors and event handlers. Each
 * test then checks the drive's registers and what the form shows. Drive.Set/Set32 place values
 * before a form reads, and Drive.Get/Get32 check what a write sent. The register index, when
 * given, comes as the second argument. Cfg.settings holds the read and write attributes that the
 * forms and the drive exchange.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Configurator;
using Xunit;
using ZedGraph;

namespace WinForms.Tests
{
    /// <summary>One test per job of each form, opened through the main window, against the stand-in drive.</summary>
    public class FormJobTests : ProgramTest
    {
        public FormJobTests(DriveFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Delegates to Ui.Get to fetch a named control from a form.
        /// </summary>
        private static T C<T>(object form, string name) => Ui.Get<T>(form, name);

        private static void SelectNode(object form, string text)
        {
            var tree = C<TreeView>(form, "tvData");
            // Searches the root nodes and their direct children only. First throws if no node has
            // the given text.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(r => r.Nodes.Cast<TreeNode>().Prepend(r)).First(n => n.Text == text);
        }

        /// <summary>
        /// Finds a settings item by its parameter number. XPath "//" searches the whole document,
        /// and the first match is taken.
        /// </summary>
        private XmlElement Item(string number) => (XmlElement)Cfg.settings.SelectSingleNode("//item[@number='" + number + "']");

        [Fact]
        public void ParamsReadEditInPlaceAndWrite()
        {
            // The 32-bit value 300 is shown as "3" after reading, so item 3-41 scales this
            // register by 1/100.
            Drive.Set32(3409, 300);
            var f = Open<frmParams>(formType.Params);
            SelectNode(f, "3-** Задание и разгон/торможение");
            Ui.Click(f, "readToolStripButton");
            var lv = C<ListViewEx>(f, "lvData");
            Assert.Equal("3", lv.Items[3].SubItems[2].Text);

            var editor = C<NumericTextBox>(f, "txtValue");
            lv.StartEditing(editor, lv.Items[3], 3);
            // A comma decimal is accepted. 4,5 is written as 450 and then shown as "4.5" with a
            // point.
            editor.Text = "4,5";
            lv.EndEditing(true);
            Ui.Click(f, "writeToolStripButton");
            Assert.Equal(450u, Drive.Get32(3409));
            Assert.Equal("4.5", lv.Items[3].SubItems[2].Text);
        }

        [Fact]
        public void ParamsListEditWritesCode()
        {
            var f = Open<frmParams>(formType.Params);
            SelectNode(f, "5-** Цифровой вход/выход");
            var lv = C<ListViewEx>(f, "lvData");
            // The click handler is called directly with column 3, which opens the combo editor for
            // the first row.
            Ui.Call(f, "lvData_SubItemClicked", lv, new SubItemEventArgs(lv.Items[0], 3));
            var combo = C<ComboBox>(f, "cmbValue");
            // Items have the form "[code]-label", and the code inside the brackets, 10, is what
            // reaches the register.
            combo.SelectedItem = "[10]-Реверс";
            lv.EndEditing(true);
            Ui.Click(f, "writeToolStripButton");
            Assert.Equal(10, Drive.Get(5099));
        }

        [Fact]
        public void ParamsReadAllAndWriteAll()
        {
            // 700 reads back as "7" for item 3-42, which uses the same 1/100 scale.
            Drive.Set32(3419, 700);
            var f = Open<frmParams>(formType.Params);
            Ui.Click(f, "readAllToolStripButton");
            Assert.Equal("7", Item("3-42").GetAttribute("read"));

            // Write all sends any write attribute already present in the settings, here 1450 for
            // item 1-25.
            Item("1-25").SetAttribute("write", "1450");
            Ui.Click(f, "writeAllToolStripButton");
            Assert.Equal(1450, Drive.Get(1249));
        }

        [Fact]
        public void ParamsResetAndFactoryReset()
        {
            var f = Open<frmParams>(formType.Params);
            // Both reset buttons are clicked in turn. The asserts check the final values of one
            // control register and one parameter register.
            Ui.Click(f, "resetToolStripButton");
            Ui.Click(f, "resetFactoryToolStripButton");
            Assert.Equal(1408, Drive.Get(49999));
            Assert.Equal(9, Drive.Get(509));
        }

        [Fact]
        public void QuickMenuCopiesReadIntoWriteOfRefItem()
        {
            // 250 reads as "2.5". Copying puts that read value into the write attribute of 3-41,
            // the item the menu row refers to.
            Drive.Set32(3409, 250);
            var f = Open<frmParams>(formType.QM1);
            Assert.StartsWith("Быстрое меню 1", f.Text);
            SelectNode(f, "Двигатель и разгон");
            Ui.Click(f, "readToolStripButton");
            Ui.Click(f, "copyParamsToolStripButton");
            Assert.Equal("2.5", Item("3-41").GetAttribute("write"));
            // Column 5 of the second row shows "3", a value of its own and not the copied 2.5.
            Assert.Equal("3", C<ListViewEx>(f, "lvData").Items[1].SubItems[5].Text);
        }

        [Fact]
        public void ChangesListEditWriteAndWordExport()
        {
            Drive.Set32(3409, 1000);
            // The changes form lists items read earlier, so all parameters are first read through
            // the params form.
            Ui.Click(Open<frmParams>(formType.Params), "readAllToolStripButton");
            var f = Open<frmChanges>(formType.Changes);
            SelectNode(f, "3-** Задание и разгон/торможение");
            var lv = C<ListViewEx>(f, "lvData");
            var row = lv.Items.Cast<ListViewItem>().Single(i => i.Text == "3-41");
            // 1000 in the register shows as "10" on this form.
            Assert.Equal("10", row.SubItems[2].Text);

            var editor = C<NumericTextBox>(f, "txtValue");
            lv.StartEditing(editor, row, 3);
            editor.Text = "12.5";
            lv.EndEditing(true);
            Ui.Click(f, "writeToolStripButton");
            Assert.Equal(1250u, Drive.Get32(3409));

            // The export is expected in a "Word" folder under the temp path. The count before the
            // export shows that exactly one file was added.
            var folder = Path.Combine(Path.GetTempPath(), "Word");
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
            Ui.Click(f, "toolStripSave");
            // The newest file in the folder is taken as the export. Its lines are tab-separated:
            // number, name with unit, value, range, and a last column.
            var text = File.ReadAllText(new DirectoryInfo(folder).GetFiles().OrderBy(x => x.LastWriteTimeUtc).Last().FullName);
            Assert.Equal(before + 1, Directory.GetFiles(folder).Length);
            Assert.Contains("3-41\tВремя разгона 1 [с]\t12.5\t0.05 - 3600\t3", text);
        }

        [Fact]
        public void ChangesEditAfterARowLeftGoesToTheRowShown()
        {
            // All three input registers start at 0, then 5099 changes after the form has opened.
            Drive.Set(5099, 0);
            Drive.Set(5109, 0);
            Drive.Set(5119, 0);
            Ui.Click(Open<frmParams>(formType.Params), "readAllToolStripButton");
            var f = Open<frmChanges>(formType.Changes);
            SelectNode(f, "5-** Цифровой вход/выход");
            Drive.Set(5099, 8);
            // After the re-read the changed row moves, so the second row is now 5-12.
            Ui.Click(f, "readToolStripButton");
            var lv = C<ListViewEx>(f, "lvData");
            Assert.Equal("5-12", lv.Items[1].Text);

            Ui.Call(f, "lvData_SubItemClicked", lv, new SubItemEventArgs(lv.Items[1], 3));
            C<ComboBox>(f, "cmbValue").SelectedItem = "[37]-Пожарный режим";
            lv.EndEditing(true);
            Ui.Click(f, "writeToolStripButton");
            // The edit of the second row must land in 5119, the register of the row shown, and
            // 5109 must stay 0.
            Assert.Equal(new[] { 0, 37 }, new[] { 5109, 5119 }.Select(r => (int)Drive.Get(r)));
        }

        [Fact]
        public void WorkReadsAndPollsFromClockButton()
        {
            // 500 shows as "50": this reading is scaled by 1/10.
            Drive.Set(16129, 500);
            var f = Open<frmWork>(formType.Work);
            Ui.Click(f, "readToolStripButton");
            var lv = C<ListViewEx>(f, "lvData");
            Assert.Equal("50", lv.Items[3].SubItems[2].Text);

            // The clock button starts polling. One tick is then run by hand to pick up the new
            // value 400, shown as "40".
            Ui.Click(f, "toolStripButton1");
            Assert.True(f.timer.Enabled);
            Drive.Set(16129, 400);
            Ui.Run(() => f.timer_Tick(null, EventArgs.Empty));
            Assert.Equal("40", lv.Items[3].SubItems[2].Text);
        }

        [Fact]
        public void DigitalIOTerminalFunctionsReadAndWritten()
        {
            // Code 10 written to terminal 18's register shows as its label in the combo. Choosing
            // a label for terminal 19 writes that label's code, 8.
            Drive.Set(5099, 10);
            var f = Open<frmDigitalIO>(formType.DigitalIO);
            Assert.Equal("Реверс", C<ComboBox>(f, "cmbClip18").Text);
            C<ComboBox>(f, "cmbClip19").SelectedItem = "Пуск";
            Ui.Click(f, "writeToolStripButton");
            Assert.Equal(8, Drive.Get(5109));
        }

        [Fact]
        public void DigitalIOPulseInputCharacteristicAndGraph()
        {
            var f = Open<frmDigitalIO>(formType.DigitalIO);
            C<TextBox>(f, "txtFreqMax").Text = "2000";
            // "50,5" is stored as 50500, a scale of 1000. The graph's second point then takes the
            // maximum frequency as X and the maximum reference as Y.
            C<TextBox>(f, "txtTaskMax").Text = "50,5";
            Ui.Click(f, "writeToolStripButton");
            Assert.Equal(2000, Drive.Get(5559));
            Assert.Equal(50500u, Drive.Get32(5579));
            var curve = C<ZedGraphControl>(f, "zgImpulseInputTask").MasterPane[0].CurveList.Single();
            Assert.Equal(2000, curve.Points[1].X);
            Assert.Equal(50.5, curve.Points[1].Y);
        }

        [Fact]
        public void DigitalIOShowsLiveInputAndRelayStates()
        {
            var f = Open<frmDigitalIO>(formType.DigitalIO);
            // One tick reads both registers. 4096 makes terminal 18 active and leaves 19 inactive,
            // and 1 in the second register makes the relay active.
            Drive.Set(16599, 4096);
            Drive.Set(16709, 1);
            Ui.Run(() => f.timer_Tick(null, EventArgs.Empty));
            Assert.True(C<StateControl>(f, "stateClip18").Active);
            Assert.False(C<StateControl>(f, "stateClip19").Active);
            Assert.True(C<StateControl>(f, "stateRelay").Active);
            // The tick leaves the timer running.
            Assert.True(f.timer.Enabled);
        }

        [Fact]
        public void Fire3ModeReferenceAndTerminals()
        {
            var f = Open<frmFire3>(formType.Fire3);
            C<RadioButton>(f, "rbFireReverse").Checked = true;
            C<TextBox>(f, "txtFireTask").Text = "25";
            C<CheckBox>(f, "chkClip18").Checked = true;
            Ui.Click(f, "writeToolStripButton");
            // The mode, reference and terminal choices each reach their own register. The checked
            // terminal 18 gets function 37, and terminal 19 stays 0.
            Assert.Equal(new[] { 2, 25, 37, 0 }, new[] { 23999, 24049, 5099, 5109 }.Select(r => (int)Drive.Get(r)));

            // Mode 3 in the mode register is read back as the stop option.
            Drive.Set(23999, 3);
            Ui.Click(f, "readToolStripButton");
            Assert.True(C<RadioButton>(f, "rbFireStop").Checked);
        }

        [Fact]
        public void RemoteControlCommandsAndReferenceSlider()
        {
            var f = Open<frmRemoteControl3>(formType.RemoteControl3);
            Ui.Click(f, "btnRcReverse");
            // The reverse button writes a command word and starts polling. The slider value
            // reaches its register only when MouseUp runs.
            Assert.Equal(33916, Drive.Get(49999));
            Assert.True(f.timer.Enabled);
            C<TrackBar>(f, "tbRc").Value = 8192;
            Ui.Run(() => Ui.Call(f, "tbRc_MouseUp", null, null));
            Assert.Equal(8192, Drive.Get(50009));
        }

        [Fact]
        public void RemoteControlReadingsRampTimesSourceAndStatus()
        {
            Drive.Set(16129, 500);
            // A status value is placed before the form opens so the checkboxes show it. 500 in the
            // reading register shows as "50".
            Drive.Set(50199, 0x0803);
            var f = Open<frmRemoteControl3>(formType.RemoteControl3);
            Assert.Equal("50", C<TextBox>(f, "txtFrequency").Text);
            Assert.True(C<CheckBox>(f, "chkRc11").Checked && !C<CheckBox>(f, "chkRc2").Checked);

            C<TextBox>(f, "txtStartTime1").Text = "6";
            // Text typed into the ramp field is written on the next tick as 6 × 100 = 600.
            Ui.Run(() => f.timer_Tick(null, EventArgs.Empty));
            Assert.Equal(600u, Drive.Get32(3409));

            var pulse = C<RadioButton>(f, "rbI33");
            // Calling the handler for the pulse option writes source 7.
            Ui.Run(() => Ui.Call(f, "rbCheckedChanged", pulse, null));
            Assert.Equal(7, Drive.Get(3149));
            C<RadioButton>(f, "rbNone").Checked = true;
            // A tick re-reads the source. Checking rbNone locally is undone because the drive
            // still holds 7.
            Ui.Run(() => f.timer_Tick(null, EventArgs.Empty));
            Assert.True(pulse.Checked);
            // This clears the status value so it is not left set for later writes. RuleTests shows
            // that a status with bit 11 set makes writes refused, and 0x0803 has that bit.
            Drive.Set(50199, 0);
        }

        [Fact]
        public void ScalarControlPointsGraphAndSwitch()
        {
            // Point 1's voltage sits at index 1 and shows in txtU1. Point 2 is written at index 2
            // of both curve registers.
            Drive.Set(1549, 100, 1);
            Drive.Set(1009, 0);
            var f = Open<frmScalarControl>(formType.ScalarControl);
            Assert.Equal("100", C<TextBox>(f, "txtU1").Text);
            // 0 in register 1009 shows as enabled. Unchecking the box writes 1 at once, without
            // pressing write.
            Assert.True(C<CheckBox>(f, "cbScalarControlEnable").Checked);
            C<TextBox>(f, "txtU2").Text = "230";
            C<TextBox>(f, "txtF2").Text = "50";
            Ui.Click(f, "writeToolStripButton");
            Assert.Equal(230, Drive.Get(1549, 2));
            Assert.Equal(50, Drive.Get(1559, 2));
            var curve = C<ZedGraphControl>(f, "zgScalarControl").MasterPane[0].CurveList.Single();
            // The graph must contain the new point (50 Hz, 230 V), whatever its position in the
            // curve.
            Assert.Contains(Enumerable.Range(0, curve.Points.Count).Select(i => curve.Points[i]), p => p.X == 50 && p.Y == 230);

            Ui.Run(() => C<CheckBox>(f, "cbScalarControlEnable").Checked = false);
            Assert.Equal(1, Drive.Get(1009));
        }

        [Fact]
        public void Task3PresetsSourcesLimitsAndGraph()
        {
            var f = Open<frmTask3>(formType.Task3);
            C<TextBox>(f, "txtTask3").Text = "12.5";
            C<TextBox>(f, "txtMinTask").Text = "-10";
            Ui.Click(f, "writeToolStripButton");
            // Preset 12.5 goes to index 3 as 1250. The minimum of -10 goes to a 32-bit register as
            // -10000 in two's complement.
            Assert.Equal(1250, Drive.Get(3099, 3));
            Assert.Equal(unchecked((uint)-10000), Drive.Get32(3019));
            Assert.Equal(12.5, C<ZedGraphControl>(f, "zgTask").MasterPane[0].CurveList.Single().Points[3].Y);

            C<ComboBox>(f, "cbInput").SelectedIndex = 1;
            var rb = C<RadioButton>(f, "rbII29");
            rb.Checked = true;
            Ui.Run(() => Ui.Call(f, "rbFlap53_Click", rb, EventArgs.Empty));
            // The input selection and the checked option together make the click handler write 7
            // to the source register.
            Assert.Equal(7, Drive.Get(3159));
        }

        [Fact]
        public void SerialSettingsAddsCheckedDeviceToNewPort()
        {
            // A fresh main window with no project file, so the port typed next is a new port.
            Start.Dispose();
            Start = new frmStart(null);
            Ui.Run(() => Start.EditDevice(true), onDialog: f =>
            {
                // The port name is typed as text, not picked from the list.
                Ui.Get<ComboBox>(f, "portNameComboBox").Text = Drive.PortName;
                Ui.Get<ComboBox>(f, "baudRateComboBox").SelectedItem = "9600";
                Ui.Get<TextBox>(f, "txtAddress").Text = "1";
                Ui.Get<Button>(f, "btnOK").PerformClick();
            });
            Assert.Empty(Ui.Messages);
            // The new port holds exactly one device, at the address that was entered.
            Assert.Equal(1, Program.ports.Single(p => p.portname == Drive.PortName).devices.Single().address);
        }
    }
}
