namespace Configurator {
    partial class frmDigitalIO {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configurator.frmDigitalIO));
            this.gbImpulseInputSettings = new System.Windows.Forms.GroupBox();
            this.zgImpulseInputTask = new ZedGraph.ZedGraphControl();
            this.label34 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.txtTaskMax = new Configurator.NumericTextBox();
            this.txtFreqMax = new Configurator.NumericTextBox();
            this.txtTaskMin = new Configurator.NumericTextBox();
            this.txtFreqMin = new Configurator.NumericTextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.gbInputOutputSettings = new System.Windows.Forms.GroupBox();
            this.stateClip33 = new Configurator.StateControl();
            this.stateRelay = new Configurator.StateControl();
            this.stateClip29 = new Configurator.StateControl();
            this.stateClip27 = new Configurator.StateControl();
            this.stateClip19 = new Configurator.StateControl();
            this.stateClip18 = new Configurator.StateControl();
            this.cmbRelay = new System.Windows.Forms.ComboBox();
            this.cmbClip33 = new System.Windows.Forms.ComboBox();
            this.cmbClip29 = new System.Windows.Forms.ComboBox();
            this.cmbClip27 = new System.Windows.Forms.ComboBox();
            this.cmbClip19 = new System.Windows.Forms.ComboBox();
            this.cmbClip18 = new System.Windows.Forms.ComboBox();
            this.label41 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.readToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.writeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.gbImpulseInputSettings.SuspendLayout();
            this.gbInputOutputSettings.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbImpulseInputSettings
            // 
            this.gbImpulseInputSettings.Controls.Add(this.zgImpulseInputTask);
            this.gbImpulseInputSettings.Controls.Add(this.label34);
            this.gbImpulseInputSettings.Controls.Add(this.label35);
            this.gbImpulseInputSettings.Controls.Add(this.txtTaskMax);
            this.gbImpulseInputSettings.Controls.Add(this.txtFreqMax);
            this.gbImpulseInputSettings.Controls.Add(this.txtTaskMin);
            this.gbImpulseInputSettings.Controls.Add(this.txtFreqMin);
            this.gbImpulseInputSettings.Controls.Add(this.label36);
            this.gbImpulseInputSettings.Controls.Add(this.label37);
            this.gbImpulseInputSettings.Controls.Add(this.label38);
            this.gbImpulseInputSettings.Controls.Add(this.label39);
            this.gbImpulseInputSettings.Controls.Add(this.label40);
            this.gbImpulseInputSettings.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.gbImpulseInputSettings.Location = new System.Drawing.Point(12, 208);
            this.gbImpulseInputSettings.Name = "gbImpulseInputSettings";
            this.gbImpulseInputSettings.Size = new System.Drawing.Size(854, 231);
            this.gbImpulseInputSettings.TabIndex = 10;
            this.gbImpulseInputSettings.TabStop = false;
            this.gbImpulseInputSettings.Text = "Импульсный вход (клемма 33)";
            // 
            // zgImpulseInputTask
            // 
            this.zgImpulseInputTask.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.zgImpulseInputTask.Location = new System.Drawing.Point(560, 28);
            this.zgImpulseInputTask.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.zgImpulseInputTask.Name = "zgImpulseInputTask";
            this.zgImpulseInputTask.ScrollGrace = 0D;
            this.zgImpulseInputTask.ScrollMaxX = 0D;
            this.zgImpulseInputTask.ScrollMaxY = 0D;
            this.zgImpulseInputTask.ScrollMaxY2 = 0D;
            this.zgImpulseInputTask.ScrollMinX = 0D;
            this.zgImpulseInputTask.ScrollMinY = 0D;
            this.zgImpulseInputTask.ScrollMinY2 = 0D;
            this.zgImpulseInputTask.Size = new System.Drawing.Size(264, 191);
            this.zgImpulseInputTask.TabIndex = 51;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label34.Location = new System.Drawing.Point(433, 120);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(28, 20);
            this.label34.TabIndex = 38;
            this.label34.Text = "Ед.";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label35.Location = new System.Drawing.Point(433, 78);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(32, 20);
            this.label35.TabIndex = 37;
            this.label35.Text = "Гц .";
            // 
            // txtTaskMax
            // 
            this.txtTaskMax.AllowSpace = false;
            this.txtTaskMax.Location = new System.Drawing.Point(327, 117);
            this.txtTaskMax.Name = "txtTaskMax";
            this.txtTaskMax.Size = new System.Drawing.Size(100, 27);
            this.txtTaskMax.TabIndex = 36;
            this.txtTaskMax.TextChanged += new System.EventHandler(this.txtFreqMin_TextChanged);
            // 
            // txtFreqMax
            // 
            this.txtFreqMax.AllowSpace = false;
            this.txtFreqMax.Location = new System.Drawing.Point(327, 75);
            this.txtFreqMax.Name = "txtFreqMax";
            this.txtFreqMax.Size = new System.Drawing.Size(100, 27);
            this.txtFreqMax.TabIndex = 35;
            this.txtFreqMax.TextChanged += new System.EventHandler(this.txtFreqMin_TextChanged);
            // 
            // txtTaskMin
            // 
            this.txtTaskMin.AllowSpace = false;
            this.txtTaskMin.Location = new System.Drawing.Point(142, 114);
            this.txtTaskMin.Name = "txtTaskMin";
            this.txtTaskMin.Size = new System.Drawing.Size(100, 27);
            this.txtTaskMin.TabIndex = 34;
            this.txtTaskMin.TextChanged += new System.EventHandler(this.txtFreqMin_TextChanged);
            // 
            // txtFreqMin
            // 
            this.txtFreqMin.AllowSpace = false;
            this.txtFreqMin.Location = new System.Drawing.Point(142, 75);
            this.txtFreqMin.Name = "txtFreqMin";
            this.txtFreqMin.Size = new System.Drawing.Size(100, 27);
            this.txtFreqMin.TabIndex = 33;
            this.txtFreqMin.TextChanged += new System.EventHandler(this.txtFreqMin_TextChanged);
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label36.Location = new System.Drawing.Point(262, 120);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(51, 20);
            this.label36.TabIndex = 32;
            this.label36.Text = "Ед, До";
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label37.Location = new System.Drawing.Point(262, 79);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(55, 20);
            this.label37.TabIndex = 31;
            this.label37.Text = "Гц , До";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label38.Location = new System.Drawing.Point(14, 117);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(119, 20);
            this.label38.TabIndex = 30;
            this.label38.Text = "Задание ОС , От";
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label39.Location = new System.Drawing.Point(13, 78);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(84, 20);
            this.label39.TabIndex = 29;
            this.label39.Text = "Частота От";
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.label40.Location = new System.Drawing.Point(14, 34);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(89, 20);
            this.label40.TabIndex = 28;
            this.label40.Text = "Диапазоны";
            // 
            // gbInputOutputSettings
            // 
            this.gbInputOutputSettings.Controls.Add(this.stateClip33);
            this.gbInputOutputSettings.Controls.Add(this.stateRelay);
            this.gbInputOutputSettings.Controls.Add(this.stateClip29);
            this.gbInputOutputSettings.Controls.Add(this.stateClip27);
            this.gbInputOutputSettings.Controls.Add(this.stateClip19);
            this.gbInputOutputSettings.Controls.Add(this.stateClip18);
            this.gbInputOutputSettings.Controls.Add(this.cmbRelay);
            this.gbInputOutputSettings.Controls.Add(this.cmbClip33);
            this.gbInputOutputSettings.Controls.Add(this.cmbClip29);
            this.gbInputOutputSettings.Controls.Add(this.cmbClip27);
            this.gbInputOutputSettings.Controls.Add(this.cmbClip19);
            this.gbInputOutputSettings.Controls.Add(this.cmbClip18);
            this.gbInputOutputSettings.Controls.Add(this.label41);
            this.gbInputOutputSettings.Controls.Add(this.label26);
            this.gbInputOutputSettings.Controls.Add(this.label27);
            this.gbInputOutputSettings.Controls.Add(this.label28);
            this.gbInputOutputSettings.Controls.Add(this.label29);
            this.gbInputOutputSettings.Controls.Add(this.label30);
            this.gbInputOutputSettings.Controls.Add(this.label31);
            this.gbInputOutputSettings.Controls.Add(this.label32);
            this.gbInputOutputSettings.Controls.Add(this.label33);
            this.gbInputOutputSettings.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.gbInputOutputSettings.Location = new System.Drawing.Point(12, 42);
            this.gbInputOutputSettings.Name = "gbInputOutputSettings";
            this.gbInputOutputSettings.Size = new System.Drawing.Size(854, 160);
            this.gbInputOutputSettings.TabIndex = 9;
            this.gbInputOutputSettings.TabStop = false;
            this.gbInputOutputSettings.Text = "Дискретные входы/выходы";
            // 
            // stateClip33
            // 
            this.stateClip33.Active = false;
            this.stateClip33.BackColor = System.Drawing.SystemColors.Window;
            this.stateClip33.Location = new System.Drawing.Point(640, 73);
            this.stateClip33.Name = "stateClip33";
            this.stateClip33.Size = new System.Drawing.Size(22, 22);
            this.stateClip33.TabIndex = 29;
            this.stateClip33.Text = "stateControl1";
            // 
            // stateRelay
            // 
            this.stateRelay.Active = false;
            this.stateRelay.BackColor = System.Drawing.SystemColors.Window;
            this.stateRelay.Location = new System.Drawing.Point(743, 73);
            this.stateRelay.Name = "stateRelay";
            this.stateRelay.Size = new System.Drawing.Size(22, 22);
            this.stateRelay.TabIndex = 29;
            this.stateRelay.Text = "stateControl1";
            // 
            // stateClip29
            // 
            this.stateClip29.Active = false;
            this.stateClip29.BackColor = System.Drawing.SystemColors.Window;
            this.stateClip29.Location = new System.Drawing.Point(535, 73);
            this.stateClip29.Name = "stateClip29";
            this.stateClip29.Size = new System.Drawing.Size(22, 22);
            this.stateClip29.TabIndex = 29;
            this.stateClip29.Text = "stateControl1";
            // 
            // stateClip27
            // 
            this.stateClip27.Active = false;
            this.stateClip27.BackColor = System.Drawing.SystemColors.Window;
            this.stateClip27.Location = new System.Drawing.Point(428, 73);
            this.stateClip27.Name = "stateClip27";
            this.stateClip27.Size = new System.Drawing.Size(22, 22);
            this.stateClip27.TabIndex = 29;
            this.stateClip27.Text = "stateControl1";
            // 
            // stateClip19
            // 
            this.stateClip19.Active = false;
            this.stateClip19.BackColor = System.Drawing.SystemColors.Window;
            this.stateClip19.Location = new System.Drawing.Point(321, 73);
            this.stateClip19.Name = "stateClip19";
            this.stateClip19.Size = new System.Drawing.Size(22, 22);
            this.stateClip19.TabIndex = 29;
            this.stateClip19.Text = "stateControl1";
            // 
            // stateClip18
            // 
            this.stateClip18.Active = false;
            this.stateClip18.BackColor = System.Drawing.SystemColors.Window;
            this.stateClip18.Location = new System.Drawing.Point(209, 73);
            this.stateClip18.Name = "stateClip18";
            this.stateClip18.Size = new System.Drawing.Size(22, 22);
            this.stateClip18.TabIndex = 29;
            this.stateClip18.Text = "stateControl1";
            // 
            // cmbRelay
            // 
            this.cmbRelay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRelay.FormattingEnabled = true;
            this.cmbRelay.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "12",
            "13",
            "14",
            "21",
            "22",
            "23",
            "24",
            "25",
            "26",
            "28",
            "29",
            "30",
            "32",
            "36",
            "51",
            "52",
            "53",
            "54",
            "55",
            "56",
            "57",
            "60",
            "61",
            "62",
            "63",
            "70",
            "71",
            "72",
            "73",
            "81"});
            this.cmbRelay.Location = new System.Drawing.Point(702, 110);
            this.cmbRelay.Name = "cmbRelay";
            this.cmbRelay.Size = new System.Drawing.Size(100, 28);
            this.cmbRelay.TabIndex = 28;
            // 
            // cmbClip33
            // 
            this.cmbClip33.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbClip33.FormattingEnabled = true;
            this.cmbClip33.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "16",
            "17",
            "18",
            "19",
            "20",
            "21",
            "22",
            "23",
            "26",
            "27",
            "28",
            "29",
            "32",
            "34",
            "60",
            "61",
            "62",
            "63",
            "64",
            "65"});
            this.cmbClip33.Location = new System.Drawing.Point(599, 110);
            this.cmbClip33.Name = "cmbClip33";
            this.cmbClip33.Size = new System.Drawing.Size(100, 28);
            this.cmbClip33.TabIndex = 27;
            // 
            // cmbClip29
            // 
            this.cmbClip29.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbClip29.FormattingEnabled = true;
            this.cmbClip29.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "16",
            "17",
            "18",
            "19",
            "20",
            "21",
            "22",
            "23",
            "26",
            "27",
            "28",
            "29",
            "32",
            "34",
            "60",
            "61",
            "62",
            "63",
            "64",
            "65"});
            this.cmbClip29.Location = new System.Drawing.Point(491, 110);
            this.cmbClip29.Name = "cmbClip29";
            this.cmbClip29.Size = new System.Drawing.Size(100, 28);
            this.cmbClip29.TabIndex = 27;
            // 
            // cmbClip27
            // 
            this.cmbClip27.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbClip27.FormattingEnabled = true;
            this.cmbClip27.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "16",
            "17",
            "18",
            "19",
            "20",
            "21",
            "22",
            "23",
            "26",
            "27",
            "28",
            "29",
            "32",
            "34",
            "60",
            "61",
            "62",
            "63",
            "64",
            "65"});
            this.cmbClip27.Location = new System.Drawing.Point(385, 110);
            this.cmbClip27.Name = "cmbClip27";
            this.cmbClip27.Size = new System.Drawing.Size(100, 28);
            this.cmbClip27.TabIndex = 26;
            // 
            // cmbClip19
            // 
            this.cmbClip19.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbClip19.FormattingEnabled = true;
            this.cmbClip19.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "16",
            "17",
            "18",
            "19",
            "20",
            "21",
            "22",
            "23",
            "26",
            "27",
            "28",
            "29",
            "32",
            "34",
            "60",
            "61",
            "62",
            "63",
            "64",
            "65"});
            this.cmbClip19.Location = new System.Drawing.Point(279, 110);
            this.cmbClip19.Name = "cmbClip19";
            this.cmbClip19.Size = new System.Drawing.Size(100, 28);
            this.cmbClip19.TabIndex = 25;
            // 
            // cmbClip18
            // 
            this.cmbClip18.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbClip18.DropDownWidth = 100;
            this.cmbClip18.FormattingEnabled = true;
            this.cmbClip18.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "16",
            "17",
            "18",
            "19",
            "20",
            "21",
            "22",
            "23",
            "26",
            "27",
            "28",
            "29",
            "32",
            "34",
            "60",
            "61",
            "62",
            "63",
            "64",
            "65"});
            this.cmbClip18.Location = new System.Drawing.Point(172, 110);
            this.cmbClip18.Name = "cmbClip18";
            this.cmbClip18.Size = new System.Drawing.Size(100, 28);
            this.cmbClip18.TabIndex = 24;
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(614, 33);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(84, 20);
            this.label41.TabIndex = 22;
            this.label41.Text = "Клемма 33";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(717, 33);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(41, 20);
            this.label26.TabIndex = 22;
            this.label26.Text = "Реле";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(506, 33);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(84, 20);
            this.label27.TabIndex = 21;
            this.label27.Text = "Клемма 29";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(400, 33);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(84, 20);
            this.label28.TabIndex = 20;
            this.label28.Text = "Клемма 27";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(294, 33);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(84, 20);
            this.label29.TabIndex = 19;
            this.label29.Text = "Клемма 19";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(187, 33);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(84, 20);
            this.label30.TabIndex = 18;
            this.label30.Text = "Клемма 18";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(13, 113);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(129, 20);
            this.label31.TabIndex = 17;
            this.label31.Text = "Функция клеммы";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(13, 73);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(83, 20);
            this.label32.TabIndex = 16;
            this.label32.Text = "Состояние";
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(13, 33);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(64, 20);
            this.label33.TabIndex = 15;
            this.label33.Text = "Клемма";
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readToolStripButton,
            this.writeToolStripButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(880, 39);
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
            // frmDigitalIO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(880, 449);
            this.Controls.Add(this.gbImpulseInputSettings);
            this.Controls.Add(this.gbInputOutputSettings);
            this.Controls.Add(this.toolStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmDigitalIO";
            this.ShowInTaskbar = false;
            this.Text = "Цифровые входы";
            this.Shown += new System.EventHandler(this.frmDigitalIO_Shown);
            this.gbImpulseInputSettings.ResumeLayout(false);
            this.gbImpulseInputSettings.PerformLayout();
            this.gbInputOutputSettings.ResumeLayout(false);
            this.gbInputOutputSettings.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton readToolStripButton;
        private System.Windows.Forms.ToolStripButton writeToolStripButton;
        private ZedGraph.ZedGraphControl zgImpulseInputTask;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.GroupBox gbImpulseInputSettings;
        private System.Windows.Forms.Label label35;
        private NumericTextBox txtTaskMax;
        private NumericTextBox txtFreqMax;
        private NumericTextBox txtTaskMin;
        private NumericTextBox txtFreqMin;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label40;
        private StateControl stateClip33;
        private StateControl stateRelay;
        private StateControl stateClip29;
        private StateControl stateClip27;
        private StateControl stateClip19;
        private StateControl stateClip18;
        private System.Windows.Forms.ComboBox cmbRelay;
        private System.Windows.Forms.ComboBox cmbClip33;
        private System.Windows.Forms.GroupBox gbInputOutputSettings;
        private System.Windows.Forms.ComboBox cmbClip29;
        private System.Windows.Forms.ComboBox cmbClip27;
        private System.Windows.Forms.ComboBox cmbClip19;
        private System.Windows.Forms.ComboBox cmbClip18;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label33;
    }
}
