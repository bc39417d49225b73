using System;
using System.Drawing;
using System.Windows.Forms;
using SkySonde_Server.AudioModem;

namespace SkySonde_Server
{
    public partial class VolumeControlWindow : Form
    {
        private AudioModem1200Baud audioModem;

        public VolumeControlWindow(AudioModem1200Baud audioModem)
        {
            this.audioModem = audioModem;
            InitializeComponent();

            
            // The TrackBar's range is 0..100 from the designer, so the rounded percent must land
            // there or the Value setter throws.
            int volumePercent = (int)Math.Round(audioModem.GetVolume(), 0);
            volumeTrackBar.Value = volumePercent;
            UpdateVolumeLabel(volumePercent);
        }

        private void volumeTrackBar_Scroll(object sender, EventArgs e)
        {
            if (audioModem != null)
            {
                int proposedVolume = volumeTrackBar.Value;
                audioModem.SetVolume(proposedVolume);
                UpdateVolumeLabel(proposedVolume);
            }    
        }

        private void UpdateVolumeLabel(int volume)
        {
            volumeLabel.Text = String.Format("{0:d}%", volume);
            // At or below 10 the label is red. From 11 to 20, or at 90 and above, it is yellow,
            // and green otherwise.
            if (volume <= 10)
            {
                volumeLabel.BackColor = Color.Red;
            }
            else if (volume <= 20 || volume >= 90)
            {
                volumeLabel.BackColor = Color.Yellow;
            }
            else
            {
                volumeLabel.BackColor = Color.LightGreen;
            }
        }

        /// <summary>
        /// Hide window rather than close it when the user closes it
        /// </summary>
        private void VolumeControlWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the user's close keeps this instance and its modem reference, so it can
            // be shown again later. Any other close (application exit, Windows shutdown) goes on.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
                e.Cancel = true;
            }
        }
    }
}
