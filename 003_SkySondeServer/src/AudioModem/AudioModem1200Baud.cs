using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NAudio.Mixer;
using NAudio.Wave;

namespace SkySonde_Server.AudioModem
{
    // Parent for any NAudio-based modems, which all use 48k sample rate.
    public class AudioModem1200Baud
    {
        /// <summary>
        /// Base for the NAudio-based 1200-baud modems. Audio is demodulated by comparing the 1200
        /// Hz and 2200 Hz filter energies and framing the result with a software UART.
        /// </summary>
        protected WaveIn waveInStream;
        protected bool receivingStarted = false;

        protected IFilter filterMark;
        protected IFilter filterSpace;

        protected const double samplingRate = 48000.0;
        protected const double baudRate = 1200.0;
        //samples per bit time. Note that audio other than 48 kS/sec won't work with this implementation!
        //Sampling frequency 48 kHz / samples per bit 40  = Baud rate 1200
        protected int bitWidthInSamples = (int)Math.Round(samplingRate / baudRate, 0);

        private readonly Queue<double> averageWindow1200 = null;
        private readonly Queue<double> averageWindow2200 = null;

        protected SoftwareUART softwareUART;

        public delegate void TryToRestartAudioModemDelegate();

        // Called when recording stops with no audio input devices left, to try to restart the audio in.
        public TryToRestartAudioModemDelegate TryToRestartAudioModem { get; set; } = null;

        // Called from master thread ONLY. Delegate declared in DataStructures
        public UsefulDelegates.ByteReceivedDelegate ByteReceived { get; set; } = null;

        public AudioModem1200Baud(int deviceNumber)
        {
            // Checked against the devices present now. The device can still disappear later, which
            // the finalizer and RecordingStopped handle.
            if (deviceNumber < 0 || deviceNumber >= WaveIn.DeviceCount)
            {
                throw new Exception("Invalid audio input device number");
            }

            TryToRestartAudioModem = null;
            ByteReceived = null;

            // Signal detection filter #1
            averageWindow1200 = new Queue<double>(bitWidthInSamples * 2);

            // Signal detection filter #2
            averageWindow2200 = new Queue<double>(bitWidthInSamples * 2);

            filterMark = new FIRBandpassBessel1200();
            filterSpace = new FIRBandpassBessel2200();

            softwareUART = new SoftwareUART(bitWidthInSamples);

            waveInStream = new WaveIn();
            waveInStream.DeviceNumber = deviceNumber;
            waveInStream.DataAvailable += new EventHandler<WaveInEventArgs>(waveIn_DataAvailable);
            waveInStream.RecordingStopped += new EventHandler<StoppedEventArgs>(waveIn_RecordingStopped);
            //use 48kS/sec sampling rate, whish was the default
            waveInStream.WaveFormat = new WaveFormat(48000, 1);
        }

        ~AudioModem1200Baud()
        {
            // Stop the STREAM. Should also make the thread exit as well automatically
            try
            {
                // The stream is stopped only if the device number is still valid. Otherwise
                // StopRecording would be called on a device that is gone.
                if (waveInStream != null && waveInStream.DeviceNumber >= 0 && waveInStream.DeviceNumber < WaveIn.DeviceCount)
                {
                    waveInStream.StopRecording();
                }
            }
            catch (NAudio.MmException)
            {
                // This may often happen if we quit the app after removing the RTLSDR or SDRPlay stick.
                // Nothing we can do. Just exit quietly.
            }
        }

        // Sets the input volume, a value between 0 and 100.
        public void SetVolume(int percent)
        {
            if (percent < 0)
            {
                percent = 0;
            }
            if (percent > 100)
            {
                percent = 100;
            }
            // Values are clamped to 0 to 100 first. This throws if no volume control was found,
            // because TryGetVolumeControl returns null.
            TryGetVolumeControl().Percent = percent;
        }

        public double GetVolume()
        {
            return TryGetVolumeControl().Percent;
        }

        // NOTE: Uses the legacy mixer API.
        private UnsignedMixerControl TryGetVolumeControl()
        {
            int deviceNumber = waveInStream.DeviceNumber;

            // Under Vista and above, we should use the MixerLine property of NAudio WaveIn
            if (Environment.OSVersion.Version.Major >= 6)
            {
                MixerLine line = waveInStream.GetMixerLine(); // Get Microphone Line on the Wave In device

                // Find the control we want to modify
                foreach (MixerControl control in line.Controls)
                {
                    if (control.ControlType == MixerControlType.Volume) // Set the Volume
                    {
                        return control as UnsignedMixerControl;
                    }
                }
            }
            else
            {
                // For XP and Windows 2000, we need to use the MixerLine's of the Mixer.
                Mixer mixer = new Mixer(deviceNumber);
                foreach (var dest in mixer.Destinations)
                {
                    if (dest.ComponentType == MixerLineComponentType.DestinationWaveIn)
                    {
                        foreach (var source in dest.Sources)
                        {
                            if (source.ComponentType == MixerLineComponentType.SourceMicrophone)
                            {
                                foreach (var control in source.Controls)
                                {
                                    if (control.ControlType == MixerControlType.Volume) // Set the Volume
                                    {
                                        return control as UnsignedMixerControl;
                                    }
                                }
                            }
                        }

                    }
                }
            }

            return null;

        }

        // Must be called from master thread only
        public bool StartReceiving()
        {
            if (WaveIn.DeviceCount > 0)
            {
                waveInStream.StartRecording();
                receivingStarted = true;
            }
            else
            {
                receivingStarted = false;
            }
            return receivingStarted;
        }


        public void StopReceiving()
        {
            if (receivingStarted && WaveIn.DeviceCount > 0)
            {
                waveInStream.StopRecording();
            }
        }

        protected void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                // Each sample is 2 bytes, 16-bit little-endian signed mono.
                for (int i = 0; i < e.BytesRecorded; i += 2)
                {
                    short sample = (short)((e.Buffer[i + 1] << 8) | e.Buffer[i + 0]);

                    // Mark/Space reception
                    double result1200 = Math.Abs(filterMark.FilterValue(sample));
                    double result2200 = Math.Abs(filterSpace.FilterValue(sample));

                    // Set up beginning of each First In queues.
                    averageWindow1200.Enqueue(result1200);

                    // The window is trimmed to one bit time (40 samples). This gives a moving
                    // average of the rectified filter output over one bit.
                    while (averageWindow1200.Count > bitWidthInSamples)
                    {
                        averageWindow1200.Dequeue();  // Remove the oldest values
                    }

                    averageWindow2200.Enqueue(result2200);

                    while (averageWindow2200.Count > bitWidthInSamples)
                    {
                        averageWindow2200.Dequeue();  // Remove the oldest values
                    }

                    // Filter output values
                    result1200 = averageWindow1200.Sum() / averageWindow1200.Count;
                    result2200 = averageWindow2200.Sum() / averageWindow2200.Count;

                    // Demodulation
                    byte demodulatedBit = (result1200 > result2200) ? (byte)1 : (byte)0;

                    byte byteReceived = 0;

                    //deliver decoded bits to the UART
                    if (softwareUART.AddDemodSample(demodulatedBit, ref byteReceived))
                    {
                        //returns true if there is a byte to process
                        ByteReceived?.Invoke(byteReceived);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error stops recording, so decoding does not resume until StartReceiving is
                // called again.
                MessageBox.Show(ex.ToString());

                waveInStream.StopRecording();
            }
        }

        protected void waveIn_RecordingStopped(object sender, EventArgs e)
        {
            // If device count is zero and the restart delegate is not null, then restart, anything else then we quietly ignore.
            if(WaveIn.DeviceCount == 0 && TryToRestartAudioModem != null)
			{
                TryToRestartAudioModem();
            }
        }




    }
}
