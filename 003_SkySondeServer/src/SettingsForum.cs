using System;
using System.Windows.Forms;

namespace SkySonde_Server
{
    /// <summary>
    /// Edits the TCP server port. MainForm reads it at start, so a new port is used from the next
    /// start on.
    /// </summary>
    public partial class SettingsForum : Form
    {
        public SettingsForum()
        {
            InitializeComponent();
            numericUpDownServerPort.Value = Properties.Settings.Default.serverPort;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.serverPort = (int)numericUpDownServerPort.Value;
            Properties.Settings.Default.Save();
            this.DialogResult = DialogResult.OK;
        }
    }
}
