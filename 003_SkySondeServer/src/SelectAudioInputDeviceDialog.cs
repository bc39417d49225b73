using System;
using System.Windows.Forms;
using NAudio.Wave;

namespace SkySonde_Server
{
    /// <summary>
    /// Lists the audio input devices; SelectedAudioDeviceNumber is the chosen device's number, or
    /// -1 when none is chosen.
    /// </summary>
    public partial class SelectAudioInputDeviceDialog : Form
    {
        public int SelectedAudioDeviceNumber { get; private set; } = -1;

        public SelectAudioInputDeviceDialog()
        {
            InitializeComponent();
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                listBoxDevices.Items.Add(WaveIn.GetCapabilities(i).ProductName);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The list is filled in device order, so the index is the device number
            this.SelectedAudioDeviceNumber = listBoxDevices.SelectedIndex;
            this.DialogResult = DialogResult.OK;
        }
    }
}
