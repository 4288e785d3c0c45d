namespace Configurator
{
    partial class frmTask3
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTask3));
            this.gbTaskSelection = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cbInput = new System.Windows.Forms.ComboBox();
            this.rbII29 = new System.Windows.Forms.RadioButton();
            this.rbFlap53 = new System.Windows.Forms.RadioButton();
            this.rbFlap54 = new System.Windows.Forms.RadioButton();
            this.rbRS485 = new System.Windows.Forms.RadioButton();
            this.rbDisabled = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMaxTask = new NumericTextBox();
            this.txtMinTask = new NumericTextBox();
            this.txtTask7 = new NumericTextBox();
            this.txtTask6 = new NumericTextBox();
            this.txtTask5 = new NumericTextBox();
            this.label69 = new System.Windows.Forms.Label();
            this.txtTask4 = new NumericTextBox();
            this.label67 = new System.Windows.Forms.Label();
            this.txtTask3 = new NumericTextBox();
            this.label65 = new System.Windows.Forms.Label();
            this.txtTask2 = new NumericTextBox();
            this.label63 = new System.Windows.Forms.Label();
            this.txtTask1 = new NumericTextBox();
            this.label68 = new System.Windows.Forms.Label();
            this.label61 = new System.Windows.Forms.Label();
            this.label66 = new System.Windows.Forms.Label();
            this.txtCurrentOut = new NumericTextBox();
            this.txtCurrentSum = new NumericTextBox();
            this.txtTask0 = new NumericTextBox();
            this.label64 = new System.Windows.Forms.Label();
            this.label59 = new System.Windows.Forms.Label();
            this.label62 = new System.Windows.Forms.Label();
            this.label60 = new System.Windows.Forms.Label();
            this.label57 = new System.Windows.Forms.Label();
            this.label58 = new System.Windows.Forms.Label();
            this.label71 = new System.Windows.Forms.Label();
            this.label70 = new System.Windows.Forms.Label();
            this.label56 = new System.Windows.Forms.Label();
            this.label55 = new System.Windows.Forms.Label();
            this.label54 = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.label49 = new System.Windows.Forms.Label();
            this.zgTask = new ZedGraph.ZedGraphControl();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.writeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.gbTaskSelection.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbTaskSelection
            // 
            this.gbTaskSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbTaskSelection.Controls.Add(this.panel1);
            this.gbTaskSelection.Controls.Add(this.label2);
            this.gbTaskSelection.Controls.Add(this.label1);
            this.gbTaskSelection.Controls.Add(this.txtMaxTask);
            this.gbTaskSelection.Controls.Add(this.txtMinTask);
            this.gbTaskSelection.Controls.Add(this.txtTask7);
            this.gbTaskSelection.Controls.Add(this.txtTask6);
            this.gbTaskSelection.Controls.Add(this.txtTask5);
            this.gbTaskSelection.Controls.Add(this.label69);
            this.gbTaskSelection.Controls.Add(this.txtTask4);
            this.gbTaskSelection.Controls.Add(this.label67);
            this.gbTaskSelection.Controls.Add(this.txtTask3);
            this.gbTaskSelection.Controls.Add(this.label65);
            this.gbTaskSelection.Controls.Add(this.txtTask2);
            this.gbTaskSelection.Controls.Add(this.label63);
            this.gbTaskSelection.Controls.Add(this.txtTask1);
            this.gbTaskSelection.Controls.Add(this.label68);
            this.gbTaskSelection.Controls.Add(this.label61);
            this.gbTaskSelection.Controls.Add(this.label66);
            this.gbTaskSelection.Controls.Add(this.txtCurrentOut);
            this.gbTaskSelection.Controls.Add(this.txtCurrentSum);
            this.gbTaskSelection.Controls.Add(this.txtTask0);
            this.gbTaskSelection.Controls.Add(this.label64);
            this.gbTaskSelection.Controls.Add(this.label59);
            this.gbTaskSelection.Controls.Add(this.label62);
            this.gbTaskSelection.Controls.Add(this.label60);
            this.gbTaskSelection.Controls.Add(this.label57);
            this.gbTaskSelection.Controls.Add(this.label58);
            this.gbTaskSelection.Controls.Add(this.label71);
            this.gbTaskSelection.Controls.Add(this.label70);
            this.gbTaskSelection.Controls.Add(this.label56);
            this.gbTaskSelection.Controls.Add(this.label55);
            this.gbTaskSelection.Controls.Add(this.label54);
            this.gbTaskSelection.Controls.Add(this.label50);
            this.gbTaskSelection.Controls.Add(this.label49);
            this.gbTaskSelection.Controls.Add(this.zgTask);
            this.gbTaskSelection.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.gbTaskSelection.Location = new System.Drawing.Point(12, 42);
            this.gbTaskSelection.Name = "gbTaskSelection";
            this.gbTaskSelection.Size = new System.Drawing.Size(832, 421);
            this.gbTaskSelection.TabIndex = 1;
            this.gbTaskSelection.TabStop = false;
            this.gbTaskSelection.Text = "Задание";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cbInput);
            this.panel1.Controls.Add(this.rbII29);
            this.panel1.Controls.Add(this.rbFlap53);
            this.panel1.Controls.Add(this.rbFlap54);
            this.panel1.Controls.Add(this.rbRS485);
            this.panel1.Controls.Add(this.rbDisabled);
            this.panel1.Location = new System.Drawing.Point(6, 17);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(726, 45);
            this.panel1.TabIndex = 76;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // cbInput
            // 
            this.cbInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbInput.FormattingEnabled = true;
            this.cbInput.Location = new System.Drawing.Point(13, 3);
            this.cbInput.Name = "cbInput";
            this.cbInput.Size = new System.Drawing.Size(173, 28);
            this.cbInput.TabIndex = 62;
            this.cbInput.SelectedIndexChanged += new System.EventHandler(this.cbInput_SelectedIndexChanged);
            // 
            // rbII29
            // 
            this.rbII29.AutoSize = true;
            this.rbII29.Location = new System.Drawing.Point(491, 3);
            this.rbII29.Name = "rbII29";
            this.rbII29.Size = new System.Drawing.Size(75, 24);
            this.rbII29.TabIndex = 61;
            this.rbII29.TabStop = true;
            this.rbII29.Text = "II Кл.29";
            this.rbII29.UseVisualStyleBackColor = true;
            this.rbII29.Click += new System.EventHandler(this.rbFlap53_Click);
            // 
            // rbFlap53
            // 
            this.rbFlap53.AutoSize = true;
            this.rbFlap53.Location = new System.Drawing.Point(217, 3);
            this.rbFlap53.Name = "rbFlap53";
            this.rbFlap53.Size = new System.Drawing.Size(89, 24);
            this.rbFlap53.TabIndex = 54;
            this.rbFlap53.TabStop = true;
            this.rbFlap53.Text = "AI1 Кл.53";
            this.rbFlap53.UseVisualStyleBackColor = true;
            this.rbFlap53.Click += new System.EventHandler(this.rbFlap53_Click);
            // 
            // rbFlap54
            // 
            this.rbFlap54.AutoSize = true;
            this.rbFlap54.Location = new System.Drawing.Point(312, 3);
            this.rbFlap54.Name = "rbFlap54";
            this.rbFlap54.Size = new System.Drawing.Size(89, 24);
            this.rbFlap54.TabIndex = 54;
            this.rbFlap54.TabStop = true;
            this.rbFlap54.Text = "AI2 Кл.54";
            this.rbFlap54.UseVisualStyleBackColor = true;
            this.rbFlap54.Click += new System.EventHandler(this.rbFlap53_Click);
            // 
            // rbRS485
            // 
            this.rbRS485.AutoSize = true;
            this.rbRS485.Location = new System.Drawing.Point(407, 3);
            this.rbRS485.Name = "rbRS485";
            this.rbRS485.Size = new System.Drawing.Size(74, 24);
            this.rbRS485.TabIndex = 54;
            this.rbRS485.TabStop = true;
            this.rbRS485.Text = "RS-485";
            this.rbRS485.UseVisualStyleBackColor = true;
            this.rbRS485.Click += new System.EventHandler(this.rbFlap53_Click);
            // 
            // rbDisabled
            // 
            this.rbDisabled.AutoSize = true;
            this.rbDisabled.Location = new System.Drawing.Point(571, 3);
            this.rbDisabled.Name = "rbDisabled";
            this.rbDisabled.Size = new System.Drawing.Size(108, 24);
            this.rbDisabled.TabIndex = 54;
            this.rbDisabled.TabStop = true;
            this.rbDisabled.Text = "Выключено";
            this.rbDisabled.UseVisualStyleBackColor = true;
            this.rbDisabled.Click += new System.EventHandler(this.rbFlap53_Click);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(681, 306);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 20);
            this.label2.TabIndex = 60;
            this.label2.Text = "Макс. задание:";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(681, 227);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 20);
            this.label1.TabIndex = 59;
            this.label1.Text = "Мин. задание:";
            // 
            // txtMaxTask
            // 
            this.txtMaxTask.AllowSpace = false;
            this.txtMaxTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMaxTask.Location = new System.Drawing.Point(708, 342);
            this.txtMaxTask.Name = "txtMaxTask";
            this.txtMaxTask.Size = new System.Drawing.Size(61, 27);
            this.txtMaxTask.TabIndex = 57;
            // 
            // txtMinTask
            // 
            this.txtMinTask.AllowSpace = false;
            this.txtMinTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMinTask.Location = new System.Drawing.Point(708, 269);
            this.txtMinTask.Name = "txtMinTask";
            this.txtMinTask.Size = new System.Drawing.Size(61, 27);
            this.txtMinTask.TabIndex = 58;
            // 
            // txtTask7
            // 
            this.txtTask7.AllowSpace = false;
            this.txtTask7.Location = new System.Drawing.Point(35, 339);
            this.txtTask7.Name = "txtTask7";
            this.txtTask7.Size = new System.Drawing.Size(61, 27);
            this.txtTask7.TabIndex = 56;
            this.txtTask7.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // txtTask6
            // 
            this.txtTask6.AllowSpace = false;
            this.txtTask6.Location = new System.Drawing.Point(35, 306);
            this.txtTask6.Name = "txtTask6";
            this.txtTask6.Size = new System.Drawing.Size(61, 27);
            this.txtTask6.TabIndex = 56;
            this.txtTask6.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // txtTask5
            // 
            this.txtTask5.AllowSpace = false;
            this.txtTask5.Location = new System.Drawing.Point(35, 273);
            this.txtTask5.Name = "txtTask5";
            this.txtTask5.Size = new System.Drawing.Size(61, 27);
            this.txtTask5.TabIndex = 56;
            this.txtTask5.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // label69
            // 
            this.label69.AutoSize = true;
            this.label69.Location = new System.Drawing.Point(102, 342);
            this.label69.Name = "label69";
            this.label69.Size = new System.Drawing.Size(21, 20);
            this.label69.TabIndex = 55;
            this.label69.Text = "%";
            // 
            // txtTask4
            // 
            this.txtTask4.AllowSpace = false;
            this.txtTask4.Location = new System.Drawing.Point(35, 240);
            this.txtTask4.Name = "txtTask4";
            this.txtTask4.Size = new System.Drawing.Size(61, 27);
            this.txtTask4.TabIndex = 56;
            this.txtTask4.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // label67
            // 
            this.label67.AutoSize = true;
            this.label67.Location = new System.Drawing.Point(102, 309);
            this.label67.Name = "label67";
            this.label67.Size = new System.Drawing.Size(21, 20);
            this.label67.TabIndex = 55;
            this.label67.Text = "%";
            // 
            // txtTask3
            // 
            this.txtTask3.AllowSpace = false;
            this.txtTask3.Location = new System.Drawing.Point(35, 207);
            this.txtTask3.Name = "txtTask3";
            this.txtTask3.Size = new System.Drawing.Size(61, 27);
            this.txtTask3.TabIndex = 56;
            this.txtTask3.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // label65
            // 
            this.label65.AutoSize = true;
            this.label65.Location = new System.Drawing.Point(102, 276);
            this.label65.Name = "label65";
            this.label65.Size = new System.Drawing.Size(21, 20);
            this.label65.TabIndex = 55;
            this.label65.Text = "%";
            // 
            // txtTask2
            // 
            this.txtTask2.AllowSpace = false;
            this.txtTask2.Location = new System.Drawing.Point(35, 174);
            this.txtTask2.Name = "txtTask2";
            this.txtTask2.Size = new System.Drawing.Size(61, 27);
            this.txtTask2.TabIndex = 56;
            this.txtTask2.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // label63
            // 
            this.label63.AutoSize = true;
            this.label63.Location = new System.Drawing.Point(102, 243);
            this.label63.Name = "label63";
            this.label63.Size = new System.Drawing.Size(21, 20);
            this.label63.TabIndex = 55;
            this.label63.Text = "%";
            // 
            // txtTask1
            // 
            this.txtTask1.AllowSpace = false;
            this.txtTask1.Location = new System.Drawing.Point(35, 141);
            this.txtTask1.Name = "txtTask1";
            this.txtTask1.Size = new System.Drawing.Size(61, 27);
            this.txtTask1.TabIndex = 56;
            this.txtTask1.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // label68
            // 
            this.label68.AutoSize = true;
            this.label68.Location = new System.Drawing.Point(11, 340);
            this.label68.Name = "label68";
            this.label68.Size = new System.Drawing.Size(17, 20);
            this.label68.TabIndex = 55;
            this.label68.Text = "7";
            // 
            // label61
            // 
            this.label61.AutoSize = true;
            this.label61.Location = new System.Drawing.Point(102, 210);
            this.label61.Name = "label61";
            this.label61.Size = new System.Drawing.Size(21, 20);
            this.label61.TabIndex = 55;
            this.label61.Text = "%";
            // 
            // label66
            // 
            this.label66.AutoSize = true;
            this.label66.Location = new System.Drawing.Point(11, 307);
            this.label66.Name = "label66";
            this.label66.Size = new System.Drawing.Size(17, 20);
            this.label66.TabIndex = 55;
            this.label66.Text = "6";
            // 
            // txtCurrentOut
            // 
            this.txtCurrentOut.AllowSpace = false;
            this.txtCurrentOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCurrentOut.Location = new System.Drawing.Point(708, 181);
            this.txtCurrentOut.Name = "txtCurrentOut";
            this.txtCurrentOut.ReadOnly = true;
            this.txtCurrentOut.Size = new System.Drawing.Size(61, 27);
            this.txtCurrentOut.TabIndex = 56;
            // 
            // txtCurrentSum
            // 
            this.txtCurrentSum.AllowSpace = false;
            this.txtCurrentSum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCurrentSum.Location = new System.Drawing.Point(708, 148);
            this.txtCurrentSum.Name = "txtCurrentSum";
            this.txtCurrentSum.ReadOnly = true;
            this.txtCurrentSum.Size = new System.Drawing.Size(61, 27);
            this.txtCurrentSum.TabIndex = 56;
            // 
            // txtTask0
            // 
            this.txtTask0.AllowSpace = false;
            this.txtTask0.Location = new System.Drawing.Point(35, 108);
            this.txtTask0.Name = "txtTask0";
            this.txtTask0.Size = new System.Drawing.Size(61, 27);
            this.txtTask0.TabIndex = 56;
            this.txtTask0.TextChanged += new System.EventHandler(this.txtTask0_TextChanged);
            // 
            // label64
            // 
            this.label64.AutoSize = true;
            this.label64.Location = new System.Drawing.Point(11, 274);
            this.label64.Name = "label64";
            this.label64.Size = new System.Drawing.Size(17, 20);
            this.label64.TabIndex = 55;
            this.label64.Text = "5";
            // 
            // label59
            // 
            this.label59.AutoSize = true;
            this.label59.Location = new System.Drawing.Point(102, 177);
            this.label59.Name = "label59";
            this.label59.Size = new System.Drawing.Size(21, 20);
            this.label59.TabIndex = 55;
            this.label59.Text = "%";
            // 
            // label62
            // 
            this.label62.AutoSize = true;
            this.label62.Location = new System.Drawing.Point(11, 241);
            this.label62.Name = "label62";
            this.label62.Size = new System.Drawing.Size(17, 20);
            this.label62.TabIndex = 55;
            this.label62.Text = "4";
            // 
            // label60
            // 
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(11, 208);
            this.label60.Name = "label60";
            this.label60.Size = new System.Drawing.Size(17, 20);
            this.label60.TabIndex = 55;
            this.label60.Text = "3";
            // 
            // label57
            // 
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(102, 144);
            this.label57.Name = "label57";
            this.label57.Size = new System.Drawing.Size(21, 20);
            this.label57.TabIndex = 55;
            this.label57.Text = "%";
            // 
            // label58
            // 
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(11, 175);
            this.label58.Name = "label58";
            this.label58.Size = new System.Drawing.Size(17, 20);
            this.label58.TabIndex = 55;
            this.label58.Text = "2";
            // 
            // label71
            // 
            this.label71.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label71.AutoSize = true;
            this.label71.Location = new System.Drawing.Point(775, 184);
            this.label71.Name = "label71";
            this.label71.Size = new System.Drawing.Size(21, 20);
            this.label71.TabIndex = 55;
            this.label71.Text = "%";
            // 
            // label70
            // 
            this.label70.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label70.AutoSize = true;
            this.label70.Location = new System.Drawing.Point(775, 151);
            this.label70.Name = "label70";
            this.label70.Size = new System.Drawing.Size(28, 20);
            this.label70.TabIndex = 55;
            this.label70.Text = "ед.";
            // 
            // label56
            // 
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(11, 142);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(17, 20);
            this.label56.TabIndex = 55;
            this.label56.Text = "1";
            // 
            // label55
            // 
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(102, 111);
            this.label55.Name = "label55";
            this.label55.Size = new System.Drawing.Size(21, 20);
            this.label55.TabIndex = 55;
            this.label55.Text = "%";
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(11, 109);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(17, 20);
            this.label54.TabIndex = 55;
            this.label54.Text = "0";
            // 
            // label50
            // 
            this.label50.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(667, 108);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(131, 20);
            this.label50.TabIndex = 55;
            this.label50.Text = "Текущее задание:";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(151, 84);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(214, 20);
            this.label49.TabIndex = 55;
            this.label49.Text = "Предустановленное задание:";
            // 
            // zgTask
            // 
            this.zgTask.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.zgTask.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.zgTask.Location = new System.Drawing.Point(155, 109);
            this.zgTask.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.zgTask.Name = "zgTask";
            this.zgTask.ScrollGrace = 0;
            this.zgTask.ScrollMaxX = 0;
            this.zgTask.ScrollMaxY = 0;
            this.zgTask.ScrollMaxY2 = 0;
            this.zgTask.ScrollMinX = 0;
            this.zgTask.ScrollMinY = 0;
            this.zgTask.ScrollMinY2 = 0;
            this.zgTask.Size = new System.Drawing.Size(495, 267);
            this.zgTask.TabIndex = 53;
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripButton,
            this.writeToolStripButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(854, 39);
            this.toolStrip.TabIndex = 10;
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
            // frmTask3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(854, 473);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.gbTaskSelection);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmTask3";
            this.ShowInTaskbar = false;
            this.Text = "Задания";
            this.Shown += new System.EventHandler(this.frmTask3_Shown);
            this.gbTaskSelection.ResumeLayout(false);
            this.gbTaskSelection.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox gbTaskSelection;
        private NumericTextBox txtTask7;
        private NumericTextBox txtTask6;
        private NumericTextBox txtTask5;
        private System.Windows.Forms.Label label69;
        private NumericTextBox txtTask4;
        private System.Windows.Forms.Label label67;
        private NumericTextBox txtTask3;
        private System.Windows.Forms.Label label65;
        private NumericTextBox txtTask2;
        private System.Windows.Forms.Label label63;
        private NumericTextBox txtTask1;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.Label label66;
        private NumericTextBox txtCurrentOut;
        private NumericTextBox txtCurrentSum;
        private NumericTextBox txtTask0;
        private System.Windows.Forms.Label label64;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.RadioButton rbDisabled;
        private System.Windows.Forms.RadioButton rbRS485;
        private System.Windows.Forms.RadioButton rbFlap54;
        private System.Windows.Forms.RadioButton rbFlap53;
        private ZedGraph.ZedGraphControl zgTask;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton readToolStripButton;
        private System.Windows.Forms.ToolStripButton writeToolStripButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private NumericTextBox txtMaxTask;
        private NumericTextBox txtMinTask;
        private System.Windows.Forms.RadioButton rbII29;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox cbInput;

    }
}
