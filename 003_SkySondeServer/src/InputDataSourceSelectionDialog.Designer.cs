using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SkySonde_Server
{
    partial class InputDataSourceSelectionDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonSerialPort;
        private System.Windows.Forms.RadioButton radioButtonSoundCardAudio;
        private System.Windows.Forms.RadioButton radioButtonRTLSDR;
        private System.Windows.Forms.RadioButton radioButtonSDRplay;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox textBoxCOMPort;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.RadioButton radioButtonIntermet3050a;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxCOMPort = new System.Windows.Forms.TextBox();
            this.radioButtonSerialPort = new System.Windows.Forms.RadioButton();
            this.radioButtonSoundCardAudio = new System.Windows.Forms.RadioButton();
            this.radioButtonRTLSDR = new System.Windows.Forms.RadioButton();
            this.radioButtonSDRplay = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.radioButtonIntermet3050a = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.radioButtonIntermet3050a);
            this.groupBox1.Controls.Add(this.textBoxCOMPort);
            this.groupBox1.Controls.Add(this.radioButtonSerialPort);
            this.groupBox1.Controls.Add(this.radioButtonSoundCardAudio);
            this.groupBox1.Controls.Add(this.radioButtonRTLSDR);
            this.groupBox1.Controls.Add(this.radioButtonSDRplay);
            this.groupBox1.Controls.Add(this.okButton);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(325, 145);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Input Data Source Selection";
            // 
            // textBoxCOMPort
            // 
            this.textBoxCOMPort.Enabled = false;
            this.textBoxCOMPort.Location = new System.Drawing.Point(115, 110);
            this.textBoxCOMPort.Name = "textBoxCOMPort";
            this.textBoxCOMPort.Size = new System.Drawing.Size(66, 20);
            this.textBoxCOMPort.TabIndex = 5;
            // 
            // radioButtonSerialPort
            // 
            this.radioButtonSerialPort.AutoSize = true;
            this.radioButtonSerialPort.Location = new System.Drawing.Point(6, 111);
            this.radioButtonSerialPort.Name = "radioButtonSerialPort";
            this.radioButtonSerialPort.Size = new System.Drawing.Size(103, 17);
            this.radioButtonSerialPort.TabIndex = 4;
            this.radioButtonSerialPort.TabStop = true;
            this.radioButtonSerialPort.Text = "Serial COM Port:";
            this.radioButtonSerialPort.UseVisualStyleBackColor = true;
            this.radioButtonSerialPort.CheckedChanged += new System.EventHandler(this.radioButtonSerialPort_CheckedChanged);
            // 
            // radioButtonSoundCardAudio
            // 
            this.radioButtonSoundCardAudio.AutoSize = true;
            this.radioButtonSoundCardAudio.Location = new System.Drawing.Point(6, 88);
            this.radioButtonSoundCardAudio.Name = "radioButtonSoundCardAudio";
            this.radioButtonSoundCardAudio.Size = new System.Drawing.Size(111, 17);
            this.radioButtonSoundCardAudio.TabIndex = 3;
            this.radioButtonSoundCardAudio.TabStop = true;
            this.radioButtonSoundCardAudio.Text = "Sound Card Audio";
            this.radioButtonSoundCardAudio.UseVisualStyleBackColor = true;
            this.radioButtonSoundCardAudio.CheckedChanged += new System.EventHandler(this.radioButtonSoundCardAudio_CheckedChanged);
            // 
            // radioButtonRTLSDR
            // 
            this.radioButtonRTLSDR.AutoSize = true;
            this.radioButtonRTLSDR.Location = new System.Drawing.Point(6, 42);
            this.radioButtonRTLSDR.Name = "radioButtonRTLSDR";
            this.radioButtonRTLSDR.Size = new System.Drawing.Size(226, 17);
            this.radioButtonRTLSDR.TabIndex = 2;
            this.radioButtonRTLSDR.TabStop = true;
            this.radioButtonRTLSDR.Text = "Software-Defined Radio: RTL-SDR dongle";
            this.radioButtonRTLSDR.UseVisualStyleBackColor = true;
            this.radioButtonRTLSDR.CheckedChanged += new System.EventHandler(this.radioButtonRTLSDR_CheckedChanged);
            // 
            // radioButtonSDRplay
            // 
            this.radioButtonSDRplay.AutoSize = true;
            this.radioButtonSDRplay.Location = new System.Drawing.Point(6, 19);
            this.radioButtonSDRplay.Name = "radioButtonSDRplay";
            this.radioButtonSDRplay.Size = new System.Drawing.Size(217, 17);
            this.radioButtonSDRplay.TabIndex = 1;
            this.radioButtonSDRplay.TabStop = true;
            this.radioButtonSDRplay.Text = "Software-Defined Radio: SDRplay (all models)";
            this.radioButtonSDRplay.UseVisualStyleBackColor = true;
            this.radioButtonSDRplay.CheckedChanged += new System.EventHandler(this.radioButtonSDRplay_CheckedChanged);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(244, 116);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.richTextBox1.Location = new System.Drawing.Point(12, 163);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(325, 118);
            this.richTextBox1.TabIndex = 1;
            this.richTextBox1.Text = "";
            this.richTextBox1.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.richTextBox1_LinkClicked);
            // 
            // radioButtonIntermet3050a
            // 
            this.radioButtonIntermet3050a.AutoSize = true;
            this.radioButtonIntermet3050a.Location = new System.Drawing.Point(6, 65);
            this.radioButtonIntermet3050a.Name = "radioButtonIntermet3050a";
            this.radioButtonIntermet3050a.Size = new System.Drawing.Size(276, 17);
            this.radioButtonIntermet3050a.TabIndex = 6;
            this.radioButtonIntermet3050a.TabStop = true;
            this.radioButtonIntermet3050a.Text = "InterMet 3050A Receiving System (narrow-band only)";
            this.radioButtonIntermet3050a.UseVisualStyleBackColor = true;
            this.radioButtonIntermet3050a.CheckedChanged += new System.EventHandler(this.radioButtonIntermet3050a_CheckedChanged);
            // 
            // InputDataSourceSelectionDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(349, 293);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputDataSourceSelectionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Data Source";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
