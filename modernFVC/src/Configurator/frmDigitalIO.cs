/*
 * Lets the user view and edit how a device's discrete terminals and relay are set up, plus the
 * frequency-to-setpoint range of the pulse input. The Read and Write toolbar buttons and the Shown
 * event move the six terminal functions and four range values between the controls and the device,
 * over a connection opened through cfg. While the form is open, a timer polls the live state of
 * each terminal and lights its StateControl. Each combo box relies on a settings XML item ('5-10'
 * through '5-40') for both its item list and its value conversion, so the item numbers, addresses
 * and controls must stay paired identically in OnLoad, ReadSettingsIOData and WriteSettingsIOData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Configurator
{
    public partial class frmDigitalIO : BaseForm
    {
        public frmDigitalIO ()
        {
            InitializeComponent();
            // Called after InitializeComponent because it configures zgImpulseInputTask, which
            // only exists once the designer code has run.
            InitGraphics();
        }

        // Инициализация графиков
        public void InitGraphics()
        {
            zgImpulseInputTask.MasterPane[0].IsFontsScaled = false;
            zgImpulseInputTask.MasterPane[0].X2Axis.IsVisible = false;
            zgImpulseInputTask.MasterPane[0].Y2Axis.IsVisible = false;

            // Ось X
            zgImpulseInputTask.MasterPane[0].XAxis.Title.Text = "V, Гц";
            zgImpulseInputTask.MasterPane[0].XAxis.Title.IsTitleAtCross = false;

            // Ось Y
            zgImpulseInputTask.MasterPane[0].YAxis.Title.Text = "Задание (ОС)";
            zgImpulseInputTask.MasterPane[0].YAxis.Title.IsTitleAtCross = false;

            zgImpulseInputTask.MasterPane[0].Title.IsVisible = false;
            zgImpulseInputTask.MasterPane[0].Border.IsVisible = false;            

            // Функционал контекстного меню пользователя
            zgImpulseInputTask.ContextMenuBuilder += new ZedGraph.ZedGraphControl.ContextMenuBuilderEventHandler(zg_ContextMenuBuilder); 
        }

        // Считать данные
        private void readToolStripButton_Click(object sender, EventArgs e)
        {
            ReadSettingsIOData();
            UpdateStatusBar();
        }

        // Записать данные
        private void writeToolStripButton_Click(object sender, EventArgs e)
        {
            WriteSettingsIOData();
            UpdateStatusBar();                     
        }

        // Загрузка формы
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // When the item exists, its values replace the design-time list; otherwise the
            // hard-coded list from the designer stays.
            var item = (System.Xml.XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-10']");
            if (item != null)
            { cmbClip18.Items.Clear(); cmbClip18.Items.AddRange(frmParams.GetItemValues(item)); }

            item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-11']");
            if (item != null)
            { cmbClip19.Items.Clear(); cmbClip19.Items.AddRange(frmParams.GetItemValues(item)); }

            item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-12']");
            if (item != null)
            { cmbClip27.Items.Clear(); cmbClip27.Items.AddRange(frmParams.GetItemValues(item)); }

            item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-13']");
            if (item != null)
            { cmbClip29.Items.Clear(); cmbClip29.Items.AddRange(frmParams.GetItemValues(item)); }

            item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-15']");
            if (item != null)
            { cmbClip33.Items.Clear(); cmbClip33.Items.AddRange(frmParams.GetItemValues(item)); }

            item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-40']");
            if (item != null)
            { cmbRelay.Items.Clear(); cmbRelay.Items.AddRange(frmParams.GetItemValues(item)); }

            // Widths are computed only after the lists are replaced, so each drop-down fits its
            // final entries.
            cmbClip18.DropDownWidth = DropDownWidth(cmbClip18);
            cmbClip19.DropDownWidth = DropDownWidth(cmbClip19);
            cmbClip27.DropDownWidth = DropDownWidth(cmbClip27);
            cmbClip29.DropDownWidth = DropDownWidth(cmbClip29);
            cmbClip33.DropDownWidth = DropDownWidth(cmbClip33);
            cmbRelay.DropDownWidth = DropDownWidth(cmbRelay);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Stops the polling timer so timer_Tick does not open a connection for a form that is
            // already closed.
            timer.Enabled = false;
        }


        // Получение (чтение) данных о настройках входов/выходов
        private void ReadSettingsIOData()
        {
            using (new frmWait(this, true))
            {
                var feeder = cfg.OpenFeeder(null);

                if (feeder != null)
                {
                    try
                    {
                        // Every address read here must match the one WriteSettingsIOData writes
                        // for the same control, or a read-write round trip moves values between
                        // settings.
                        var clip18 = feeder.ReadByte(5099);
                        var clip19 = feeder.ReadByte(5109);
                        var clip27 = feeder.ReadByte(5119);
                        var clip29 = feeder.ReadByte(5129);
                        var clip33 = feeder.ReadByte(5149);
                        var relay = feeder.ReadByte(5399);

                        System.Xml.XmlElement item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-10']");
                        if (item != null)
                            UpdateComboValue(cmbClip18, frmParams.ConvertToWorld(item, clip18.ToString()));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-11']");
                        if (item != null)
                            UpdateComboValue(cmbClip19, frmParams.ConvertToWorld(item, clip19.ToString()));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-12']");
                        if (item != null)
                            UpdateComboValue(cmbClip27, frmParams.ConvertToWorld(item, clip27.ToString()));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-13']");
                        if (item != null)
                            UpdateComboValue(cmbClip29, frmParams.ConvertToWorld(item, clip29.ToString()));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-15']");
                        if (item != null)
                            UpdateComboValue(cmbClip33, frmParams.ConvertToWorld(item, clip33.ToString()));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-40']");
                        if (item != null)
                            UpdateComboValue(cmbRelay, frmParams.ConvertToWorld(item, relay.ToString()));

                        // Setting these four Text values fires txtFreqMin_TextChanged each time,
                        // so the graph is redrawn once per field with partly updated ranges.
                        txtFreqMin.Text = feeder.ReadUInt16(5549).ToString();
                        txtFreqMax.Text = feeder.ReadUInt16(5559).ToString();
                        // The device holds the setpoint as an integer in thousandths; a raw 1500
                        // is shown as "1.5", always with a dot regardless of the system culture.
                        txtTaskMin.Text = (feeder.ReadInt32(5569) * 0.001).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        txtTaskMax.Text = (feeder.ReadInt32(5579) * 0.001).ToString(System.Globalization.CultureInfo.InvariantCulture);

                        // The graph has already redrawn on each Text change, but this call redraws
                        // once more from the four finished values.
                        UpdateImpulseClipGraphic();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // Runs after both success and a caught exception, so the connection is always
                    // released once it was opened.
                    feeder.Uninit();
                }
            }
        }

        //Запись (сохранение) данных о настройках входов/выходов
        private void WriteSettingsIOData()
        {
            using (new frmWait(this, false))
            {
                var feeder = cfg.OpenFeederEnableEeprom();

                if (feeder != null)
                {
                    try
                    {
                        System.Xml.XmlElement item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-10']");
                        // The writes are not atomic: if a later conversion throws, the bytes
                        // already written stay on the device and the rest are skipped.
                        feeder.WriteByte(5099, Convert.ToByte(frmParams.ConvertToReal(item, cmbClip18.Text)));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-11']");
                        feeder.WriteByte(5109, Convert.ToByte(frmParams.ConvertToReal(item, cmbClip19.Text)));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-12']");
                        feeder.WriteByte(5119, Convert.ToByte(frmParams.ConvertToReal(item, cmbClip27.Text)));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-13']");
                        feeder.WriteByte(5129, Convert.ToByte(frmParams.ConvertToReal(item, cmbClip29.Text)));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-15']");
                        feeder.WriteByte(5149, Convert.ToByte(frmParams.ConvertToReal(item, cmbClip33.Text)));

                        item = (System.Xml.XmlElement)cfg.settings.SelectSingleNode("//item[@number='5-40']");
                        feeder.WriteByte(5399, Convert.ToByte(frmParams.ConvertToReal(item, cmbRelay.Text)));

                        // Casting a decimal to ushort throws OverflowException for values outside
                        // 0..65535, which the catch below turns into an error box.
                        feeder.WriteUInt16(5549, (ushort)(txtFreqMin.DecimalValue));
                        feeder.WriteUInt16(5559, (ushort)(txtFreqMax.DecimalValue));
                        // The inverse of the read scaling: 1.5 / 0.001 = 1500 is written, and the
                        // int cast drops any digits beyond thousandths.
                        feeder.WriteInt32(5569, (int)(txtTaskMin.DecimalValue / 0.001M));
                        feeder.WriteInt32(5579, (int)(txtTaskMax.DecimalValue / 0.001M));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    feeder.Uninit();
                }
            }
        }

        // Графическое отображение импульсного входа
        private void UpdateImpulseClipGraphic()
        {
            try
            {
                var list = new ZedGraph.PointPairList();
                // If any value cannot be read, the catch leaves the previous curve in place,
                // because CurveList is cleared only after all four reads succeed.
                double freqMin = (double)txtFreqMin.DecimalValue;
                double freqMax = (double)txtFreqMax.DecimalValue;
                double taskMin = (double)txtTaskMin.DecimalValue;
                double taskMax = (double)txtTaskMax.DecimalValue;
                // The curve is a single straight line from (freqMin, taskMin) to (freqMax,
                // taskMax), i.e. the mapping of pulse frequency to setpoint.
                list.Add(freqMin, taskMin);
                list.Add(freqMax, taskMax);

                zgImpulseInputTask.MasterPane[0].CurveList.Clear();
                zgImpulseInputTask.MasterPane[0].AddCurve("", list, System.Drawing.Color.Black);
                // AxisChange rescales the axes to the new points, and Invalidate triggers the
                // repaint.
                zgImpulseInputTask.AxisChange();
                zgImpulseInputTask.Invalidate();
            }
            catch
            { }
        }

        /// <summary>
        /// All four range boxes share this handler, so an edit to any of them updates the graph.
        /// </summary>
        private void txtFreqMin_TextChanged(object sender, EventArgs e)
        {
            UpdateImpulseClipGraphic();
        }

        // Управление контекстным меню пользователя
        private void zg_ContextMenuBuilder(ZedGraph.ZedGraphControl sender, ContextMenuStrip menuStrip, System.Drawing.Point mousePt, ZedGraph.ZedGraphControl.ContextMenuObjectState objState)
        {
            menuStrip.Items[0].Text = "Копировать";
            menuStrip.Items[1].Text = "Сохранить как картинку…";
            menuStrip.Items[2].Text = "Параметры страницы…";
            menuStrip.Items[3].Text = "Печать…";
            menuStrip.Items[4].Text = "Показывать значения в точках…";
            menuStrip.Items[7].Text = "Установить масштаб по умолчанию…";

            // Removing index 4 three times deletes the items originally at 4, 5 and 6. The higher
            // indices go first so that 2 and 3 still refer to the original items.
            menuStrip.Items.RemoveAt(4);
            menuStrip.Items.RemoveAt(4);
            menuStrip.Items.RemoveAt(4);

            // After this, the items originally at 0, 1 and 7 remain, plus any that followed 7.
            menuStrip.Items.RemoveAt(2);
            menuStrip.Items.RemoveAt(2);
        }

        public override void timer_Tick(object sender, EventArgs e)
        {
            // The timer is switched off for the whole poll so a slow read cannot overlap the next
            // tick. It is re-enabled only after a fully successful read, so a failed connection or
            // read stops polling until something enables the timer again.
            timer.Enabled = false;
            var isReadFault = true;
            var feeder = cfg.OpenFeeder(null);
            if (feeder != null) // Если соединение установлено
            {
                try
                {
                    // Each list holds all 16-bit combinations of the bits 0x1000, 0x100, 0x10 and
                    // 0x1 that include that terminal's bit. For example, 4113 (0x1011) lights
                    // terminals 18, 27 and 33 but not 19. A value with any other bit set matches
                    // no list, so all four show inactive.
                    var values18 = new List<int> { 4096, 4097, 4112, 4113, 4352, 4353, 4368, 4369 };
                    var values19 = new List<int> { 256, 257, 272, 273, 4352, 4353, 4368, 4369 };
                    var values27 = new List<int> { 16, 17, 272, 273, 4112, 4113, 4368, 4369 };
                    var values33 = new List<int> { 1, 17, 257, 273, 4097, 4113, 4353, 4369 };

                    ushort value = feeder.ReadUInt16(16599);
                    stateClip18.Active = values18.Contains(value);
                    stateClip19.Active = values19.Contains(value);
                    stateClip27.Active = values27.Contains(value);
                    stateClip33.Active = values33.Contains(value);

                    // Terminal 29 and the relay are read from separate addresses and are active
                    // only when the value is exactly 1.
                    value = feeder.ReadByte(16609);
                    stateClip29.Active = value == 1;

                    stateRelay.Active = feeder.ReadInt16(16709) == 1;

                    isReadFault = false;
                }
                catch (Exception ex)
                {
                    timer.Enabled = false;
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                feeder.Uninit();
            }
            if (!isReadFault)
                timer.Enabled = true;
        }


        private void frmDigitalIO_Shown(object sender, EventArgs e)
        {
            // The settings are read before polling starts, so the first timer tick never runs
            // alongside this read on the same form.
            ReadSettingsIOData();
            timer.Enabled = true;
        }
    }
}
