/*
 * Edits and plots a six-point voltage/frequency (U/f) table held on the connected device. Reading
 * and writing both go point by point: the index 0..5 is written to address 8, then the 16-bit
 * value at 1549 (voltage) or 1559 (frequency) is read or written for that point. Any edit in the
 * twelve boxes redraws the curve through UpdateScalarControlGraphic. The enable checkbox writes
 * address 1009 at once, and a read updates it with its handler detached. The toolbar handlers stop
 * the inherited timer for the exchange and then restore its earlier state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace Configurator
{
    public partial class frmScalarControl : BaseForm
    {
        //=====================================================================
        //=====================================================================
        public frmScalarControl()
        {
            // InitializeComponent must run first because InitGraphics configures zgScalarControl,
            // which only exists after the designer code creates it.
            InitializeComponent();

            InitGraphics();
        }

        //=====================================================================
        //=====================================================================
        public void InitGraphics()
        {
            // All settings apply to the first pane; with font scaling off, axis text keeps a fixed
            // size when the control is resized.
            zgScalarControl.MasterPane[0].IsFontsScaled = false;

            zgScalarControl.MasterPane[0].X2Axis.IsVisible = false;
            zgScalarControl.MasterPane[0].Y2Axis.IsVisible = false;

            zgScalarControl.MasterPane[0].XAxis.Title.Text = "Частота";
            zgScalarControl.MasterPane[0].XAxis.Title.IsTitleAtCross = false;
            zgScalarControl.MasterPane[0].YAxis.Title.Text = "Напряжение";
            zgScalarControl.MasterPane[0].YAxis.Title.IsTitleAtCross = false;

            zgScalarControl.MasterPane[0].Title.IsVisible = false;

            zgScalarControl.MasterPane[0].Border.IsVisible = false;

            // Each time the graph's context menu is built, zg_ContextMenuBuilder relabels and
            // trims ZedGraph's default items.
            zgScalarControl.ContextMenuBuilder +=
     new ZedGraph.ZedGraphControl.ContextMenuBuilderEventHandler(zg_ContextMenuBuilder);
        }

        //=====================================================================
        //=====================================================================
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        //=====================================================================
        //=====================================================================
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Stopping the timer after close means no further tick opens a feeder for this form.
            timer.Enabled = false;
        }

        //=====================================================================
        //=====================================================================
        private void cbScalarControlEnable_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike the toolbar handlers, this one does not restore the timer afterwards, so
            // toggling the checkbox leaves the timer off.
            timer.Enabled = false;
            // This uses the EEPROM-enabled feeder, as WriteScalarControlData does. If it returns
            // null, nothing is written, but the checkbox keeps its new state.
            DataFeeder feeder = cfg.OpenFeederEnableEeprom();
            if (feeder != null)
            {
                try
                {
                    byte bEnable = 1;
                    // The encoding is inverted: checked writes 0 and unchecked writes 1.
                    // ReadScalarControlData reads the same byte with 0 meaning enabled.
                    if (cbScalarControlEnable.Checked) bEnable = 0;

                    feeder.WriteByte(1009, bEnable);
                }
                catch (Exception exc)
                {
                    timer.Enabled = false;

                    MessageBox.Show(exc.Message, "Ошибка",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                feeder.Uninit();
            }
        }

        //=====================================================================
        //=====================================================================
        private void UpdateScalarControlGraphic()
        {
            // Any exception while reading the boxes or drawing is swallowed. A failure before the
            // Clear below leaves the previous curve on screen.
            try
            {
                // Points are added in index order, not sorted by frequency, so the line joins them
                // in table order. For example, F values 0, 50, 25 draw a line that doubles back.
                PointPairList pplDefBlockData = new PointPairList();

                double[] dblF = new double[6];
                double[] dblU = new double[6];

                dblF[0] = (double)txtF0.DecimalValue;
                dblF[1] = (double)txtF1.DecimalValue;
                dblF[2] = (double)txtF2.DecimalValue;
                dblF[3] = (double)txtF3.DecimalValue;
                dblF[4] = (double)txtF4.DecimalValue;
                dblF[5] = (double)txtF5.DecimalValue;

                dblU[0] = (double)txtU0.DecimalValue;
                dblU[1] = (double)txtU1.DecimalValue;
                dblU[2] = (double)txtU2.DecimalValue;
                dblU[3] = (double)txtU3.DecimalValue;
                dblU[4] = (double)txtU4.DecimalValue;
                dblU[5] = (double)txtU5.DecimalValue;

                pplDefBlockData.Add(dblF[0], dblU[0]);
                pplDefBlockData.Add(dblF[1], dblU[1]);
                pplDefBlockData.Add(dblF[2], dblU[2]);
                pplDefBlockData.Add(dblF[3], dblU[3]);
                pplDefBlockData.Add(dblF[4], dblU[4]);
                pplDefBlockData.Add(dblF[5], dblU[5]);

                // Clearing first keeps exactly one curve on the pane; otherwise every keystroke
                // would add another.
                zgScalarControl.MasterPane[0].CurveList.Clear();
                zgScalarControl.MasterPane[0].AddCurve("", pplDefBlockData, Color.Black);

                // AxisChange recomputes the axis ranges from the new points, and Invalidate then
                // repaints the control.
                zgScalarControl.AxisChange();
                zgScalarControl.Invalidate();
            }
            catch
            {
            }
        }

        //=====================================================================
        //=====================================================================
        private void txtU0_TextChanged(object sender, EventArgs e)
        {
            // All twelve boxes share this handler, so editing any U or F value redraws the whole
            // curve. During a read, each changed Text also triggers a redraw.
            UpdateScalarControlGraphic();
        }

        //=====================================================================
        //=====================================================================
        private void ReadScalarControlData()
        {
            using (new frmWait(this, true))
            {
                // Reading uses the plain feeder, while writing and the enable switch use
                // OpenFeederEnableEeprom.
                DataFeeder feeder = cfg.OpenFeeder();
                if (feeder != null)
                {
                    try
                    {
                        // Address 8 selects which point the fixed addresses 1549 and 1559 refer
                        // to. Each index write must come before its read, and the pairs must stay
                        // in this order.
                        feeder.WriteByte(8, 0);
                        txtU0.Text = feeder.ReadUInt16(1549).ToString();

                        feeder.WriteByte(8, 1);
                        txtU1.Text = feeder.ReadUInt16(1549).ToString();

                        feeder.WriteByte(8, 2);
                        txtU2.Text = feeder.ReadUInt16(1549).ToString();

                        feeder.WriteByte(8, 3);
                        txtU3.Text = feeder.ReadUInt16(1549).ToString();

                        feeder.WriteByte(8, 4);
                        txtU4.Text = feeder.ReadUInt16(1549).ToString();

                        feeder.WriteByte(8, 5);
                        txtU5.Text = feeder.ReadUInt16(1549).ToString();



                        // Frequencies repeat the same 0..5 index sequence against 1559, after all
                        // six voltages have been read.
                        feeder.WriteByte(8, 0);
                        txtF0.Text = feeder.ReadUInt16(1559).ToString();

                        feeder.WriteByte(8, 1);
                        txtF1.Text = feeder.ReadUInt16(1559).ToString();

                        feeder.WriteByte(8, 2);
                        txtF2.Text = feeder.ReadUInt16(1559).ToString();

                        feeder.WriteByte(8, 3);
                        txtF3.Text = feeder.ReadUInt16(1559).ToString();

                        feeder.WriteByte(8, 4);
                        txtF4.Text = feeder.ReadUInt16(1559).ToString();

                        feeder.WriteByte(8, 5);
                        txtF5.Text = feeder.ReadUInt16(1559).ToString();

                        // The switch shows the drive's 1009 (0 = scalar control) without writing it back.
                        bool scalarOn = feeder.ReadByte(1009) == 0;
                        // Besides avoiding a write back, detaching the handler also keeps it from
                        // turning the timer off during a read.
                        cbScalarControlEnable.CheckedChanged -= cbScalarControlEnable_CheckedChanged;
                        cbScalarControlEnable.Checked = scalarOn;
                        cbScalarControlEnable.CheckedChanged += cbScalarControlEnable_CheckedChanged;

                        // TextChanged fires only when text actually changes, so this explicit call
                        // makes sure the graph is drawn even when the device returned the values
                        // already shown.
                        UpdateScalarControlGraphic();
                    }
                    catch (Exception exc)
                    {
                        // A failure partway through leaves the earlier boxes updated and the later
                        // ones holding their old text.
                        MessageBox.Show(exc.Message, "Ошибка",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    feeder.Uninit();
                }
            }
        }

        //=====================================================================
        //=====================================================================
        private void WriteScalarControlData()
        {
            using (new frmWait(this, false))
            {
                DataFeeder feeder = cfg.OpenFeederEnableEeprom();
                if (feeder != null)
                {
                    try
                    {
                        feeder.WriteByte(8, 0);
                        // Convert.ToUInt16 on a decimal rounds to the nearest integer, with ties
                        // to even, and throws OverflowException outside 0..65535. For example,
                        // 12.5 becomes 12, 13.5 becomes 14, and -1 throws.
                        feeder.WriteUInt16(1549, Convert.ToUInt16(txtU0.DecimalValue));

                        feeder.WriteByte(8, 1);
                        feeder.WriteUInt16(1549, Convert.ToUInt16(txtU1.DecimalValue));

                        feeder.WriteByte(8, 2);
                        feeder.WriteUInt16(1549, Convert.ToUInt16(txtU2.DecimalValue));

                        feeder.WriteByte(8, 3);
                        feeder.WriteUInt16(1549, Convert.ToUInt16(txtU3.DecimalValue));

                        feeder.WriteByte(8, 4);
                        feeder.WriteUInt16(1549, Convert.ToUInt16(txtU4.DecimalValue));

                        feeder.WriteByte(8, 5);
                        feeder.WriteUInt16(1549, Convert.ToUInt16(txtU5.DecimalValue));

                        feeder.WriteByte(8, 0);
                        feeder.WriteUInt16(1559, Convert.ToUInt16(txtF0.DecimalValue));
                        
                        feeder.WriteByte(8, 1);
                        feeder.WriteUInt16(1559, Convert.ToUInt16(txtF1.DecimalValue));

                        feeder.WriteByte(8, 2);
                        feeder.WriteUInt16(1559, Convert.ToUInt16(txtF2.DecimalValue));

                        feeder.WriteByte(8, 3);
                        feeder.WriteUInt16(1559, Convert.ToUInt16(txtF3.DecimalValue));

                        feeder.WriteByte(8, 4);
                        feeder.WriteUInt16(1559, Convert.ToUInt16(txtF4.DecimalValue));

                        feeder.WriteByte(8, 5);
                        feeder.WriteUInt16(1559, Convert.ToUInt16(txtF5.DecimalValue));

                    }
                    catch (Exception exc)
                    {
                        // Points written before the failing one stay written on the device;
                        // nothing is rolled back.
                        MessageBox.Show(exc.Message, "Ошибка",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // Uninit runs after both success and a caught error, because the catch does
                    // not return.
                    feeder.Uninit();
                }
            }
        }

        //=====================================================================
        //=====================================================================
        public override void timer_Tick(object sender, EventArgs e)
        {
            // Each tick first stops the timer and turns it on again only if bStatus is 0 at the
            // end; with bStatus set to 1 here, it stays off.
            timer.Enabled = false;

            byte bStatus = 1;

            // The feeder is opened and released at once, with no data exchanged.
            DataFeeder feeder = cfg.OpenFeeder();
            if (feeder != null)
            {
                feeder.Uninit();
            }

            if (bStatus == 0)
            {
                timer.Enabled = true;
            }
        }

        //=====================================================================
        //=====================================================================
        private void zg_ContextMenuBuilder(ZedGraphControl sender,
                                           ContextMenuStrip menuStrip,
                                           Point mousePt,
                                           ZedGraphControl.ContextMenuObjectState objState)
        {
            // These indices follow ZedGraph's default menu order as built. Relabeling happens
            // before any removal, because removing items shifts the indices.
            menuStrip.Items[0].Text = "Копировать";
            menuStrip.Items[1].Text = "Сохранить как картинку…";

            menuStrip.Items[2].Text = "Параметры страницы…";

            menuStrip.Items[3].Text = "Печать…";

            menuStrip.Items[4].Text = "Показывать значения в точках…";

            menuStrip.Items[7].Text = "Установить масштаб по умолчанию…";


            // Removing at index 4 three times drops the items originally at 4, 5 and 6. Removing
            // at 2 twice then drops the originals at 2 and 3. What remains are items 0 and 1 and
            // the former item 7 onward. Removing the higher positions first keeps the lower
            // indices valid.
            menuStrip.Items.RemoveAt(4);
            menuStrip.Items.RemoveAt(4);
            menuStrip.Items.RemoveAt(4);

            menuStrip.Items.RemoveAt(2);
            menuStrip.Items.RemoveAt(2);
        }

        //=====================================================================
        //=====================================================================
        private void readToolStripButton_Click(object sender, EventArgs e)
        {
            // The saved state is restored afterwards, so a timer that was already off stays off
            // after the read.
            bool bTimerState = timer.Enabled;
            timer.Enabled = false;
            //----------------------
            ReadScalarControlData();
            UpdateStatusBar();
            //----------------------
            timer.Enabled = bTimerState;
        }

        //=====================================================================
        //=====================================================================
        private void writeToolStripButton_Click(object sender, EventArgs e)
        {
            // Same pattern as the read button: the timer is off during the write and returns to
            // its previous state afterwards.
            bool bTimerState = timer.Enabled;
            timer.Enabled = false;
            //----------------------
            WriteScalarControlData();
            UpdateStatusBar();
            //----------------------
            timer.Enabled = bTimerState;
        }
        //-----------------------------------------------------------------------------------------
        //-----------------------------------------------------------------------------------------
        private void frmScalarControl_Shown(object sender, EventArgs e)
        {
            // The device values are loaded when the form is first displayed. If no feeder opens,
            // the boxes keep their designer state, which sets no text.
            ReadScalarControlData();
        }
    }
}
