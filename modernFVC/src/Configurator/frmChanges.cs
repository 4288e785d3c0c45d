/*
 * Lists the device parameters whose read value differs from their default and lets the user edit,
 * read and write them. DisplayXmlProject builds a tree of groups from cfg.settings that hold such
 * parameters. Selecting a node fills lvData and listElements in the same order, and the edit
 * handlers map a row index straight to its element. The read, write, reset and copy buttons go
 * through a DataFeeder and then rebuild the tree and list from the updated XML. The export button
 * writes the same filtered parameters into a Word table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Configurator
{
	public partial class frmChanges : BaseForm
	{
		/// <summary>
		/// Backing elements of the lvData rows, kept in row order so that a row index is an index
		/// here; null until a node with a Tag has been selected.
		/// </summary>
		private XmlElement[] listElements;

		public frmChanges()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			DisplayXmlProject();
		}

		/// <summary>
		/// Rebuilds the tree each time the form becomes visible, not only on first load, so values
		/// changed elsewhere show up.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if( Visible )
				DisplayXmlProject();
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// Keeps the handler from acting again while it is setting column widths itself.
		/// </summary>
		bool Resizing = false;
		private void lvData_SizeChanged(object sender, EventArgs e)
		{
			if( !Resizing ) {
				Resizing = true;
				ListView lv = sender as ListView;
				if( lv != null ) {
					// Each Tag holds a designer width (35, 170 and four of 65, summing to 465);
					// widths are shared out in those proportions.
					float totalColumnWidth = 0;
					// Calculate the total column width.
					for( int i = 0; i < lv.Columns.Count; i++ )
						totalColumnWidth += Convert.ToInt32(lv.Columns[i].Tag);
					// Display each column at its relative size.
					for( int i = 0; i < lv.Columns.Count; i++ ) {
						float colPercentage = Convert.ToInt32(lv.Columns[i].Tag) / totalColumnWidth;
						// Example: at a client width of 458, column 2 gets 170/465 × 458 = 167.4,
						// truncated to 167.
						lv.Columns[i].Width = (int)(colPercentage * lv.ClientRectangle.Width);
					}
					Resizing = false;
				}
			}
		}

		/// <summary>
		/// Rebuilds the rows from listElements after a device read or write, so parameters that now
		/// match their default drop out.
		/// </summary>
		private void UpdateList()
		{
			lvData.Items.Clear();
			// Elements whose rows are dropped below leave listElements too, so rows and elements stay in step.
			listElements = listElements?.Where(item => AreDifferent(item, "read", "default")).ToArray();
			if( listElements != null )
				foreach( XmlElement item in listElements ) {
					// After the filter above every element passes this test, so each element gets
					// exactly one row.
					if( AreDifferent(item, "read", "default") ) {
						ListViewItem lvi = new ListViewItem(new string[] { DataFeeder.GetItemAttribute(item, "number"), DataFeeder.GetItemAttribute(item, "name"), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "write")), DataFeeder.GetItemAttribute(item, "range"), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "default")) });
						lvi.ForeColor = System.Drawing.Color.Green;
						lvData.Items.Add(lvi);
					}
				}
		}

		/// <summary>
		/// Maps a raw value to "[raw]-label" using the first child value element whose raw
		/// attribute matches case-insensitively, e.g. raw "2" with label "Auto" gives "[2]-Auto";
		/// with no match or no children the input comes back unchanged.
		/// </summary>
		public static string ConvertToWorld(XmlElement item, string value)
		{
			XmlNodeList nodes = item.SelectNodes("value");
			for( int i = 0; i < nodes.Count; i++ ) {
				string raw = ((XmlElement)nodes[i]).GetAttribute("raw");
				if( string.Compare(value, raw, true) == 0 ) {
					return "[" + raw + "]-" + ((XmlElement)nodes[i]).GetAttribute("value");
				}
			}
			return value;
		}

		/// <summary>
		/// Inverse of ConvertToWorld: a label such as "Auto" maps back to its raw "2", and text
		/// matching no label, such as a typed number, is returned as given.
		/// </summary>
		public static string ConvertToReal(XmlElement item, string value)
		{
			XmlNodeList nodes = item.SelectNodes("value");
			for( int i = 0; i < nodes.Count; i++ ) {
				string label = ((XmlElement)nodes[i]).GetAttribute("value");
				if( string.Compare(value, label, true) == 0 ) {
					return ((XmlElement)nodes[i]).GetAttribute("raw");
				}
			}
			return value;
		}

		/// <summary>
		/// Returns the labels of the child value elements in document order, or an empty array when
		/// there are none.
		/// </summary>
		public static string[] GetItemValues(XmlElement item)
		{
			XmlNodeList nodes = item.SelectNodes("value");
			List<string> values = new List<string>();
			for( int i = 0; i < nodes.Count; i++ ) {
				values.Add(((XmlElement)nodes[i]).GetAttribute("value"));
			}
			return values.ToArray();
		}

		private void lvData_SubItemClicked(object sender, SubItemEventArgs e)
		{
			// Only sub-item 3, the write column, is editable.
			if( e.SubItem == 3 ) {
				XmlNodeList values = listElements[e.Item.Index].SelectNodes("value");
				// Parameters without value children are edited as free numbers in the numeric text
				// box.
				if( values.Count == 0 ) {
					lvData.StartEditing(txtValue, e.Item, e.SubItem);
					return;
				}

				string val = DataFeeder.GetItemAttribute(listElements[e.Item.Index], "write");
				cmbValue.Items.Clear();
				// Preselects the entry whose raw matches the current write value, falling back to
				// the first entry when none does.
				int selInd = 0;
				for( int i = 0; i < values.Count; i++ ) {
					string raw = ((XmlElement)values[i]).GetAttribute("raw");
					if( string.Compare(val, raw, true) == 0 )
						selInd = i;
					cmbValue.Items.Add("[" + raw + "]-" + ((XmlElement)values[i]).GetAttribute("value"));
				}
				cmbValue.SelectedIndex = selInd;
				lvData.StartEditing(cmbValue, e.Item, e.SubItem);
			}
		}

		/// <summary>
		/// Turns the edited text back into a raw value and stores it as the element's write
		/// attribute.
		/// </summary>
		private void lvData_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
			if( e.Item.Index != -1 )//если не новый
			{
				string value = e.DisplayText;
				if( (listElements[e.Item.Index].SelectNodes("value").Count != 0) && !string.IsNullOrEmpty(value) ) {
					// Example: "[2]-Auto" splits into "[2" and "Auto"; the pieces after the first
					// are joined into "Auto", which ConvertToReal turns into "2".
					string[] parts = value.Split(new string[] { "]-" }, StringSplitOptions.None);
					if( parts.Length > 1 ) {
						value = "";
						for( int i = 1; i < parts.Length; i++ )
							value += parts[i];
					}
				}
				string raw = ConvertToReal(listElements[e.Item.Index], value);
				DataFeeder.SetItemAttribute(listElements[e.Item.Index], "write", raw);
			}
		}

		/// <summary>
		/// Builds the tree as a root node, then one node per id-less group that has at least one
		/// differing item, with only those items as children; Tags carry the XmlElements that
		/// tvData_AfterSelect reads.
		/// </summary>
		private void DisplayXmlProject()
		{
			tvData.Nodes.Clear();
			lvData.Items.Clear();
			XmlNodeList nodesGroup = cfg.settings.SelectNodes("root/item");
			TreeNode root = new TreeNode("Измененные параметры");
			tvData.Nodes.Add(root);

			//Создание дерева
			foreach( XmlElement itemGroup in nodesGroup ) {
				// Groups with a non-empty id are skipped here, in GetAllParameters and in the Word
				// export.
				if( itemGroup.GetAttribute("id").Length == 0 ) {
					TreeNode groupNode = new TreeNode(itemGroup.Attributes["name"].Value.ToString());
					groupNode.Tag = itemGroup;
					XmlNodeList nodesItem = itemGroup.SelectNodes("item");
					bool hasChanges = false;
					foreach( XmlElement item in nodesItem ) {
						TreeNode itemNode = new TreeNode(item.Attributes["name"].Value.ToString());
						itemNode.Tag = item;
						if( AreDifferent(item, "read", "default") ) {
							groupNode.Nodes.Add(itemNode);
							hasChanges = true;
						}
					}
					if( hasChanges )
						root.Nodes.Add(groupNode);
				}
			}
			root.Expand();
		}

		/// <summary>
		/// Reads only the elements of the current list from the device, then releases the feeder;
		/// nothing happens if no feeder opens.
		/// </summary>
		private void ReadCurrentList()
		{
			if( listElements != null ) {
				DataFeeder dfDevice = cfg.OpenFeeder(null);
				if( dfDevice != null ) {
					dfDevice.ReadXmlData(listElements);
					dfDevice.Uninit();
				}
			}
		}

		/// <summary>
		/// Collects every item of every id-less group, changed or not, for the read-all and
		/// write-all dialogs; empty when Program.project is null.
		/// </summary>
		private XmlElement[] GetAllParameters()
		{
			List<XmlElement> outList = new List<XmlElement>();
			if( Program.project != null ) {
				XmlNodeList nodesGroup = cfg.settings.SelectNodes("root/item");

				foreach( XmlElement itemGroup in nodesGroup ) {
					if( string.IsNullOrEmpty(itemGroup.GetAttribute("id")) ) {
						XmlNodeList nodesItem = itemGroup.SelectNodes("item");
						foreach( XmlElement item in nodesItem ) {
							outList.Add(item);
						}
					}
				}
			}
			return outList.ToArray();
		}

		/// <summary>
		/// After confirmation, writes 0x0580 to address 49999; Uninit follows the catch, so the
		/// feeder is released whether or not the write fails.
		/// </summary>
		private void resetToolStripButton_Click(object sender, EventArgs e)
		{
			if( MessageBox.Show("Выполнить сброс?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes ) {
				DataFeeder dfDevice = cfg.OpenFeeder(null);
				if( dfDevice != null ) {
					try {
						dfDevice.WriteUInt16(49999, 0x0580);
					} catch( Exception ex ) {
						MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					dfDevice.Uninit();
				}
			}
		}

		/// <summary>
		/// Same pattern as the reset above, writing byte 9 to address 509.
		/// </summary>
		private void resetFactoryToolStripButton_Click(object sender, EventArgs e)
		{
			if( MessageBox.Show("Выполнить сброс на заводские?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes ) {
				DataFeeder dfDevice = cfg.OpenFeeder(null);
				if( dfDevice != null ) {
					try {
						dfDevice.WriteByte(509, 9);
					} catch( Exception ex ) {
						MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					dfDevice.Uninit();
				}
			}
		}

		private void tvData_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if( e.Node.Tag != null ) {
				XmlElement item = (XmlElement)e.Node.Tag;
				// Read all and write all are enabled only when neither the selected element nor
				// its parent has an id.
				if( string.IsNullOrEmpty(item.GetAttribute("id")) && string.IsNullOrEmpty(((XmlElement)item.ParentNode).GetAttribute("id")) ) {
					readAllToolStripButton.Enabled = true;
					writeAllToolStripButton.Enabled = true;
				} else {
					readAllToolStripButton.Enabled = false;
					writeAllToolStripButton.Enabled = false;
				}
				lvData.Items.Clear();
				XmlNodeList nodesItem = item.SelectNodes("item");
				List<XmlElement> sel = new List<XmlElement>();
				// A group node lists its differing children, and a leaf lists itself if it
				// differs; sel grows in step with the rows so listElements matches them.
				if( nodesItem.Count != 0 ) {
					foreach( XmlElement child in nodesItem ) {
						if( AreDifferent(child, "read", "default") ) {
							ListViewItem lvi = new ListViewItem(new string[] { DataFeeder.GetItemAttribute(child, "number"), DataFeeder.GetItemAttribute(child, "name"), ConvertToWorld(child, DataFeeder.GetItemAttribute(child, "read")), ConvertToWorld(child, DataFeeder.GetItemAttribute(child, "write")), DataFeeder.GetItemAttribute(child, "range"), ConvertToWorld(child, DataFeeder.GetItemAttribute(child, "default")) });
							lvi.ForeColor = System.Drawing.Color.Green;
							lvData.Items.Add(lvi);
							sel.Add(child);
						}
					}
				} else if( AreDifferent(item, "read", "default") ) {
					ListViewItem lvi = new ListViewItem(new string[] { DataFeeder.GetItemAttribute(item, "number"), DataFeeder.GetItemAttribute(item, "name"), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "write")), DataFeeder.GetItemAttribute(item, "range"), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "default")) });
					lvi.ForeColor = System.Drawing.Color.Green;
					lvData.Items.Add(lvi);
					sel.Add(item);
				}
				listElements = sel.ToArray();
			}
		}

		private void readToolStripButton_Click(object sender, EventArgs e)
		{
			// Closes any open cell edit before the list is rebuilt.
			lvData.EndEditing(true);
			// The timer is paused for the device exchange and restored to its previous state
			// afterwards.
			bool en = timer.Enabled;
			timer.Enabled = false;
			using( new frmWait(this, true) ) {
				ReadCurrentList();
			}
			UpdateList();
			UpdateStatusBar();
			timer.Enabled = en;
		}

		private void writeToolStripButton_Click(object sender, EventArgs e)
		{
			lvData.EndEditing(true);
			bool en = timer.Enabled;
			timer.Enabled = false;
			using( new frmWait(this, false) ) {
				if( listElements != null ) {
					// The feeder comes from OpenFeederEnableEeprom, not OpenFeeder.
					DataFeeder dfDevice = cfg.OpenFeederEnableEeprom();
					if( dfDevice != null ) {
						try {
							// Bit 11 of the word at 50199 decides whether writing proceeds; e.g.
							// 0x0800 refuses it and 0x07FF allows it.
							if( !Convert.ToBoolean((dfDevice.ReadUInt16(50199) >> 11) & 0x1) ) {
								dfDevice.WriteXmlData(listElements);
								// The values are read back after writing, and the tree and list
								// are rebuilt from what the device returned.
								dfDevice.ReadXmlData(listElements);
								DisplayXmlProject();
								UpdateList();
							} else
								MessageBox.Show("Устройство работает. Запись невозможна.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
						} catch( Exception ex ) {
							// After a failed exchange the timer stays off instead of being
							// restored.
							en = false;
							MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						dfDevice.Uninit();
					}
				}
			}
			UpdateStatusBar();
			timer.Enabled = en;
		}

		private void readAllToolStripButton_Click(object sender, EventArgs e)
		{
			if( MessageBox.Show("Прочитать все параметры?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes ) {
				lvData.EndEditing(true);
				using( frmProgress frmDlg = new frmProgress() ) {
					frmDlg.cfg = cfg;
					// The progress dialog works through every parameter, not just the listed ones,
					// and the tree and list are rebuilt once it closes.
					frmDlg.listElements = GetAllParameters();
					frmDlg.ShowDialog();
				}
				DisplayXmlProject();
				UpdateList();
			}
		}

		private void writeAllToolStripButton_Click(object sender, EventArgs e)
		{
			if( MessageBox.Show("Записать все параметры?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes ) {
				lvData.EndEditing(true);
				using( frmProgress frmDlg = new frmProgress() ) {
					frmDlg.cfg = cfg;
					frmDlg.listElements = GetAllParameters();
					// Setting isRead to false is the only difference from the read-all handler.
					frmDlg.isRead = false;
					frmDlg.ShowDialog();
				}
				DisplayXmlProject();
				UpdateList();
			}
		}

		/// <summary>
		/// For each differing element, copies read into write and replaces rows by position, so it
		/// depends on the rows matching listElements one to one.
		/// </summary>
		private void copyParamsToolStripButton_Click(object sender, EventArgs e)
		{
			if( listElements != null ) {
				int cnt = 0;
				foreach( XmlElement item in listElements ) {
					if( AreDifferent(item, "read", "default") ) {
						string[] values = new string[] { DataFeeder.GetItemAttribute(item, "number"), DataFeeder.GetItemAttribute(item, "name"), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read")), DataFeeder.GetItemAttribute(item, "range"), ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "default")) };
						// Copies read into write (on the item "ref" names), then replaces the visible
						// rows in order, one per differing item.
						DataFeeder.SetItemAttribute(item, "write", DataFeeder.GetItemAttribute(item, "read"));
						ListViewItem lvi = new ListViewItem(values);
						lvi.ForeColor = System.Drawing.Color.Green;
						lvData.Items[cnt] = lvi;
						cnt++;
					}
				}
			}
		}

		/// <summary>
		/// Strips every character except digits, '-', '.' and ',' from both attributes, turns ','
		/// into '.' and compares the results as invariant doubles. Example: read "12.5 A" and
		/// default "12,50" both become 12.5, so they count as equal and the item is hidden. If either side is empty
		/// after stripping, the result is false, so items that were never read stay out of the
		/// tree, the list and the Word export.
		/// </summary>
		private bool AreDifferent(XmlElement element, string param1, string param2)
		{
			string param1Value = DataFeeder.GetItemAttribute(element, param1);
			string param2Value = DataFeeder.GetItemAttribute(element, param2);
			param1Value = System.Text.RegularExpressions.Regex.Replace(param1Value, @"[^\d.,-]", string.Empty);
			param2Value = System.Text.RegularExpressions.Regex.Replace(param2Value, @"[^\d.,-]", string.Empty);
			// Stripping can leave text such as "-" or "1.2.3", which double.Parse rejects with a
			// FormatException that is not caught here.
			if( (param1Value != "") && (param2Value != "") &&
				((double.Parse(param1Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) != (double.Parse(param2Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)))) )
				return true;
			return false;
		}

		/// <summary>
		/// Exports differing parameters from all id-less groups, not just the current list, into a
		/// new Word document and shows it unsaved; any error ends in a message box.
		/// </summary>
		private void toolStripSave_Click(object sender, EventArgs e)
		{
			try {
				Microsoft.Office.Interop.Word.Application wordApp = new Microsoft.Office.Interop.Word.Application();
				object missing = System.Type.Missing;
				Microsoft.Office.Interop.Word.Document wordDoc = wordApp.Documents.Add(ref missing, ref missing, ref missing, ref missing);
				//Добавим в него текст
				Microsoft.Office.Interop.Word.Paragraph par = wordDoc.Content.Paragraphs.Add(ref missing);
				par.Range.Text = this.Text;
				par.Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
				par.Range.InsertParagraphAfter();
				//Добавим таблицу в тот же документ
				Microsoft.Office.Interop.Word.Table table = wordDoc.Tables.Add(par.Range, 1, 5, ref missing, ref missing);
				//Выберем стиль таблицы
				table.Borders.Enable = 1;
				table.Cell(1, 1).Range.Text = "№";
				table.Cell(1, 2).Range.Text = "Имя параметра";
				table.Cell(1, 3).Range.Text = "Значение";
				table.Cell(1, 4).Range.Text = "Диапазон";
				table.Cell(1, 5).Range.Text = "Заводское значение";

				XmlNodeList nodesGroup = cfg.settings.SelectNodes("root/item");

				foreach( XmlElement itemGroup in nodesGroup ) {
					if( itemGroup.GetAttribute("id").Length == 0 ) {
						XmlNodeList nodesItem = itemGroup.SelectNodes("item");
						foreach( XmlElement item in nodesItem ) {
							if( AreDifferent(item, "read", "default") ) {
								Microsoft.Office.Interop.Word.Rows rows = table.Rows;
								int count;
								object obj = Type.Missing;
								rows.Add(ref obj);
								// The row just added is the last one, so the row count is its
								// index.
								count = table.Rows.Count;
								table.Cell(count, 1).Range.Text = item.Attributes["number"].Value.ToString();
								table.Cell(count, 2).Range.Text = item.Attributes["name"].Value.ToString();
								// The value column shows the read value, not the write value.
								table.Cell(count, 3).Range.Text = ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "read"));
								table.Cell(count, 4).Range.Text = item.Attributes["range"].Value.ToString();
								table.Cell(count, 5).Range.Text = ConvertToWorld(item, DataFeeder.GetItemAttribute(item, "default"));
							}
						}
					}
				}
				// Centers every cell, the header included, and turns off wrapping.
				foreach( Microsoft.Office.Interop.Word.Row row in table.Rows ) {
					foreach( Microsoft.Office.Interop.Word.Cell cell in row.Cells ) {
						//Center *all* the Cells
						cell.Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
						cell.WordWrap = false;
					}
				}
				//Определим видимость документа Word
				wordApp.Visible = true;
			} catch( Exception ex ) {
				MessageBox.Show("Ошибка формирования документа " + ex.Message);
			}
		}
	}
}
