namespace SkySonde_Server.Intermet3050A
{
    partial class Intermet3050AControlForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDownFrequency;
        private SignalStrengthControl signalStrengthControl1;
        private System.Windows.Forms.Label signalStrLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RichTextBox richTextBox1;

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
            this.numericUpDownFrequency = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.signalStrLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.signalStrengthControl1 = new SignalStrengthControl();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrequency)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // numericUpDownFrequency
            // 
            this.numericUpDownFrequency.DecimalPlaces = 4;
            this.numericUpDownFrequency.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDownFrequency.Location = new System.Drawing.Point(103, 18);
            this.numericUpDownFrequency.Maximum = new decimal(new int[] {
            4060,
            0,
            0,
            65536});
            this.numericUpDownFrequency.Minimum = new decimal(new int[] {
            4000,
            0,
            0,
            65536});
            this.numericUpDownFrequency.Name = "numericUpDownFrequency";
            this.numericUpDownFrequency.Size = new System.Drawing.Size(82, 20);
            this.numericUpDownFrequency.TabIndex = 0;
            this.numericUpDownFrequency.Value = new decimal(new int[] {
            4000,
            0,
            0,
            65536});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Frequency [MHz]:";
            // 
            // signalStrLabel
            // 
            this.signalStrLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.signalStrLabel.AutoSize = true;
            this.signalStrLabel.Location = new System.Drawing.Point(12, 113);
            this.signalStrLabel.Name = "signalStrLabel";
            this.signalStrLabel.Size = new System.Drawing.Size(82, 13);
            this.signalStrLabel.TabIndex = 3;
            this.signalStrLabel.Text = "Signal Strength:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.numericUpDownFrequency);
            this.groupBox1.Location = new System.Drawing.Point(15, 55);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(234, 51);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Receiver Controls";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.richTextBox1.Location = new System.Drawing.Point(15, 12);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(234, 37);
            this.richTextBox1.TabIndex = 5;
            this.richTextBox1.Text = "Only narrow-band (~6 kHz) iMet radiosondes are supported by this receiver.";
            // 
            // signalStrengthControl1
            // 
            this.signalStrengthControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.signalStrengthControl1.DisplayColor = System.Drawing.Color.Green;
            this.signalStrengthControl1.Location = new System.Drawing.Point(12, 129);
            this.signalStrengthControl1.MaxValue = 100D;
            this.signalStrengthControl1.MinValue = 0D;
            this.signalStrengthControl1.Name = "signalStrengthControl1";
            this.signalStrengthControl1.SignalValue = 0D;
            this.signalStrengthControl1.Size = new System.Drawing.Size(237, 17);
            this.signalStrengthControl1.TabIndex = 2;
            // 
            // Intermet3050AControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(261, 158);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.signalStrLabel);
            this.Controls.Add(this.signalStrengthControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Intermet3050AControlForm";
            this.Text = "Intermet 3050A";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrequency)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
