using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SkySonde_Server;
using SkySonde_Server.Intermet3050A;
using SkySonde_Server.RadiosondeByteProcessing;
using SkySonde_Server.SoftwareDefinedRadio;
using Xunit;
using ZalraVel;

namespace SkySondeServer.Tests
{
    /// <summary>
    /// The radio and serial-line sources, each on its stand-in in stubs/, through the program's
    /// own classes.
    /// </summary>
    [Collection("SkySonde")]
    public class DeviceStandInTests
    {
        [Fact]
        public void RtlSdrReceiverGivesThePacketsInTheIQFile()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            TestEnvironment.Signals("rtlsdr", TestEnvironment.HomeFile("packets.bin"), TestEnvironment.HomeFile("rtlsdr.iq"), "--lead", "0.2");
            Environment.SetEnvironmentVariable("STANDIN_RTLSDR_IQ", TestEnvironment.HomeFile("rtlsdr.iq"));
            List<string> received = new List<string>();
            iMet1ByteProcessor byteProcessor = new iMet1ByteProcessor((type, list, copy) => { lock (received) received.Add(TestEnvironment.Hex(list)); }, null, null);
            RTLSDRReceiver receiver = new RTLSDRReceiver(402.0, byteProcessor.ProcessByte, null, message => { }, message => { });
            try
            {
                receiver.StartSDR();
                Assert.True(TestEnvironment.WaitFor(() => { lock (received) return received.Count >= packets.Count; }, 60), "packets received: " + received.Count);
                lock (received)
                    Assert.Equal(packets.Select(TestEnvironment.Hex), received);
            }
            finally
            {
                receiver.StopSDR();
                Environment.SetEnvironmentVariable("STANDIN_RTLSDR_IQ", null);
            }
        }

        [Fact]
        public void RtlSdrSourceDecodesIMet54AndRelabelsTheLamps()
        {
            TestEnvironment.Signals("imet54", TestEnvironment.HomeFile("imet54.bin"));
            TestEnvironment.Signals("rtlsdr", TestEnvironment.HomeFile("imet54.bin"), TestEnvironment.HomeFile("imet54.iq"), "--bfsk", "--lead", "2");
            byte[] frame = File.ReadAllBytes(TestEnvironment.HomeFile("imet54.bin"));
            Environment.SetEnvironmentVariable("STANDIN_RTLSDR_IQ", TestEnvironment.HomeFile("imet54.iq"));
            SkySonde_Server.Properties.Settings.Default.dataSource = "RTLSDR";
            MainForm form = ProgramTests.StartMainForm();
            try
            {
                using (TcpClient client = ProgramTests.ConnectClient(form))
                {
                    Assert.Equal(TestEnvironment.Hex(frame.Skip(20)), ProgramTests.ReadLines(client, 1).Single());
                    Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.OnUi(() => ((Label)TestEnvironment.Field(form, "ptuLabel")).Text == "iMet-54"), 5));
                    TestEnvironment.OnUi(() => Assert.Equal("", ((Label)TestEnvironment.Field(form, "ptuxLabel")).Text));
                    // The lamp goes out 300 ms after the packet
                    Assert.True(TestEnvironment.WaitFor(() => !(bool)TestEnvironment.OnUi(() => TestEnvironment.Field(form, "ptuReceived")), 5));
                }
            }
            finally
            {
                TestEnvironment.OnUi(() => form.Close());
                Environment.SetEnvironmentVariable("STANDIN_RTLSDR_IQ", null);
            }
        }

        [Fact]
        public unsafe void SdrplayRsp2DeliversTheSamplesOfTheFile()
        {
            const int count = 3000;
            using (BinaryWriter writer = new BinaryWriter(File.Create(TestEnvironment.HomeFile("sdrplay.iq"))))
                for (short n = 0; n < count; n++)
                {
                    writer.Write(n);
                    writer.Write((short)(-n - 1));
                }
            Environment.SetEnvironmentVariable("STANDIN_SDRPLAY_IQ", TestEnvironment.HomeFile("sdrplay.iq"));
            List<(short i, short q)> received = new List<(short, short)>();
            SDRplayRSP2 radio = new SDRplayRSP2(402.0, 2000000, 1, "A", false, 0, false, 40, SDRplayNative.mir_sdr_Bw_MHzT.mir_sdr_BW_0_300,
                false, -30, true, true, true, new AbstractSDR.SamplesAvailableDelegate((i, q, length) =>
                {
                    lock (received)
                        for (int n = 0; n < length; n++)
                            received.Add((i[n], q[n]));
                }));
            try
            {
                radio.StartSDR();
                Assert.Equal(500000u, radio.FinalSamplingRateHz);
                Assert.True(TestEnvironment.WaitFor(() => { lock (received) return received.Count >= count; }, 20));
            }
            finally
            {
                radio.CloseSDR();
                Environment.SetEnvironmentVariable("STANDIN_SDRPLAY_IQ", null);
            }
            Assert.Equal(Enumerable.Range(0, count).Select(n => ((short)n, (short)(-n - 1))), received.Take(count));
        }

        /// <summary>
        /// Starts the stand-in on packets.bin and the main form on the sound card, connects a
        /// client, switches to the stand-in's source with selectSource (on the GUI thread, given
        /// the stand-in's port name), runs whileReceiving on the stand-in, if given, and returns
        /// the lines the client receives.
        /// </summary>
        private static List<string> LinesFromSerialStandIn(string standInScript, int lineCount, Action<MainForm, string> selectSource,
            Action<Process> whileReceiving = null)
        {
            (Process standIn, string portName) = TestEnvironment.StartSerialStandIn(standInScript, TestEnvironment.HomeFile("packets.bin"));
            SkySonde_Server.Properties.Settings.Default.dataSource = "Audio";
            MainForm form = ProgramTests.StartMainForm();
            try
            {
                using (TcpClient client = ProgramTests.ConnectClient(form))
                {
                    TestEnvironment.OnUi(() => selectSource(form, portName));
                    whileReceiving?.Invoke(standIn);
                    return ProgramTests.ReadLines(client, lineCount);
                }
            }
            finally
            {
                TestEnvironment.OnUi(() => form.Close());
                standIn.Kill();
            }
        }

        [Fact]
        public void SerialModemSourceDeliversThePacketsFedToItsPort()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            List<string> lines = LinesFromSerialStandIn("serialmodem.py", packets.Count, (form, portName) =>
            {
                TestEnvironment.AnswerNextWindow<InputDataSourceSelectionDialog>(dialog =>
                {
                    ((RadioButton)TestEnvironment.Field(dialog, "radioButtonSerialPort")).Checked = true;
                    ((TextBox)TestEnvironment.Field(dialog, "textBoxCOMPort")).Text = portName;
                    dialog.AcceptButton.PerformClick();
                });
                ((ToolStripMenuItem)TestEnvironment.Field(form, "customToolStripMenuItem")).PerformClick();
            });

            Assert.Equal(packets.Select(TestEnvironment.Hex), lines);
        }

        /// <summary>
        /// On the GUI thread: the next 3050A setup dialog gets the port name and OK.
        /// </summary>
        private static void AnswerSetupDialog(string portName)
        {
            TestEnvironment.AnswerNextWindow<Intermet3050ASetupDialog>(dialog =>
            {
                ((ComboBox)TestEnvironment.Field(dialog, "comboBoxCOMPort")).Text = portName;
                dialog.AcceptButton.PerformClick();
            });
        }

        private static void Select3050A(MainForm form, string portName)
        {
            AnswerSetupDialog(portName);
            ((ToolStripMenuItem)TestEnvironment.Field(form, "intermet3050AReceivingSystemToolStripMenuItem")).PerformClick();
        }

        private static void Signal(Process process, string signal)
        {
            using (Process kill = Process.Start(new ProcessStartInfo("kill", signal + " " + process.Id) { UseShellExecute = false }))
                kill.WaitForExit();
        }

        [Fact]
        public void Intermet3050ASourceDeliversThePacketsOfItsDataReplies()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            List<string> lines = LinesFromSerialStandIn("intermet3050a.py", packets.Count, Select3050A);

            Assert.Equal(packets.Select(TestEnvironment.Hex), lines);
        }

        [Fact]
        public void Intermet3050AGoesOnPollingAfterTheReceiverStopsAnsweringForAWhile()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            // Replies time out while the receiver is stopped, and so does the setup after them
            List<string> lines = LinesFromSerialStandIn("intermet3050a.py", packets.Count, Select3050A, standIn =>
            {
                Signal(standIn, "-STOP");
                Thread.Sleep(3000);
                Signal(standIn, "-CONT");
            });

            Assert.Equal(packets.Select(TestEnvironment.Hex), lines);
        }

        [Fact]
        public void Intermet3050AThatAnswersBadlyIsRefusedAndItsPortReleased()
        {
            TestEnvironment.SamplePackets();
            // The serial modem stand-in sends packet bytes, not the receiver's replies
            (Process modem, string portName) = TestEnvironment.StartSerialStandIn("serialmodem.py", TestEnvironment.HomeFile("packets.bin"));
            try
            {
                TestEnvironment.OnUi(() =>
                {
                    AnswerSetupDialog(portName);
                    Assert.ThrowsAny<Exception>(() => new Intermet3050AReceiver(null, (type, list, copy) => { }, message => { }, message => { }));
                });

                // No file descriptor of this process is left on the port
                using (Process find = Process.Start(new ProcessStartInfo("find", "/proc/" + Process.GetCurrentProcess().Id + "/fd -lname " + portName)
                { UseShellExecute = false, RedirectStandardOutput = true }))
                    Assert.Equal("", find.StandardOutput.ReadToEnd());
            }
            finally
            {
                modem.Kill();
            }
        }
    }
}
