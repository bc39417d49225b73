// Sound-card stand-in for NAudio's winmm playback class: it reads its provider at the format's
// real-time rate and discards what it reads.
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOut
    {
        private IWaveProvider provider;

        public PlaybackState PlaybackState { get; private set; } = PlaybackState.Stopped;

        public void Init(IWaveProvider waveProvider)
        {
            provider = waveProvider;
        }

        public void Play()
        {
            if (PlaybackState == PlaybackState.Playing)
            {
                return;
            }
            PlaybackState = PlaybackState.Playing;
            new Thread(Drain) { IsBackground = true, Name = "Stand-in sound card output" }.Start();
        }

        public void Stop()
        {
            PlaybackState = PlaybackState.Stopped;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Drain()
        {
            Stopwatch clock = Stopwatch.StartNew();
            long played = 0;
            int blockAlign = provider.WaveFormat.BlockAlign;
            while (PlaybackState == PlaybackState.Playing)
            {
                Thread.Sleep(100);
                long due = clock.ElapsedMilliseconds * provider.WaveFormat.AverageBytesPerSecond / 1000 / blockAlign * blockAlign;
                byte[] buffer = new byte[due - played];
                provider.Read(buffer, 0, buffer.Length);
                played = due;
            }
        }
    }
}
