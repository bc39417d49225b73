/*
 * Drives MainForm end to end from the tests' GUI thread: the helpers create and show a form, read
 * its listening port and client list out of private controls, click its menu items and connect TCP
 * clients, and each test combines them. Every form call goes through TestEnvironment.OnUi. The
 * tests that change Properties.Settings do so before the form is created. Modal windows opened by
 * the constructor or by a menu click are answered by AnswerNextWindow timers queued on the GUI
 * thread before that call, because the call does not return until the window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using SkySonde_Server;
using Xunit;

namespace SkySondeServer.Tests
{
    /// <summary>
    /// The program as Program.Main starts it: the main form, its listener, raw log, sources and
    /// windows.
    /// </summary>
    [Collection("SkySonde")]
    public class ProgramTests
    {
        /// <summary>
        /// Creates and shows the form on the GUI thread, so every later access to its controls must
        /// also go through OnUi.
        /// </summary>
        public static MainForm StartMainForm()
        {
            return TestEnvironment.OnUi(() =>
            {
                MainForm form = new MainForm();
                form.Show();
                return form;
            });
        }

        public static int ListeningPort(MainForm form)
        {
            // The port is the status label's text after its last colon, so a label ending in
            // ":5001" gives 5001; anything not numeric there makes int.Parse throw.
            return TestEnvironment.OnUi(() => int.Parse(((ToolStripStatusLabel)TestEnvironment.Field(form, "toolStripStatusLabel2")).Text.Split(':').Last()));
        }

        public static string[] ClientsListed(MainForm form)
        {
            return TestEnvironment.OnUi(() => ((ListBox)TestEnvironment.Field(form, "connectedClientsListBox")).Items.Cast<string>().ToArray());
        }

        public static void ClickMenu(MainForm form, string menuItem)
        {
            // Looks the menu item up by its private field name and clicks it; a modal window
            // opened by the click blocks this call until it is answered.
            TestEnvironment.OnUi(() => ((ToolStripMenuItem)TestEnvironment.Field(form, menuItem)).PerformClick());
        }

        /// <summary>
        /// A TCP client of the form's server, listed by the form before this returns.
        /// </summary>
        public static TcpClient ConnectClient(MainForm form)
        {
            // Counts the clients first, so the wait below checks that this connection was added
            // and not an earlier one.
            int listed = ClientsListed(form).Length;
            TcpClient client = new TcpClient("127.0.0.1", ListeningPort(form));
            // Thirty seconds, so a read that never gets a line fails with an IOException instead
            // of hanging the run.
            client.ReceiveTimeout = 30000;
            Assert.True(TestEnvironment.WaitFor(() => ClientsListed(form).Length == listed + 1, 10), "client not listed");
            return client;
        }

        public static List<string> ReadLines(TcpClient client, int count)
        {
            StreamReader reader = new StreamReader(client.GetStream());
            // Reads exactly count lines, blocking on each; a line comes back null once the server
            // has closed the connection.
            return Enumerable.Range(0, count).Select(_ => reader.ReadLine()).ToList();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and released for the
            // caller to bind or configure.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void MainFormSendsEachPacketToEveryClientAndTheRawLogAndStopsOnClose()
        {
            List<byte[]> packets = TestEnvironment.SamplePackets();
            // Encodes the same packets as audio into server.wav, which the form plays once its
            // source is switched to audio below.
            TestEnvironment.Signals("wav", TestEnvironment.HomeFile("packets.bin"), TestEnvironment.HomeFile("server.wav"), "--lead", "0.3");
            // The configured port is taken, so the server moves on to the next one
            int configuredPort = FreePort();
            TcpListener blocker = new TcpListener(IPAddress.Any, configuredPort);
            blocker.Start();
            // Both settings are written before the form is built, so it starts with this port and
            // the audio source.
            SkySonde_Server.Properties.Settings.Default.serverPort = configuredPort;
            SkySonde_Server.Properties.Settings.Default.dataSource = "Audio";
            MainForm form = StartMainForm();
            TcpClient client = null, leaving = null;
            try
            {
                // One above the blocked port: with 5000 taken the form must listen on 5001.
                Assert.Equal(configuredPort + 1, ListeningPort(form));
                // Reaches through the private writer to the file under it, giving the raw log's
                // full path.
                string rawLog = ((FileStream)((StreamWriter)TestEnvironment.Field(form, "rawWriter")).BaseStream).Name;
                // The log sits under HOME/.config/SkySonde Server and is named by the UTC date as
                // yyyyMMdd, an underscore, digits and .raw.
                Assert.Matches(Regex.Escape(Path.Combine(TestEnvironment.Home, ".config", "SkySonde Server", DateTime.UtcNow.ToString("yyyyMMdd") + "_")) + @"\d+\.raw$", rawLog);

                client = ConnectClient(form);
                // A second client that disconnects at once, so the test can check that departed
                // clients leave the list.
                leaving = ConnectClient(form);
                leaving.Close();

                // Packets arrive from the sound card once the WAV is playing
                Environment.SetEnvironmentVariable("STANDIN_AUDIO_WAV", TestEnvironment.HomeFile("server.wav"));
                // Switching the source starts reception, after which every packet goes out to the
                // connected client.
                ClickMenu(form, "audioToolStripMenuItem");

                // Each packet arrives as one line of upper-case hex, in the order signals.py wrote
                // them.
                Assert.Equal(packets.Select(TestEnvironment.Hex), ReadLines(client, packets.Count));
                Assert.True(TestEnvironment.WaitFor(() => ClientsListed(form).Length == 1, 10), "the client that left is still listed");

                // Read by another process while the program holds the file, as a client tailing it would
                string[] logLines;
                using (System.Diagnostics.Process cat = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cat", "\"" + rawLog + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true }))
                    logLines = cat.StandardOutput.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Every line is a date, a time with milliseconds and upper-case hex, separated by
                // a comma and a space.
                Assert.All(logLines, line => Assert.Matches(@"^\d{4}/\d{2}/\d{2}, \d{2}:\d{2}:\d{2}\.\d{3}, [0-9A-F]+$", line));
                // The log is appended to, so the packets are its last lines
                Assert.Equal(packets.Select(TestEnvironment.Hex), logLines.Skip(logLines.Length - packets.Count).Select(line => line.Split(' ').Last()));

                ClickMenu(form, "quitToolStripMenuItem");
                // Polls until a connection to the port fails, showing the listener stopped when
                // the quit item closed the form.
                Assert.True(TestEnvironment.WaitFor(() =>
                {
                    try
                    {
                        new TcpClient("127.0.0.1", configuredPort + 1).Close();
                        return false;
                    }
                    catch (SocketException)
                    {
                        return true;
                    }
                }, 10), "still listening after the window closed");
                // A null line is end of stream: the server closed this client's connection as it
                // stopped.
                Assert.Null(new StreamReader(client.GetStream()).ReadLine());
            }
            finally
            {
                // Cleared so later tests that open audio do not read this WAV.
                Environment.SetEnvironmentVariable("STANDIN_AUDIO_WAV", null);
                client?.Close();
                blocker.Stop();
                // If the test failed before quitting, the form is still open and is closed here;
                // after quit it is already disposed.
                TestEnvironment.OnUi(() => { if (!form.IsDisposed) form.Close(); });
            }
        }

        [Fact]
        public void SavedSourceThatFailsOffersTheDataSourceDialog()
        {
            // A serial source whose port path does not exist, so starting it fails while the form
            // is being built.
            SkySonde_Server.Properties.Settings.Default.dataSource = "SerialPortModem";
            SkySonde_Server.Properties.Settings.Default.serialCOMPort = TestEnvironment.HomeFile("no-such-port");
            MainForm form = TestEnvironment.OnUi(() =>
            {
                // Both answers are queued before the constructor runs, since it shows a message
                // box and then the source dialog modally and would not return otherwise; the match
                // picks the message box by its type name.
                TestEnvironment.AnswerNextWindow<Form>(box => box.DialogResult = DialogResult.OK, box => box.GetType().Name == "MessageBoxForm");
                TestEnvironment.AnswerNextWindow<InputDataSourceSelectionDialog>(dialog =>
                {
                    ((RadioButton)TestEnvironment.Field(dialog, "radioButtonSoundCardAudio")).Checked = true;
                    dialog.AcceptButton.PerformClick();
                });
                MainForm started = new MainForm();
                started.Show();
                return started;
            });
            try
            {
                // The choice made in the dialog is saved to settings and the form survives the
                // failed source.
                Assert.Equal("Audio", SkySonde_Server.Properties.Settings.Default.dataSource);
                Assert.False(form.IsDisposed);
            }
            finally
            {
                TestEnvironment.OnUi(() => form.Close());
            }
        }

        [Fact]
        public void PortSavedInSettingsIsThePortOfTheNextMainForm()
        {
            // A free port, so the next form can really listen on the value saved.
            int port = FreePort();
            MainForm first = StartMainForm();
            TestEnvironment.OnUi(() =>
            {
                // Queued before the menu click that opens the settings dialog modally; it sets the
                // port and accepts.
                TestEnvironment.AnswerNextWindow<SettingsForum>(dialog =>
                {
                    ((NumericUpDown)TestEnvironment.Field(dialog, "numericUpDownServerPort")).Value = port;
                    dialog.AcceptButton.PerformClick();
                });
                ((ToolStripMenuItem)TestEnvironment.Field(first, "settingsToolStripMenuItem")).PerformClick();
                first.Close();
            });

            MainForm next = StartMainForm();
            try
            {
                // The next form reads the saved port: its status label shows it and a client can
                // connect to it.
                Assert.Equal(port, ListeningPort(next));
                ConnectClient(next).Close();
            }
            finally
            {
                TestEnvironment.OnUi(() => next.Close());
            }
        }

        [Fact]
        public void LogViewerShowsStatusAndErrorFromAWorkerThreadErrorInRed()
        {
            // A closed main form closes the log file; the viewer gets messages only while it is open
            ErrorStatusHandler.LogWriter = new StreamWriter(TestEnvironment.HomeFile("viewer-test-log.txt"));
            // GUIDs make both messages unique, so output left in the viewer by earlier tests
            // cannot satisfy the checks.
            string status = "Status from worker " + Guid.NewGuid(), error = "Error from worker " + Guid.NewGuid();
            Thread worker = new Thread(() =>
            {
                ErrorStatusHandler.ReportStatus(status);
                ErrorStatusHandler.ReportError(error);
            });
            worker.Start();
            // Joined before the viewer is shown, so both messages are reported from the worker
            // while it is closed.
            worker.Join();

            RichTextBox messages = TestEnvironment.OnUi(() =>
            {
                ErrorStatusHandler.ShowViewerForm(true);
                // Field takes a Type for the static viewer field, then reads the rich text box
                // from that form.
                return (RichTextBox)TestEnvironment.Field(TestEnvironment.Field(typeof(ErrorStatusHandler), "errorStatusMessageViewerForm"), "richTextBoxMessages");
            });
            try
            {
                Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.OnUi(() => messages.Text.Contains(error)), 10));
                TestEnvironment.OnUi(() =>
                {
                    Assert.Contains(status, messages.Text);
                    // Selecting each message's text exposes its colour: the error must be red and
                    // the status any other colour.
                    messages.Select(messages.Text.IndexOf(error), error.Length);
                    Assert.Equal(Color.Red.ToArgb(), messages.SelectionColor.ToArgb());
                    messages.Select(messages.Text.IndexOf(status), status.Length);
                    Assert.NotEqual(Color.Red.ToArgb(), messages.SelectionColor.ToArgb());
                });
            }
            finally
            {
                TestEnvironment.OnUi(() => ErrorStatusHandler.ShowViewerForm(false));
            }
        }
    }
}
