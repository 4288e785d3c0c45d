namespace Configurator
{
	partial class frmFire3
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFire3));
			this.gbFire = new System.Windows.Forms.GroupBox();
			this.gbClip = new System.Windows.Forms.GroupBox();
			this.chkClip29 = new System.Windows.Forms.CheckBox();
			this.chkClip18 = new System.Windows.Forms.CheckBox();
			this.chkClip27 = new System.Windows.Forms.CheckBox();
			this.chkClip19 = new System.Windows.Forms.CheckBox();
			this.txtFireTask = new Configurator.NumericTextBox();
			this.label92 = new System.Windows.Forms.Label();
			this.label97 = new System.Windows.Forms.Label();
			this.rbFireAllowStart = new System.Windows.Forms.RadioButton();
			this.rbFireStop = new System.Windows.Forms.RadioButton();
			this.rbFireDisabled = new System.Windows.Forms.RadioButton();
			this.rbFireReverse = new System.Windows.Forms.RadioButton();
			this.rbFireStart = new System.Windows.Forms.RadioButton();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.writeToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.gbFire.SuspendLayout();
			this.gbClip.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbFire
			// 
			this.gbFire.Controls.Add(this.gbClip);
			this.gbFire.Controls.Add(this.txtFireTask);
			this.gbFire.Controls.Add(this.label92);
			this.gbFire.Controls.Add(this.label97);
			this.gbFire.Controls.Add(this.rbFireAllowStart);
			this.gbFire.Controls.Add(this.rbFireStop);
			this.gbFire.Controls.Add(this.rbFireDisabled);
			this.gbFire.Controls.Add(this.rbFireReverse);
			this.gbFire.Controls.Add(this.rbFireStart);
			this.gbFire.Font = new System.Drawing.Font("Segoe UI", 11.25F);
			this.gbFire.Location = new System.Drawing.Point(10, 42);
			this.gbFire.Name = "gbFire";
			this.gbFire.Size = new System.Drawing.Size(619, 220);
			this.gbFire.TabIndex = 2;
			this.gbFire.TabStop = false;
			this.gbFire.Text = "Работа в режиме пожара";
			// 
			// gbClip
			// 
			this.gbClip.Controls.Add(this.chkClip29);
			this.gbClip.Controls.Add(this.chkClip18);
			this.gbClip.Controls.Add(this.chkClip27);
			this.gbClip.Controls.Add(this.chkClip19);
			this.gbClip.Location = new System.Drawing.Point(28, 135);
			this.gbClip.Name = "gbClip";
			this.gbClip.Size = new System.Drawing.Size(448, 69);
			this.gbClip.TabIndex = 60;
			this.gbClip.TabStop = false;
			this.gbClip.Text = "Клемма пожарного режима";
			// 
			// chkClip29
			// 
			this.chkClip29.AutoSize = true;
			this.chkClip29.Location = new System.Drawing.Point(328, 26);
			this.chkClip29.Name = "chkClip29";
			this.chkClip29.Size = new System.Drawing.Size(103, 24);
			this.chkClip29.TabIndex = 59;
			this.chkClip29.Text = "Клемма 29";
			this.chkClip29.UseVisualStyleBackColor = true;
			// 
			// chkClip18
			// 
			this.chkClip18.AutoSize = true;
			this.chkClip18.Location = new System.Drawing.Point(10, 26);
			this.chkClip18.Name = "chkClip18";
			this.chkClip18.Size = new System.Drawing.Size(103, 24);
			this.chkClip18.TabIndex = 59;
			this.chkClip18.Text = "Клемма 18";
			this.chkClip18.UseVisualStyleBackColor = true;
			// 
			// chkClip27
			// 
			this.chkClip27.AutoSize = true;
			this.chkClip27.Location = new System.Drawing.Point(223, 25);
			this.chkClip27.Name = "chkClip27";
			this.chkClip27.Size = new System.Drawing.Size(103, 24);
			this.chkClip27.TabIndex = 59;
			this.chkClip27.Text = "Клемма 27";
			this.chkClip27.UseVisualStyleBackColor = true;
			// 
			// chkClip19
			// 
			this.chkClip19.AutoSize = true;
			this.chkClip19.Location = new System.Drawing.Point(119, 26);
			this.chkClip19.Name = "chkClip19";
			this.chkClip19.Size = new System.Drawing.Size(103, 24);
			this.chkClip19.TabIndex = 59;
			this.chkClip19.Text = "Клемма 19";
			this.chkClip19.UseVisualStyleBackColor = true;
			// 
			// txtFireTask
			// 
			this.txtFireTask.AllowSpace = false;
			this.txtFireTask.Location = new System.Drawing.Point(243, 90);
			this.txtFireTask.Name = "txtFireTask";
			this.txtFireTask.Size = new System.Drawing.Size(61, 27);
			this.txtFireTask.TabIndex = 56;
			// 
			// label92
			// 
			this.label92.AutoSize = true;
			this.label92.Location = new System.Drawing.Point(310, 93);
			this.label92.Name = "label92";
			this.label92.Size = new System.Drawing.Size(21, 20);
			this.label92.TabIndex = 55;
			this.label92.Text = "%";
			// 
			// label97
			// 
			this.label97.AutoSize = true;
			this.label97.Location = new System.Drawing.Point(24, 93);
			this.label97.Name = "label97";
			this.label97.Size = new System.Drawing.Size(210, 20);
			this.label97.TabIndex = 55;
			this.label97.Text = "Задание пожарного режима";
			// 
			// rbFireAllowStart
			// 
			this.rbFireAllowStart.AutoSize = true;
			this.rbFireAllowStart.Location = new System.Drawing.Point(455, 27);
			this.rbFireAllowStart.Name = "rbFireAllowStart";
			this.rbFireAllowStart.Size = new System.Drawing.Size(155, 24);
			this.rbFireAllowStart.TabIndex = 54;
			this.rbFireAllowStart.TabStop = true;
			this.rbFireAllowStart.Text = "Разрешение пуска";
			this.rbFireAllowStart.UseVisualStyleBackColor = true;
			// 
			// rbFireStop
			// 
			this.rbFireStop.AutoSize = true;
			this.rbFireStop.Location = new System.Drawing.Point(298, 26);
			this.rbFireStop.Name = "rbFireStop";
			this.rbFireStop.Size = new System.Drawing.Size(151, 24);
			this.rbFireStop.TabIndex = 54;
			this.rbFireStop.TabStop = true;
			this.rbFireStop.Text = "Останов выбегом";
			this.rbFireStop.UseVisualStyleBackColor = true;
			// 
			// rbFireDisabled
			// 
			this.rbFireDisabled.AutoSize = true;
			this.rbFireDisabled.Location = new System.Drawing.Point(218, 26);
			this.rbFireDisabled.Name = "rbFireDisabled";
			this.rbFireDisabled.Size = new System.Drawing.Size(59, 24);
			this.rbFireDisabled.TabIndex = 54;
			this.rbFireDisabled.TabStop = true;
			this.rbFireDisabled.Text = "Откл";
			this.rbFireDisabled.UseVisualStyleBackColor = true;
			// 
			// rbFireReverse
			// 
			this.rbFireReverse.AutoSize = true;
			this.rbFireReverse.Location = new System.Drawing.Point(123, 26);
			this.rbFireReverse.Name = "rbFireReverse";
			this.rbFireReverse.Size = new System.Drawing.Size(75, 24);
			this.rbFireReverse.TabIndex = 54;
			this.rbFireReverse.TabStop = true;
			this.rbFireReverse.Text = "Реверс";
			this.rbFireReverse.UseVisualStyleBackColor = true;
			// 
			// rbFireStart
			// 
			this.rbFireStart.AutoSize = true;
			this.rbFireStart.Location = new System.Drawing.Point(28, 27);
			this.rbFireStart.Name = "rbFireStart";
			this.rbFireStart.Size = new System.Drawing.Size(59, 24);
			this.rbFireStart.TabIndex = 54;
			this.rbFireStart.TabStop = true;
			this.rbFireStart.Text = "Пуск";
			this.rbFireStart.UseVisualStyleBackColor = true;
			// 
			// toolStrip
			// 
			this.toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.readToolStripButton,
			this.writeToolStripButton});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(639, 39);
			this.toolStrip.TabIndex = 8;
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
			// writeToolStripButton
			// 
			this.writeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.writeToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("writeToolStripButton.Image")));
			this.writeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.writeToolStripButton.Name = "writeToolStripButton";
			this.writeToolStripButton.Size = new System.Drawing.Size(36, 36);
			this.writeToolStripButton.Text = "Записать данные";
			this.writeToolStripButton.Click += new System.EventHandler(this.writeToolStripButton_Click);
			// 
			// frmFire3
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(639, 273);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.gbFire);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmFire3";
			this.ShowInTaskbar = false;
			this.Text = "Пожарный режим";
			this.Shown += new System.EventHandler(this.frmFire3_Shown);
			this.gbFire.ResumeLayout(false);
			this.gbFire.PerformLayout();
			this.gbClip.ResumeLayout(false);
			this.gbClip.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.Windows.Forms.GroupBox gbFire;
		private System.Windows.Forms.GroupBox gbClip;
		private System.Windows.Forms.CheckBox chkClip29;
		private System.Windows.Forms.CheckBox chkClip18;
		private System.Windows.Forms.CheckBox chkClip27;
		private System.Windows.Forms.CheckBox chkClip19;
		private NumericTextBox txtFireTask;
		private System.Windows.Forms.Label label92;
		private System.Windows.Forms.Label label97;
		private System.Windows.Forms.RadioButton rbFireAllowStart;
		private System.Windows.Forms.RadioButton rbFireStop;
		private System.Windows.Forms.RadioButton rbFireDisabled;
		private System.Windows.Forms.RadioButton rbFireReverse;
		private System.Windows.Forms.RadioButton rbFireStart;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton readToolStripButton;
		private System.Windows.Forms.ToolStripButton writeToolStripButton;
	}
}
