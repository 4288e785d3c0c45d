/*
 * Draws a round lamp that is lime green when Active is true and light grey otherwise; setting
 * Active repaints it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Configurator
{
    /// <summary>A lamp: green when Active, grey otherwise.</summary>
    public class StateControl : Control
    {
        private bool active;

        public bool Active
        {
            get => active;
            set
            {
                active = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (var brush = new SolidBrush(active ? Color.LimeGreen : Color.LightGray))
                e.Graphics.FillEllipse(brush, 2, 2, Width - 5, Height - 5);
            e.Graphics.DrawEllipse(Pens.DimGray, 2, 2, Width - 5, Height - 5);
        }
    }
}
