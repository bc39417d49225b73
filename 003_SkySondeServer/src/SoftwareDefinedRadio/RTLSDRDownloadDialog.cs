using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// Shown when rtlsdr.dll is not in the working folder: tells where to get it.
    /// </summary>
    public partial class RTLSDRDownloadDialog : Form
    {
        public RTLSDRDownloadDialog()
        {
            InitializeComponent();
            richTextBox1.AppendText(InputDataSourceSelectionDialog.RTLSDRMessage);
        }

        private void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Opens the download page with the system's default handler.
            Process.Start(e.LinkText);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
