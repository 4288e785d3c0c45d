/*
 * Builds the main window, where a tree lists the project's ports, their devices and each device's
 * forms; the forms open as tabs of one shared frmTabs. Opening a project reads the port and device
 * elements of the XML into Program.ports and loads each device's settings file, or a built-in
 * template when there is none. Saving writes each device's settings beside the project, naming any
 * missing files, and then writes the project itself. Each device keeps its forms in cfg.forms,
 * indexed by form type, and a form is reused until it is disposed.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Configurator
{
    /// <summary>
    /// The main window: the project's ports and devices, and for each device the forms the program
    /// has for it. The forms open as tabs of frmtabs.
    /// </summary>
    public class frmStart : Form
    {
        /// <summary>
        /// Shared by every device; OpenForm replaces it with a new one once it has been disposed.
        /// </summary>
        public static frmTabs frmtabs = new frmTabs();

        private readonly TreeView tvProject = new TreeView();

        /// <summary>
        /// The order here is the order of the form nodes under each device, and FillTree takes each
        /// node's caption from this table.
        /// </summary>
        private static readonly (formType type, string text)[] formList =
        {
            (formType.Params, "Параметры"),
            (formType.QM1, "Быстрое меню 1"),
            (formType.QM2, "Быстрое меню 2"),
            (formType.QM3, "Быстрое меню 3"),
            (formType.Changes, "Измененные параметры"),
            (formType.Work, "Рабочие характеристики"),
            (formType.DigitalIO, "Цифровые входы"),
            (formType.ScalarControl, "Скалярное управление"),
            (formType.RemoteControl3, "Удаленное управление"),
            (formType.Task3, "Задания"),
            (formType.Fire3, "Пожарный режим"),
        };

        public frmStart(string fileName)
        {
            Text = "Конфигуратор ПЧВ";
            Size = new Size(420, 560);
            var tools = new ToolStrip();
            tools.Items.Add("Открыть", null, (s, e) => OpenProjectDialog());
            tools.Items.Add("Сохранить", null, (s, e) => SaveProject());
            tools.Items.Add("Добавить", null, (s, e) => EditDevice(true));
            tools.Items.Add("Изменить", null, (s, e) => EditDevice(false));
            tvProject.Dock = DockStyle.Fill;
            tvProject.NodeMouseDoubleClick += (s, e) => OpenForm(e.Node);
            tvProject.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) OpenForm(tvProject.SelectedNode); };
            Controls.Add(tvProject);
            // The tree is added before the toolbar, so docking gives the toolbar the top edge and
            // the tree fills the rest.
            Controls.Add(tools);
            // The device windows open beside the main window.
            Shown += (s, e) => frmtabs.Location = new Point(Right, Top);

            // With a file name the project is loaded from it, otherwise an empty one is started;
            // either way the tree is filled before the window first shows.
            if (!string.IsNullOrEmpty(fileName))
                OpenProject(fileName);
            else
                NewProject();
        }

        /// <summary>Forms the program has for a device: the version-3 forms only for version-3 devices.</summary>
        public static formType[] FormsFor(Config cfg)
        {
            // Example: for a device whose type has no '3', QM3, RemoteControl3, Task3 and Fire3
            // are dropped, which leaves seven of the eleven forms.
            return formList.Select(f => f.type)
                .Where(t => cfg.version3 || !(t == formType.QM3 || t == formType.RemoteControl3 || t == formType.Task3 || t == formType.Fire3))
                .ToArray();
        }

        private void NewProject()
        {
            Program.project = new XmlDocument();
            // The empty document still contains root/devices, which EditDevice hands to the
            // settings dialog as the parent element.
            Program.project.LoadXml("<root><devices/></root>");
            Program.projectFileName = null;
            Program.ports.Clear();
            FillTree();
        }

        public void OpenProject(string fileName)
        {
            // The forms of the current ports are closed before those ports are dropped.
            foreach (var p in Program.ports) p.CloseAllForms();
            var doc = new XmlDocument();
            // If loading fails it throws here, before the project, file name and ports are
            // replaced, although the forms are already closed.
            doc.Load(fileName);
            Program.project = doc;
            // Stored as a full path so that each device's settings name can be resolved against
            // the project's directory.
            Program.projectFileName = Path.GetFullPath(fileName);
            Program.ports.Clear();
            foreach (XmlElement xport in doc.SelectNodes("root/devices/port"))
            {
                // The numeric attributes must hold integers: an empty or missing one makes
                // Convert.ToInt32 throw, and Program.ports then keeps only the ports read before
                // it. Parity and stop bits are stored as the integer values of their enums.
                var port = new Port
                {
                    portname = xport.GetAttribute("name"),
                    baud = Convert.ToInt32(xport.GetAttribute("baud")),
                    parity = (Parity)Convert.ToInt32(xport.GetAttribute("parity")),
                    databits = Convert.ToInt32(xport.GetAttribute("databits")),
                    stopbits = (StopBits)Convert.ToInt32(xport.GetAttribute("stopbits")),
                    xml = xport
                };
                Program.ports.Add(port);
                foreach (XmlElement xdevice in xport.SelectNodes("device"))
                {
                    var cfg = new Config
                    {
                        address = Convert.ToInt32(xdevice.GetAttribute("address")),
                        timeout = Convert.ToInt32(xdevice.GetAttribute("timeout")),
                        version3 = xdevice.GetAttribute("type").Contains("3"),
                        port = port,
                        xml = xdevice
                    };
                    var settings = xdevice.GetAttribute("settings");
                    // The settings name is checked relative to the project's directory; a blank
                    // name or a missing file falls back to the template for the device's version.
                    if (settings.Length != 0 && File.Exists(Path.Combine(Path.GetDirectoryName(Program.projectFileName), settings)))
                        cfg.LoadSettings(settings);
                    else
                        LoadTemplate(cfg);
                    port.devices.Add(cfg);
                }
            }
            FillTree();
        }

        private static void LoadTemplate(Config cfg)
        {
            // The template depends on version3, so the device's version must be set before this
            // call.
            cfg.settings = new XmlDocument();
            cfg.settings.LoadXml(cfg.version3 ? Properties.Resources.template3 : Properties.Resources.template);
        }

        private void OpenProjectDialog()
        {
            using (var dlg = new OpenFileDialog { Filter = "Проект (*.xml)|*.xml" })
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    OpenProject(dlg.FileName);
        }

        /// <summary>Saves the project file and each device's settings file beside it.</summary>
        public void SaveProject()
        {
            // A project that has never been saved asks for a file name first; cancelling returns
            // before anything is written.
            if (Program.projectFileName == null)
            {
                using (var dlg = new SaveFileDialog { Filter = "Проект (*.xml)|*.xml" })
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK) return;
                    Program.projectFileName = Path.GetFullPath(dlg.FileName);
                }
            }
            foreach (var port in Program.ports)
                foreach (var cfg in port.devices)
                {
                    var settings = cfg.xml.GetAttribute("settings");
                    if (settings.Length == 0)
                    {
                        // Example: project plant.xml, port COM3 and address 5 give
                        // plant_COM3_5.xml. The name is stored in the device element before the
                        // project is saved, so the project records it.
                        settings = Path.GetFileNameWithoutExtension(Program.projectFileName) + "_" + Path.GetFileName(port.portname) + "_" + cfg.address + ".xml";
                        cfg.xml.SetAttribute("settings", settings);
                    }
                    // All device settings are written before the project file itself.
                    cfg.SaveSettings(settings);
                }
            Program.project.Save(Program.projectFileName);
        }

        /// <summary>Adds a device (seeded from the selected one) or edits the selected device.</summary>
        public void EditDevice(bool isNewDevice)
        {
            var selected = SelectedConfig();
            // Adding works with no selection, while editing needs a device at or above the
            // selected node.
            if (!isNewDevice && selected == null) return;
            using (var dlg = new frmSerialSettings(isNewDevice))
            {
                dlg.cfgExist = selected;
                dlg.parentXml = (XmlElement)Program.project.SelectSingleNode("root/devices");
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                // Only a port the dialog reports as new is added to Program.ports here.
                if (dlg.newPort) Program.ports.Add(dlg.port);
            }
            FillTree();
        }

        private Config SelectedConfig()
        {
            // Walks up from the selection, so a form node or its device node both yield that
            // device, while a port node or no selection yields null.
            for (var node = tvProject.SelectedNode; node != null; node = node.Parent)
                if (node.Tag is Config cfg) return cfg;
            return null;
        }

        private void FillTree()
        {
            tvProject.Nodes.Clear();
            Text = "Конфигуратор ПЧВ" + (Program.projectFileName == null ? "" : " - " + Path.GetFileName(Program.projectFileName));
            foreach (var port in Program.ports)
            {
                // Example caption: COM1 (9600, None, 8, One).
                var portNode = tvProject.Nodes.Add(port.portname + " (" + port.baud + ", " + port.parity + ", " + port.databits + ", " + port.stopbits + ")");
                portNode.Tag = port;
                foreach (var cfg in port.devices)
                {
                    var deviceNode = portNode.Nodes.Add(cfg.xml.GetAttribute("type") + ", адрес " + cfg.address);
                    deviceNode.Tag = cfg;
                    foreach (var type in FormsFor(cfg))
                        deviceNode.Nodes.Add(formList.First(f => f.type == type).text).Tag = type;
                }
            }
            tvProject.ExpandAll();
        }

        private void OpenForm(TreeNode node)
        {
            // The null check covers Enter with nothing selected; as FillTree builds the tree, a
            // form node's parent is always its device.
            if (node?.Tag is formType type && node.Parent.Tag is Config cfg)
                OpenForm(cfg, type);
        }

        /// <summary>Opens the device's form of this type (cfg.forms[(int)type]) as a tab of frmtabs.</summary>
        public static BaseForm OpenForm(Config cfg, formType type)
        {
            // cfg.forms is indexed by the enum's integer value.
            var form = cfg.forms[(int)type];
            // A form that has been closed is disposed, so a new one is built and stored in its
            // slot; a live form is reused.
            if (form == null || form.IsDisposed)
            {
                form = CreateForm(type);
                form.type = type;
                form.cfg = cfg;
                form.xml = FormXml(cfg, type);
                cfg.forms[(int)type] = form;
            }
            // The tab host is disposed when Config.CloseAllForms closes it before it was ever shown.
            if (frmtabs.IsDisposed) frmtabs = new frmTabs();
            frmtabs.ShowForm(form);
            return form;
        }

        private static BaseForm CreateForm(formType type)
        {
            switch (type)
            {
                case formType.Params:
                case formType.QM1:
                case formType.QM2:
                // The parameter and quick-menu types share frmParams; OpenForm sets form.type
                // afterwards.
                case formType.QM3: return new frmParams();
                case formType.Changes: return new frmChanges();
                case formType.Work: return new frmWork();
                case formType.DigitalIO: return new frmDigitalIO();
                case formType.ScalarControl: return new frmScalarControl();
                case formType.RemoteControl3: return new frmRemoteControl3();
                case formType.Task3: return new frmTask3();
                case formType.Fire3: return new frmFire3();
                // A type without a case here throws, so each type added to formList needs one.
                default: throw new ArgumentException(type.ToString());
            }
        }

        /// <summary>The device's &lt;form type="..."/&gt; element that keeps the window bounds.</summary>
        private static XmlElement FormXml(Config cfg, formType type)
        {
            // A device without a project element has nowhere to keep the window bounds, so the
            // form gets null.
            if (cfg.xml == null) return null;
            // The XPath matches the enum name, which is the same text SetAttribute writes below,
            // so a second call finds the element the first call created.
            var xml = (XmlElement)cfg.xml.SelectSingleNode("form[@type='" + type + "']");
            if (xml == null)
            {
                // The element is created in the project document, so saving the project stores the
                // bounds.
                xml = cfg.xml.OwnerDocument.CreateElement("form");
                xml.SetAttribute("type", type.ToString());
                cfg.xml.AppendChild(xml);
            }
            return xml;
        }
    }
}
