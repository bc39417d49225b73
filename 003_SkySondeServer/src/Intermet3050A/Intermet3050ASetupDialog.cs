using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace SkySonde_Server.Intermet3050A
{
    /// <summary>
    /// Chooses the serial port of the InterMet 3050A receiving system: one of the ports found, or
    /// any port name typed in. Opens on the port used last time.
    /// </summary>
    public partial class Intermet3050ASetupDialog : Form
    {
        /// <summary>
        /// The port name chosen, set when OK is clicked.
        /// </summary>
        public string COMPort { get; private set; }

        public Intermet3050ASetupDialog()
        {
            InitializeComponent();
            comboBoxCOMPort.Items.AddRange(SerialPort.GetPortNames());
            comboBoxCOMPort.Text = Properties.Settings.Default.intermet3050AReceiverPort;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.COMPort = comboBoxCOMPort.Text.Trim();
            this.DialogResult = DialogResult.OK;
        }
    }
}
