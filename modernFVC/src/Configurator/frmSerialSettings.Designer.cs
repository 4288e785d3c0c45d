using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
namespace Configurator
{
    public partial class frmSerialSettings : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox baudRateComboBox;
        private System.Windows.Forms.ComboBox portNameComboBox;
        private System.Windows.Forms.BindingSource serialSettingsBindingSource;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtAddress;
        private System.Windows.Forms.ComboBox parityComboBox;
        private System.Windows.Forms.ComboBox stopBitComboBox;
        private System.Windows.Forms.ComboBox dataBitsComboBox;
        private System.Windows.Forms.ComboBox comboType;
        private System.Windows.Forms.TextBox txtTimeout;
        private System.Windows.Forms.CheckBox chkIgnore;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSerialSettings));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.stopBitComboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label labelStopBit;
            this.dataBitsComboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label labelDataBits;
            this.parityComboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label parityLabel;
            this.baudRateComboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label baudRateLabel;
            this.portNameComboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label portNameLabel;
            this.serialSettingsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label label2;
            this.comboType = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label label1;
            this.txtAddress = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label label4;
            this.chkIgnore = new System.Windows.Forms.CheckBox();
            labelStopBit = new System.Windows.Forms.Label();
            labelDataBits = new System.Windows.Forms.Label();
            parityLabel = new System.Windows.Forms.Label();
            baudRateLabel = new System.Windows.Forms.Label();
            portNameLabel = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.serialSettingsBindingSource)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelStopBit
            // 
            labelStopBit.AutoSize = true;
            labelStopBit.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            labelStopBit.Location = new System.Drawing.Point(8, 169);
            labelStopBit.Name = "labelStopBit";
            labelStopBit.Size = new System.Drawing.Size(75, 20);
            labelStopBit.TabIndex = 1;
            labelStopBit.Text = "Стоп-бит:";
            // 
            // labelDataBits
            // 
            labelDataBits.AutoSize = true;
            labelDataBits.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            labelDataBits.Location = new System.Drawing.Point(8, 135);
            labelDataBits.Name = "labelDataBits";
            labelDataBits.Size = new System.Drawing.Size(103, 20);
            labelDataBits.TabIndex = 1;
            labelDataBits.Text = "Биты данных:";
            // 
            // parityLabel
            // 
            parityLabel.AutoSize = true;
            parityLabel.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            parityLabel.Location = new System.Drawing.Point(8, 101);
            parityLabel.Name = "parityLabel";
            parityLabel.Size = new System.Drawing.Size(75, 20);
            parityLabel.TabIndex = 1;
            parityLabel.Text = "Четность:";
            // 
            // baudRateLabel
            // 
            baudRateLabel.AutoSize = true;
            baudRateLabel.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            baudRateLabel.Location = new System.Drawing.Point(8, 67);
            baudRateLabel.Name = "baudRateLabel";
            baudRateLabel.Size = new System.Drawing.Size(76, 20);
            baudRateLabel.TabIndex = 1;
            baudRateLabel.Text = "Скорость:";
            // 
            // portNameLabel
            // 
            portNameLabel.AutoSize = true;
            portNameLabel.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            portNameLabel.Location = new System.Drawing.Point(8, 32);
            portNameLabel.Name = "portNameLabel";
            portNameLabel.Size = new System.Drawing.Size(87, 20);
            portNameLabel.TabIndex = 7;
            portNameLabel.Text = "Имя порта:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            label4.Location = new System.Drawing.Point(8, 73);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(54, 20);
            label4.TabIndex = 7;
            label4.Text = "Адрес:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            label1.Location = new System.Drawing.Point(8, 39);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(38, 20);
            label1.TabIndex = 9;
            label1.Text = "Тип:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            label2.Location = new System.Drawing.Point(8, 106);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(101, 20);
            label2.TabIndex = 11;
            label2.Text = "Таймаут (мс):";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.stopBitComboBox);
            this.groupBox1.Controls.Add(labelStopBit);
            this.groupBox1.Controls.Add(this.dataBitsComboBox);
            this.groupBox1.Controls.Add(labelDataBits);
            this.groupBox1.Controls.Add(this.parityComboBox);
            this.groupBox1.Controls.Add(parityLabel);
            this.groupBox1.Controls.Add(this.baudRateComboBox);
            this.groupBox1.Controls.Add(baudRateLabel);
            this.groupBox1.Controls.Add(this.portNameComboBox);
            this.groupBox1.Controls.Add(portNameLabel);
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(254, 202);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Настройки порта";
            // 
            // stopBitComboBox
            // 
            this.stopBitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stopBitComboBox.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.stopBitComboBox.FormattingEnabled = true;
            this.stopBitComboBox.Location = new System.Drawing.Point(117, 166);
            this.stopBitComboBox.Name = "stopBitComboBox";
            this.stopBitComboBox.Size = new System.Drawing.Size(121, 28);
            this.stopBitComboBox.TabIndex = 1;
            // 
            // dataBitsComboBox
            // 
            this.dataBitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataBitsComboBox.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.dataBitsComboBox.FormattingEnabled = true;
            this.dataBitsComboBox.Items.AddRange(new object[] {
            "5",
            "6",
            "7",
            "8"});
            this.dataBitsComboBox.Location = new System.Drawing.Point(117, 132);
            this.dataBitsComboBox.Name = "dataBitsComboBox";
            this.dataBitsComboBox.Size = new System.Drawing.Size(121, 28);
            this.dataBitsComboBox.TabIndex = 1;
            // 
            // parityComboBox
            // 
            this.parityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.parityComboBox.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.parityComboBox.FormattingEnabled = true;
            this.parityComboBox.Location = new System.Drawing.Point(117, 98);
            this.parityComboBox.Name = "parityComboBox";
            this.parityComboBox.Size = new System.Drawing.Size(121, 28);
            this.parityComboBox.TabIndex = 1;
            // 
            // baudRateComboBox
            // 
            this.baudRateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.baudRateComboBox.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.baudRateComboBox.FormattingEnabled = true;
            this.baudRateComboBox.Location = new System.Drawing.Point(117, 64);
            this.baudRateComboBox.Name = "baudRateComboBox";
            this.baudRateComboBox.Size = new System.Drawing.Size(121, 28);
            this.baudRateComboBox.TabIndex = 1;
            // 
            // portNameComboBox
            // 
            this.portNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.portNameComboBox.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.portNameComboBox.FormattingEnabled = true;
            this.portNameComboBox.Location = new System.Drawing.Point(117, 30);
            this.portNameComboBox.Name = "portNameComboBox";
            this.portNameComboBox.Size = new System.Drawing.Size(121, 28);
            this.portNameComboBox.TabIndex = 0;
            this.portNameComboBox.SelectedIndexChanged += new System.EventHandler(this.portNameComboBox_SelectedIndexChanged);
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnOK.Location = new System.Drawing.Point(12, 398);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(86, 34);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.btnCancel.Location = new System.Drawing.Point(163, 398);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 34);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtTimeout);
            this.groupBox2.Controls.Add(label2);
            this.groupBox2.Controls.Add(this.comboType);
            this.groupBox2.Controls.Add(label1);
            this.groupBox2.Controls.Add(this.txtAddress);
            this.groupBox2.Controls.Add(label4);
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.groupBox2.Location = new System.Drawing.Point(12, 220);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(254, 140);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Настройки устройства";
            // 
            // txtTimeout
            // 
            this.txtTimeout.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtTimeout.Location = new System.Drawing.Point(117, 103);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new System.Drawing.Size(121, 27);
            this.txtTimeout.TabIndex = 12;
            // 
            // comboType
            // 
            this.comboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboType.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.comboType.FormattingEnabled = true;
            this.comboType.Items.AddRange(new object[] {
            "ПЧВ1",
            "ПЧВ2",
            "ПЧВ3"});
            this.comboType.Location = new System.Drawing.Point(117, 36);
            this.comboType.Name = "comboType";
            this.comboType.Size = new System.Drawing.Size(121, 28);
            this.comboType.TabIndex = 10;
            // 
            // txtAddress
            // 
            this.txtAddress.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.txtAddress.Location = new System.Drawing.Point(117, 70);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new System.Drawing.Size(121, 27);
            this.txtAddress.TabIndex = 8;
            // 
            // chkIgnore
            // 
            this.chkIgnore.AutoSize = true;
            this.chkIgnore.Font = new System.Drawing.Font("Segoe UI", 11.25F);
            this.chkIgnore.Location = new System.Drawing.Point(12, 367);
            this.chkIgnore.Name = "chkIgnore";
            this.chkIgnore.Size = new System.Drawing.Size(224, 24);
            this.chkIgnore.TabIndex = 14;
            this.chkIgnore.Text = "Не проверять подключение";
            this.chkIgnore.UseVisualStyleBackColor = true;
            // 
            // frmSerialSettings
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(278, 444);
            this.Controls.Add(this.chkIgnore);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSerialSettings";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Настройки";
            this.Load += new System.EventHandler(this.frmSerialSettings_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.serialSettingsBindingSource)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
