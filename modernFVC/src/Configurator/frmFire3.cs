/*
 * Reads and writes a device's fire-mode settings through a feeder object from cfg: one of five
 * mode choices, a percent setpoint and four clip flags. ReadFireData runs when the form is first
 * shown and from the read button, and WriteFireData runs from the write button. Each opens a
 * feeder, does all transfers inside one try block, shows any exception in a message box and then
 * calls Uninit.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace Configurator
{
	public partial class frmFire3 : BaseForm
	{
		public frmFire3()
		{
			InitializeComponent();
			
		}

		
		private void readToolStripButton_Click(object sender, EventArgs e)
		{
			// The prior timer state is saved so that a timer that was off before the click stays
			// off afterwards.
			var timerWasEnabled = timer.Enabled;
			timer.Enabled = false;
			ReadFireData();
			UpdateStatusBar();
			timer.Enabled = timerWasEnabled;
			
		}

		private void writeToolStripButton_Click(object sender, EventArgs e)
		{
			var timerWasEnabled = timer.Enabled;
			timer.Enabled = false;
			WriteFireData();
			UpdateStatusBar();
			timer.Enabled = timerWasEnabled;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}



		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			timer.Enabled = false;
		}

		private void ReadFireData()
		{
			using (var wait = new frmWait(this, true))
			{
				var feeder = cfg.OpenFeeder();
				if (feeder != null)
				{
					try
					{
						// All five buttons are cleared first, and the switch below then checks
						// exactly one, since its default case catches every other value.
						rbFireStart.Checked = rbFireReverse.Checked = rbFireDisabled.Checked = rbFireStop.Checked=rbFireAllowStart.Checked = false;
						var fire = feeder.ReadByte(23999);
						switch (fire)
						{
							case 1:
								rbFireStart.Checked = true;
								break;
							case 2:
								rbFireReverse.Checked = true;
								break;
							case 3:
								rbFireStop.Checked = true;
								break;
							case 4:
								rbFireAllowStart.Checked = true;
								break;
							// Any code other than 1 to 4 selects Disabled, including the 0 that
							// WriteFireData writes for it.
							default:
								rbFireDisabled.Checked = true;
								break;	
						}


												
						// The raw value is shown as a plain number with invariant formatting, so
						// 75 appears as "75".
						txtFireTask.Text  = (feeder.ReadInt16(24049) * 1.0).ToString(CultureInfo.InvariantCulture) ;
						
						// A clip box is checked only when its byte equals 37, and WriteFireData
						// writes 37 or 0 to these same four addresses.
						if (feeder.ReadByte(5099)==37)
						{
							chkClip18.Checked = true;
						}
						else
						{
							chkClip18.Checked = false;
						}

						if (feeder.ReadByte(5109) == 37)
						{
							chkClip19.Checked = true;
						}
						else
						{
							chkClip19.Checked = false;
						}

						if (feeder.ReadByte(5119) == 37)
						{
							chkClip27.Checked = true;
						}
						else
						{
							chkClip27.Checked = false;
						}

						if (feeder.ReadByte(5129) == 37)
						{
							chkClip29.Checked = true;
						}
						else
						{
							chkClip29.Checked = false;
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, 
							MessageBoxIcon.Error);
					}
					// This call sits after the catch, so it also runs when a transfer has failed
					// and the error has been shown.
					feeder.Uninit();
				}
			}
		}

		private void WriteFireData()
		{
			using (var wait = new frmWait(this, false))
			{
				var feeder = cfg.OpenFeederEnableEeprom();
				if (feeder != null)
				{
					try
					{
						// These codes mirror ReadFireData's switch, and 0 is written when Disabled
						// or no button is checked.
						byte fire = 0;
						if (rbFireStart.Checked) fire = 1;
						else if (rbFireReverse.Checked) fire = 2;
						else if (rbFireStop.Checked) fire = 3;
						else if (rbFireAllowStart.Checked) fire = 4;
						feeder.WriteByte(23999, fire);


						// The cast to short truncates any fraction, so 75.9 is written as 75.
						feeder.WriteInt16(24049, ((short)((double) txtFireTask.DecimalValue/1.0)));


						if (chkClip18.Checked)
						{
							feeder.WriteByte(5099,37);
						}
						else
						{
							feeder.WriteByte(5099, 00);
						}

						if (chkClip19.Checked)
						{
							feeder.WriteByte(5109, 37);
						}
						else
						{
							feeder.WriteByte(5109, 00);
						}

						if (chkClip27.Checked)
						{
							feeder.WriteByte(5119, 37);
						}
						else
						{
							feeder.WriteByte(5119, 00);
						}

						if (chkClip29.Checked)
						{
							feeder.WriteByte(5129, 37);
						}
						else
						{
							feeder.WriteByte(5129, 00);
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
					feeder.Uninit();
				}
			}
		}

		private void frmFire3_Shown(object sender, EventArgs e)
		{
			ReadFireData();
		}









	}
}
