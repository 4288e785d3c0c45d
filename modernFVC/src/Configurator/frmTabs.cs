using System;
using System.Drawing;
using System.Windows.Forms;

namespace Configurator
{
    /// <summary>
    /// The window that hosts every open device form as a tab (frmStart.frmtabs). Closing it closes
    /// the hosted forms and hides it, so the one instance stays for Config.CloseAllForms.
    /// </summary>
    public class frmTabs : Form
    {
        public TabControl tabControl = new TabControl();

        public frmTabs()
        {
            Text = "Окна устройств";
            Size = new Size(980, 640);
            StartPosition = FormStartPosition.Manual;
            tabControl.Dock = DockStyle.Fill;
            // Not a tab stop: Mono's TabControl fails taking the focus while its last tab is removed.
            tabControl.TabStop = false;
            var menu = new ContextMenuStrip();
            menu.Items.Add("Закрыть", null, (s, e) => CloseTab(tabControl.SelectedTab));
            tabControl.ContextMenuStrip = menu;
            Controls.Add(tabControl);
        }

        /// <summary>Shows the form in its tab, adding the tab when the form is not shown yet.</summary>
        public void ShowForm(BaseForm form)
        {
            if (!(form.Parent is TabPage page))
            {
                form.restoreForm();
                if (!Visible && form.xml != null && form.xml.HasAttribute("width"))
                    Bounds = new Rectangle(form.Location, form.Size);
                form.TopLevel = false;
                form.FormBorderStyle = FormBorderStyle.None;
                form.Dock = DockStyle.Fill;
                page = new TabPage();
                page.Controls.Add(form);
                tabControl.TabPages.Add(page);
                // The tab is shown first, so the form loads as it is shown (Mono raises Shown
                // before Load for a form on a hidden tab).
                tabControl.SelectedTab = page;
                Show();
                // The tab follows the caption, which the form sets as it loads: Config.CloseAllForms matches tabs by it.
                var tab = page;
                form.TextChanged += (s, e) => tab.Text = form.Text;
                form.Show();
                page.Text = form.Text;
            }
            tabControl.SelectedTab = page;
            Show();
            Activate();
        }

        /// <summary>Closes the tab's form, keeping this window's bounds in the form's settings.</summary>
        public void CloseTab(TabPage page)
        {
            if (page == null) return;
            if (page.Controls.Count > 0 && page.Controls[0] is BaseForm form)
            {
                if (form.saveOnClose && form.xml != null)
                {
                    form.xml.SetAttribute("x", Left.ToString());
                    form.xml.SetAttribute("y", Top.ToString());
                    form.xml.SetAttribute("width", Width.ToString());
                    form.xml.SetAttribute("height", Height.ToString());
                }
                form.Close();
            }
            tabControl.TabPages.Remove(page);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.ApplicationExitCall) return;
            while (tabControl.TabCount > 0)
                CloseTab(tabControl.TabPages[0]);
            e.Cancel = true;
            Hide();
        }
    }
}
