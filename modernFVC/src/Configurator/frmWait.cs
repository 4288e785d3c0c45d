using System.Drawing;
using System.Windows.Forms;

namespace Configurator
{
    /// <summary>
    /// "Please wait" window over the owner while an exchange runs on the UI thread; it closes when
    /// disposed (the callers use it in a using block).
    /// </summary>
    public class frmWait : Form
    {
        public frmWait(Control owner, bool isRead)
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(260, 60);
            Controls.Add(new Label
            {
                Text = isRead ? "Чтение данных..." : "Запись данных...",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            });
            var area = owner.RectangleToScreen(owner.ClientRectangle);
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
            Cursor.Current = Cursors.WaitCursor;
            Show();
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            Cursor.Current = Cursors.Default;
            base.Dispose(disposing);
        }
    }
}
