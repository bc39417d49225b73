// Sound-card stand-in for NAudio's winmm mixer classes: the one input device has one wave-in
// destination with one microphone source, and both carry the device's volume control.
using System;
using System.Collections.Generic;
using NAudio.Wave;

namespace NAudio.Mixer
{
    public enum MixerControlType
    {
        Volume
    }

    public enum MixerLineComponentType
    {
        DestinationWaveIn,
        SourceMicrophone
    }

    public class MixerControl
    {
        public MixerControlType ControlType { get; internal set; } = MixerControlType.Volume;
    }

    public class UnsignedMixerControl : MixerControl
    {
        private double percent;

        /// <summary>
        /// Volume from 0 to 100.
        /// </summary>
        public double Percent
        {
            get => percent;
            set => percent = Math.Max(0.0, Math.Min(100.0, value));
        }
    }

    public class MixerLine
    {
        public MixerLineComponentType ComponentType { get; internal set; }

        public IList<MixerControl> Controls { get; internal set; } = new List<MixerControl>();

        public IList<MixerLine> Sources { get; internal set; } = new List<MixerLine>();
    }

    public class Mixer
    {
        public Mixer(int deviceNumber)
        {
            if (deviceNumber < 0 || deviceNumber >= WaveIn.DeviceCount)
            {
                throw new MmException(MmResult.BadDeviceId, "mixerOpen");
            }
            MixerLine microphone = new MixerLine { ComponentType = MixerLineComponentType.SourceMicrophone };
            microphone.Controls.Add(WaveIn.Volume);
            MixerLine waveIn = new MixerLine { ComponentType = MixerLineComponentType.DestinationWaveIn };
            waveIn.Controls.Add(WaveIn.Volume);
            waveIn.Sources.Add(microphone);
            Destinations = new List<MixerLine> { waveIn };
        }

        public IList<MixerLine> Destinations { get; }
    }
}
