namespace Configurator
{
    partial class frmParams
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private NumericTextBox txtValue;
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
        private System.Windows.Forms.TreeView tvData;
        private System.Windows.Forms.ComboBox cmbValue;
        private System.Windows.Forms.ToolStripButton copyParamsToolStripButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmParams));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tvData = new System.Windows.Forms.TreeView();
            this.cmbValue = new System.Windows.Forms.ComboBox();
            this.lvData = new global::Configurator.ListViewEx();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.txtValue = new global::Configurator.NumericTextBox();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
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
            // readAllToolStripButton
            // 
            this.readAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.readAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("readAllToolStripButton.Image")));
            this.readAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.readAllToolStripButton.Name = "readAllToolStripButton";
            this.readAllToolStripButton.Size = new System.Drawing.Size(36, 36);
            this.readAllToolStripButton.Text = "Считать все данные";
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
            this.copyParamsToolStripButton.Click += new System.EventHandler(this.copyParamsToolStripButton_Click);
            // 
            // frmParams
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 527);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmParams";
            this.ShowInTaskbar = false;
            this.Text = "Параметры";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
