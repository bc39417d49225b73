/*
 * Checks the sound-card source: a WAV of sample packets is played through AudioModem1200Baud into
 * iMet1ByteProcessor and must give those packets back, and the volume window's track bar must set
 * the modem's volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SkySonde_Server;
using SkySonde_Server.AudioModem;
using SkySonde_Server.RadiosondeByteProcessing;
using Xunit;

namespace SkySondeServer.Tests
{
    /// <summary>
    /// The sound-card source: the stand-in plays a WAV of Bell 202 AFSK into AudioModem1200Baud,
    /// which MainForm joins to iMet1ByteProcessor.
    /// </summary>
    [Collection("SkySonde")]
    public class SoundCardTests
    {
        [Fact]
        public void WavOfPacketsGivesThosePackets()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            TestEnvironment.Signals("wav", TestEnvironment.HomeFile("packets.bin"), TestEnvironment.HomeFile("packets.wav"), "--lead", "0.3");
            // The variable names the WAV the modem reads; it is cleared again in finally.
            Environment.SetEnvironmentVariable("STANDIN_AUDIO_WAV", TestEnvironment.HomeFile("packets.wav"));
            List<string> received = new List<string>();
            AudioModem1200Baud audioModem = null;
            try
            {
                TestEnvironment.OnUi(() =>
                {
                    audioModem = new AudioModem1200Baud(0);
                    iMet1ByteProcessor byteProcessor = new iMet1ByteProcessor((type, list, copy) => received.Add(TestEnvironment.Hex(list)), null, null);
                    // ByteReceived is set before StartReceiving, so no byte arrives without a
                    // handler.
                    audioModem.ByteReceived = byteProcessor.ProcessByte;
                    Assert.True(audioModem.StartReceiving());
                });

                // Waits up to 20 seconds for as many packets as were encoded, then checks them in
                // order.
                Assert.True(TestEnvironment.WaitFor(() => received.Count >= packets.Count, 20), "packets received: " + received.Count);
                Assert.Equal(packets.Select(TestEnvironment.Hex), received);
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_AUDIO_WAV", null);
                // Stops reception even when the test failed; the modem is null if its construction
                // threw.
                TestEnvironment.OnUi(() => audioModem?.StopReceiving());
            }
        }

        [Fact]
        public void VolumeWindowSettingReachesGetVolume()
        {
            TestEnvironment.OnUi(() =>
            {
                AudioModem1200Baud audioModem = new AudioModem1200Baud(0);
                VolumeControlWindow window = new VolumeControlWindow(audioModem);
                TrackBar trackBar = (TrackBar)TestEnvironment.Field(window, "volumeTrackBar");
                try
                {
                    trackBar.Value = 37;
                    // Setting Value does not raise Scroll, so the private handler is invoked
                    // through reflection as a drag would.
                    typeof(VolumeControlWindow).GetMethod("volumeTrackBar_Scroll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(window, new object[] { trackBar, EventArgs.Empty });
                    // The handler passes the track bar's value on: 37 set gives 37 read back.
                    Assert.Equal(37, audioModem.GetVolume());
                }
                finally
                {
                    // Restores volume 50 for the tests that follow.
                    audioModem.SetVolume(50);
                    window.Dispose();
                }
            });
        }
    }
}
