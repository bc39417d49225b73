/*
 * Shows a dialog for choosing where input data comes from, with the caller's current source
 * preselected. Each radio button's CheckedChanged handler records its source in
 * SelectedInputDataSource and shows a description in the rich text box. The serial option also
 * enables the COM port box. OK reads the checked button again, stores the trimmed COM port text
 * and sets DialogResult, so the caller can read both properties after ShowDialog returns.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace SkySonde_Server
{
    public partial class InputDataSourceSelectionDialog : Form
    {
        /// <summary>
        /// The constructor and each CheckedChanged handler set this, and OK sets it once more from
        /// whichever button is checked.
        /// </summary>
        public MainForm.InputDataSource SelectedInputDataSource { get; private set; }

        /// <summary>
        /// The constructor sets this only when the initial source is the serial modem. OK sets it
        /// from the text box whatever source is chosen, so it may be empty.
        /// </summary>
        public string COMPort { get; private set; }

        /// <summary>
        /// Also shown by RTLSDRDownloadDialog when rtlsdr.dll is missing.
        /// </summary>
        internal const string RTLSDRMessage = "RTL-SDR: an affordable USB dongle software-defined radio.  Requires manual download of the DLL from osmocom (search for RelWithDebInfo to find the windows binaries, then unzip and copy the 32-bit rtlsdr.dll into SkySonde Server's installation folder): https://osmocom.org/projects/rtl-sdr/wiki/Rtl-sdr";

        public InputDataSourceSelectionDialog(MainForm.InputDataSource initialDataSource)
        {
            this.InitializeComponent();
            // Starts disabled so that only choosing the serial option enables it, as the serial
            // case below does.
            this.textBoxCOMPort.Enabled = false;

            // Setting Checked fires the matching CheckedChanged handler, which also shows that
            // source's description. A value with no case leaves every button unchecked, and OK
            // would then throw.
            switch (initialDataSource)
            {
                case MainForm.InputDataSource.SDRplay:
                    this.radioButtonSDRplay.Checked = true;
                    break;
                case MainForm.InputDataSource.RTLSDR:
                    this.radioButtonRTLSDR.Checked = true;
                    break;
                case MainForm.InputDataSource.Intermet3050A:
                    this.radioButtonIntermet3050a.Checked = true;
                    break;
                case MainForm.InputDataSource.Audio:
                    this.radioButtonSoundCardAudio.Checked = true;
                    break;
                case MainForm.InputDataSource.SerialPortModem:
                    this.radioButtonSerialPort.Checked = true;
                    this.textBoxCOMPort.Enabled = true;
                    // Fills in the COM port saved in the application settings.
                    this.textBoxCOMPort.Text = Properties.Settings.Default.serialCOMPort;
                    this.COMPort = Properties.Settings.Default.serialCOMPort;
                    break;
            }
            // Covers values with no case too, so the property still matches what the caller
            // passed.
            this.SelectedInputDataSource = initialDataSource;
        }

        /// <summary>
        /// Clears before appending so only the latest description is shown.
        /// </summary>
        public void ShowMessage(string message)
        {
            this.richTextBox1.Clear();
            this.richTextBox1.AppendText(message);
        }

        /// <summary>
        /// All these buttons share one group box, so checking one unchecks another and fires
        /// CheckedChanged on both. The Checked test skips the event from the button being cleared.
        /// </summary>
        private void radioButtonSDRplay_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonSDRplay.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.SDRplay;
                this.ShowMessage("SDRplay (all models): a professional software-defined radio with high-quality filters, amplifiers, and ADCs.  All SDRplay models as of April 2020 are supported, though only the RSP2, RSP2pro, and RSPdx have been tested.");
            }
        }

        private void radioButtonRTLSDR_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonRTLSDR.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.RTLSDR;
                this.ShowMessage(RTLSDRMessage);
            }
        }

        private void radioButtonIntermet3050a_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonIntermet3050a.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.Intermet3050A;
                this.ShowMessage("InterMet 3050A Receiving System: a standalone all-in-one receiver/antenna, only supports narrow-band iMet radiosondes");
            }
        }

        private void radioButtonSoundCardAudio_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonSoundCardAudio.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.Audio;
                this.ShowMessage("Sound Card Audio: a radio receiver's audio output is connected to this computer's microphone/line-in port");
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one also acts on uncheck: it disables the COM port box
        /// when another source is chosen.
        /// </summary>
        private void radioButtonSerialPort_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonSerialPort.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.SerialPortModem;
                this.textBoxCOMPort.Enabled = true;
                this.ShowMessage("Serial Port: a 1200 baud Bell 202 modem is connected to the computer by a USB to Serial converter (note: we recommend using the audio modem instead)");
            }
            else
            {
                this.textBoxCOMPort.Enabled = false;
            }
        }
        private void okButton_Click(object sender, EventArgs e)
        {
            // Trimmed so that stray spaces typed around a name such as "COM3" are dropped.
            this.COMPort = this.textBoxCOMPort.Text.Trim();
            if (this.radioButtonSDRplay.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.SDRplay;
            }
            else if (this.radioButtonRTLSDR.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.RTLSDR;
            }
            else if (this.radioButtonIntermet3050a.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.Intermet3050A;
            }
            else if (this.radioButtonSoundCardAudio.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.Audio;
            }
            else if (this.radioButtonSerialPort.Checked)
            {
                this.SelectedInputDataSource = MainForm.InputDataSource.SerialPortModem;
            }
            else
            {
                // Reached only when no button is checked, for example after the constructor got a
                // source it has no case for.
                throw new Exception("No data source radio button checked, or missing handler for it");
            }

            // In a modal dialog, setting DialogResult closes the form and makes ShowDialog return
            // OK.
            this.DialogResult = DialogResult.OK;
        }

        private void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Hands the clicked link text, such as the osmocom URL in RTLSDRMessage, to the shell,
            // which opens it in the default handler.
            Process.Start(e.LinkText);
        }
    }
}
