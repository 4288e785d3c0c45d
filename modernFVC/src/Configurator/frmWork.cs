/*
 * Lets the user view and edit one group of device parameters from the project settings XML.
 * DisplayXmlProject builds a tree from the first top-level item whose name contains "16".
 * Selecting a node fills lvData and listElements in the same order, and every later click, edit,
 * refresh and device read finds elements by row index through that shared array. Device reads and
 * writes go through a DataFeeder that is opened for each action and released afterwards. The rows
 * are then redrawn from the elements' attributes. Polling reuses the same read path from the
 * timer. Until a node is selected, listElements is null and the read, write and copy paths do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Configurator
{
    /// <summary>
    /// Parameter window: the tree holds one group of settings, and the table holds the items of the
    /// selected node. Edits go into the elements' "write" attribute and are sent to the device only
    /// by the write buttons.
    /// </summary>
    public class frmWork : BaseForm
    {
        public frmWork()
        {
            // Creates the controls and attaches every event handler this class relies on. It must
            // run before OnLoad, whose DisplayXmlProject fills tvData.
            InitializeComponent();
        }

        /// <summary>
        /// Element i backs row i of lvData. Clicks, edits and refreshes look elements up by row
        /// index, so this array must be rebuilt together with the rows, as tvData_AfterSelect does.
        /// It is null until a node has been selected.
        /// </summary>
        XmlElement[] listElements;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Building the tree selects its root node, so the table is already filled when the
            // form first appears.
            DisplayXmlProject();
            
        }

        /// <summary>
        /// Ticks are ignored while the window is hidden.
        /// </summary>
        public override void timer_Tick(object sender, EventArgs e)
        {
          if (this.Visible)
            {
                // The result is ignored here. A failed read has already disabled the timer inside
                // ReadCurrentList, so polling stops by itself.
                update();
                   
            }
        }
      
       
        /// <summary>
        /// Returns the result of the device read. toolStripButton1_Click starts the timer only when
        /// this is true, and timer_Tick ignores it.
        /// </summary>
        private bool update()
        {
           
               // The device read runs on the calling thread, and only the table refresh is queued
               // to the UI thread.
               bool success =  ReadCurrentList();
               this.BeginInvoke(new Action(() =>
               {
                   // Editing ends before the rows are replaced, so an open in-place editor is not
                   // left over a row that no longer exists.
                   lvData.EndEditing(true);
                   UpdateList();
               }));
               // BeginInvoke does not wait, so this can return before the queued table refresh has
               // run.
               return success;
           
        }

        /// <summary>
        /// The timer is stopped first, so no tick reads from the device while the window closes.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            timer.Stop();
            base.OnClosing(e);
        }

      
       
        /// <summary>
        /// Guards lvData_SizeChanged against re-entry while it is setting the column widths.
        /// </summary>
        bool Resizing;
        /// <summary>
        /// Column widths follow the weights stored in each column's Tag, which must be integer
        /// strings. With the tags 35, 170, 65, 65, 65, 65 (sum 465) and a client width of 930, the
        /// name column gets 170 / 465 * 930 = 340 pixels.
        /// </summary>
        private void lvData_SizeChanged(object sender, EventArgs e)
        {
            if (!Resizing)
            {
                // Setting column widths can change the client area and raise SizeChanged again.
                // The flag makes such nested calls return at once.
                Resizing = true;
                ListView view = sender as ListView;
                if (view != null)
                {
                    float sum = 0;
                    for (int i = 0; i < view.Columns.Count; i++)
                    {
                        // Convert.ToInt32 turns a null Tag into 0, so a column without a tag gets
                        // no width share.
                        sum += Convert.ToInt32(view.Columns[i].Tag);
                    }
                    for (int i = 0; i < view.Columns.Count; i++)
                    {
                        float percent = Convert.ToInt32(view.Columns[i].Tag) / sum;
                        // The cast truncates, so the widths can add up to a few pixels less than
                        // the client width.
                        view.Columns[i].Width = (int)(percent * view.ClientRectangle.Width);
                    }
                    Resizing = false;
                }
            }
        }

        /// <summary>
        /// Overwrites existing rows in place. It relies on lvData holding at least as many rows as
        /// listElements, which holds when both were built by tvData_AfterSelect.
        /// </summary>
        private void UpdateList()
        {
            if (listElements != null)
            {
                int row = 0;
                foreach (XmlElement element in listElements)
                {
                    // Builds the same six columns as tvData_AfterSelect. The read, write and
                    // default columns pass through ConvertToWorld, while number, name and range
                    // are shown as stored.
                    ListViewItem item = new ListViewItem(new string[]{DataFeeder.GetItemAttribute(element,"number"),
                                                                                     DataFeeder.GetItemAttribute(element,"name"),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"read")),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"write")),
                                                                                     DataFeeder.GetItemAttribute(element,"range"),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"default"))
                    });
                    // Green marks a row whose read value differs numerically from its factory
                    // default.
                    if (AreDifferent(element, "read", "default"))
                    {
                        item.ForeColor = Color.Green;
                    }
                    // Replacing rows by index, rather than clearing and adding, keeps the row
                    // count and the positions in listElements unchanged.
                    lvData.Items[row] = item;
                    row++;
                }
            }
        }

        /// <summary>
        /// Maps a raw value to the display form "[raw]-label" using the item's &lt;value raw=..
        /// value=..&gt; children, ignoring case. For example, raw "2" with label "Auto" becomes
        /// "[2]-Auto". Values with no match, including all values of items without &lt;value&gt;
        /// children, are returned unchanged.
        /// </summary>
        public static string ConvertToWorld(XmlElement item, string value)
        {
            XmlNodeList list = item.SelectNodes("value");
            for (int i = 0; i < list.Count; i++)
            {
                string raw = ((XmlElement)list[i]).GetAttribute("raw");
                // The comparison ignores case, so the input "0a" matches raw "0A". The first
                // matching child wins.
                if (string.Compare(value, raw, true) == 0)
                {
                    // The raw part is taken from the attribute as stored, not from the input's
                    // spelling.
                    return "[" + raw + "]-" + ((XmlElement)list[i]).GetAttribute("value");
                }
            }
            return value;
        }

        /// <summary>
        /// Inverse of ConvertToWorld: maps a label back to its raw value, so "Auto" gives "2". Text
        /// that matches no label, such as a typed number, passes through unchanged.
        /// </summary>
        public static string ConvertToReal(XmlElement item, string value)
        {
            XmlNodeList list = item.SelectNodes("value");
            for (int i = 0; i < list.Count; i++)
            {
                string label = ((XmlElement)list[i]).GetAttribute("value");
                // Labels are compared ignoring case, and the first matching label decides the raw
                // value.
                if (string.Compare(value, label, true) == 0)
                {
                    return ((XmlElement)list[i]).GetAttribute("raw");
                }
            }
            return value;
        }

        /// <summary>
        /// Returns the labels of the item's &lt;value&gt; children in document order, without their
        /// raw values. The array is empty when the item has no such children.
        /// </summary>
        public static string[] GetItemValues(XmlElement item)
        {
            XmlNodeList list = item.SelectNodes("value");
            List<string> lst = new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                string raw = ((XmlElement)list[i]).GetAttribute("raw");
                lst.Add(((XmlElement)list[i]).GetAttribute("value"));
            }
            return lst.ToArray();
        }


        /// <summary>
        /// The row index picks the element from listElements, so this handler depends on the rows
        /// and the array having been built together.
        /// </summary>
        private void lvData_SubItemClicked(object sender, SubItemEventArgs e)
        {
            // Only the write column (index 3) can be edited.
            if (e.SubItem == 3)
            {
                XmlNodeList list = listElements[e.Item.Index].SelectNodes("value");
                // Items without a list of values are edited as free text in the numeric box. All
                // other items use a drop-down of "[raw]-label" entries.
                if (list.Count == 0)
                {
                    lvData.StartEditing(txtValue, e.Item, e.SubItem);
                }
                else
                {
                    string write = DataFeeder.GetItemAttribute(listElements[e.Item.Index], "write");
                    // The drop-down is rebuilt on each click, because every item carries its own
                    // list of values.
                    cmbValue.Items.Clear();
                    int indexelement = 0;
                    for (int i = 0; i < list.Count; i++)
                    {
                        string raw = ((XmlElement)list[i]).GetAttribute("raw");
                        if (string.Compare(write, raw, true) == 0)
                        {
                            indexelement = i;
                        }
                        // Entries use the same "[raw]-label" form as ConvertToWorld, which
                        // lvData_SubItemEndEditing later splits apart.
                        cmbValue.Items.Add("[" + raw + "]-" + ((XmlElement)list[i]).GetAttribute("value"));
                    }
                    // Preselects the entry matching the current write value. When none matches,
                    // the first entry is selected, and when several match, the last one wins.
                    cmbValue.SelectedIndex = indexelement;
                    lvData.StartEditing(cmbValue, e.Item, e.SubItem);
                }
            }
        }

        /// <summary>
        /// Stores the edited text in the element's write attribute, converting a label back to its
        /// raw value first. The device is not touched here.
        /// </summary>
        private void lvData_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {
            // Index -1 means the edited row no longer belongs to the list, so nothing is stored.
            if (e.Item.Index != -1)
            {
                // DisplayText is the text the editor committed, which is either the typed number
                // or the chosen drop-down entry.
                string text = e.DisplayText;
                if (listElements[e.Item.Index].SelectNodes("value").Count != 0 &&
                    !string.IsNullOrEmpty(text))
                {
                    // Strips the "[raw]-" prefix added by the drop-down, so "[2]-Auto" becomes
                    // "Auto" before ConvertToReal turns it back into "2".
                    string[] parts = text.Split(new string[] { "]-" }, StringSplitOptions.None);
                    // Text without "]-", such as a typed "5", gives a single part and is kept as
                    // it is.
                    if (parts.Length > 1)
                    {
                        text = "";
                        for (int i = 1; i < parts.Length; i++)
                        {
                            text += parts[i];
                        }
                    }
                }
                // For items with no <value> children, ConvertToReal finds no label, so the typed
                // text is stored unchanged.
                string raw = ConvertToReal(listElements[e.Item.Index], text);
                DataFeeder.SetItemAttribute(listElements[e.Item.Index], "write", raw);
            }
        }

        /// <summary>
        /// Only the first top-level item whose name contains "16" is shown, together with its child
        /// items. Every top-level item reached must carry a name attribute, because a missing one
        /// makes Attributes["name"] null.
        /// </summary>
        private void DisplayXmlProject()
        {
            // Clears both views, so calling this again rebuilds the tree from the current
            // settings.
            tvData.Nodes.Clear();
            lvData.Items.Clear();
            XmlNodeList items = cfg.settings.SelectNodes("root/item");
            TreeNode root = new TreeNode();
            foreach (XmlElement xe in items)
            {
                // Contains is an ordinal substring test, so names like "A16" and "160" both match.
                if (xe.Attributes["name"].Value.Contains("16"))
                {
                    root.Text = xe.Attributes["name"].Value;

                    tvData.Nodes.Add(root);
                    root.Tag = xe;
                    foreach (XmlElement child in xe.SelectNodes("item"))
                    {
                        // Every child item must also carry a name attribute, or Attributes["name"]
                        // is null.
                        TreeNode childNode = new TreeNode(child.Attributes["name"].Value.ToString());
                        childNode.Tag = child;
                        root.Nodes.Add(childNode);
                    }
                    // Only the first matching top-level item is shown. Later matches are skipped.
                    break;
                }
            }
            // Selecting the root raises tvData_AfterSelect, which fills the table.
            tvData.SelectedNode = root;
            // Expanding the root shows its groups at once without a click.
            root.Expand();
        }

        /// <summary>
        /// Opens a feeder for this read only and releases it afterwards. A missing feeder or a
        /// failed read counts as failure and disables the timer, which ends continuous polling.
        /// With no list it reports success without touching the device.
        /// </summary>
        private bool ReadCurrentList()
        {
            // fail stays false when listElements is null, so the method reports success without
            // opening a feeder.
            bool fail = false;
            if (listElements != null)
            {
                DataFeeder feeder = cfg.OpenFeeder(null);
                if (feeder != null)
                {
                    fail = !feeder.ReadXmlData(listElements);
                    // The feeder is released right after the read, so each poll opens a new one.
                    feeder.Uninit();
                }
                else
                {
                    fail = true;
                }
                if (fail)
                {
                    timer.Enabled = false;
                }
                
            }

            return !fail;

        }

        /// <summary>
        /// Collects the child items of every top-level item that has no id attribute. The result is
        /// empty when Program.project is null.
        /// </summary>
        private XmlElement[] GetAllParameters()
        {
            List<XmlElement> list = new List<XmlElement>();
            // Only Program.project is checked here, but the items are read from cfg.settings.
            if (Program.project != null)
            {
                foreach (XmlElement xe in cfg.settings.SelectNodes("root/item"))
                {
                    // Uses the same id-less rule that tvData_AfterSelect uses to enable read-all
                    // and write-all.
                    if (string.IsNullOrEmpty(xe.GetAttribute("id")))
                    {
                        // Only direct children are taken. Items nested deeper are not collected.
                        foreach (XmlElement child in xe.SelectNodes("item"))
                        {
                            list.Add(child);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// After confirmation, writes one fixed value to the device. Errors are shown, and the
        /// feeder is released in both cases.
        /// </summary>
        private void resetToolStripButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Выполнить сброс?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                DataFeeder feeder = cfg.OpenFeeder(null);
                // When no feeder can be opened, the click ends with no message.
                if (feeder != null)
                {
                    try
                    {
                        // The address and the value are fixed here, and the table is not refreshed
                        // afterwards.
                        feeder.WriteUInt16(49999, 1408);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    feeder.Uninit();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as resetToolStripButton_Click: confirmation, one fixed write,
        /// errors shown, and the feeder released. The difference is that it writes a single byte
        /// instead of a 16-bit value.
        /// </summary>
        private void resetFactoryToolStripButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Выполнить сброс на заводские?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                DataFeeder feeder = cfg.OpenFeeder(null);
                if (feeder != null)
                {
                    try
                    {
                        feeder.WriteByte(509, 9);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    feeder.Uninit();
                }
            }
        }


      
        /// <summary>
        /// Read-all and write-all are enabled only when neither the selected element nor its parent
        /// carries an id. For a top-level item, the parent is the document's root element.
        /// </summary>
        private void tvData_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A node without a Tag has no element behind it, so the table and listElements are
            // left as they were.
            if (e.Node.Tag != null)
            {
                XmlElement element = (XmlElement)e.Node.Tag;
                // The parent is cast to XmlElement, which holds for child items and for top-level
                // items under the document's root element.
                if ((string.IsNullOrEmpty(element.GetAttribute("id")))&&(string.IsNullOrEmpty(((XmlElement)(element.ParentNode)).GetAttribute("id"))))
                {
                    readAllToolStripButton.Enabled = true;
                    writeAllToolStripButton.Enabled = true;
                }
                else
                {
                    readAllToolStripButton.Enabled = false;
                    writeAllToolStripButton.Enabled = false;
                }
                // The rows are cleared before rebuilding. listElements is replaced only at the
                // end, and all of this runs on the UI thread, so no tick can see the two out of
                // step.
                lvData.Items.Clear();
                XmlNodeList children = element.SelectNodes("item");
                List<XmlElement> rowElements = new List<XmlElement>();
                // A group node gives one row per child item. A leaf node gives a single row for
                // itself. listElements is filled in the same order as the rows.
                if (children.Count != 0)
                {
                    foreach (XmlElement child in children)
                    {
                        ListViewItem item = new ListViewItem(new string[] {DataFeeder.GetItemAttribute(child,"number"),
                                                                                     DataFeeder.GetItemAttribute(child,"name"),
                                                                                     ConvertToWorld(child,DataFeeder.GetItemAttribute(child,"read")),
                                                                                     ConvertToWorld(child,DataFeeder.GetItemAttribute(child,"write")),
                                                                                     DataFeeder.GetItemAttribute(child,"range"),
                                                                                     ConvertToWorld(child,DataFeeder.GetItemAttribute(child,"default"))
                    });
                       if (AreDifferent(child, "read", "default"))
                       {
                           item.ForeColor = Color.Green;
                       }
                        lvData.Items.Add(item);
                        rowElements.Add(child);
                    }
                }
                else
                {
                    ListViewItem item = new ListViewItem(new string[] {DataFeeder.GetItemAttribute(element,"number"),
                                                                                     DataFeeder.GetItemAttribute(element,"name"),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"read")),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"write")),
                                                                                     DataFeeder.GetItemAttribute(element,"range"),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"default"))
                    });
                    if (AreDifferent(element, "read", "default"))
                       {
                           item.ForeColor = Color.Green;
                       }

                    lvData.Items.Add(item);
                    rowElements.Add(element);
                }

                // Assigning the array after the rows are built makes it match the rows in count
                // and order.
                listElements = rowElements.ToArray();
            }
        }

        /// <summary>
        /// Polling is paused so a timer tick does not read while this read is running. The timer's
        /// previous state is then restored.
        /// </summary>
        private void readToolStripButton_Click(object sender, EventArgs e)
        {
            // Closes any open editor first, so UpdateList does not overwrite a row while it is
            // still being edited.
            lvData.EndEditing(true);
            bool enabled = timer.Enabled;
            timer.Enabled = false;
            // The wait form covers only the device read, and it is disposed before the table is
            // redrawn.
            using (frmWait wait = new frmWait(this, true))
            {
                // The result is ignored. The timer state saved earlier is restored at the end, so
                // a failed read here does not stop polling, unlike a failed read from a tick.
                ReadCurrentList();
            }
            UpdateList();
            UpdateStatusBar();
            timer.Enabled = enabled;

        }

        /// <summary>
        /// Sends the whole current list to the device and then reads it back, with polling paused
        /// as in readToolStripButton_Click.
        /// </summary>
        private void writeToolStripButton_Click(object sender, EventArgs e)
        {
            lvData.EndEditing(true);
            bool enabled = timer.Enabled;
            timer.Enabled = false;

            using (frmWait wait = new frmWait(this, false))
            {
                if (listElements != null)
                {
                    // Uses OpenFeederEnableEeprom instead of OpenFeeder(null), unlike the read
                    // paths.
                    DataFeeder feeder = cfg.OpenFeederEnableEeprom();
                    if (feeder != null)
                    {
                        try
                        {
                            // When bit 11 of the value read from 50199 is set, the write is
                            // refused and an error message is shown.
                            if (!Convert.ToBoolean((feeder.ReadUInt16(50199) >> 11) & 1))
                            {
                                feeder.WriteXmlData(listElements);
                                // Reads back right after writing, so the table shows what the
                                // device now holds.
                                feeder.ReadXmlData(listElements);
                                UpdateList();
                            }
                            else
                            {
                                MessageBox.Show("Устройство работает. Запись невозможна.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            // After a failed write, polling stays off even if it was running
                            // before.
                            enabled = false;
                            MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        // The feeder is released after the try/catch, so this runs after an error
                        // too.
                        feeder.Uninit();
                    }
                }
            }

            UpdateStatusBar();
            // Polling returns to its earlier state unless the catch above cleared it. The status
            // bar is updated even when listElements was null and nothing was written.
            timer.Enabled = enabled;

        }

        /// <summary>
        /// Reads every parameter of every id-less group through the progress dialog, not only the
        /// group on screen. The polling timer is not paused here.
        /// </summary>
        private void readAllToolStripButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Прочитать все параметры?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                lvData.EndEditing(true);
                using (frmProgress progress = new frmProgress())
                {
                    progress.cfg = cfg;
                    progress.listElements = GetAllParameters();
                    progress.ShowDialog();
                }
                // UpdateList redraws only the rows on screen, from their elements. Those are the
                // same XmlElement objects handed to the progress dialog whenever the shown group
                // has no id.
                UpdateList();
            }
        }

        /// <summary>
        /// Mirrors readAllToolStripButton_Click but sends the elements' values to the device. It
        /// asks for its own confirmation.
        /// </summary>
        private void writeAllToolStripButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Записать все параметры?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                lvData.EndEditing(true);
                using (frmProgress progress = new frmProgress())
                {
                    progress.cfg = cfg;
                    progress.listElements = GetAllParameters();
                    // isRead = false makes the progress dialog write instead of read.
                    progress.isRead = false;
                    progress.ShowDialog();
                }
                UpdateList();
            }
        }

        /// <summary>
        /// Copies each raw read value into the write attribute. The row shows the read value in
        /// both columns.
        /// </summary>
        private void copyParamsToolStripButton_Click(object sender, EventArgs e)
        {
            if (listElements != null)
            {
                int row = 0;
                foreach (XmlElement element in listElements)
                {
                    string[] values = new string[]{DataFeeder.GetItemAttribute(element,"number"),
                                                                                     DataFeeder.GetItemAttribute(element,"name"),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"read")),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"read")),
                                                                                     DataFeeder.GetItemAttribute(element,"range"),
                                                                                     ConvertToWorld(element,DataFeeder.GetItemAttribute(element,"default"))
                    };
                    // The raw read value is copied, not the converted text, so the write attribute
                    // keeps the device's own form.
                    DataFeeder.SetItemAttribute(element, "write", DataFeeder.GetItemAttribute(element, "read"));
                    ListViewItem item = new ListViewItem(values);
                    if (AreDifferent(element, "read", "default"))
                    {
                        item.ForeColor = Color.Green;
                    }
                    // Rows are replaced by index, which keeps them aligned with listElements.
                    lvData.Items[row] = item;
                    row++;
                }
            }
        }

        /// <summary>
        /// Compares two attributes numerically after removing everything but digits, '-', '.' and
        /// ','. For example, "12,5 V" becomes "12.5": ',' is turned into '.' and parsed in the
        /// invariant culture. If either value is empty after stripping, they count as equal.
        /// </summary>
        private bool AreDifferent(XmlElement element, string param1, string param2)
        {
            string str1 = DataFeeder.GetItemAttribute(element, param1);
            string str2 = DataFeeder.GetItemAttribute(element, param2);
            // Strips units and labels. For example, "[2]-Auto" leaves "2-", which double.Parse
            // rejects with a FormatException.
            str1 = System.Text.RegularExpressions.Regex.Replace(str1, @"[^\d.,-]", string.Empty);
            str2 = System.Text.RegularExpressions.Regex.Replace(str2, @"[^\d.,-]", string.Empty);

            // Commas become dots before parsing, so "1,000" is read as 1, not as one thousand.
            if ((str1 != ""&&str2!="")&&(double.Parse(str1.Replace(',','.'), System.Globalization.CultureInfo.InvariantCulture) != double.Parse(str2.Replace(',','.'), System.Globalization.CultureInfo.InvariantCulture)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Toggles continuous polling every 3000 ms. One read is done at once, and the timer is
        /// started only if that read succeeds.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // The interval is set on every click, before any start.
            timer.Interval = 3000;
            ToolStripButton but = sender as ToolStripButton;
            // Checked is toggled here in code, and the text switches between the start and stop
            // captions to match.
            but.Checked = !but.Checked;
            if (but.Checked)
            {
                but.Text = "Остановить непрерывный опрос";
                // An immediate read gives fresh values without waiting for the first 3000 ms tick.
                if (update())
                {
                   timer.Start();
                }
                
            }
            else
            {
                but.Text ="Запустить непрерывный опрос";
                // Stopping the timer leaves the table showing the last values read.
                timer.Stop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container, if one exists, before the base form is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the tree on the left and the table on the right. Each column's Tag holds the
        /// weight that lvData_SizeChanged reads. cmbValue and txtValue start hidden and are the
        /// editors passed to lvData.StartEditing. Most toolbar buttons are hidden here, apart from
        /// read and the polling toggle.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWork));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tvData = new System.Windows.Forms.TreeView();
            this.cmbValue = new System.Windows.Forms.ComboBox();
            this.lvData = new Configurator.ListViewEx();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.txtValue = new Configurator.NumericTextBox();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.writeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.readAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.writeAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.resetToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.resetFactoryToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.copyParamsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 39);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tvData);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.cmbValue);
            this.splitContainer1.Panel2.Controls.Add(this.lvData);
            this.splitContainer1.Panel2.Controls.Add(this.txtValue);
            this.splitContainer1.Size = new System.Drawing.Size(692, 488);
            this.splitContainer1.SplitterDistance = 230;
            this.splitContainer1.TabIndex = 7;
            // 
            // tvData
            // 
            this.tvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvData.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tvData.Location = new System.Drawing.Point(0, 0);
            this.tvData.Name = "tvData";
            this.tvData.Size = new System.Drawing.Size(230, 488);
            this.tvData.TabIndex = 1;
            this.tvData.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvData_AfterSelect);
            // 
            // cmbValue
            // 
            this.cmbValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbValue.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.cmbValue.FormattingEnabled = true;
            this.cmbValue.Location = new System.Drawing.Point(116, 256);
            this.cmbValue.Name = "cmbValue";
            this.cmbValue.Size = new System.Drawing.Size(121, 28);
            this.cmbValue.TabIndex = 6;
            this.cmbValue.Visible = false;
            // 
            // lvData
            // 
            this.lvData.AllowColumnReorder = true;
            this.lvData.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader9,
            this.columnHeader10});
            this.lvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvData.DoubleClickActivation = false;
            this.lvData.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lvData.FullRowSelect = true;
            this.lvData.GridLines = true;
            this.lvData.Location = new System.Drawing.Point(0, 0);
            this.lvData.Name = "lvData";
            this.lvData.Size = new System.Drawing.Size(458, 488);
            this.lvData.TabIndex = 4;
            this.lvData.UseCompatibleStateImageBehavior = false;
            this.lvData.View = System.Windows.Forms.View.Details;
            this.lvData.SubItemClicked += new Configurator.SubItemEventHandler(this.lvData_SubItemClicked);
            this.lvData.SubItemEndEditing += new Configurator.SubItemEndEditingEventHandler(this.lvData_SubItemEndEditing);
            this.lvData.SizeChanged += new System.EventHandler(this.lvData_SizeChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Tag = "35";
            this.columnHeader1.Text = "№";
            this.columnHeader1.Width = 35;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Tag = "170";
            this.columnHeader2.Text = "Название";
            this.columnHeader2.Width = 170;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Tag = "65";
            this.columnHeader3.Text = "Чтение";
            this.columnHeader3.Width = 65;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Tag = "65";
            this.columnHeader4.Text = "Запись";
            this.columnHeader4.Width = 65;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Tag = "65";
            this.columnHeader9.Text = "Диапазон";
            this.columnHeader9.Width = 65;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Tag = "65";
            this.columnHeader10.Text = "Заводское";
            this.columnHeader10.Width = 65;
            // 
            // txtValue
            // 
            this.txtValue.AllowSpace = false;
            this.txtValue.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtValue.Location = new System.Drawing.Point(24, 118);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(100, 27);
            this.txtValue.TabIndex = 5;
            this.txtValue.Visible = false;
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripButton,
            this.toolStripButton1,
            this.writeToolStripButton,
            this.readAllToolStripButton,
            this.writeAllToolStripButton,
            this.resetToolStripButton,
            this.resetFactoryToolStripButton,
            this.copyParamsToolStripButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(692, 39);
            this.toolStrip.TabIndex = 6;
            this.toolStrip.Text = "ToolStrip";
            // 
            // readToolStripButton
            // 
            this.readToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.readToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("readToolStripButton.Image")));
            this.readToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.readToolStripButton.Name = "readToolStripButton";
            this.readToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.readToolStripButton.Text = "Считать данные";
            this.readToolStripButton.Click += new System.EventHandler(this.readToolStripButton_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = Configurator.Properties.Resources.clock1;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton1.Text = "Запустить непрерывный опрос";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // writeToolStripButton
            // 
            this.writeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.writeToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("writeToolStripButton.Image")));
            this.writeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.writeToolStripButton.Name = "writeToolStripButton";
            this.writeToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.writeToolStripButton.Text = "Записать данные";
            this.writeToolStripButton.Visible = false;
            this.writeToolStripButton.Click += new System.EventHandler(this.writeToolStripButton_Click);
            // 
            // readAllToolStripButton
            // 
            this.readAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.readAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("readAllToolStripButton.Image")));
            this.readAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.readAllToolStripButton.Name = "readAllToolStripButton";
            this.readAllToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.readAllToolStripButton.Text = "Считать все данные";
            this.readAllToolStripButton.Visible = false;
            this.readAllToolStripButton.Click += new System.EventHandler(this.readAllToolStripButton_Click);
            // 
            // writeAllToolStripButton
            // 
            this.writeAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.writeAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("writeAllToolStripButton.Image")));
            this.writeAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.writeAllToolStripButton.Name = "writeAllToolStripButton";
            this.writeAllToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.writeAllToolStripButton.Text = "Записать все данные";
            this.writeAllToolStripButton.Visible = false;
            this.writeAllToolStripButton.Click += new System.EventHandler(this.writeAllToolStripButton_Click);
            // 
            // resetToolStripButton
            // 
            this.resetToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.resetToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("resetToolStripButton.Image")));
            this.resetToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.resetToolStripButton.Name = "resetToolStripButton";
            this.resetToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.resetToolStripButton.Text = "Сброс";
            this.resetToolStripButton.Visible = false;
            this.resetToolStripButton.Click += new System.EventHandler(this.resetToolStripButton_Click);
            // 
            // resetFactoryToolStripButton
            // 
            this.resetFactoryToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.resetFactoryToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("resetFactoryToolStripButton.Image")));
            this.resetFactoryToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.resetFactoryToolStripButton.Name = "resetFactoryToolStripButton";
            this.resetFactoryToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.resetFactoryToolStripButton.Text = "Сброс на заводские";
            this.resetFactoryToolStripButton.Visible = false;
            this.resetFactoryToolStripButton.Click += new System.EventHandler(this.resetFactoryToolStripButton_Click);
            // 
            // copyParamsToolStripButton
            // 
            this.copyParamsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyParamsToolStripButton.Image = global::Configurator.Properties.Resources.copy;
            this.copyParamsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyParamsToolStripButton.Name = "copyParamsToolStripButton";
            this.copyParamsToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.copyParamsToolStripButton.Text = "Тиражировать параметры";
            this.copyParamsToolStripButton.Visible = false;
            this.copyParamsToolStripButton.Click += new System.EventHandler(this.copyParamsToolStripButton_Click);
            // 
            // frmWork
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 527);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmWork";
            this.ShowInTaskbar = false;
            this.Text = "Рабочие характеристики";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Free-text editor for the write column, used for items without a &lt;value&gt; list.
        /// </summary>
        private NumericTextBox txtValue;
        /// <summary>
        /// Table with the columns number, name, read, write, range and default. Column 3 is the
        /// only editable one.
        /// </summary>
        private ListViewEx lvData;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton readToolStripButton;
        private System.Windows.Forms.ToolStripButton writeToolStripButton;
        private System.Windows.Forms.ToolStripButton readAllToolStripButton;
        private System.Windows.Forms.ToolStripButton writeAllToolStripButton;
        private System.Windows.Forms.ToolStripButton resetToolStripButton;
        private System.Windows.Forms.ToolStripButton resetFactoryToolStripButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        /// <summary>
        /// Each node's Tag holds the XmlElement shown for that node.
        /// </summary>
        private System.Windows.Forms.TreeView tvData;
        /// <summary>
        /// Drop-down editor holding the "[raw]-label" entries of the clicked item.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbValue;
        private System.Windows.Forms.ToolStripButton copyParamsToolStripButton;
        /// <summary>
        /// Start and stop toggle for continuous polling, handled by toolStripButton1_Click.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButton1;

    }
}
