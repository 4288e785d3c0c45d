/*
 * Polls a device and sends it commands through the DataFeeder that cfg.OpenFeeder returns, opening
 * a fresh feeder for each action and releasing it with Uninit. On load, the child items of the
 * 'remotecontrol' settings node are collected into listElements. update then reads them through
 * the feeder and fills the readings, the ramp times, the reference-source radio buttons and the
 * status checkboxes from address 50199. The inherited timer calls update over and over. The
 * command buttons and the slider switch the timer off before writing and back on only after a
 * successful write. Each item's position in listElements decides what it means, so the order of
 * items in the settings file must match the indexes used here.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Timers;

namespace Configurator
{
	/// <summary>
	/// Remote-control dialog whose device I/O all runs on the UI thread, from load, timer ticks and
	/// control events.
	/// </summary>
	public class frmRemoteControl3 : BaseForm
	{
		/// <summary>
		/// Null until FillParams finds the node. update reads positions 0 to 7 and writes 5 and 6,
		/// and rbCheckedChanged writes position 7.
		/// </summary>
		private XmlElement[] listElements;

		/// <summary>
		/// Set by TextChanged on either ramp-time box, including when update itself assigns the
		/// box. It is cleared once the next update has written the items.
		/// </summary>
		private bool txtChanged;

		/// <summary>
		/// Freed in Dispose when disposing is true and the container was created.
		/// </summary>
		private IContainer components;

		private System.Windows.Forms.GroupBox groupBox1;

		private System.Windows.Forms.GroupBox groupBox2;

		private System.Windows.Forms.CheckBox chkRc15;

		private System.Windows.Forms.CheckBox chkRc14;

		private System.Windows.Forms.CheckBox chkRc13;

		private System.Windows.Forms.CheckBox chkRc11;

		private System.Windows.Forms.CheckBox chkRc10;

		private System.Windows.Forms.CheckBox chkRc9;

		private System.Windows.Forms.CheckBox chkRc8;

		private System.Windows.Forms.CheckBox chkRc7;

		private System.Windows.Forms.CheckBox chkRc3;

		private System.Windows.Forms.CheckBox chkRc2;

		private System.Windows.Forms.CheckBox chkRc1;

		private System.Windows.Forms.CheckBox chkRc0;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.TrackBar tbRc;

		private System.Windows.Forms.Button btnRcStop;

		private System.Windows.Forms.Button btnRcFastStop;

		private System.Windows.Forms.Button btnRcDef3;

		private System.Windows.Forms.Button btnRcDef2;

		private System.Windows.Forms.Button btnRcDef1;

		private System.Windows.Forms.Button btnRcPostV;

		private System.Windows.Forms.Button btnRcReverse;

		private System.Windows.Forms.Button btnRcStart;

		private System.Windows.Forms.Label label9;

		private System.Windows.Forms.TextBox txtStopTime1;

		private System.Windows.Forms.Label label8;

		private System.Windows.Forms.TextBox txtStartTime1;

		private System.Windows.Forms.Label label7;

		private System.Windows.Forms.TextBox txtPower;

		private System.Windows.Forms.Label label6;

		private System.Windows.Forms.Label label5;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.Label label3;

		private System.Windows.Forms.TextBox txtFrequency2;

		private System.Windows.Forms.TextBox txtVoltage;

		private System.Windows.Forms.TextBox txtCurrent;

		private System.Windows.Forms.TextBox txtFrequency;

		private System.Windows.Forms.GroupBox groupBox3;

		private System.Windows.Forms.RadioButton rbI33;

		private System.Windows.Forms.RadioButton rbA60;

		private System.Windows.Forms.RadioButton rbA53;

		private System.Windows.Forms.RadioButton rbNone;

		private System.Windows.Forms.RadioButton rbRS485;

		private System.Windows.Forms.RadioButton rbLPO1;

		private System.Windows.Forms.GroupBox groupBox4;

		private System.Windows.Forms.Label label10;

		private System.Windows.Forms.Label label11;

		private System.Windows.Forms.Label label12;

		private System.Windows.Forms.Label label14;

		private System.Windows.Forms.Label label13;

		/// <summary>
		/// Only builds the controls. The device is first touched in OnLoad.
		/// </summary>
		public frmRemoteControl3()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// FillParams must run first, because update indexes listElements.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.FillParams();
			this.update(true);
		}

		/// <summary>
		/// Collects the child items of the 'remotecontrol' node in file order. Without that node
		/// listElements stays null.
		/// </summary>
		private void FillParams()
		{
			// The XPath searches the whole settings document, and when several items carry this id
			// the first in document order is used.
			XmlElement remoteControl = (XmlElement)cfg.settings.SelectSingleNode("//item[@id='remotecontrol']");
			if (remoteControl != null)
			{
				// Takes only direct child 'item' elements, so deeper items never get a position in
				// listElements.
				XmlNodeList items = remoteControl.SelectNodes("item");
				List<XmlElement> elements = new List<XmlElement>();
				if (items.Count != 0)
				{
					foreach (XmlElement item in items)
					{
						string[] attributes = new string[6];
						attributes[0] = DataFeeder.GetItemAttribute(item, "number");
						attributes[1] = DataFeeder.GetItemAttribute(item, "name");
						attributes[2] = DataFeeder.GetItemAttribute(item, "read");
						attributes[3] = DataFeeder.GetItemAttribute(item, "write");
						attributes[4] = DataFeeder.GetItemAttribute(item, "range");
						attributes[5] = DataFeeder.GetItemAttribute(item, "default");
						elements.Add(item);
					}
				}
				// A node with no child items gives an empty array, not null. update then fills no
				// text boxes but still reads the status word.
				this.listElements = elements.ToArray();
			}
		}

		/// <summary>
		/// Stops polling so no tick runs against the closed form.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Runs after base.OnClosed. A tick that is already running finishes, because the
			// handler runs on the UI thread.
			this.timer.Enabled = false;
		}

		/// <summary>
		/// Every command button writes one fixed word to address 49999. Polling is paused during
		/// the write and resumed only if it succeeded. If there is no feeder or the write throws,
		/// polling stays off.
		/// </summary>
		private void btnRcStart_Click(object sender, EventArgs e)
		{
			bool written = false;
			// Stopping the timer before opening the feeder keeps a poll tick from starting while
			// the command is being sent.
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 1148);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				// Runs whether the write succeeded or threw, since the catch shows the message and
				// does not rethrow.
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Same pattern as btnRcStart_Click. 33916 is the only command word above 32767, and as a
		/// constant it still converts implicitly to UInt16.
		/// </summary>
		private void btnRcReverse_Click(object sender, EventArgs e)
		{
			bool written = false;
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 33916);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Same pattern as btnRcStart_Click, with its own fixed word.
		/// </summary>
		private void btnRcPostV_Click(object sender, EventArgs e)
		{
			bool written = false;
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 1404);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Same pattern as btnRcStart_Click. The three preset buttons send 1149, 1150 and 1151 in
		/// turn.
		/// </summary>
		private void btnRcDef1_Click(object sender, EventArgs e)
		{
			bool written = false;
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 1149);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		private void btnRcDef2_Click(object sender, EventArgs e)
		{
			bool written = false;
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 1150);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		private void btnRcDef3_Click(object sender, EventArgs e)
		{
			bool written = false;
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 1151);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Same pattern as btnRcStart_Click, with its own fixed word.
		/// </summary>
		private void btnRcFastStop_Click(object sender, EventArgs e)
		{
			bool written = false;
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 1132);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Same pattern as btnRcStart_Click, with its own fixed word.
		/// </summary>
		private void btnRcStop_Click(object sender, EventArgs e)
		{
			bool written = false;
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(49999, 1140);
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Sends the slider position to address 50009 when the mouse is released, not while
		/// dragging. The range is 0 to 16384, marked 0% to 100%, so 8192 is 50%. Every value in
		/// that range fits a UInt16.
		/// </summary>
		private void tbRc_MouseUp(object sender, MouseEventArgs e)
		{
			bool written = false;
			// MouseUp fires for any mouse button, even when the thumb did not move, so the same
			// value can be sent again. Moving the slider with the keyboard changes Value but sends
			// nothing.
			this.timer.Enabled = false;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				try
				{
					dataFeeder.WriteUInt16(50009, Convert.ToUInt16(this.tbRc.Value));
					written = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				dataFeeder.Uninit();
			}
			if (written)
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Refreshes the form from the device through the XML items. Returns true when the feeder
		/// cannot be opened, ReadXmlData fails or the status read throws; timer_Tick then leaves
		/// polling off. The result is false only after a successful status read.
		/// </summary>
		private bool update(bool fullUpdate)
		{
			// Starts as true, so a null feeder returns true without touching the form.
			bool failed = true;
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				// Pending ramp-time edits go out before ReadXmlData, so the read brings back the
				// new values instead of overwriting the boxes with the old ones. txtChanged is
				// cleared even if setting an attribute threw.
				if (this.txtChanged)
				{
					try
					{
						DataFeeder.SetItemAttribute(this.listElements[5], "write", this.txtStartTime1.Text);
						DataFeeder.SetItemAttribute(this.listElements[6], "write", this.txtStopTime1.Text);
					}
					catch (Exception ex)
					{
						this.timer.Enabled = false;
						MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					// Sends every item in listElements, not only items 5 and 6, and its result is
					// not checked.
					dataFeeder.WriteXmlData(this.listElements);
					this.txtChanged = false;
				}
				// Returns before any control is updated. The timer is not switched off here, so
				// the caller decides what happens next.
				if (!dataFeeder.ReadXmlData(this.listElements))
				{
					dataFeeder.Uninit();
					return true;
				}
				// Positions are fixed by the order of the items in the settings file: 0 to 4 are
				// read-only readings, 5 and 6 are the ramp times and 7 is the reference source.
				// Items past 7 are ignored.
				for (int index = 0; index < this.listElements.Length; index++)
				{
					// The loop assumes listElements is not null. With the node missing, Length
					// throws.
					XmlElement element = this.listElements[index];
					switch (index)
					{
					case 0:
						this.txtFrequency.Text = DataFeeder.GetItemAttribute(element, "read");
						continue;
					case 1:
						this.txtCurrent.Text = DataFeeder.GetItemAttribute(element, "read");
						continue;
					case 2:
						this.txtVoltage.Text = DataFeeder.GetItemAttribute(element, "read");
						continue;
					case 3:
						this.txtFrequency2.Text = DataFeeder.GetItemAttribute(element, "read");
						continue;
					case 4:
						this.txtPower.Text = DataFeeder.GetItemAttribute(element, "read");
						continue;
					// Assigning a different text raises TextChanged, which sets txtChanged, so the
					// next poll writes the value just read back to the device.
					case 5:
						this.txtStartTime1.Text = DataFeeder.GetItemAttribute(element, "read");
						continue;
					case 6:
						this.txtStopTime1.Text = DataFeeder.GetItemAttribute(element, "read");
						continue;
					case 7:
						break;
					default:
						continue;
					}
					// A code not listed here leaves the radio buttons as they were. A non-numeric
					// value makes Convert.ToInt16 throw outside any try here, so the exception
					// leaves update.
					switch (Convert.ToInt16(DataFeeder.GetItemAttribute(element, "read")))
					{
					case 0:
						this.rbNone.Checked = true;
						continue;
					case 1:
						this.rbA53.Checked = true;
						continue;
					case 2:
						this.rbA60.Checked = true;
						continue;
					case 7:
						this.rbI33.Checked = true;
						continue;
					case 11:
						this.rbRS485.Checked = true;
						continue;
					case 21:
						break;
					default:
						continue;
					}
					// rbLPO1 is hidden by InitializeComponent, so code 21 leaves no visible button
					// checked in the group.
					this.rbLPO1.Checked = true;
				}
				try
				{
					// Each checkbox mirrors one bit of the status word; bits 4 to 6 and 12 are not
					// shown. For example, 0x0803 checks chkRc0, chkRc1 and chkRc11.
					ushort status = dataFeeder.ReadUInt16(50199);
					this.chkRc0.Checked = Convert.ToBoolean(status & 1);
					this.chkRc1.Checked = Convert.ToBoolean(status >> 1 & 1);
					this.chkRc2.Checked = Convert.ToBoolean(status >> 2 & 1);
					this.chkRc3.Checked = Convert.ToBoolean(status >> 3 & 1);
					this.chkRc7.Checked = Convert.ToBoolean(status >> 7 & 1);
					this.chkRc8.Checked = Convert.ToBoolean(status >> 8 & 1);
					this.chkRc9.Checked = Convert.ToBoolean(status >> 9 & 1);
					this.chkRc10.Checked = Convert.ToBoolean(status >> 10 & 1);
					this.chkRc11.Checked = Convert.ToBoolean(status >> 11 & 1);
					this.chkRc13.Checked = Convert.ToBoolean(status >> 13 & 1);
					this.chkRc14.Checked = Convert.ToBoolean(status >> 14 & 1);
					this.chkRc15.Checked = Convert.ToBoolean(status >> 15 & 1);
					failed = false;
				}
				catch (Exception ex)
				{
					this.timer.Enabled = false;
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				// On the first load, every item just read is written back.
				if (fullUpdate)
				{
					// Runs whether or not the status read succeeded.
					dataFeeder.WriteXmlData(this.listElements);
				}
				dataFeeder.Uninit();
			}
			return failed;
		}

		/// <summary>
		/// Reads the given items and writes them only if the read succeeded. Returns true when the
		/// read failed and nothing was written.
		/// </summary>
		private bool write(XmlElement[] listElements)
		{
			// A null feeder gives false, the same result as a successful write.
			DataFeeder dataFeeder = cfg.OpenFeeder(null);
			if (dataFeeder != null)
			{
				// The read comes first, and on failure nothing is sent.
				if (!dataFeeder.ReadXmlData(listElements))
				{
					dataFeeder.Uninit();
					return true;
				}
				dataFeeder.WriteXmlData(listElements);
				dataFeeder.Uninit();
			}
			return false;
		}

		/// <summary>
		/// The timer is stopped for the duration of the poll so ticks do not overlap. It restarts
		/// only when update reports no read failure.
		/// </summary>
		public override void timer_Tick(object sender, EventArgs e)
		{
			this.timer.Enabled = false;
			// update(false) skips the full write-back that the first load does.
			if (!this.update(false))
			{
				this.timer.Enabled = true;
			}
		}

		/// <summary>
		/// Shared by both ramp-time boxes. It only marks a change; the write happens on the next
		/// tick.
		/// </summary>
		private void txt_TextChanged(object sender, EventArgs e)
		{
			this.txtChanged = true;
		}

		/// <summary>
		/// Wired to MouseClick, so picking a source with the keyboard writes nothing. Maps the
		/// clicked button's name to the value written to item 7; a name that matches none writes 0.
		/// </summary>
		private void rbCheckedChanged(object sender, MouseEventArgs e)
		{
			Control control = (Control)sender;
			// Needs at least eight items. With fewer items, or a null list, this throws before
			// anything is written.
			XmlElement sourceItem = this.listElements[7];
			// Stays 0 when the name matches none of the six buttons, so an unknown button selects
			// the same code as rbNone.
			int source = 0;
			string name = control.Name;
			if (name != null)
			{
				if (!(name == "rbNone"))
				{
					if (!(name == "rbA53"))
					{
						if (!(name == "rbA60"))
						{
							if (!(name == "rbI33"))
							{
								if (!(name == "rbRS485"))
								{
									if (name == "rbLPO1")
									{
										source = 21;
									}
								}
								else
								{
									source = 11;
								}
							}
							else
							{
								source = 7;
							}
						}
						else
						{
							source = 2;
						}
					}
					else
					{
						source = 1;
					}
				}
				else
				{
					source = 0;
				}
			}
			// For example, clicking rbRS485 stores "11" in the item's write attribute, and write
			// then sends only this one item.
			DataFeeder.SetItemAttribute(sourceItem, "write", source.ToString());
			// The timer keeps running during this write, and the result of write is not used.
			this.write(new XmlElement[]
			{
				sourceItem
			});
		}

		/// <summary>
		/// Lets through only the digits 0 to 9, backspace and '.'; any other key is swallowed.
		/// </summary>
		private void txtStartTime1_KeyPress(object sender, KeyPressEventArgs e)
		{
			// '/' and ':' sit just below '0' and just above '9', so the range covers exactly the
			// digits. For example, '5' passes and ',' is swallowed. The same handler is attached
			// to txtStopTime1.
			if ((e.KeyChar > '/' && e.KeyChar < ':') || e.KeyChar == '\b' || e.KeyChar == '.')
			{
				return;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Frees the designer container before the base form disposes its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout and attaches the handlers: TextChanged and KeyPress on both ramp
		/// boxes, MouseClick on each radio button, MouseUp on the slider and Click on each command
		/// button. The slider keeps its default Minimum of 0.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(Configurator.frmRemoteControl3));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtStartTime1 = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtStopTime1 = new System.Windows.Forms.TextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.rbI33 = new System.Windows.Forms.RadioButton();
			this.rbA60 = new System.Windows.Forms.RadioButton();
			this.rbA53 = new System.Windows.Forms.RadioButton();
			this.rbNone = new System.Windows.Forms.RadioButton();
			this.rbLPO1 = new System.Windows.Forms.RadioButton();
			this.rbRS485 = new System.Windows.Forms.RadioButton();
			this.label7 = new System.Windows.Forms.Label();
			this.txtPower = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtFrequency2 = new System.Windows.Forms.TextBox();
			this.txtVoltage = new System.Windows.Forms.TextBox();
			this.txtCurrent = new System.Windows.Forms.TextBox();
			this.txtFrequency = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chkRc15 = new System.Windows.Forms.CheckBox();
			this.chkRc14 = new System.Windows.Forms.CheckBox();
			this.chkRc13 = new System.Windows.Forms.CheckBox();
			this.chkRc11 = new System.Windows.Forms.CheckBox();
			this.chkRc10 = new System.Windows.Forms.CheckBox();
			this.chkRc9 = new System.Windows.Forms.CheckBox();
			this.chkRc8 = new System.Windows.Forms.CheckBox();
			this.chkRc7 = new System.Windows.Forms.CheckBox();
			this.chkRc3 = new System.Windows.Forms.CheckBox();
			this.chkRc2 = new System.Windows.Forms.CheckBox();
			this.chkRc1 = new System.Windows.Forms.CheckBox();
			this.chkRc0 = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tbRc = new System.Windows.Forms.TrackBar();
			this.btnRcStop = new System.Windows.Forms.Button();
			this.btnRcFastStop = new System.Windows.Forms.Button();
			this.btnRcDef3 = new System.Windows.Forms.Button();
			this.btnRcDef2 = new System.Windows.Forms.Button();
			this.btnRcDef1 = new System.Windows.Forms.Button();
			this.btnRcPostV = new System.Windows.Forms.Button();
			this.btnRcReverse = new System.Windows.Forms.Button();
			this.btnRcStart = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.tbRc.BeginInit();
			this.SuspendLayout();
			this.groupBox1.Controls.Add(this.groupBox4);
			this.groupBox1.Controls.Add(this.groupBox3);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.txtPower);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.txtFrequency2);
			this.groupBox1.Controls.Add(this.txtVoltage);
			this.groupBox1.Controls.Add(this.txtCurrent);
			this.groupBox1.Controls.Add(this.txtFrequency);
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.groupBox1.Location = new System.Drawing.Point(331, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(489, 496);
			this.groupBox1.TabIndex = 50;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Параметры двигателя";
			this.groupBox4.Controls.Add(this.label9);
			this.groupBox4.Controls.Add(this.txtStartTime1);
			this.groupBox4.Controls.Add(this.label8);
			this.groupBox4.Controls.Add(this.txtStopTime1);
			this.groupBox4.Location = new System.Drawing.Point(12, 342);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(183, 154);
			this.groupBox4.TabIndex = 38;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Разгон/Замедление";
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(6, 80);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(182, 20);
			this.label9.TabIndex = 32;
			this.label9.Text = "Время замедления (сек) ";
			this.txtStartTime1.Location = new System.Drawing.Point(9, 48);
			this.txtStartTime1.Name = "txtStartTime1";
			this.txtStartTime1.Size = new System.Drawing.Size(169, 27);
			this.txtStartTime1.TabIndex = 29;
			this.txtStartTime1.TextChanged += new System.EventHandler(this.txt_TextChanged);
			this.txtStartTime1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtStartTime1_KeyPress);
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(6, 28);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(154, 20);
			this.label8.TabIndex = 30;
			this.label8.Text = "Время разгона (сек) ";
			this.txtStopTime1.Location = new System.Drawing.Point(9, 100);
			this.txtStopTime1.Name = "txtStopTime1";
			this.txtStopTime1.Size = new System.Drawing.Size(169, 27);
			this.txtStopTime1.TabIndex = 31;
			this.txtStopTime1.TextChanged += new System.EventHandler(this.txt_TextChanged);
			this.txtStopTime1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtStartTime1_KeyPress);
			this.groupBox3.Controls.Add(this.rbI33);
			this.groupBox3.Controls.Add(this.rbA60);
			this.groupBox3.Controls.Add(this.rbA53);
			this.groupBox3.Controls.Add(this.rbNone);
			this.groupBox3.Controls.Add(this.rbLPO1);
			this.groupBox3.Controls.Add(this.rbRS485);
			this.groupBox3.Location = new System.Drawing.Point(205, 342);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(271, 154);
			this.groupBox3.TabIndex = 37;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Источник задания";
			this.rbI33.AutoSize = true;
			this.rbI33.Location = new System.Drawing.Point(17, 83);
			this.rbI33.Name = "rbI33";
			this.rbI33.Size = new System.Drawing.Size(167, 24);
			this.rbI33.TabIndex = 26;
			this.rbI33.TabStop = true;
			this.rbI33.Text = "испульсный вход 29";
			this.rbI33.UseVisualStyleBackColor = true;
			this.rbI33.MouseClick += new System.Windows.Forms.MouseEventHandler(this.rbCheckedChanged);
			this.rbA60.AutoSize = true;
			this.rbA60.Location = new System.Drawing.Point(17, 63);
			this.rbA60.Name = "rbA60";
			this.rbA60.Size = new System.Drawing.Size(168, 24);
			this.rbA60.TabIndex = 25;
			this.rbA60.TabStop = true;
			this.rbA60.Text = "аналоговый вход 54";
			this.rbA60.UseVisualStyleBackColor = true;
			this.rbA60.MouseClick += new System.Windows.Forms.MouseEventHandler(this.rbCheckedChanged);
			this.rbA53.AutoSize = true;
			this.rbA53.Location = new System.Drawing.Point(17, 44);
			this.rbA53.Name = "rbA53";
			this.rbA53.Size = new System.Drawing.Size(168, 24);
			this.rbA53.TabIndex = 24;
			this.rbA53.TabStop = true;
			this.rbA53.Text = "аналоговый вход 53";
			this.rbA53.UseVisualStyleBackColor = true;
			this.rbA53.MouseClick += new System.Windows.Forms.MouseEventHandler(this.rbCheckedChanged);
			this.rbNone.AutoSize = true;
			this.rbNone.Location = new System.Drawing.Point(17, 23);
			this.rbNone.Name = "rbNone";
			this.rbNone.Size = new System.Drawing.Size(187, 24);
			this.rbNone.TabIndex = 23;
			this.rbNone.TabStop = true;
			this.rbNone.Text = "нет источника задания";
			this.rbNone.UseVisualStyleBackColor = true;
			this.rbNone.MouseClick += new System.Windows.Forms.MouseEventHandler(this.rbCheckedChanged);
			this.rbLPO1.AutoSize = true;
			this.rbLPO1.Location = new System.Drawing.Point(17, 124);
			this.rbLPO1.Name = "rbLPO1";
			this.rbLPO1.Size = new System.Drawing.Size(173, 24);
			this.rbLPO1.TabIndex = 22;
			this.rbLPO1.TabStop = true;
			this.rbLPO1.Text = "потенциометр ЛПО1";
			this.rbLPO1.UseVisualStyleBackColor = true;
			this.rbLPO1.Visible = false;
			this.rbLPO1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.rbCheckedChanged);
			this.rbRS485.AutoSize = true;
			this.rbRS485.Location = new System.Drawing.Point(17, 103);
			this.rbRS485.Name = "rbRS485";
			this.rbRS485.Size = new System.Drawing.Size(153, 24);
			this.rbRS485.TabIndex = 21;
			this.rbRS485.TabStop = true;
			this.rbRS485.Text = "интерфейс RS-485";
			this.rbRS485.UseVisualStyleBackColor = true;
			this.rbRS485.MouseClick += new System.Windows.Forms.MouseEventHandler(this.rbCheckedChanged);
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(19, 21);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(118, 20);
			this.label7.TabIndex = 28;
			this.label7.Text = "Мощность (кВт)";
			this.txtPower.Location = new System.Drawing.Point(22, 41);
			this.txtPower.Name = "txtPower";
			this.txtPower.ReadOnly = true;
			this.txtPower.Size = new System.Drawing.Size(169, 27);
			this.txtPower.TabIndex = 27;
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(18, 221);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(89, 20);
			this.label6.TabIndex = 26;
			this.label6.Text = "Частота (%)";
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(18, 170);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(122, 20);
			this.label5.TabIndex = 25;
			this.label5.Text = "Напряжение (В)";
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(18, 121);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(57, 20);
			this.label4.TabIndex = 24;
			this.label4.Text = "Ток (А)";
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(18, 71);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(93, 20);
			this.label3.TabIndex = 23;
			this.label3.Text = "Частота (Гц)";
			this.txtFrequency2.Location = new System.Drawing.Point(21, 242);
			this.txtFrequency2.Name = "txtFrequency2";
			this.txtFrequency2.ReadOnly = true;
			this.txtFrequency2.Size = new System.Drawing.Size(169, 27);
			this.txtFrequency2.TabIndex = 22;
			this.txtVoltage.Location = new System.Drawing.Point(21, 192);
			this.txtVoltage.Name = "txtVoltage";
			this.txtVoltage.ReadOnly = true;
			this.txtVoltage.Size = new System.Drawing.Size(169, 27);
			this.txtVoltage.TabIndex = 21;
			this.txtCurrent.Location = new System.Drawing.Point(21, 141);
			this.txtCurrent.Name = "txtCurrent";
			this.txtCurrent.ReadOnly = true;
			this.txtCurrent.Size = new System.Drawing.Size(169, 27);
			this.txtCurrent.TabIndex = 20;
			this.txtFrequency.Location = new System.Drawing.Point(21, 91);
			this.txtFrequency.Name = "txtFrequency";
			this.txtFrequency.ReadOnly = true;
			this.txtFrequency.Size = new System.Drawing.Size(169, 27);
			this.txtFrequency.TabIndex = 19;
			this.groupBox2.Controls.Add(this.chkRc15);
			this.groupBox2.Controls.Add(this.chkRc14);
			this.groupBox2.Controls.Add(this.chkRc13);
			this.groupBox2.Controls.Add(this.chkRc11);
			this.groupBox2.Controls.Add(this.chkRc10);
			this.groupBox2.Controls.Add(this.chkRc9);
			this.groupBox2.Controls.Add(this.chkRc8);
			this.groupBox2.Controls.Add(this.chkRc7);
			this.groupBox2.Controls.Add(this.chkRc3);
			this.groupBox2.Controls.Add(this.chkRc2);
			this.groupBox2.Controls.Add(this.chkRc1);
			this.groupBox2.Controls.Add(this.chkRc0);
			this.groupBox2.Location = new System.Drawing.Point(201, 22);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(275, 320);
			this.groupBox2.TabIndex = 8;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Состояние";
			this.chkRc15.AutoSize = true;
			this.chkRc15.Enabled = false;
			this.chkRc15.Location = new System.Drawing.Point(17, 278);
			this.chkRc15.Name = "chkRc15";
			this.chkRc15.Size = new System.Drawing.Size(240, 24);
			this.chkRc15.TabIndex = 8;
			this.chkRc15.Text = "Предупреждение о перегреве";
			this.chkRc15.UseVisualStyleBackColor = true;
			this.chkRc14.AutoSize = true;
			this.chkRc14.Enabled = false;
			this.chkRc14.Location = new System.Drawing.Point(17, 255);
			this.chkRc14.Name = "chkRc14";
			this.chkRc14.Size = new System.Drawing.Size(135, 24);
			this.chkRc14.TabIndex = 8;
			this.chkRc14.Text = "Предел по току";
			this.chkRc14.UseVisualStyleBackColor = true;
			this.chkRc13.AutoSize = true;
			this.chkRc13.Enabled = false;
			this.chkRc13.Location = new System.Drawing.Point(17, 233);
			this.chkRc13.Name = "chkRc13";
			this.chkRc13.Size = new System.Drawing.Size(256, 24);
			this.chkRc13.TabIndex = 8;
			this.chkRc13.Text = "Предупреждение о напряжении";
			this.chkRc13.UseVisualStyleBackColor = true;
			this.chkRc11.AutoSize = true;
			this.chkRc11.Enabled = false;
			this.chkRc11.Location = new System.Drawing.Point(17, 210);
			this.chkRc11.Name = "chkRc11";
			this.chkRc11.Size = new System.Drawing.Size(76, 24);
			this.chkRc11.TabIndex = 8;
			this.chkRc11.Text = "Работа";
			this.chkRc11.UseVisualStyleBackColor = true;
			this.chkRc10.AutoSize = true;
			this.chkRc10.Enabled = false;
			this.chkRc10.Location = new System.Drawing.Point(17, 188);
			this.chkRc10.Name = "chkRc10";
			this.chkRc10.Size = new System.Drawing.Size(193, 24);
			this.chkRc10.TabIndex = 7;
			this.chkRc10.Text = "В частотном диапазоне";
			this.chkRc10.UseVisualStyleBackColor = true;
			this.chkRc9.AutoSize = true;
			this.chkRc9.Enabled = false;
			this.chkRc9.Location = new System.Drawing.Point(17, 167);
			this.chkRc9.Name = "chkRc9";
			this.chkRc9.Size = new System.Drawing.Size(195, 24);
			this.chkRc9.TabIndex = 6;
			this.chkRc9.Text = "Автоматический режим";
			this.chkRc9.UseVisualStyleBackColor = true;
			this.chkRc8.AutoSize = true;
			this.chkRc8.Enabled = false;
			this.chkRc8.Location = new System.Drawing.Point(17, 146);
			this.chkRc8.Name = "chkRc8";
			this.chkRc8.Size = new System.Drawing.Size(109, 24);
			this.chkRc8.TabIndex = 5;
			this.chkRc8.Text = "На задании";
			this.chkRc8.UseVisualStyleBackColor = true;
			this.chkRc7.AutoSize = true;
			this.chkRc7.Enabled = false;
			this.chkRc7.Location = new System.Drawing.Point(17, 124);
			this.chkRc7.Name = "chkRc7";
			this.chkRc7.Size = new System.Drawing.Size(150, 24);
			this.chkRc7.TabIndex = 4;
			this.chkRc7.Text = "Предупреждение";
			this.chkRc7.UseVisualStyleBackColor = true;
			this.chkRc3.AutoSize = true;
			this.chkRc3.Enabled = false;
			this.chkRc3.Location = new System.Drawing.Point(17, 102);
			this.chkRc3.Name = "chkRc3";
			this.chkRc3.Size = new System.Drawing.Size(161, 24);
			this.chkRc3.TabIndex = 3;
			this.chkRc3.Text = "Аварийный сигнал";
			this.chkRc3.UseVisualStyleBackColor = true;
			this.chkRc2.AutoSize = true;
			this.chkRc2.Enabled = false;
			this.chkRc2.Location = new System.Drawing.Point(17, 80);
			this.chkRc2.Name = "chkRc2";
			this.chkRc2.Size = new System.Drawing.Size(187, 24);
			this.chkRc2.TabIndex = 2;
			this.chkRc2.Text = "Нет останова выбегом";
			this.chkRc2.UseVisualStyleBackColor = true;
			this.chkRc1.AutoSize = true;
			this.chkRc1.Enabled = false;
			this.chkRc1.Location = new System.Drawing.Point(17, 57);
			this.chkRc1.Name = "chkRc1";
			this.chkRc1.Size = new System.Drawing.Size(124, 24);
			this.chkRc1.TabIndex = 1;
			this.chkRc1.Text = "Привод готов";
			this.chkRc1.UseVisualStyleBackColor = true;
			this.chkRc0.AutoSize = true;
			this.chkRc0.Enabled = false;
			this.chkRc0.Location = new System.Drawing.Point(17, 35);
			this.chkRc0.Name = "chkRc0";
			this.chkRc0.Size = new System.Drawing.Size(164, 24);
			this.chkRc0.TabIndex = 0;
			this.chkRc0.Text = "Управление готово";
			this.chkRc0.UseVisualStyleBackColor = true;
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.label2.Location = new System.Drawing.Point(276, 434);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 20);
			this.label2.TabIndex = 49;
			this.label2.Text = "0%";
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.label1.Location = new System.Drawing.Point(276, 57);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(45, 20);
			this.label1.TabIndex = 48;
			this.label1.Text = "100%";
			this.tbRc.LargeChange = 1000;
			this.tbRc.Location = new System.Drawing.Point(225, 57);
			this.tbRc.Maximum = 16384;
			this.tbRc.Name = "tbRc";
			this.tbRc.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.tbRc.Size = new System.Drawing.Size(45, 397);
			this.tbRc.SmallChange = 100;
			this.tbRc.TabIndex = 47;
			this.tbRc.TickFrequency = 1000;
			this.tbRc.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.tbRc.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbRc_MouseUp);
			this.btnRcStop.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcStop.Location = new System.Drawing.Point(12, 407);
			this.btnRcStop.Name = "btnRcStop";
			this.btnRcStop.Size = new System.Drawing.Size(198, 42);
			this.btnRcStop.TabIndex = 46;
			this.btnRcStop.Text = "Останов выбегом\r\n";
			this.btnRcStop.UseVisualStyleBackColor = true;
			this.btnRcStop.Click += new System.EventHandler(this.btnRcStop_Click);
			this.btnRcFastStop.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcFastStop.Location = new System.Drawing.Point(12, 357);
			this.btnRcFastStop.Name = "btnRcFastStop";
			this.btnRcFastStop.Size = new System.Drawing.Size(198, 42);
			this.btnRcFastStop.TabIndex = 45;
			this.btnRcFastStop.Text = "Быстрый Стоп\r\n";
			this.btnRcFastStop.UseVisualStyleBackColor = true;
			this.btnRcFastStop.Click += new System.EventHandler(this.btnRcFastStop_Click);
			this.btnRcDef3.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcDef3.Location = new System.Drawing.Point(12, 307);
			this.btnRcDef3.Name = "btnRcDef3";
			this.btnRcDef3.Size = new System.Drawing.Size(198, 42);
			this.btnRcDef3.TabIndex = 44;
			this.btnRcDef3.Text = "Предустанов.Значение 3";
			this.btnRcDef3.UseVisualStyleBackColor = true;
			this.btnRcDef3.Click += new System.EventHandler(this.btnRcDef3_Click);
			this.btnRcDef2.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcDef2.Location = new System.Drawing.Point(12, 257);
			this.btnRcDef2.Name = "btnRcDef2";
			this.btnRcDef2.Size = new System.Drawing.Size(198, 42);
			this.btnRcDef2.TabIndex = 43;
			this.btnRcDef2.Text = "Предустанов.Значение 2";
			this.btnRcDef2.UseVisualStyleBackColor = true;
			this.btnRcDef2.Click += new System.EventHandler(this.btnRcDef2_Click);
			this.btnRcDef1.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcDef1.Location = new System.Drawing.Point(12, 207);
			this.btnRcDef1.Name = "btnRcDef1";
			this.btnRcDef1.Size = new System.Drawing.Size(198, 42);
			this.btnRcDef1.TabIndex = 42;
			this.btnRcDef1.Text = "Предустанов.Значение 1";
			this.btnRcDef1.UseVisualStyleBackColor = true;
			this.btnRcDef1.Click += new System.EventHandler(this.btnRcDef1_Click);
			this.btnRcPostV.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcPostV.Location = new System.Drawing.Point(12, 157);
			this.btnRcPostV.Name = "btnRcPostV";
			this.btnRcPostV.Size = new System.Drawing.Size(198, 42);
			this.btnRcPostV.TabIndex = 41;
			this.btnRcPostV.Text = "Пост.част.";
			this.btnRcPostV.UseVisualStyleBackColor = true;
			this.btnRcPostV.Click += new System.EventHandler(this.btnRcPostV_Click);
			this.btnRcReverse.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcReverse.Location = new System.Drawing.Point(12, 107);
			this.btnRcReverse.Name = "btnRcReverse";
			this.btnRcReverse.Size = new System.Drawing.Size(198, 42);
			this.btnRcReverse.TabIndex = 40;
			this.btnRcReverse.Text = "Реверс";
			this.btnRcReverse.UseVisualStyleBackColor = true;
			this.btnRcReverse.Click += new System.EventHandler(this.btnRcReverse_Click);
			this.btnRcStart.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.btnRcStart.Location = new System.Drawing.Point(12, 57);
			this.btnRcStart.Name = "btnRcStart";
			this.btnRcStart.Size = new System.Drawing.Size(198, 42);
			this.btnRcStart.TabIndex = 39;
			this.btnRcStart.Text = "Пуск";
			this.btnRcStart.UseVisualStyleBackColor = true;
			this.btnRcStart.Click += new System.EventHandler(this.btnRcStart_Click);
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.label10.Location = new System.Drawing.Point(276, 240);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(37, 20);
			this.label10.TabIndex = 51;
			this.label10.Text = "50%";
			this.label11.AutoSize = true;
			this.label11.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.label11.Location = new System.Drawing.Point(276, 330);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(37, 20);
			this.label11.TabIndex = 52;
			this.label11.Text = "25%";
			this.label12.AutoSize = true;
			this.label12.Font = new System.Drawing.Font("Segoe UI", 11.25f);
			this.label12.Location = new System.Drawing.Point(276, 148);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(37, 20);
			this.label12.TabIndex = 53;
			this.label12.Text = "75%";
			this.label14.AutoSize = true;
			this.label14.Font = new System.Drawing.Font("Segoe UI", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			this.label14.Location = new System.Drawing.Point(195, 12);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(118, 20);
			this.label14.TabIndex = 58;
			this.label14.Text = "Задание RS-485";
			this.label13.AutoSize = true;
			this.label13.Font = new System.Drawing.Font("Segoe UI", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			this.label13.Location = new System.Drawing.Point(12, 12);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(134, 20);
			this.label13.TabIndex = 57;
			this.label13.Text = "Командное слово";
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(831, 520);
			base.Controls.Add(this.label14);
			base.Controls.Add(this.label13);
			base.Controls.Add(this.label12);
			base.Controls.Add(this.label11);
			base.Controls.Add(this.label10);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.tbRc);
			base.Controls.Add(this.btnRcStop);
			base.Controls.Add(this.btnRcFastStop);
			base.Controls.Add(this.btnRcDef3);
			base.Controls.Add(this.btnRcDef2);
			base.Controls.Add(this.btnRcDef1);
			base.Controls.Add(this.btnRcPostV);
			base.Controls.Add(this.btnRcReverse);
			base.Controls.Add(this.btnRcStart);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.Name = "frmRemoteControl3";
			base.ShowInTaskbar = false;
			this.Text = "Удаленное управление";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.tbRc.EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
