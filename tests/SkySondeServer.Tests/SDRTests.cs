using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SkySonde_Server.RadiosondeByteProcessing;
using SkySonde_Server.SoftwareDefinedRadio;
using Xunit;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_Dev;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_RXChannel;

namespace SkySondeServer.Tests
{
    /// <summary>
    /// The SDR demodulator, fed through DummySDRReceiver at 500 kS/s with signals.py's I/Q.
    /// </summary>
    [Collection("SkySonde")]
    public class SDRTests
    {
        private static (List<float> i, List<float> q) ReadIQ(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            List<float> i = new List<float>(), q = new List<float>();
            for (int n = 0; n < data.Length; n += 4)
            {
                i.Add(BitConverter.ToInt16(data, n));
                q.Add(BitConverter.ToInt16(data, n + 2));
            }
            return (i, q);
        }

        [Fact]
        public void AfskPathGivesTheIMet1Packets()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            TestEnvironment.Signals("sdrplay", TestEnvironment.HomeFile("packets.bin"), TestEnvironment.HomeFile("afsk.iq"), "--lead", "0.2");
            List<string> received = new List<string>();
            // The packet type and copy flag are ignored; only the bytes are kept, as hex.
            iMet1ByteProcessor byteProcessor = new iMet1ByteProcessor((type, list, copy) => received.Add(TestEnvironment.Hex(list)), null, null);
            // The first slot takes the AFSK path's bytes; the other slots are left null.
            DummySDRReceiver receiver = new DummySDRReceiver(byteProcessor.ProcessByte, null, null, null);

            var (i, q) = ReadIQ(TestEnvironment.HomeFile("afsk.iq"));
            receiver.ProcessSamples(i, q);

            Assert.Equal(packets.Select(TestEnvironment.Hex), received);
        }

        [Fact]
        public void BfskPathGivesTheIMet54FrameWithIMet54Filters()
        {
            // First writes an iMet-54 frame, then modulates that same file as BFSK I/Q.
            TestEnvironment.Signals("imet54", TestEnvironment.HomeFile("imet54.bin"));
            TestEnvironment.Signals("sdrplay", TestEnvironment.HomeFile("imet54.bin"), TestEnvironment.HomeFile("bfsk.iq"), "--bfsk", "--lead", "0.1");
            byte[] frame = File.ReadAllBytes(TestEnvironment.HomeFile("imet54.bin"));
            List<(PacketType type, string hex)> received = new List<(PacketType, string)>();
            iMet54ByteProcessor byteProcessor = new iMet54ByteProcessor((type, list, copy) => received.Add((type, TestEnvironment.Hex(list))), null, null);
            // The processor goes in the second slot, the BFSK path, instead of the first.
            DummySDRReceiver receiver = new DummySDRReceiver(null, byteProcessor.ProcessByte, null, null);

            // The iMet-54 set is applied before any samples and the call must report success.
            Assert.True(receiver.ApplyRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_54_FILTERS));
            var (i, q) = ReadIQ(TestEnvironment.HomeFile("bfsk.iq"));
            receiver.ProcessSamples(i, q);

            // The packet is the coded frame from its revision byte on
            Assert.Equal((PacketType.IMET_54, TestEnvironment.Hex(frame.Skip(20))), received.Single());
        }

        /// <summary>
        /// Revision 2, whose CRC covers the 52 decoded bytes before it, and revision 3 with xdata
        /// that is not Hamming-coded (no command frame) are each framed as one packet.
        /// </summary>
        [Theory]
        [InlineData("--revision", "2")]
        [InlineData("--xdata")]
        public void IMet54FramesOfEachLayoutPassTheirChecks(params string[] options)
        {
            TestEnvironment.Signals(new[] { "imet54", TestEnvironment.HomeFile("layout.bin") }.Concat(options).ToArray());
            byte[] frame = File.ReadAllBytes(TestEnvironment.HomeFile("layout.bin"));
            List<string> received = new List<string>();
            iMet54ByteProcessor byteProcessor = new iMet54ByteProcessor((type, list, copy) => received.Add(TestEnvironment.Hex(list)), null, null);

            // No receiver here: the frame's bytes go straight to the processor, one at a time.
            foreach (byte value in frame)
                byteProcessor.ProcessByte(value);

            // Exactly one packet, equal to the frame from byte 20 on, shows the layout's checks
            // passed.
            Assert.Equal(TestEnvironment.Hex(frame.Skip(20)), received.Single());
        }

        [Fact]
        public void ChromosomeFiltersDecodeAttenuatedNoisySamplesAndBadChromosomesAreRefused()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            TestEnvironment.Signals("sdrplay", TestEnvironment.HomeFile("packets.bin"), TestEnvironment.HomeFile("afsk.iq"), "--lead", "0.2");
            List<string> received = new List<string>();
            iMet1ByteProcessor byteProcessor = new iMet1ByteProcessor((type, list, copy) => received.Add(TestEnvironment.Hex(list)), null, null);
            DummySDRReceiver receiver = new DummySDRReceiver(byteProcessor.ProcessByte, null, null, null);

            // The iMet-1/4 set, written as a chromosome; every window index picks its window
            receiver.SetFilterInfoFromChromosomeIMet1(new[] { 70, 38153, 5, 101, 15000, 2, 151, 1023, 2138, 1200, 2372, 8 });
            var (i, q) = ReadIQ(TestEnvironment.HomeFile("afsk.iq"));
            Random random = new Random(1);
            List<float> noise = i.Select(_ => (float)(random.NextDouble() - 0.5)).ToList();
            receiver.ProcessSamples(i, q, noise, 0.5f, 400f);

            Assert.Equal(packets.Select(TestEnvironment.Hex), received);
            // An iMet-1 chromosome of eleven zeros must be refused with an exception.
            Assert.Throws<Exception>(() => receiver.SetFilterInfoFromChromosomeIMet1(new int[11]));
            // This six-value iMet-54 chromosome must be refused as well.
            Assert.Throws<Exception>(() => receiver.SetFilterInfoFromChromosomeIMet54(new[] { 31, 25000, 14, 68, 11433, 1 }));
        }

        [Fact]
        public void SpectrumWindowSwitchesFilterSetsAndRefusesNone()
        {
            List<string> statuses = new List<string>();
            SDRWithSpectrum sdr = TestEnvironment.OnUi(() =>
            {
                // Only the status callback records anything, under a lock because the list is also
                // read from the test thread.
                SDRWithSpectrum started = new SDRWithSpectrum(SDRType.RTLSDR, 0, 0, (type, list, copy) => { },
                    message => { lock (statuses) statuses.Add(message); }, message => { });
                started.Start();
                return started;
            });
            try
            {
                TestEnvironment.OnUi(() =>
                {
                    sdr.ChangeRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_54_FILTERS);
                    Assert.Equal("iMet-54 Filters", ((SDRFrequencySpectrumDisplayForm)TestEnvironment.Field(sdr, "spectrum")).FilterSetStatusText);
                    // Asking again for the set already applied adds no status message, which the
                    // check below relies on.
                    sdr.ChangeRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_54_FILTERS);
                    sdr.ChangeRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_1_4_FILTERS);
                    Assert.Equal("iMet-1/4 Filters", ((SDRFrequencySpectrumDisplayForm)TestEnvironment.Field(sdr, "spectrum")).FilterSetStatusText);
                });
                lock (statuses)
                    Assert.Equal(new[] { "Set iMet-1/4 SDR filters", "Set iMet-54 SDR filters", "Set iMet-1/4 SDR filters" }, statuses.Where(s => s.StartsWith("Set iMet")).ToArray());
                // NONE is not a usable set and must throw.
                Assert.Throws<Exception>(() => sdr.ChangeRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.NONE));
            }
            finally
            {
                // Stops the receiver on the GUI thread, where it was started.
                TestEnvironment.OnUi(() => sdr.Stop());
            }
        }

        [Fact]
        public void BindingSizesMatchTheApiLayout()
        {
            // Marshal.SizeOf must give 64 and 144 bytes, so adding, removing or resizing a field
            // in either structure breaks this test.
            Assert.Equal(64, Marshal.SizeOf(typeof(sdrplay_api_DevParamsT)));
            Assert.Equal(144, Marshal.SizeOf(typeof(sdrplay_api_RxChannelParamsT)));
        }
    }
}
