/*
 * Base window for configurator forms, holding the form's XML element, its kind, a Config and a
 * one-second timer whose ticks go to an overridable handler. On load it appends the port name and
 * address to the title. On closing, when cfg is set, it builds a new instance of the same concrete
 * type and stores it in cfg.forms at the slot for its type, copying type, xml and cfg. restoreForm
 * applies saved bounds from xml.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Xml;


namespace Configurator
{
    public  class  BaseForm : Form
    {

        public  XmlElement xml = null;
        public formType type;
        public Config cfg = null;
        public Timer timer = new Timer ();
        public bool saveOnClose = true;
        /// <summary>
        /// Stays true until OnLoad has run, then is cleared.
        /// </summary>
        public bool load = true;

        public BaseForm()
            : base()
        {
            // Ticks every 1000 ms, but the timer is not started here.
            this.timer = new Timer();
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (cfg != null)
            {
                Text += "[ " + cfg.port.portname +", "+cfg.address +" ]";
            }
            load = false;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (cfg != null)
            {
                // The derived type needs a public parameterless constructor; otherwise
                // GetConstructor returns null and the call throws.
                cfg.forms[(int)type] = (BaseForm)GetType().GetConstructor(new Type[0]).Invoke(new object[0]);
                cfg.forms[(int)type].type = type;
                cfg.forms[(int)type].xml = xml;
                cfg.forms[(int)type].cfg = cfg;
                cfg.forms[(int)type].saveOnClose = true;
            }
            base.OnClosing(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        public void restoreForm()
        {
           if (xml!=null)
           {
                
                try
                {
                   
                    // A non-numeric attribute throws and the empty catch skips the rest, so a bad
                    // height can leave Location applied but Size unchanged.
                    Location = new Point(Convert.ToInt32(xml.GetAttribute("x")), Convert.ToInt32(xml.GetAttribute("y")));
                    Size = new Size(Convert.ToInt32(xml.GetAttribute("width")), Convert.ToInt32(xml.GetAttribute("height")));
                }
                catch { }                
            }

        }

        //функция для формы инициатора
        public virtual void UpdateStatusBar()
        { }

        public virtual void UpdateComboValue(ComboBox cb, string value)
        {
            // The selection is left unchanged when the value is not among the items.
            if (cb.Items.Contains(value))
                cb.SelectedIndex = cb.Items.IndexOf(value);
        }

        public virtual void timer_Tick(object sender, System.EventArgs e)
        { }

        public int DropDownWidth(ComboBox myCombo)
        {
            int maxWidth = 0;
            int textWidth = 0;
            foreach (var obj in myCombo.Items)
            {
                textWidth = TextRenderer.MeasureText(obj.ToString(), myCombo.Font).Width;
                if (textWidth > maxWidth)
                {
                    maxWidth = textWidth;
                }
            }
            // The scrollbar width is added only when the list scrolls, e.g. 10 items with
            // MaxDropDownItems 8; an empty list returns 0.
            int vertScrollBarWidth =
                (myCombo.Items.Count > myCombo.MaxDropDownItems)
                ? SystemInformation.VerticalScrollBarWidth : 0;

            return maxWidth + vertScrollBarWidth;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseForm
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "BaseForm";
            this.ResumeLayout(false);

        }
    }
}
