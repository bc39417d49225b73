namespace SkySonde_Server
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.richTextBoxStatus = new System.Windows.Forms.RichTextBox();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sdrPlayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtlSDRMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.audioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.intermet3050AReceivingSystemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cOM1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cOM2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cOM3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cOM4ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cOM5ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.customToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAudioInputDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeVolumeOfAudioInputToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchToIMet14FiltersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchToIMet54FiltersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showErrorStatusLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.xdataLabel = new System.Windows.Forms.Label();
            this.gpsxLabel = new System.Windows.Forms.Label();
            this.gpsLabel = new System.Windows.Forms.Label();
            this.ptuxLabel = new System.Windows.Forms.Label();
            this.ptuLabel = new System.Windows.Forms.Label();
            this.statusPictureBox = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.connectedClientsListBox = new System.Windows.Forms.ListBox();
            this.label6 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.signalStrengthControl1 = new SkySonde_Server.SignalStrengthControl();
            this.menuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // richTextBoxStatus
            // 
            this.richTextBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxStatus.BackColor = System.Drawing.Color.White;
            this.richTextBoxStatus.Location = new System.Drawing.Point(172, 135);
            this.richTextBoxStatus.Name = "richTextBoxStatus";
            this.richTextBoxStatus.ReadOnly = true;
            this.richTextBoxStatus.Size = new System.Drawing.Size(164, 95);
            this.richTextBoxStatus.TabIndex = 0;
            this.richTextBoxStatus.Text = "";
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 1200;
            this.serialPort1.PortName = "COM3";
            this.serialPort1.ReadTimeout = 2000;
            this.serialPort1.WriteTimeout = 2000;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.dataSourceToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(348, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(97, 22);
            this.quitToolStripMenuItem.Text = "&Quit";
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.settingsToolStripMenuItem.Text = "&Settings...";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // dataSourceToolStripMenuItem
            // 
            this.dataSourceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sdrPlayMenuItem,
            this.rtlSDRMenuItem,
            this.audioToolStripMenuItem,
            this.intermet3050AReceivingSystemToolStripMenuItem,
            this.cOM1ToolStripMenuItem,
            this.cOM2ToolStripMenuItem,
            this.cOM3ToolStripMenuItem,
            this.cOM4ToolStripMenuItem,
            this.cOM5ToolStripMenuItem,
            this.customToolStripMenuItem});
            this.dataSourceToolStripMenuItem.Name = "dataSourceToolStripMenuItem";
            this.dataSourceToolStripMenuItem.Size = new System.Drawing.Size(82, 20);
            this.dataSourceToolStripMenuItem.Text = "&Data Source";
            // 
            // sdrPlayMenuItem
            // 
            this.sdrPlayMenuItem.Name = "sdrPlayMenuItem";
            this.sdrPlayMenuItem.Size = new System.Drawing.Size(355, 22);
            this.sdrPlayMenuItem.Text = "Software-Defined Radio: SDRplay (all models)";
            this.sdrPlayMenuItem.Click += new System.EventHandler(this.sdrPlayMenuItem_Click);
            // 
            // rtlSDRMenuItem
            // 
            this.rtlSDRMenuItem.Name = "rtlSDRMenuItem";
            this.rtlSDRMenuItem.Size = new System.Drawing.Size(355, 22);
            this.rtlSDRMenuItem.Text = "Software-Defined Radio: RTL-SDR dongle";
            this.rtlSDRMenuItem.Click += new System.EventHandler(this.rtlSDRMenuItem_Click);
            // 
            // audioToolStripMenuItem
            // 
            this.audioToolStripMenuItem.Name = "audioToolStripMenuItem";
            this.audioToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.audioToolStripMenuItem.Text = "Sound Card &Audio";
            this.audioToolStripMenuItem.Click += new System.EventHandler(this.audioToolStripMenuItem_Click);
            // 
            // intermet3050AReceivingSystemToolStripMenuItem
            // 
            this.intermet3050AReceivingSystemToolStripMenuItem.Name = "intermet3050AReceivingSystemToolStripMenuItem";
            this.intermet3050AReceivingSystemToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.intermet3050AReceivingSystemToolStripMenuItem.Text = "InterMet 3050A Receiving System (narrow-band only)";
            this.intermet3050AReceivingSystemToolStripMenuItem.Click += new System.EventHandler(this.intermet3050AReceivingSystemToolStripMenuItem_Click);
            // 
            // cOM1ToolStripMenuItem
            // 
            this.cOM1ToolStripMenuItem.Name = "cOM1ToolStripMenuItem";
            this.cOM1ToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.cOM1ToolStripMenuItem.Text = "COM1";
            this.cOM1ToolStripMenuItem.Click += new System.EventHandler(this.cOM1ToolStripMenuItem_Click);
            // 
            // cOM2ToolStripMenuItem
            // 
            this.cOM2ToolStripMenuItem.Name = "cOM2ToolStripMenuItem";
            this.cOM2ToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.cOM2ToolStripMenuItem.Text = "COM2";
            this.cOM2ToolStripMenuItem.Click += new System.EventHandler(this.cOM2ToolStripMenuItem_Click);
            // 
            // cOM3ToolStripMenuItem
            // 
            this.cOM3ToolStripMenuItem.Name = "cOM3ToolStripMenuItem";
            this.cOM3ToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.cOM3ToolStripMenuItem.Text = "COM3";
            this.cOM3ToolStripMenuItem.Click += new System.EventHandler(this.cOM3ToolStripMenuItem_Click);
            // 
            // cOM4ToolStripMenuItem
            // 
            this.cOM4ToolStripMenuItem.Name = "cOM4ToolStripMenuItem";
            this.cOM4ToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.cOM4ToolStripMenuItem.Text = "COM4";
            this.cOM4ToolStripMenuItem.Click += new System.EventHandler(this.cOM4ToolStripMenuItem_Click);
            // 
            // cOM5ToolStripMenuItem
            // 
            this.cOM5ToolStripMenuItem.Name = "cOM5ToolStripMenuItem";
            this.cOM5ToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.cOM5ToolStripMenuItem.Text = "COM5";
            this.cOM5ToolStripMenuItem.Click += new System.EventHandler(this.cOM5ToolStripMenuItem_Click);
            // 
            // customToolStripMenuItem
            // 
            this.customToolStripMenuItem.Name = "customToolStripMenuItem";
            this.customToolStripMenuItem.Size = new System.Drawing.Size(355, 22);
            this.customToolStripMenuItem.Text = "Custom / More Info...";
            this.customToolStripMenuItem.Click += new System.EventHandler(this.customToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAudioInputDeviceToolStripMenuItem,
            this.changeVolumeOfAudioInputToolStripMenuItem,
            this.switchToIMet14FiltersToolStripMenuItem,
            this.switchToIMet54FiltersToolStripMenuItem,
            this.showErrorStatusLogToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "&Options";
            // 
            // selectAudioInputDeviceToolStripMenuItem
            // 
            this.selectAudioInputDeviceToolStripMenuItem.Name = "selectAudioInputDeviceToolStripMenuItem";
            this.selectAudioInputDeviceToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.selectAudioInputDeviceToolStripMenuItem.Text = "&Select Audio Input Device";
            this.selectAudioInputDeviceToolStripMenuItem.Click += new System.EventHandler(this.selectAudioInputDeviceToolStripMenuItem_Click);
            // 
            // changeVolumeOfAudioInputToolStripMenuItem
            // 
            this.changeVolumeOfAudioInputToolStripMenuItem.Name = "changeVolumeOfAudioInputToolStripMenuItem";
            this.changeVolumeOfAudioInputToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.changeVolumeOfAudioInputToolStripMenuItem.Text = "Change &Volume of Audio Input";
            this.changeVolumeOfAudioInputToolStripMenuItem.Click += new System.EventHandler(this.changeVolumeOfAudioInputToolStripMenuItem_Click);
            // 
            // switchToIMet14FiltersToolStripMenuItem
            // 
            this.switchToIMet14FiltersToolStripMenuItem.Name = "switchToIMet14FiltersToolStripMenuItem";
            this.switchToIMet14FiltersToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.switchToIMet14FiltersToolStripMenuItem.Text = "Switch to iMet-1/4 SDR Filters";
            this.switchToIMet14FiltersToolStripMenuItem.Click += new System.EventHandler(this.switchToIMet14FiltersToolStripMenuItem_Click);
            // 
            // switchToIMet54FiltersToolStripMenuItem
            // 
            this.switchToIMet54FiltersToolStripMenuItem.Name = "switchToIMet54FiltersToolStripMenuItem";
            this.switchToIMet54FiltersToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.switchToIMet54FiltersToolStripMenuItem.Text = "Switch to iMet-54 SDR Filters";
            this.switchToIMet54FiltersToolStripMenuItem.Click += new System.EventHandler(this.switchToIMet54FiltersToolStripMenuItem_Click);
            // 
            // showErrorStatusLogToolStripMenuItem
            // 
            this.showErrorStatusLogToolStripMenuItem.Name = "showErrorStatusLogToolStripMenuItem";
            this.showErrorStatusLogToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.showErrorStatusLogToolStripMenuItem.Text = "Show Error / Status &Log";
            this.showErrorStatusLogToolStripMenuItem.Click += new System.EventHandler(this.showErrorStatusLogToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.xdataLabel);
            this.groupBox1.Controls.Add(this.gpsxLabel);
            this.groupBox1.Controls.Add(this.gpsLabel);
            this.groupBox1.Controls.Add(this.ptuxLabel);
            this.groupBox1.Controls.Add(this.ptuLabel);
            this.groupBox1.Controls.Add(this.statusPictureBox);
            this.groupBox1.Location = new System.Drawing.Point(12, 27);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(324, 89);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Data Reception Status";
            // 
            // xdataLabel
            // 
            this.xdataLabel.AutoSize = true;
            this.xdataLabel.Location = new System.Drawing.Point(250, 16);
            this.xdataLabel.Name = "xdataLabel";
            this.xdataLabel.Size = new System.Drawing.Size(43, 13);
            this.xdataLabel.TabIndex = 12;
            this.xdataLabel.Text = "XDATA";
            // 
            // gpsxLabel
            // 
            this.gpsxLabel.AutoSize = true;
            this.gpsxLabel.Location = new System.Drawing.Point(196, 16);
            this.gpsxLabel.Name = "gpsxLabel";
            this.gpsxLabel.Size = new System.Drawing.Size(36, 13);
            this.gpsxLabel.TabIndex = 11;
            this.gpsxLabel.Text = "GPSX";
            // 
            // gpsLabel
            // 
            this.gpsLabel.AutoSize = true;
            this.gpsLabel.Location = new System.Drawing.Point(143, 16);
            this.gpsLabel.Name = "gpsLabel";
            this.gpsLabel.Size = new System.Drawing.Size(29, 13);
            this.gpsLabel.TabIndex = 10;
            this.gpsLabel.Text = "GPS";
            // 
            // ptuxLabel
            // 
            this.ptuxLabel.AutoSize = true;
            this.ptuxLabel.Location = new System.Drawing.Point(82, 16);
            this.ptuxLabel.Name = "ptuxLabel";
            this.ptuxLabel.Size = new System.Drawing.Size(36, 13);
            this.ptuxLabel.TabIndex = 9;
            this.ptuxLabel.Text = "PTUX";
            // 
            // ptuLabel
            // 
            this.ptuLabel.Location = new System.Drawing.Point(20, 16);
            this.ptuLabel.Name = "ptuLabel";
            this.ptuLabel.Size = new System.Drawing.Size(50, 13);
            this.ptuLabel.TabIndex = 8;
            this.ptuLabel.Text = "PTU";
            this.ptuLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // statusPictureBox
            // 
            this.statusPictureBox.Location = new System.Drawing.Point(6, 32);
            this.statusPictureBox.Name = "statusPictureBox";
            this.statusPictureBox.Size = new System.Drawing.Size(312, 50);
            this.statusPictureBox.TabIndex = 1;
            this.statusPictureBox.TabStop = false;
            this.statusPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.statusPictureBox_Paint);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 119);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Connected Clients:";
            // 
            // connectedClientsListBox
            // 
            this.connectedClientsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.connectedClientsListBox.FormattingEnabled = true;
            this.connectedClientsListBox.Location = new System.Drawing.Point(12, 135);
            this.connectedClientsListBox.Name = "connectedClientsListBox";
            this.connectedClientsListBox.Size = new System.Drawing.Size(154, 95);
            this.connectedClientsListBox.TabIndex = 4;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(169, 119);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Status Messages:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2});
            this.statusStrip1.Location = new System.Drawing.Point(0, 247);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(348, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 6;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(245, 17);
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(88, 17);
            this.toolStripStatusLabel2.Text = "255.255.255.255";
            // 
            // signalStrengthControl1
            // 
            this.signalStrengthControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.signalStrengthControl1.DisplayColor = System.Drawing.Color.Green;
            this.signalStrengthControl1.Location = new System.Drawing.Point(0, 234);
            this.signalStrengthControl1.MaxValue = 10D;
            this.signalStrengthControl1.MinValue = 0D;
            this.signalStrengthControl1.Name = "signalStrengthControl1";
            this.signalStrengthControl1.SignalValue = 10D;
            this.signalStrengthControl1.Size = new System.Drawing.Size(347, 10);
            this.signalStrengthControl1.TabIndex = 8;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(348, 269);
            this.Controls.Add(this.signalStrengthControl1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.connectedClientsListBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.richTextBoxStatus);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "SkySonde Server";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Move += new System.EventHandler(this.MainForm_Move);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox richTextBoxStatus;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox statusPictureBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.ListBox connectedClientsListBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dataSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cOM1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cOM2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cOM3ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cOM4ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cOM5ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem customToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripMenuItem audioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAudioInputDeviceToolStripMenuItem;
        private System.Windows.Forms.Label ptuxLabel;
        private System.Windows.Forms.Label ptuLabel;
        private System.Windows.Forms.Label xdataLabel;
        private System.Windows.Forms.Label gpsxLabel;
        private System.Windows.Forms.Label gpsLabel;
        private SignalStrengthControl signalStrengthControl1;
        private System.Windows.Forms.ToolStripMenuItem changeVolumeOfAudioInputToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sdrPlayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtlSDRMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showErrorStatusLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem intermet3050AReceivingSystemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem switchToIMet54FiltersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem switchToIMet14FiltersToolStripMenuItem;
    }
}
