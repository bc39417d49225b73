/*
 * Shows a receiver frequency spinner and a signal-strength bar. Frequency edits go out through the
 * SetFrequency callback. SetSignalStrength updates the bar and its label, and it can be called
 * from a non-UI thread because it hops onto the UI thread first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SkySonde_Server.Intermet3050A
{
    public partial class Intermet3050AControlForm : Form
    {
        private delegate void SetSignalStrengthDelegate(float signalStr);
        public delegate void SetFrequencyDelegate(double frequency);
        public SetFrequencyDelegate SetFrequency { get; set; }
        public Intermet3050AControlForm()
        {
            InitializeComponent();
            // The saved frequency must fall within the designer range of 400.0 to 406.0 MHz. It is
            // loaded before ValueChanged is attached, so this startup value is not sent to
            // SetFrequency.
            numericUpDownFrequency.Value = (decimal)Properties.Settings.Default.intermet3050AFrequencyMHz;
            numericUpDownFrequency.ValueChanged += NumericUpDownFrequency_ValueChanged;
            // The bar covers -120 to -50 dBm, the same unit the label shows, and it starts at the
            // bottom of that range.
            signalStrengthControl1.MinValue = -120;
            signalStrengthControl1.MaxValue = -50;
            signalStrengthControl1.SignalValue = -120;
            signalStrengthControl1.DisplayColor = Color.Blue;

        }

        private void NumericUpDownFrequency_ValueChanged(object sender, EventArgs e)
        {
            var val = (double)numericUpDownFrequency.Value;
            // If no SetFrequency handler is assigned, the edit is simply dropped.
            SetFrequency?.Invoke(val);
        }

        public void SetSignalStrength(float signalStr)
        {
            if (signalStrengthControl1.InvokeRequired)
            {
                // BeginInvoke queues this same method on the UI thread and returns at once, so the
                // calling thread never waits for the redraw.
                signalStrengthControl1.BeginInvoke(new SetSignalStrengthDelegate(this.SetSignalStrength), signalStr);
                return;
            }
            if (signalStrengthControl1.SignalValue != signalStr)
            {
                signalStrLabel.Text = string.Format("Signal Strength {0:0.00} dBm:", signalStr);
                signalStrLabel.Invalidate();
                signalStrengthControl1.SignalValue = signalStr;
                signalStrengthControl1.Invalidate();
            }
        }
    }
}
