// Sound-card stand-in for NAudio's winmm recording class, which needs winmm.dll. One input
// device; its recording is the 16-bit mono PCM of the WAV file named by STANDIN_AUDIO_WAV (read
// when recording starts), then silence; silence only when the variable is unset.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NAudio.Mixer;

namespace NAudio.Wave
{
    public struct WaveInCapabilities
    {
        public string ProductName { get; set; }
    }

    /// <summary>
    /// Delivers about 100 ms of samples at a time at real-time pace. DataAvailable and
    /// RecordingStopped are raised on the thread that called StartRecording, through its
    /// SynchronizationContext, as window callbacks are; without one, on the recording thread.
    /// </summary>
    public class WaveIn
    {
        /// <summary>
        /// The one input device's volume, shared by its mixer lines; 50 % passes the samples
        /// unchanged.
        /// </summary>
        internal static readonly UnsignedMixerControl Volume = new UnsignedMixerControl { Percent = 50 };

        private volatile bool recording;
        private SynchronizationContext context;

        public static int DeviceCount => 1;

        public static WaveInCapabilities GetCapabilities(int deviceNumber)
        {
            if (deviceNumber != 0)
            {
                throw new MmException(MmResult.BadDeviceId, "waveInGetDevCaps");
            }
            return new WaveInCapabilities { ProductName = "Stand-in sound card (WAV file)" };
        }

        public int DeviceNumber { get; set; }

        public WaveFormat WaveFormat { get; set; } = new WaveFormat(8000, 16, 1);

        public event EventHandler<WaveInEventArgs> DataAvailable;

        public event EventHandler<StoppedEventArgs> RecordingStopped;

        public MixerLine GetMixerLine()
        {
            return new NAudio.Mixer.Mixer(DeviceNumber).Destinations[0];
        }

        public void StartRecording()
        {
            if (recording)
            {
                throw new InvalidOperationException("Already recording");
            }
            short[] samples = ReadWavFile(Environment.GetEnvironmentVariable("STANDIN_AUDIO_WAV"));
            context = SynchronizationContext.Current;
            recording = true;
            new Thread(() => Record(samples)) { IsBackground = true, Name = "Stand-in sound card" }.Start();
        }

        public void StopRecording()
        {
            recording = false;
        }

        private void Record(short[] samples)
        {
            Stopwatch clock = Stopwatch.StartNew();
            long delivered = 0;
            while (recording)
            {
                Thread.Sleep(100);
                long due = clock.ElapsedMilliseconds * WaveFormat.SampleRate / 1000;
                byte[] buffer = new byte[(due - delivered) * 2];
                double gain = Volume.Percent / 50.0;
                for (long i = delivered; i < due && i < samples.Length; i++)
                {
                    int value = (int)Math.Round(samples[i] * gain);
                    short sample = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, value));
                    buffer[(i - delivered) * 2] = (byte)sample;
                    buffer[(i - delivered) * 2 + 1] = (byte)(sample >> 8);
                }
                delivered = due;
                WaveInEventArgs args = new WaveInEventArgs(buffer, buffer.Length);
                Raise(() => DataAvailable?.Invoke(this, args));
            }
            Raise(() => RecordingStopped?.Invoke(this, new StoppedEventArgs()));
        }

        private void Raise(Action action)
        {
            if (context != null)
            {
                context.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }

        private static short[] ReadWavFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return new short[0];
            }
            using (WaveFileReader reader = new WaveFileReader(fileName))
            {
                if (reader.WaveFormat.Encoding != WaveFormatEncoding.Pcm || reader.WaveFormat.BitsPerSample != 16 || reader.WaveFormat.Channels != 1)
                {
                    throw new InvalidDataException("The stand-in sound card plays 16-bit mono PCM only: " + fileName);
                }
                byte[] data = new byte[reader.Length];
                int count = reader.Read(data, 0, data.Length);
                short[] samples = new short[count / 2];
                Buffer.BlockCopy(data, 0, samples, 0, samples.Length * 2);
                return samples;
            }
        }
    }
}
