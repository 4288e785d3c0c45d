/*
 * A modal dialog that creates or edits one device and the serial port it sits on, and writes both
 * into the project's XML. On Load it fills the combo boxes, then copies values either from
 * cfgExist or from defaults. Choosing a port name runs fillPort, which binds the shared Port
 * object from Program.ports. On OK the address and timeout are parsed and the address is checked
 * for duplicates on that port. The chosen settings are written into the Port, and unless the check
 * is skipped, one read tests whether the device answers. Only on success is a Config added, the
 * port and device XML nodes updated, and any edited device replaced.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
namespace Configurator
{
    public partial class frmSerialSettings : Form
    {


        #region Fields 

        /// <summary>
        /// adress for modbus request
        /// </summary>
        public int address = -1;
        /// <summary>
        /// Device whose values fill the form on Load; it stays set only when editing, and its
        /// Config is then replaced on OK.
        /// </summary>
        public Config cfgExist;
        /// <summary>
        /// timeout for modbus request
        /// </summary>
        public int timeout = 300;
        /// <summary>
        /// port parameters
        /// </summary>
        public Port port;
        /// <summary>
        /// set to true if new port was created
        /// </summary>
        public bool newPort;
        /// <summary>
        /// Element under which port nodes are looked up by their name attribute or appended.
        /// </summary>
        public XmlElement parentXml;
        /// <summary>
        /// Filled with the type combo text on a successful OK.
        /// </summary>
        public string type = "";
        private int[] _dataBitsCollection = new int[] { 5, 6, 7, 8};

        #endregion Fields 

        #region Constructors 
        /// <summary>
        /// Конструктор для отображения настроек последовательного порта 
        /// и устройства
        /// </summary>
        public frmSerialSettings(bool isNewDevice)
        {
            // InitializeComponent must run first; it also hooks Load and the port combo's
            // SelectedIndexChanged.
            InitializeComponent();
            this.isNewDevice = isNewDevice;
        }
        #endregion Constructors 
        #region Properties 
        /// <summary>
        /// When true, cfgExist only supplies starting values and is cleared on Load, so OK adds a
        /// device instead of replacing one.
        /// </summary>
        public bool isNewDevice { get; set; }
        #endregion Properties 
        private void frmSerialSettings_Load(object sender, EventArgs e)
        {
            // открытие формы. Добавляем в комбобоксы элементы. Можно как добавить сразу, так и через массив.
            portNameComboBox.Items.AddRange(SerialPort.GetPortNames());
            // Ports of the project that the system does not list (e.g. a pseudo-terminal) are offered too.
            portNameComboBox.Items.AddRange(Program.ports.Select(p => p.portname).Except(SerialPort.GetPortNames()).ToArray());
            // The order here must match the index chain below, where index 0 is 2400 and index 6
            // is 115200.
            string[] baudRates = new string[] { "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
            baudRateComboBox.Items.AddRange(baudRates);
            // благодаря методу GetNames собираем все имена перечислителя
            // и вносим в паритет этого порта
            parityComboBox.Items.AddRange(Enum.GetNames(typeof(Parity)));
            // добавляем один, два, полтора стоп бита в комбобокс
            stopBitComboBox.Items.Add("One");
            // Item order gives SelectedIndex 0, 1 and 2, which btnOK_Click maps back to One, Two
            // and OnePointFive; StopBits.None is not offered.
            stopBitComboBox.Items.Add("Two");
            stopBitComboBox.Items.Add("OnePointFive");
            if (cfgExist != null)
            {
                // The device type can only be chosen for a new device.
                comboType.Enabled = isNewDevice;
                // добавляем в comboBox имена портов
                // сравниваем и выделяем его
                for (int i = 0; i < portNameComboBox.Items.Count; i++)
                {
                    // Case-insensitive match, so "com3" selects "COM3". Setting SelectedIndex
                    // fires fillPort, which binds port and fills the other combos; the assignments
                    // below then override those with the device's own values.
                    if (string.Compare(portNameComboBox.Items[i].ToString(), 
                        cfgExist.port.portname, true) == 0)
                    {
                        portNameComboBox.SelectedIndex = i;
                        break;
                    }
                }
                // A baud rate outside the list leaves whatever fillPort selected, or no selection.
                if (cfgExist.port.baud == 2400)
                    baudRateComboBox.SelectedIndex = 0;
                else if (cfgExist.port.baud == 4800)
                    baudRateComboBox.SelectedIndex = 1;
                else if (cfgExist.port.baud == 9600)
                    baudRateComboBox.SelectedIndex = 2;
                else if (cfgExist.port.baud == 19200)
                    baudRateComboBox.SelectedIndex = 3;
                else if (cfgExist.port.baud == 38400)
                    baudRateComboBox.SelectedIndex = 4;
                else if (cfgExist.port.baud == 57600)
                    baudRateComboBox.SelectedIndex = 5;
                else if (cfgExist.port.baud == 115200)
                    baudRateComboBox.SelectedIndex = 6;
                // анализируем данные и вноим нужный параметр в parityComboBox,
                // dataBitsComboBox,stopBitComboBox
                
                 if (cfgExist.port.parity == Parity.None)
                    parityComboBox.SelectedIndex = 0;
                else if (cfgExist.port.parity == Parity.Odd)
                    parityComboBox.SelectedIndex = 1;
                else if (cfgExist.port.parity == Parity.Even)
                    parityComboBox.SelectedIndex = 2;
                else if (cfgExist.port.parity == Parity.Mark)
                    parityComboBox.SelectedIndex = 3;
                else if (cfgExist.port.parity == Parity.Space)
                    parityComboBox.SelectedIndex = 4;
                // The parity indices above follow Enum.GetNames order: None, Odd, Even, Mark,
                // Space.
                if (cfgExist.port.stopbits == StopBits.One)
                    stopBitComboBox.SelectedIndex = 0;
                else if (cfgExist.port.stopbits == StopBits.Two)
                    stopBitComboBox.SelectedIndex = 1;
                else if (cfgExist.port.stopbits == StopBits.OnePointFive)
                    stopBitComboBox.SelectedIndex = 2;
                // Data bits other than 5 to 8 leave the combo as it was.
                if (cfgExist.port.databits == 5)
                    dataBitsComboBox.SelectedIndex = 0;
                else if (cfgExist.port.databits == 6)
                    dataBitsComboBox.SelectedIndex = 1;
                else if (cfgExist.port.databits == 7)
                    dataBitsComboBox.SelectedIndex = 2;
                else if (cfgExist.port.databits == 8)
                    dataBitsComboBox.SelectedIndex = 3;
                // Only version3 maps to the third type; any other config shows its stored type.
                if (cfgExist.version3)
                    comboType.SelectedIndex = 2;
                else
                    comboType.SelectedIndex = Math.Max(0, comboType.Items.IndexOf(cfgExist.xml.GetAttribute("type")));
                // The address and timeout are shown as stored; they are parsed again only on OK.
                txtAddress.Text = cfgExist.address.ToString();
                txtTimeout.Text = cfgExist.timeout.ToString();
                if (isNewDevice)
                {
                    // Cleared after the copy so that the edit-only paths in btnOK_Click (the
                    // duplicate exclusion and the settings reuse and removal) do not run.
                    cfgExist = null;
                }
            }
            // если устройство не задано, контролы заполняются значениями по умолчанию
            else
            {
                // Defaults: 2400 baud, no parity, 8 data bits (index 3), one stop bit, the first
                // type and a 300 ms timeout. The address stays empty, so OK rejects the form until
                // one is typed.
                baudRateComboBox.SelectedIndex = 0;
                parityComboBox.SelectedIndex = 0;
                dataBitsComboBox.SelectedIndex = 3;
                stopBitComboBox.SelectedIndex = 0;
                comboType.SelectedIndex = 0;
                // Selecting a port here comes after the defaults, so fillPort can overwrite them
                // with the values of a matching project port.
                if (portNameComboBox.Items.Count > 0)
                    portNameComboBox.SelectedIndex = 0;
                txtTimeout.Text = "300";
            }
        }

        #region Methods 

        /// <summary>
        /// Validates the input, applies it to the shared Port, tests the device, and on success
        /// updates the device list and XML. Every early return leaves the form open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // нажали кнопку ОК - сохраняем изменения
            if (port == null)
            {
                // A null port means no selected name matched a project port, so a fresh Port is
                // made and flagged as new.
                port = new Port();
                newPort = true;
            }
            // адрес устройства
            int parsedAddress = 0;
            // Any integer passes, including 0 and negative values.
            if (int.TryParse(txtAddress.Text, out parsedAddress))
                address = parsedAddress;
            else
            {
                MessageBox.Show("Адрес устройства не задан", "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int parsedTimeout = 300;
            if (Int32.TryParse(txtTimeout.Text, out parsedTimeout))
                timeout = parsedTimeout;
            else
            {
                MessageBox.Show("Таймаут не задан", "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Stays -1 for a new device, so every existing device on the port counts in the check.
            int editedIndex = -1;
            if (cfgExist != null)
            {
                // The device being edited is skipped in the duplicate check below. If it belongs
                // to another port, editedIndex stays -1 and every device on this port is checked.
                editedIndex = port.devices.IndexOf(cfgExist);
            }
            for (int n = 0; n < port.devices.Count; n++)
            {
                // Example: editing device 5 at list index 2 and keeping address 5 passes, because
                // n == 2 is skipped; changing it to the address of device 7 is rejected.
                if (port.devices[n].address == parsedAddress && n != editedIndex)
                {
                    MessageBox.Show("Это устройство уже подключено", "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            // These values go into the shared Port object before the test below, and they are
            // restored when the device does not answer.
            var oldPortname = port.portname;
            var oldBaud = port.baud;
            var oldDatabits = port.databits;
            var oldParity = port.parity;
            var oldStopbits = port.stopbits;
            var oldOffline = port.isOffline;
            port.portname = portNameComboBox.Text;
            // These Text values come from fixed item lists, so each parses back to the number or
            // Parity name that was displayed.
            port.baud = Convert.ToInt32(baudRateComboBox.Text);
            port.databits = Convert.ToInt32(dataBitsComboBox.Text);
            port.parity = (Parity)Enum.Parse(typeof(Parity), parityComboBox.Text);
            // переключатель для стоп-бита
            if (stopBitComboBox.SelectedIndex == 0)
                port.stopbits = StopBits.One;
            else if(stopBitComboBox.SelectedIndex == 1)
                port.stopbits = StopBits.Two;
            else
                port.stopbits = StopBits.OnePointFive;
            // Combo text, such as the second item, is kept for the caller.
            type = comboType.Text;

            // создаем временный фидер
            DataFeeder feeder = new DataFeeder();
            bool isSuccessfull = false;
            // попытка подключиться
            if (chkIgnore.Checked)
            {
                // With the checkbox ticked the port is marked offline, and that alone counts as
                // success without touching hardware.
                port.isOffline = true;
            }
            else
                port.isOffline = false;
            if (port.isOffline)
            {
                isSuccessfull = true;
            }
            else if (feeder.Init(port.portname, port.baud, port.parity, port.databits, port.stopbits, 
                parsedAddress, parsedTimeout, false))
            {
                 try
                 {
                     // A single register read serves as the connection test; any exception counts
                     // as no answer.
                     feeder.ReadUInt16(50199);
                     isSuccessfull = true;
                 }
                 catch (Exception)
                 {
                     MessageBox.Show("Устройство не обнаружено", "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                 }
                 // Uninit runs whether or not the read succeeded, but only when Init returned
                 // true; if Init fails, isSuccessfull stays false.
                 feeder.Uninit();
            }
            if (!isSuccessfull)
            {
                // On failure, the Port gets back its earlier settings so that other devices
                // sharing it are unaffected.
                port.portname = oldPortname;
                port.baud = oldBaud;
                port.databits = oldDatabits;
                port.parity = oldParity;
                port.stopbits = oldStopbits;
                port.isOffline = oldOffline;
            }
            if (isSuccessfull)
            {
                // добавляем устройство в collection порта
                    Config config = new Config();
                    config.address = parsedAddress;
                    config.port = port;
                    config.timeout = parsedTimeout;
                    // Only the third type entry sets version3; this matches the Load mapping.
                    if (comboType.SelectedIndex == 2)
                        config.version3 = true;
                    // The new Config joins the port's list before the XML is written; for an edit,
                    // the old Config is removed further down.
                    port.devices.Add(config);
                DialogResult = DialogResult.OK;
                // добавляем ноду порта в файл XML
                XmlElement xmlPort = (XmlElement)parentXml.SelectSingleNode
                    ("port[@name='" + port.portname + "']");
                if (xmlPort == null)
                {
                    xmlPort = parentXml.OwnerDocument.CreateElement("port");
                    parentXml.AppendChild(xmlPort);
                }
                xmlPort.SetAttribute("name", port.portname);
                xmlPort.SetAttribute("baud", port.baud.ToString());
                // Enums are stored as their integer values, for example Parity.Even is stored as
                // "2" and StopBits.Two as "2".
                xmlPort.SetAttribute("parity", Convert.ToInt32(port.parity).ToString());
                xmlPort.SetAttribute("databits", Convert.ToInt32(port.databits).ToString());
                xmlPort.SetAttribute("stopbits", Convert.ToInt32(port.stopbits).ToString());
                port.xml = xmlPort;
                // получаем ноду устройства в файле конфигурации
                XmlElement xmlDevice = (XmlElement)xmlPort.SelectSingleNode("device[@address='" + 
                    parsedAddress.ToString() + "']");
                // isNew is true when this port element had no device with the new address, meaning
                // the device moved or changed address; an unchanged address updates its node in
                // place.
                bool isNew = false;
                if (xmlDevice == null) // если нет устройства, создаем его в xml
                {
                    isNew = true;
                    xmlDevice = parentXml.OwnerDocument.CreateElement("device");
                    xmlPort.AppendChild(xmlDevice);
                }
                xmlDevice.SetAttribute("type", comboType.Text);
                xmlDevice.SetAttribute("address", parsedAddress.ToString());
                xmlDevice.SetAttribute("timeout", parsedTimeout.ToString());      
                // Settings carry over only when editing without changing between version3 and the
                // other types; otherwise the matching template is loaded fresh.
                if (cfgExist != null && config.version3 == cfgExist.version3)
                {
                    config.settings = cfgExist.settings;
                }
                else
                {
                    config.settings = new XmlDocument();
                    if (config.version3)
                        config.settings.LoadXml(Properties.Resources.template3);
                    else
                        config.settings.LoadXml(Properties.Resources.template);
                }
                config.xml = xmlDevice;

                // For an edit, the old device's forms are closed and it leaves its port's list.
                // Only when it got a new XML node is the old node removed, along with its
                // per-device file named project_port_address.xml. For example, moving address 1 to
                // 2 on COM1 deletes "<project>_COM1_1.xml".
                if (cfgExist != null)
                {
                    cfgExist.CloseAllForms();
                    cfgExist.port.devices.Remove(cfgExist);
                    if (isNew)
                    {
                        cfgExist.port.xml.RemoveChild(cfgExist.xml);
                        if (!String.IsNullOrEmpty(Program.projectFileName))
                        System.IO.File.Delete(System.IO.Path.GetDirectoryName(
                            Program.projectFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(
                            Program.projectFileName) + "_" + cfgExist.port.portname + "_" + 
                            cfgExist.address.ToString() + ".xml");
                    }
                }
                // Close follows setting DialogResult to OK, so the caller sees success.
                Close();
            }
        }

        /// <summary>
        /// Points port at the project Port whose name matches the combo text, ignoring case, and
        /// copies that port's settings into the combos. There is no break, so if several names
        /// match, the last one wins.
        /// </summary>
        private void fillPort()
        {    // заполнение контролов значениями из Port
            // Cleared first so that an unknown port name leaves port null and OK creates a new
            // Port (and sets newPort again).
            port = null;
            newPort = false;
            foreach (Port item in Program.ports)
            {
                if (string.Compare(item.portname, portNameComboBox.Text, true) == 0)
                {
                    port = item;
                    // A stored baud rate outside the list falls back to index 0, which is 2400.
                    if (baudRateComboBox.Items.Contains(port.baud.ToString()))
                    {
                        int index = baudRateComboBox.Items.IndexOf(port.baud.ToString());
                        baudRateComboBox.SelectedIndex = index;
                    }
                    else
                    {
                        baudRateComboBox.SelectedIndex = 0;
                    }
                    // Setting Text on these drop-down lists selects the item whose text equals the
                    // enum or number name, for example "Even" or "8".
                    parityComboBox.Text = port.parity.ToString();
                    dataBitsComboBox.Text = port.databits.ToString();
                    stopBitComboBox.Text = port.stopbits.ToString();
                }
            }
        }

        /// <summary>
        /// This also fires when Load assigns SelectedIndex in code, not only when the user picks a
        /// port.
        /// </summary>
        private void portNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            fillPort();
        }

        #endregion Methods 
    }
}
