/*
 * Shows a tree of parameter groups built from the settings XML and a table of the selected group's
 * parameters with their read, write, range and factory values, and moves those values to and from
 * a device. DisplayXmlProject fills the tree on load, and selecting a node stores the listed XML
 * elements in listElements. That array is the shared state that editing, reading, writing, copying
 * and UpdateList all index by row, so row i of lvData must stay matched to listElements[i]. Edits
 * to the write column are stored in each element's "write" attribute as raw values, mapped from
 * display labels through the element's "value" children. Single-group reads and writes go through
 * a DataFeeder opened from cfg; read-all and write-all hand every parameter to frmProgress, and
 * afterwards the rows are redrawn from the XML.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;

namespace Configurator {
	public partial class frmParams : BaseForm {

        // списки параметров и данных
        XmlElement[] listElements = null;
        ///-----------------------------

		public frmParams() {
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}

        //--------------------------------------------------------
        // System Handlers
        //--------------------------------------------------------
        protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
            // DisplayXmlProject reads cfg.settings and type, so both must be set before the form
            // loads.
            DisplayXmlProject();
        }    

        #region Изменение размера ListView по пргоганному методу
            
        // Изменяем размер окна просмотра списка
        bool Resizing = false;
        /// <summary>
        /// Scales each column to the list's client width in proportion to the number stored in its
        /// Tag. With the designer Tags 35, 170, 65, 65, 65 and 65 (sum 445) and a 458 px client
        /// width, the name column gets 170 / 445 * 458 = 174.97, truncated to 174.
        /// </summary>
        private void lvData_SizeChanged(object sender, EventArgs e) {
            // The flag makes a SizeChanged raised while the widths are being set return at once
            // instead of re-entering this loop.
            if (!Resizing) {
                Resizing = true;
                ListView view = sender as ListView;
                if (view != null) {
                    // This is a float so that the division below is not integer division, which
                    // would give 0 for every column.
                    float TotalColumnWidth = 0; // паременная для полного размера колонок
                    // Get the sum of all column tags
                    for (int i = 0; i < view.Columns.Count; i++)
                        TotalColumnWidth += Convert.ToInt32(view.Columns[i].Tag);
                    // Calculate the percentage of space each column should
                    //  occupy in reference to the other columns and then set the 
                    //  width of the column to that percentage of the visible space.
                    for (int i = 0; i < view.Columns.Count; i++) {
                        // Convert.ToInt32 turns the string Tag such as "65" into a number; a null
                        // Tag converts to 0, so that column would get zero width.
                        float colPercentage = (Convert.ToInt32(view.Columns[i].Tag) / TotalColumnWidth); 
                        // The cast truncates, so the column widths can add up to a few pixels less
                        // than the client width.
                        view.Columns[i].Width = (int)(colPercentage * view.ClientRectangle.Width);
                    }
                    Resizing = false;
                }
            }
        }

        //--------------------------------------------------------
        // Display List View
        //--------------------------------------------------------
        private void UpdateList() {
            // Redraws the existing rows in place from the XML. It assumes lvData already holds one
            // row per element, added by tvData_AfterSelect, because assigning Items[i] replaces a
            // row rather than adding one.
            if (listElements != null) {
                int i = 0;
                foreach (XmlElement item in listElements) {
                    ListViewItem lstItem = new ListViewItem(new string[] {
                        DataFeeder.GetItemAttribute(item, "number"),
                        DataFeeder.GetItemAttribute(item, "name"),
                        _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
                        _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "write")),
                        DataFeeder.GetItemAttribute(item, "range"),
                        _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "default"))}
                    );
                    // выделяем цветом измененные значения от заводских
                    if (AreDifferent(item, "read", "default")) lstItem.ForeColor = Color.Green;
                    // Replacing the whole item also resets the colour, so a row whose read value
                    // now matches the factory value loses its green.
                    lvData.Items[i] = lstItem;
                    i++;
                }
            }
        }
        //--------------------------------------------------------
        // Перобразование в официальные значения
        //--------------------------------------------------------
        public static string _ConvertToWorld(XmlElement item, string value) {
            // Looks for a "value" child whose "raw" attribute equals the value, ignoring case, and
            // shows it as "[raw]-label". For example, a child with raw="1" and value="On" turns
            // "1" into "[1]-On". Unmatched values, and every value of an item with no such
            // children, are returned unchanged.
            XmlNodeList nodes = item.SelectNodes("value");
            for (int i = 0; i < nodes.Count; i++) {
                string raw = ((XmlElement)nodes[i]).GetAttribute("raw");
                if (String.Compare(value, raw, true) == 0) {
                    // The bracketed raw prefix is the form that lvData_SubItemEndEditing later
                    // splits at "]-".
                    return "[" + raw + "]-" + ((XmlElement)nodes[i]).GetAttribute("value");
                }
            }
            return value;
        }
        // для записи
        public static string ConvertToWorld(XmlElement item, string value) {
            // Uses the same match as _ConvertToWorld but returns only the label, so "1" becomes
            // "On" without the bracket prefix.
            XmlNodeList nodes = item.SelectNodes("value");
            for (int i = 0; i < nodes.Count; i++) {
                string raw = ((XmlElement)nodes[i]).GetAttribute("raw");
                if (String.Compare(value, raw, true) == 0) {
                    return ((XmlElement)nodes[i]).GetAttribute("value");
                }
            }
            return value;
        }
        // преобразование в реальные значения
        public static string ConvertToReal(XmlElement item, string value) {

            // Maps in the opposite direction, from a label back to its raw value. Because the
            // match ignores case, "on" gives "1". If two children share a label, the first one in
            // document order wins.
            XmlNodeList nodes = item.SelectNodes("value");
            for (int i = 0; i < nodes.Count; i++) {

                string label = ((XmlElement)nodes[i]).GetAttribute("value");
                if (String.Compare(value, label, true) == 0) {
                    return ((XmlElement)nodes[i]).GetAttribute("raw");
                }
            }
            // Text with no matching label, such as a number typed for an item with no value list,
            // passes through as it is.
            return value;
        }
        // для записи
        public static string[] GetItemValues(XmlElement item) {
            // Returns the labels of all "value" children in document order, or an empty array when
            // the item has none.
            XmlNodeList nodes = item.SelectNodes("value");
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            for (int i = 0; i < nodes.Count; i++) {
                string raw = ((XmlElement)nodes[i]).GetAttribute("raw");
                list.Add(((XmlElement)nodes[i]).GetAttribute("value"));
            }
            return list.ToArray();
        }
        #endregion
        //--------------------------------------------------------
        // Методы для редактирования ListView
        //--------------------------------------------------------
        private void lvData_SubItemClicked(object sender, SubItemEventArgs e) {
            // Only sub-item 3, the write column, opens an editor; clicks on other columns are
            // ignored.
            if (e.SubItem == 3) {
                // The row index is used directly as the index into listElements, which relies on
                // rows and elements being added in the same order.
                XmlNodeList nodes = listElements[e.Item.Index].SelectNodes("value");
                // An item without value children is edited as free text in the NumericTextBox;
                // otherwise a drop-down list limits the choice to the listed values.
                if (nodes.Count == 0) lvData.StartEditing(txtValue, e.Item, e.SubItem);
                else {
                    // The current write value decides which entry is selected when the drop-down
                    // opens.
                    string wdata = DataFeeder.GetItemAttribute(listElements[e.Item.Index], "write");
                    cmbValue.Items.Clear();
                    int selindex = 0;
                    for (int i = 0; i < nodes.Count; i++) {
                        string raw = ((XmlElement)nodes[i]).GetAttribute("raw");
                        // The comparison ignores case. If no raw value matches, selindex stays 0
                        // and the first entry is selected; if several match, the last one wins.
                        if (String.Compare(wdata, raw, true) == 0) selindex = i;
                        // Entries use the same "[raw]-label" form as _ConvertToWorld, so the
                        // end-editing handler can strip the prefix the same way.
                        cmbValue.Items.Add("[" + raw + "]-" + ((XmlElement)nodes[i]).GetAttribute("value"));
                    }
                    cmbValue.SelectedIndex = selindex;
                    lvData.StartEditing(cmbValue, e.Item, e.SubItem);
                }
            }
        }

        /// <summary>
        /// Commits an edit by turning the displayed text back into a raw value and storing it in
        /// the element's "write" attribute. Nothing is sent to the device here; that happens only
        /// on a write.
        /// </summary>
        private void lvData_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e) {
            // An index of -1 means the edited row no longer exists, so there is no element to
            // update.
            if (e.Item.Index != -1) {

                string text = e.DisplayText;

                // отделяем реальное значение
                if (listElements[e.Item.Index].SelectNodes("value").Count != 0 && !String.IsNullOrEmpty(text)) {
                    // For example, "[1]-On" splits into "[1" and "On". The part before the first
                    // "]-" is dropped and the remaining parts are joined without a separator.
                    string[] parts = text.Split(new string[] {"]-" }, StringSplitOptions.None);
                    if (parts.Length > 1) {
                        text = "";
                        for(int i = 1; i < parts.Length; i++) text += parts[i];
                    }
                }

                // ConvertToReal then maps the label "On" back to raw "1"; text typed into the
                // numeric box has no "]-" and is stored as typed.
                string raw = ConvertToReal(listElements[e.Item.Index], text);
                DataFeeder.SetItemAttribute(listElements[e.Item.Index], "write", raw);
            }
        }

        //--------------------------------------------------------
        // Считывание и отображение проекта
        //--------------------------------------------------------
        private void DisplayXmlProject() {
            // Both controls are cleared so that rows and nodes from an earlier load do not stay
            // behind.
            tvData.Nodes.Clear();
            lvData.Items.Clear();
            // получаем настройки
            XmlNodeList items = cfg.settings.SelectNodes("root/item");
            // список параметров
            TreeNode root = new TreeNode("Параметры");
            // For the quick-menu form types the tree root becomes one item element found by id
            // anywhere in the settings. QM1 and QM2 fall back to a second id when the first is
            // absent; QM3 has no fallback.
            if (type != formType.Params) {
                XmlElement qm = null;
                if (type == formType.QM1) {
                    qm = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='qm1']");
                    if (qm == null) qm = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='shortmenu1']");
                }
                else if (type == formType.QM2) {
                    qm = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='qm2']");
                    if (qm == null) qm = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='shortmenu2']");
                }
                else if (type == formType.QM3) {
                    qm = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='qm3']");
                }
                // That element's child items replace the root/item list. Its Tag is set, unlike
                // the plain "Параметры" root, so selecting the root lists its children.
                items = qm.SelectNodes("item");
                string name = qm.GetAttribute("name");
                root = new TreeNode(name);
                root.Tag = qm;
                // The window title shows the menu name together with the port name and device
                // address.
                this.Text = name + "[ " + cfg.port.portname + ", " + cfg.address + " ]";
            }
            tvData.Nodes.Add(root);
            foreach (XmlElement itemMenu in items) {
                // Only items with an empty id become group nodes; items carrying an id are left
                // out of the tree.
                if (itemMenu.GetAttribute("id").Length == 0) {
                    TreeNode itemRoot = new TreeNode(itemMenu.Attributes["name"].Value.ToString());
                    root.Nodes.Add(itemRoot);
                    // Each node keeps its XmlElement in Tag, which tvData_AfterSelect reads to
                    // build the table.
                    itemRoot.Tag = itemMenu;
                    // The tree goes only two levels below the root; deeper items appear only as
                    // table rows when their parent node is selected.
                    foreach (XmlElement itemChild in itemMenu.SelectNodes("item")) {
                        TreeNode itemChildNode = new TreeNode(itemChild.Attributes["name"].Value.ToString());
                        itemChildNode.Tag = itemChild;
                        itemRoot.Nodes.Add(itemChildNode);
                    }
                }
            }
            root.Expand();
        }
        //--------------------------------------------------------
        // Считывание текущего списка
        //--------------------------------------------------------
        private void ReadCurrentList() {
            // Reads device values into the listed elements. Nothing happens if no node has been
            // selected or if OpenFeeder returns null.
            if (listElements != null) {
                DataFeeder feeder = cfg.OpenFeeder(null);
                if (feeder != null) {
                    feeder.ReadXmlData(listElements);
                    feeder.Uninit();
                }
            }
        }
        //--------------------------------------------------------
        // Получение всех парамеров проекта
        //--------------------------------------------------------
        XmlElement[] GetAllParameters() {
            // Flattens the same structure that DisplayXmlProject shows in Params mode: every child
            // of each root/item with an empty id, in document order. The result is an empty array
            // when Program.project is null.
            System.Collections.Generic.List<XmlElement> list = new System.Collections.Generic.List<XmlElement>();
            if (Program.project != null) {
                foreach (XmlElement menuitem in cfg.settings.SelectNodes("root/item")) {
                    if (String.IsNullOrEmpty(menuitem.GetAttribute("id"))) {
                        foreach (XmlElement param in menuitem.SelectNodes("item")) {
                            list.Add(param);
                        }
                    }
                }
            }
            return list.ToArray();
        }
        //--------------------------------------------------------
        // Сброс
        //--------------------------------------------------------
        private void resetToolStripButton_Click(object sender, EventArgs e) {
            // The user must confirm first; answering No sends nothing.
            if (MessageBox.Show("Выполнить сброс?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                DataFeeder feeder = cfg.OpenFeeder(null);
                if (feeder != null) {
                    try {
                        // The reset is a single WriteUInt16 call with the constants shown. A
                        // failure is reported in a message box, and the feeder is still released
                        // by Uninit below.
                        feeder.WriteUInt16(49999, 1408);
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    feeder.Uninit();
                }
            }
        }
        //--------------------------------------------------------
        // Сброс к заводским
        //--------------------------------------------------------
        private void resetFactoryToolStripButton_Click(object sender, EventArgs e) {
            if (MessageBox.Show("Выполнить сброс на заводские?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                DataFeeder feeder = cfg.OpenFeeder(null);
                if (feeder != null) {
                    try {
                        // The factory reset is a single WriteByte call and follows the same
                        // confirmation and error pattern as the reset above.
                        feeder.WriteByte(509, 9);
                    }
                    catch (Exception ex) {
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    feeder.Uninit();
                }
            }
        }
        //--------------------------------------------------------
        // Выбор узла
        //--------------------------------------------------------
        private void tvData_AfterSelect(object sender, TreeViewEventArgs e) {
            // The plain "Параметры" root has no Tag, so selecting it in Params mode leaves the
            // table and listElements unchanged.
            if (e.Node.Tag != null) {
                XmlElement qmMenu = (XmlElement)e.Node.Tag;
                // Read-all and write-all are enabled only when neither the node's element nor its
                // parent element has an id. Anything under a quick-menu element therefore disables
                // them.
                if (String.IsNullOrEmpty(qmMenu.GetAttribute("id")) && String.IsNullOrEmpty(((XmlElement)qmMenu.ParentNode).GetAttribute("id"))) {
                    readAllToolStripButton.Enabled = true;
                    writeAllToolStripButton.Enabled = true;
                }
                else {
                    readAllToolStripButton.Enabled = false;
                    writeAllToolStripButton.Enabled = false;
                }
                lvData.Items.Clear();
                XmlNodeList items = qmMenu.SelectNodes("item");
                System.Collections.Generic.List<XmlElement> list = new System.Collections.Generic.List<XmlElement>();
                // An element with child items lists those children; a leaf element is listed as a
                // single row for itself.
                if (items.Count != 0) {
                    foreach (XmlElement qm in items) {
                        ListViewItem lstItem = new ListViewItem(new string[] {
						  DataFeeder.GetItemAttribute(qm, "number"),
						  DataFeeder.GetItemAttribute(qm, "name"),
						  _ConvertToWorld(qm, DataFeeder.GetItemAttribute(qm, "read")),
						  _ConvertToWorld(qm, DataFeeder.GetItemAttribute(qm, "write")),
                          DataFeeder.GetItemAttribute(qm, "range"),
                          _ConvertToWorld(qm, DataFeeder.GetItemAttribute(qm, "default"))}
                        );
                        // выделяем цветом измененные значения от заводских
                        if (AreDifferent(qm, "read", "default")) lstItem.ForeColor = Color.Green;
                        // The row and its element are added together so that their indexes stay
                        // matched.
                        lvData.Items.Add(lstItem);
                        list.Add(qm);
                    }
                }
                else {
                    ListViewItem lstItem = new ListViewItem(new string[] {
						DataFeeder.GetItemAttribute(qmMenu, "number"),
						DataFeeder.GetItemAttribute(qmMenu, "name"),
						_ConvertToWorld(qmMenu, DataFeeder.GetItemAttribute(qmMenu, "read")),
						_ConvertToWorld(qmMenu, DataFeeder.GetItemAttribute(qmMenu, "write")),
                        DataFeeder.GetItemAttribute(qmMenu, "range"),
                        _ConvertToWorld(qmMenu, DataFeeder.GetItemAttribute(qmMenu, "default"))}
                    );
                    // выделяем цветом измененные значения от заводских
                    if (AreDifferent(qmMenu, "read", "default")) lstItem.ForeColor = Color.Green;
                    lvData.Items.Add(lstItem);
                    list.Add(qmMenu);
                }
                // listElements is replaced only here, so every other handler works on the last
                // selected node.
                listElements = list.ToArray();
            }
        }

        //--------------------------------------------------------
        // Считывание данных
        //--------------------------------------------------------
        private void readToolStripButton_Click(object sender, EventArgs e) {
            lvData.EndEditing(true);
            // The timer is paused during the read and then restored to its earlier state, so a
            // timer that was off stays off.
            bool enabled = timer.Enabled;
            timer.Enabled = false;
            // The wait window is disposed at the end of the using statement, so it covers only the
            // device read; the rows are redrawn after it closes.
            using (new frmWait(this, true)) ReadCurrentList();
            UpdateList();
            UpdateStatusBar();
            timer.Enabled = enabled;
        }
        //--------------------------------------------------------
        // Запись данных
        //--------------------------------------------------------
        private void writeToolStripButton_Click(object sender, EventArgs e) {
            lvData.EndEditing(true);
            bool enabled = timer.Enabled;
            timer.Enabled = false;
            using (new frmWait(this, false)) {
                if (listElements != null) {
                    // Writes open the feeder with OpenFeederEnableEeprom instead of the OpenFeeder
                    // call used for reads.
                    DataFeeder feeder = cfg.OpenFeederEnableEeprom();
                    if (feeder != null) {
                        try {
                            // проверяем, работает ли устройство
                            if (Convert.ToBoolean((feeder.ReadUInt16(50199) >> 11) & 0x1) == false) {
                                feeder.WriteXmlData(listElements);
                                // Reading back right after writing makes the read column show what
                                // the device holds now, not what was sent.
                                feeder.ReadXmlData(listElements);
                                UpdateList();
                            }
                            else {
                                MessageBox.Show("Устройство работает. Запись невозможна.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        catch (Exception ex) {
                            // After a failed write the timer is left off, whatever its state was
                            // before.
                            enabled = false;
                            MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        feeder.Uninit();
                    }
                }
            }
            UpdateStatusBar();
            timer.Enabled = enabled;
        }
        //--------------------------------------------------------
        // Считывание данных всех параметров
        //--------------------------------------------------------
        private void readAllToolStripButton_Click(object sender, EventArgs e) {
            if (MessageBox.Show("Прочитать все параметры?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                lvData.EndEditing(true);
                using (frmProgress form = new frmProgress()) {
                    form.cfg = this.cfg;
                    // frmProgress receives every parameter from GetAllParameters, not only the
                    // listed ones.
                    form.listElements = this.GetAllParameters();
                    form.ShowDialog();
                }
                // Only the rows of the current group are redrawn; other parameters change in the
                // XML and appear when their group is selected.
                UpdateList();
            }
        }
        //--------------------------------------------------------
        // Запись данных всех параметров
        //--------------------------------------------------------
        private void writeAllToolStripButton_Click(object sender, EventArgs e) {
            if (MessageBox.Show("Записать все параметры?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                lvData.EndEditing(true);
                using (frmProgress form = new frmProgress()) {
                    form.cfg = this.cfg;
                    form.listElements = this.GetAllParameters();
                    // Write-all differs from read-all only in setting isRead to false.
                    form.isRead = false;
                    form.ShowDialog();
                }
                UpdateList();
            }
        }
        //--------------------------------------------------------
        // Тиражирование параметров
        //--------------------------------------------------------
        private void copyParamsToolStripButton_Click(object sender, EventArgs e)
        {
            if (listElements != null)
            {
                int i = 0;
                foreach (XmlElement item in listElements)
                {
                    // The write column is filled from the read value, which matches the "write"
                    // attribute set just below.
                    string[] values = new string[] {
                        DataFeeder.GetItemAttribute(item, "number"),
                        DataFeeder.GetItemAttribute(item, "name"),
                        _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
                        _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")),
                        DataFeeder.GetItemAttribute(item, "range"),
                        _ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "default"))};
                    // This only copies read into write in the XML (of the item "ref" names). Nothing
                    // goes to the device until a write is done.
                    DataFeeder.SetItemAttribute(item, "write", DataFeeder.GetItemAttribute(item, "read"));
                    ListViewItem lstItem = new ListViewItem(values);
                    // выделяем цветом измененные значения от заводских
                    if (AreDifferent(item, "read", "default")) lstItem.ForeColor = Color.Green;
                    // Rows are replaced in place, so this relies on the table still holding one
                    // row per listed element.
                    lvData.Items[i] = lstItem;
                    i++;
                }
            }
        }
        /// <summary>
        /// Decides whether a row is coloured green. For example, read "10" and default "12" give
        /// true, while "12,5" against "12.5" gives false.
        /// </summary>
        bool AreDifferent(XmlElement element, string param1, string param2) {
            string val1 = DataFeeder.GetItemAttribute(element, param1);
            string val2 = DataFeeder.GetItemAttribute(element, param2);
            // Everything except digits, minus signs, dots and commas is removed, and commas become
            // dots before parsing in the invariant culture: "12,5 В" is compared as "12.5". If
            // either value is left empty, the pair counts as equal.
            val1 = System.Text.RegularExpressions.Regex.Replace(val1, "[^\\d.,-]", string.Empty);
            val2 = System.Text.RegularExpressions.Regex.Replace(val2, "[^\\d.,-]", string.Empty);
            if (val1 != "" && val2 != "" && double.Parse(val1.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) != double.Parse(val2.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)) return true;
            return false;
        }
    }
}
