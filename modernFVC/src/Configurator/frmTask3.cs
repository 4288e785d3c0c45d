/*
 * Edits a device's eight preset setpoint percentages, its minimum and maximum setpoint, and the
 * source of each of three setpoint inputs, all through a DataFeeder opened from cfg. Reading fills
 * the text boxes and caches the three source codes. Editing any preset box redraws a line chart of
 * the eight presets. The read and write toolbar buttons transfer the presets and limits. The
 * source radio buttons instead write straight to the device on each click, for whichever input the
 * combo box selects.
 */
using System;
using System.Globalization;
using System.Media;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZedGraph;
using System.Drawing;
using Microsoft.Win32;

namespace Configurator
{
    public partial class frmTask3 : BaseForm
    {
        /// <summary>
        /// Cached source codes for inputs 1, 2 and 3, in the order of the cbInput items, mirroring
        /// device bytes 3149, 3159 and 3169; the radio buttons are restored from them when the
        /// combo selection changes.
        /// </summary>
        private byte ucTask, ucTask1, ucTask2;
        /// <summary>
        /// Source code of the input currently chosen in cbInput; it keeps its previous value if
        /// nothing is selected.
        /// </summary>
        private byte selectedTask;

        public frmTask3()
        {
            InitializeComponent();
            // The item order matters: index 0, 1 and 2 picks address 3149, 3159 and 3169 in the
            // click handler and ucTask, ucTask1 and ucTask2 when the selection changes.
            cbInput.Items.Add("Источник задания 1");
            cbInput.Items.Add("Источник задания 2");
            cbInput.Items.Add("Источник задания 3");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The chart axes are set up before the first read, because the read ends by adding a
            // curve to this pane.
            InitGraphics();
            ReadTaskSelectionData();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Stops the inherited timer once the form is closed, so it no longer fires for this
            // form.
            timer.Enabled = false;
        }

        #region Graphics Methods
        public void InitGraphics()
        {
            // Создание графиков
            zgTask.MasterPane[0].IsFontsScaled = false;

            zgTask.MasterPane[0].X2Axis.IsVisible = false;
            zgTask.MasterPane[0].Y2Axis.IsVisible = false;

            zgTask.MasterPane[0].XAxis.Title.Text = "№";
            zgTask.MasterPane[0].XAxis.Title.IsTitleAtCross = false;
            zgTask.MasterPane[0].YAxis.Title.Text = "%";
            zgTask.MasterPane[0].YAxis.Title.IsTitleAtCross = false;

            zgTask.MasterPane[0].Title.IsVisible = false;
            zgTask.MasterPane[0].Border.IsVisible = false;

            // Renames and trims ZedGraph's built-in context menu each time it is opened.
            zgTask.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(zg_ContextMenuBuilder);
        }
        #endregion

        #region Task Selection Methods
        private void ReadTaskSelectionData()
        {
            // A wait form is shown for as long as the using block runs.
            using (new frmWait(this, true))
            {
                DataFeeder feeder = cfg.OpenFeeder(null);
                // If no feeder can be opened, nothing is read and the fields keep their contents.
                if (feeder != null)
                {
                    try
                    {
                        // Writing index n to byte 8 selects which of the eight presets address
                        // 3099 exposes, so each write must come before its read. A raw 1250 is
                        // shown as "12.5". Setting each box's text also redraws the chart through
                        // TextChanged.
                        feeder.WriteByte(8, 0);
                        txtTask0.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);
                        feeder.WriteByte(8, 1);
                        txtTask1.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);
                        feeder.WriteByte(8, 2);
                        txtTask2.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);
                        feeder.WriteByte(8, 3);
                        txtTask3.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);
                        feeder.WriteByte(8, 4);
                        txtTask4.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);
                        feeder.WriteByte(8, 5);
                        txtTask5.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);
                        feeder.WriteByte(8, 6);
                        txtTask6.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);
                        feeder.WriteByte(8, 7);
                        txtTask7.Text = (feeder.ReadInt16(3099) * 0.01).ToString(CultureInfo.InvariantCulture);

                        // All radios are cleared first, so only the one chosen below stays
                        // checked.
                        rbFlap53.Checked = rbFlap54.Checked = rbRS485.Checked = rbII29.Checked = rbDisabled.Checked = false;



                        ucTask = feeder.ReadByte(3149);
                        ucTask1 = feeder.ReadByte(3159);
                        ucTask2 = feeder.ReadByte(3169);

                        // The cached codes are read before the selection is set, because a change
                        // of index runs cbInput_SelectedIndexChanged, which reads ucTask.
                        cbInput.SelectedIndex = 0;
                        // 0x01, 0x02, 0x07 and 0x0B map to their own radio buttons; any other
                        // value, including 0, shows as disabled.
                        switch (ucTask)
                        {
                            case 0x01:
                                rbFlap53.Checked = true;
                                break;
                            case 0x02:
                                rbFlap54.Checked = true;
                                break;
                            case 0x07:
                                rbII29.Checked = true;
                                break;
                            case 0x0B:
                                rbRS485.Checked = true;
                                break;
                            default:
                                rbDisabled.Checked = true;
                                break;
                        }

                        // The scales differ by register: 16019 is in tenths, 16499 in hundredths,
                        // and 3019 and 3029 are 32-bit thousandths, so a raw 50000 reads as "50".
                        txtCurrentSum.Text = (feeder.ReadInt16(16019) * 0.1).ToString(CultureInfo.InvariantCulture);
                        
                        txtCurrentOut.Text = (feeder.ReadInt16(16499) * 0.01).ToString(CultureInfo.InvariantCulture);
                        txtMinTask.Text = (feeder.ReadInt32(3019) * 0.001).ToString(CultureInfo.InvariantCulture);
                        txtMaxTask.Text = (feeder.ReadInt32(3029) * 0.001).ToString(CultureInfo.InvariantCulture);
                        UpdateTaskSelectionGraphic();
                    }
                    catch (Exception ex)
                    {
                        // The error is reported and not rethrown, so the feeder is still released
                        // below. Fields set before the failure keep their new values.
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    feeder.Uninit();
                }
            }
        }

        private void WriteTaskSelectionData()
        {
            using (new frmWait(this, false))
            {
                // This opens the feeder with EEPROM writing enabled, unlike the plain OpenFeeder
                // used for reading.
                DataFeeder feeder = cfg.OpenFeederEnableEeprom();
                if (feeder != null)
                {
                    try
                    {
                        // Each preset uses the same index-then-value sequence as reading. Dividing
                        // by 0.01 turns 12.5 into 1250. Convert.ToInt16 rounds to the nearest
                        // integer and throws outside -32768..32767, so 400 (40000) fails. The
                        // exception skips every later write but keeps the earlier ones. The input
                        // sources are not written here.
                        feeder.WriteByte(8, 0);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask0.DecimalValue / 0.01));
                        feeder.WriteByte(8, 1);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask1.DecimalValue / 0.01));
                        feeder.WriteByte(8, 2);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask2.DecimalValue / 0.01));
                        feeder.WriteByte(8, 3);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask3.DecimalValue / 0.01));
                        feeder.WriteByte(8, 4);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask4.DecimalValue / 0.01));
                        feeder.WriteByte(8, 5);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask5.DecimalValue / 0.01));
                        feeder.WriteByte(8, 6);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask6.DecimalValue / 0.01));
                        feeder.WriteByte(8, 7);
                        feeder.WriteInt16(3099, Convert.ToInt16((double)txtTask7.DecimalValue / 0.01));

                        // Minimum and maximum are stored as 32-bit thousandths, so 50 becomes
                        // 50000.
                        feeder.WriteInt32(3019, Convert.ToInt32((double)txtMinTask.DecimalValue / 0.001));
                        feeder.WriteInt32(3029, Convert.ToInt32((double)txtMaxTask.DecimalValue / 0.001));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    feeder.Uninit();
                }
            }
        }

        private void UpdateTaskSelectionGraphic()
        {
            try
            {
                // Plots the eight presets as points (index, percent). For example, presets 0, 10,
                // …, 70 give a straight rising line from (0, 0) to (7, 70).
                PointPairList pairs = new PointPairList();

                double[] x = new double[8];
                double[] y = new double[8];

                x[0] = 0;
                x[1] = 1;
                x[2] = 2;
                x[3] = 3;
                x[4] = 4;
                x[5] = 5;
                x[6] = 6;
                x[7] = 7;

                y[0] = (double)txtTask0.DecimalValue;
                y[1] = (double)txtTask1.DecimalValue;
                y[2] = (double)txtTask2.DecimalValue;
                y[3] = (double)txtTask3.DecimalValue;
                y[4] = (double)txtTask4.DecimalValue;
                y[5] = (double)txtTask5.DecimalValue;
                y[6] = (double)txtTask6.DecimalValue;
                y[7] = (double)txtTask7.DecimalValue;

                pairs.Add(x[0], y[0]);
                pairs.Add(x[1], y[1]);
                pairs.Add(x[2], y[2]);
                pairs.Add(x[3], y[3]);
                pairs.Add(x[4], y[4]);
                pairs.Add(x[5], y[5]);
                pairs.Add(x[6], y[6]);
                pairs.Add(x[7], y[7]);

                // The old curve is removed first, so only one curve is ever shown.
                zgTask.MasterPane[0].CurveList.Clear();
                zgTask.MasterPane[0].AddCurve("", pairs, Color.Black);

                // AxisChange recomputes the axis ranges for the new values, and Invalidate
                // repaints the control.
                zgTask.AxisChange();
                zgTask.Invalidate();
            }
            catch { }
        }

        /// <summary>
        /// Shared by all eight preset boxes, so any edit redraws the whole curve.
        /// </summary>
        private void txtTask0_TextChanged(object sender, EventArgs e)
        {
            UpdateTaskSelectionGraphic();
        }

        /// <summary>
        /// Shared by all five source radios. WinForms sets Checked before raising Click, so the
        /// code read here is the newly chosen one. Setting Checked from code does not raise Click,
        /// so restoring radios after a read or a selection change writes nothing.
        /// </summary>
        private void rbFlap53_Click(object sender, EventArgs e)
        {
            DataFeeder feeder = cfg.OpenFeederEnableEeprom();
            if (feeder != null)
            {
                try
                {
                    byte Task = 0x00;
                    
                    if (rbFlap53.Checked) Task = 0x01;
                    else if (rbFlap54.Checked) Task = 0x02;
                    else if (rbRS485.Checked) Task = 0x0B;
                    else if (rbII29.Checked) Task = 0x07;
                    else if (rbDisabled.Checked) Task = 0x00;
                    
                    // Only the byte for the input chosen in cbInput is written, and its cached
                    // code is updated too. If nothing is selected (index -1), nothing is written.
                    if (cbInput.SelectedIndex == 0)
                    {
                        ucTask = Task;
                        feeder.WriteByte(3149, ucTask);
                    }
                    if (cbInput.SelectedIndex == 1)
                    {
                        ucTask1 = Task;
                        feeder.WriteByte(3159, ucTask1);
                    }

                    if (cbInput.SelectedIndex == 2)
                    {
                        ucTask2 = Task;
                        feeder.WriteByte(3169, ucTask2);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                
                feeder.Uninit();
            }
        }
        #endregion

        private void readToolStripButton_Click(object sender, EventArgs e)
        {
            // The timer is paused during the transfer and then put back to its previous state,
            // whether on or off.
            bool enabled = timer.Enabled;
            timer.Enabled = false;
            ReadTaskSelectionData();
            UpdateStatusBar();
            timer.Enabled = enabled;
        }

        private void writeToolStripButton_Click(object sender, EventArgs e)
        {
            bool enabled = timer.Enabled;
            timer.Enabled = false;
            WriteTaskSelectionData();
            UpdateStatusBar();
            timer.Enabled = enabled;
        }

        #region ZedGraph
        private void zg_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            menuStrip.Items[0].Text = "Копировать";
            menuStrip.Items[1].Text = "Сохранить как картинку…";
            menuStrip.Items[2].Text = "Параметры страницы…";
            menuStrip.Items[3].Text = "Печать…";
            menuStrip.Items[4].Text = "Показывать значения в точках…";
            menuStrip.Items[7].Text = "Установить масштаб по умолчанию…";

            // Removing index 4 three times drops the original items 4, 5 and 6. Removing index 2
            // twice then drops the original items 2 and 3. The menu is left with the original
            // items 0, 1 and 7, and any after them.
            menuStrip.Items.RemoveAt(4);
            menuStrip.Items.RemoveAt(4);
            menuStrip.Items.RemoveAt(4);

            menuStrip.Items.RemoveAt(2);
            menuStrip.Items.RemoveAt(2);
        }
        #endregion

        private void frmTask3_Shown(object sender, EventArgs e)
        {
            // The data are read again here, after the read already done in OnLoad.
            ReadTaskSelectionData();
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void cbInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only indexes 0 to 2 load a cached code. The radio mapping matches the one in
            // ReadTaskSelectionData, so unknown codes also show as disabled.
            if (cbInput.SelectedIndex == 0) selectedTask = ucTask;
            if (cbInput.SelectedIndex == 1) selectedTask = ucTask1;
            if (cbInput.SelectedIndex == 2) selectedTask = ucTask2;
            switch (selectedTask)
            {
                case 0x01:
                    rbFlap53.Checked = true;
                    break;
                case 0x02:
                    rbFlap54.Checked = true;
                    break;
                case 0x07:
                    rbII29.Checked = true;
                    break;
                case 0x0B:
                    rbRS485.Checked = true;
                    break;
                default:
                    rbDisabled.Checked = true;
                    break;
            }
        }
    }
}
