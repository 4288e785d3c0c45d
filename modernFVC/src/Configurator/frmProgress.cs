/*
 * Runs a bulk read or write of device items behind a modal progress bar. The caller sets cfg,
 * listElements and isRead before showing the window. OnShown opens a feeder through cfg, then a
 * background thread passes it the elements and the bar, uninitialises it, and closes the window
 * back on the UI thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Configurator
{
    /// <summary>
    /// Reads (isRead) or writes all the given items of a device with a progress bar; the exchange
    /// runs on a worker thread and the window closes when it ends.
    /// </summary>
    public class frmProgress : Form
    {
        public Config cfg;
        public XmlElement[] listElements;
        public bool isRead = true;

        private readonly ProgressBar progressBar = new ProgressBar();

        public frmProgress()
        {
            Text = "Обмен данными";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 50);
            progressBar.SetBounds(12, 14, 336, 22);
            progressBar.Step = 1;
            Controls.Add(progressBar);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Text = isRead ? "Чтение всех параметров" : "Запись всех параметров";
            // Maximum is the element count and Step is 1, so one step per element fills the bar.
            progressBar.Maximum = listElements.Length;
            var feeder = isRead ? cfg.OpenFeeder(null) : cfg.OpenFeederEnableEeprom();
            // If there is no feeder, the window closes at once and no exchange starts.
            if (feeder == null)
            {
                Close();
                return;
            }
            new Thread(() =>
            {
                if (isRead)
                    feeder.ReadXmlData(listElements, progressBar);
                else
                    feeder.WriteXmlData(listElements, progressBar);
                feeder.Uninit();
                // Close has to run on the UI thread that owns the form, so the worker queues it
                // with BeginInvoke instead of calling it directly.
                BeginInvoke(new Action(Close));
            }) { IsBackground = true }.Start();
        }
    }
}
