namespace Configurator
{
    partial class frmScalarControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmScalarControl));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.writeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.label48 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.lblU = new System.Windows.Forms.Label();
            this.txtF5 = new NumericTextBox();
            this.txtF4 = new NumericTextBox();
            this.txtF3 = new NumericTextBox();
            this.txtF2 = new NumericTextBox();
            this.txtF1 = new NumericTextBox();
            this.gbScalarControl = new System.Windows.Forms.GroupBox();
            this.txtF0 = new NumericTextBox();
            this.txtU5 = new NumericTextBox();
            this.txtU4 = new NumericTextBox();
            this.txtU3 = new NumericTextBox();
            this.txtU2 = new NumericTextBox();
            this.txtU1 = new NumericTextBox();
            this.txtU0 = new NumericTextBox();
            this.cbScalarControlEnable = new System.Windows.Forms.CheckBox();
            this.zgScalarControl = new ZedGraph.ZedGraphControl();
            this.toolStrip.SuspendLayout();
            this.gbScalarControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripButton,
            this.writeToolStripButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(895, 39);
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
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label48.Location = new System.Drawing.Point(433, 80);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(17, 20);
            this.label48.TabIndex = 56;
            this.label48.Text = "5";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label47.Location = new System.Drawing.Point(362, 80);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(17, 20);
            this.label47.TabIndex = 56;
            this.label47.Text = "4";
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label46.Location = new System.Drawing.Point(291, 80);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(17, 20);
            this.label46.TabIndex = 56;
            this.label46.Text = "3";
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label45.Location = new System.Drawing.Point(220, 80);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(17, 20);
            this.label45.TabIndex = 56;
            this.label45.Text = "2";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label44.Location = new System.Drawing.Point(149, 80);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(17, 20);
            this.label44.TabIndex = 56;
            this.label44.Text = "1";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label43.Location = new System.Drawing.Point(78, 80);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(17, 20);
            this.label43.TabIndex = 56;
            this.label43.Text = "0";
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label42.Location = new System.Drawing.Point(6, 139);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(14, 20);
            this.label42.TabIndex = 55;
            this.label42.Text = "f";
            // 
            // lblU
            // 
            this.lblU.AutoSize = true;
            this.lblU.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.lblU.Location = new System.Drawing.Point(6, 106);
            this.lblU.Name = "lblU";
            this.lblU.Size = new System.Drawing.Size(19, 20);
            this.lblU.TabIndex = 55;
            this.lblU.Text = "U";
            // 
            // txtF5
            // 
            this.txtF5.AllowSpace = false;
            this.txtF5.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtF5.Location = new System.Drawing.Point(408, 136);
            this.txtF5.Name = "txtF5";
            this.txtF5.Size = new System.Drawing.Size(65, 27);
            this.txtF5.TabIndex = 12;
            this.txtF5.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtF4
            // 
            this.txtF4.AllowSpace = false;
            this.txtF4.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtF4.Location = new System.Drawing.Point(337, 136);
            this.txtF4.Name = "txtF4";
            this.txtF4.Size = new System.Drawing.Size(65, 27);
            this.txtF4.TabIndex = 11;
            this.txtF4.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtF3
            // 
            this.txtF3.AllowSpace = false;
            this.txtF3.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtF3.Location = new System.Drawing.Point(266, 136);
            this.txtF3.Name = "txtF3";
            this.txtF3.Size = new System.Drawing.Size(65, 27);
            this.txtF3.TabIndex = 10;
            this.txtF3.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtF2
            // 
            this.txtF2.AllowSpace = false;
            this.txtF2.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtF2.Location = new System.Drawing.Point(195, 136);
            this.txtF2.Name = "txtF2";
            this.txtF2.Size = new System.Drawing.Size(65, 27);
            this.txtF2.TabIndex = 9;
            this.txtF2.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtF1
            // 
            this.txtF1.AllowSpace = false;
            this.txtF1.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtF1.Location = new System.Drawing.Point(124, 136);
            this.txtF1.Name = "txtF1";
            this.txtF1.Size = new System.Drawing.Size(65, 27);
            this.txtF1.TabIndex = 8;
            this.txtF1.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // gbScalarControl
            // 
            this.gbScalarControl.Controls.Add(this.label48);
            this.gbScalarControl.Controls.Add(this.label47);
            this.gbScalarControl.Controls.Add(this.label46);
            this.gbScalarControl.Controls.Add(this.label45);
            this.gbScalarControl.Controls.Add(this.label44);
            this.gbScalarControl.Controls.Add(this.label43);
            this.gbScalarControl.Controls.Add(this.label42);
            this.gbScalarControl.Controls.Add(this.lblU);
            this.gbScalarControl.Controls.Add(this.txtF5);
            this.gbScalarControl.Controls.Add(this.txtF4);
            this.gbScalarControl.Controls.Add(this.txtF3);
            this.gbScalarControl.Controls.Add(this.txtF2);
            this.gbScalarControl.Controls.Add(this.txtF1);
            this.gbScalarControl.Controls.Add(this.txtF0);
            this.gbScalarControl.Controls.Add(this.txtU5);
            this.gbScalarControl.Controls.Add(this.txtU4);
            this.gbScalarControl.Controls.Add(this.txtU3);
            this.gbScalarControl.Controls.Add(this.txtU2);
            this.gbScalarControl.Controls.Add(this.txtU1);
            this.gbScalarControl.Controls.Add(this.txtU0);
            this.gbScalarControl.Controls.Add(this.cbScalarControlEnable);
            this.gbScalarControl.Controls.Add(this.zgScalarControl);
            this.gbScalarControl.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.gbScalarControl.Location = new System.Drawing.Point(12, 42);
            this.gbScalarControl.Name = "gbScalarControl";
            this.gbScalarControl.Size = new System.Drawing.Size(873, 525);
            this.gbScalarControl.TabIndex = 9;
            this.gbScalarControl.TabStop = false;
            this.gbScalarControl.Text = "Скалярное управление U/f";
            // 
            // txtF0
            // 
            this.txtF0.AllowSpace = false;
            this.txtF0.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtF0.Location = new System.Drawing.Point(53, 136);
            this.txtF0.Name = "txtF0";
            this.txtF0.Size = new System.Drawing.Size(65, 27);
            this.txtF0.TabIndex = 7;
            this.txtF0.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtU5
            // 
            this.txtU5.AllowSpace = false;
            this.txtU5.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtU5.Location = new System.Drawing.Point(408, 103);
            this.txtU5.Name = "txtU5";
            this.txtU5.Size = new System.Drawing.Size(65, 27);
            this.txtU5.TabIndex = 6;
            this.txtU5.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtU4
            // 
            this.txtU4.AllowSpace = false;
            this.txtU4.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtU4.Location = new System.Drawing.Point(337, 103);
            this.txtU4.Name = "txtU4";
            this.txtU4.Size = new System.Drawing.Size(65, 27);
            this.txtU4.TabIndex = 5;
            this.txtU4.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtU3
            // 
            this.txtU3.AllowSpace = false;
            this.txtU3.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtU3.Location = new System.Drawing.Point(266, 103);
            this.txtU3.Name = "txtU3";
            this.txtU3.Size = new System.Drawing.Size(65, 27);
            this.txtU3.TabIndex = 4;
            this.txtU3.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtU2
            // 
            this.txtU2.AllowSpace = false;
            this.txtU2.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtU2.Location = new System.Drawing.Point(195, 103);
            this.txtU2.Name = "txtU2";
            this.txtU2.Size = new System.Drawing.Size(65, 27);
            this.txtU2.TabIndex = 3;
            this.txtU2.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtU1
            // 
            this.txtU1.AllowSpace = false;
            this.txtU1.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtU1.Location = new System.Drawing.Point(124, 103);
            this.txtU1.Name = "txtU1";
            this.txtU1.Size = new System.Drawing.Size(65, 27);
            this.txtU1.TabIndex = 2;
            this.txtU1.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // txtU0
            // 
            this.txtU0.AllowSpace = false;
            this.txtU0.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtU0.Location = new System.Drawing.Point(53, 103);
            this.txtU0.Name = "txtU0";
            this.txtU0.Size = new System.Drawing.Size(65, 27);
            this.txtU0.TabIndex = 1;
            this.txtU0.TextChanged += new System.EventHandler(this.txtU0_TextChanged);
            // 
            // cbScalarControlEnable
            // 
            this.cbScalarControlEnable.AutoSize = true;
            this.cbScalarControlEnable.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.cbScalarControlEnable.Location = new System.Drawing.Point(7, 43);
            this.cbScalarControlEnable.Name = "cbScalarControlEnable";
            this.cbScalarControlEnable.Size = new System.Drawing.Size(259, 24);
            this.cbScalarControlEnable.TabIndex = 0;
            this.cbScalarControlEnable.Text = "Включить скалярное управление";
            this.cbScalarControlEnable.UseVisualStyleBackColor = true;
            this.cbScalarControlEnable.CheckedChanged += new System.EventHandler(this.cbScalarControlEnable_CheckedChanged);
            // 
            // zgScalarControl
            // 
            this.zgScalarControl.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.zgScalarControl.Location = new System.Drawing.Point(10, 171);
            this.zgScalarControl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.zgScalarControl.Name = "zgScalarControl";
            this.zgScalarControl.ScrollGrace = 0D;
            this.zgScalarControl.ScrollMaxX = 0D;
            this.zgScalarControl.ScrollMaxY = 0D;
            this.zgScalarControl.ScrollMaxY2 = 0D;
            this.zgScalarControl.ScrollMinX = 0D;
            this.zgScalarControl.ScrollMinY = 0D;
            this.zgScalarControl.ScrollMinY2 = 0D;
            this.zgScalarControl.Size = new System.Drawing.Size(856, 346);
            this.zgScalarControl.TabIndex = 52;
            // 
            // frmScalarControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(895, 575);
            this.Controls.Add(this.gbScalarControl);
            this.Controls.Add(this.toolStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmScalarControl";
            this.ShowInTaskbar = false;
            this.Text = "Скалярное управление";
            this.Shown += new System.EventHandler(this.frmScalarControl_Shown);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.gbScalarControl.ResumeLayout(false);
            this.gbScalarControl.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton readToolStripButton;
        private System.Windows.Forms.ToolStripButton writeToolStripButton;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label lblU;
        private NumericTextBox txtF5;
        private NumericTextBox txtF4;
        private NumericTextBox txtF3;
        private NumericTextBox txtF2;
        private NumericTextBox txtF1;
        private System.Windows.Forms.GroupBox gbScalarControl;
        private NumericTextBox txtF0;
        private NumericTextBox txtU5;
        private NumericTextBox txtU4;
        private NumericTextBox txtU3;
        private NumericTextBox txtU2;
        private NumericTextBox txtU1;
        private NumericTextBox txtU0;
        private System.Windows.Forms.CheckBox cbScalarControlEnable;
        private ZedGraph.ZedGraphControl zgScalarControl;
    }
}
