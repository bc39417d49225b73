namespace SkySonde_Server.SoftwareDefinedRadio
{
    partial class SDRFrequencySpectrumDisplayForm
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
            this.zedGraphControlFFT = new ZedGraph.ZedGraphControl();
            this.label1 = new System.Windows.Forms.Label();
            this.enableAudioOutCheckBox = new System.Windows.Forms.CheckBox();
            this.sdrplayAntennaARadioButton = new System.Windows.Forms.RadioButton();
            this.sdrPlayAntennaBPlusBiasTeeRadioButton = new System.Windows.Forms.RadioButton();
            this.zoomInCheckBox = new System.Windows.Forms.CheckBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.msPerCycleToolStrip = new System.Windows.Forms.ToolStripStatusLabel();
            this.backgroundWorkerCPUUsage = new System.ComponentModel.BackgroundWorker();
            this.numericUpDownFrequencyMHz = new NumericUpDownFix();
            this.toolStripStatusFilterSet = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrequencyMHz)).BeginInit();
            this.SuspendLayout();
            // 
            // zedGraphControlFFT
            // 
            this.zedGraphControlFFT.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.zedGraphControlFFT.Location = new System.Drawing.Point(12, 47);
            this.zedGraphControlFFT.Name = "zedGraphControlFFT";
            this.zedGraphControlFFT.PanButtons = System.Windows.Forms.MouseButtons.None;
            this.zedGraphControlFFT.PanButtons2 = System.Windows.Forms.MouseButtons.None;
            this.zedGraphControlFFT.ScrollGrace = 0D;
            this.zedGraphControlFFT.ScrollMaxX = 0D;
            this.zedGraphControlFFT.ScrollMaxY = 0D;
            this.zedGraphControlFFT.ScrollMaxY2 = 0D;
            this.zedGraphControlFFT.ScrollMinX = 0D;
            this.zedGraphControlFFT.ScrollMinY = 0D;
            this.zedGraphControlFFT.ScrollMinY2 = 0D;
            this.zedGraphControlFFT.Size = new System.Drawing.Size(757, 545);
            this.zedGraphControlFFT.TabIndex = 0;
            this.zedGraphControlFFT.UseExtendedPrintDialog = true;
            this.zedGraphControlFFT.ZoomButtons = System.Windows.Forms.MouseButtons.Middle;
            this.zedGraphControlFFT.MouseDownEvent += new ZedGraph.ZedGraphControl.ZedMouseEventHandler(this.zedGraphControlFFT_MouseDownEvent);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(157, 18);
            this.label1.TabIndex = 2;
            this.label1.Text = "iMet Frequency [MHz]:";
            // 
            // enableAudioOutCheckBox
            // 
            this.enableAudioOutCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.enableAudioOutCheckBox.AutoSize = true;
            this.enableAudioOutCheckBox.Location = new System.Drawing.Point(660, 21);
            this.enableAudioOutCheckBox.Name = "enableAudioOutCheckBox";
            this.enableAudioOutCheckBox.Size = new System.Drawing.Size(109, 17);
            this.enableAudioOutCheckBox.TabIndex = 5;
            this.enableAudioOutCheckBox.Text = "Enable Audio Out";
            this.enableAudioOutCheckBox.UseVisualStyleBackColor = true;
            this.enableAudioOutCheckBox.CheckedChanged += new System.EventHandler(this.enableAudioOutCheckBox_CheckedChanged);
            // 
            // sdrplayAntennaARadioButton
            // 
            this.sdrplayAntennaARadioButton.AutoSize = true;
            this.sdrplayAntennaARadioButton.Enabled = false;
            this.sdrplayAntennaARadioButton.Location = new System.Drawing.Point(324, 19);
            this.sdrplayAntennaARadioButton.Name = "sdrplayAntennaARadioButton";
            this.sdrplayAntennaARadioButton.Size = new System.Drawing.Size(75, 17);
            this.sdrplayAntennaARadioButton.TabIndex = 6;
            this.sdrplayAntennaARadioButton.TabStop = true;
            this.sdrplayAntennaARadioButton.Text = "Antenna A";
            this.sdrplayAntennaARadioButton.UseVisualStyleBackColor = true;
            this.sdrplayAntennaARadioButton.CheckedChanged += new System.EventHandler(this.sdrplayAntennaRadioButton_CheckedChanged);
            // 
            // sdrPlayAntennaBPlusBiasTeeRadioButton
            // 
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.AutoSize = true;
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.Enabled = false;
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.Location = new System.Drawing.Point(405, 19);
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.Name = "sdrPlayAntennaBPlusBiasTeeRadioButton";
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.Size = new System.Drawing.Size(129, 17);
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.TabIndex = 7;
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.TabStop = true;
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.Text = "Antenna B + Bias Tee";
            this.sdrPlayAntennaBPlusBiasTeeRadioButton.UseVisualStyleBackColor = true;
            // 
            // zoomInCheckBox
            // 
            this.zoomInCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.zoomInCheckBox.AutoSize = true;
            this.zoomInCheckBox.Location = new System.Drawing.Point(589, 21);
            this.zoomInCheckBox.Name = "zoomInCheckBox";
            this.zoomInCheckBox.Size = new System.Drawing.Size(65, 17);
            this.zoomInCheckBox.TabIndex = 8;
            this.zoomInCheckBox.Text = "Zoom In";
            this.zoomInCheckBox.UseVisualStyleBackColor = true;
            this.zoomInCheckBox.CheckedChanged += new System.EventHandler(this.zoomInCheckBox_CheckedChanged);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.msPerCycleToolStrip,
            this.toolStripStatusFilterSet});
            this.statusStrip1.Location = new System.Drawing.Point(0, 595);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(781, 22);
            this.statusStrip1.TabIndex = 9;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(28, 17);
            this.toolStripStatusLabel1.Text = "SDR";
            // 
            // msPerCycleToolStrip
            // 
            this.msPerCycleToolStrip.Name = "msPerCycleToolStrip";
            this.msPerCycleToolStrip.Size = new System.Drawing.Size(61, 17);
            this.msPerCycleToolStrip.Text = "ms/cycle: ";
            // 
            // backgroundWorkerCPUUsage
            // 
            this.backgroundWorkerCPUUsage.WorkerSupportsCancellation = true;
            this.backgroundWorkerCPUUsage.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorkerCPUUsage_DoWork);
            // 
            // numericUpDownFrequencyMHz
            // 
            this.numericUpDownFrequencyMHz.DecimalPlaces = 4;
            this.numericUpDownFrequencyMHz.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDownFrequencyMHz.Increment = new decimal(new int[] {
            5,
            0,
            0,
            262144});
            this.numericUpDownFrequencyMHz.Location = new System.Drawing.Point(172, 12);
            this.numericUpDownFrequencyMHz.Maximum = new decimal(new int[] {
            1750,
            0,
            0,
            0});
            this.numericUpDownFrequencyMHz.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.numericUpDownFrequencyMHz.Name = "numericUpDownFrequencyMHz";
            this.numericUpDownFrequencyMHz.Size = new System.Drawing.Size(120, 29);
            this.numericUpDownFrequencyMHz.TabIndex = 3;
            this.numericUpDownFrequencyMHz.Value = new decimal(new int[] {
            400,
            0,
            0,
            0});
            this.numericUpDownFrequencyMHz.ValueChanged += new System.EventHandler(this.numericUpDownFrequencyMHz_ValueChanged);
            // 
            // toolStripStatusFilterSet
            // 
            this.toolStripStatusFilterSet.Name = "toolStripStatusFilterSet";
            this.toolStripStatusFilterSet.Size = new System.Drawing.Size(106, 17);
            this.toolStripStatusFilterSet.Text = "iMet-1/4 Filters (default)";
            // 
            // SDRFrequencySpectrumDisplayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(781, 617);
            this.ControlBox = false;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.zoomInCheckBox);
            this.Controls.Add(this.sdrPlayAntennaBPlusBiasTeeRadioButton);
            this.Controls.Add(this.sdrplayAntennaARadioButton);
            this.Controls.Add(this.enableAudioOutCheckBox);
            this.Controls.Add(this.numericUpDownFrequencyMHz);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.zedGraphControlFFT);
            this.Name = "SDRFrequencySpectrumDisplayForm";
            this.Text = "Frequency Spectrum";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SDRFrequencySpectrumDisplayForm_FormClosing);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrequencyMHz)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private ZedGraph.ZedGraphControl zedGraphControlFFT;
        private System.Windows.Forms.Label label1;
        private NumericUpDownFix numericUpDownFrequencyMHz;
        private System.Windows.Forms.CheckBox enableAudioOutCheckBox;
        private System.Windows.Forms.RadioButton sdrplayAntennaARadioButton;
        private System.Windows.Forms.RadioButton sdrPlayAntennaBPlusBiasTeeRadioButton;
        private System.Windows.Forms.CheckBox zoomInCheckBox;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCPUUsage;
        private System.Windows.Forms.ToolStripStatusLabel msPerCycleToolStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusFilterSet;
    }
}
