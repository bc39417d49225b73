using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SkySondeServer.Tests
{
    /// <summary>
    /// Every test runs with a temporary HOME, so the settings and logs it writes never reach the
    /// user's, and with one GUI thread that owns every window, as the program's main thread does.
    /// </summary>
    public sealed class TestEnvironment : IDisposable
    {
        public static string Home { get; private set; }

        private static SynchronizationContext ui;

        public TestEnvironment()
        {
            Home = Path.Combine(Path.GetTempPath(), "skysonde-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, ".local", "share"));
            // The program runs from its output folder, where the stand-in libraries are
            Environment.CurrentDirectory = OutputFolder;

            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ui = SynchronizationContext.Current;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();

            // The log and its viewer window belong to the thread that first reports, as in the program
            OnUi(() => SkySonde_Server.ErrorStatusHandler.ReportStatus("Tests started"));
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Runs the function on the GUI thread. A window that never returns (a modal box) fails
        /// the test instead of blocking the run.
        /// </summary>
        public static T OnUi<T>(Func<T> function, int timeoutSeconds = 60)
        {
            T result = default(T);
            Exception exception = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            ui.Post(_ =>
            {
                try
                {
                    result = function();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                done.Set();
            }, null);
            if (!done.Wait(TimeSpan.FromSeconds(timeoutSeconds)))
                throw new TimeoutException("The GUI thread did not return (a modal window?)");
            if (exception != null)
                throw new Exception("On the GUI thread: " + exception.Message, exception);
            return result;
        }

        public static void OnUi(Action action, int timeoutSeconds = 60)
        {
            OnUi(() => { action(); return true; }, timeoutSeconds);
        }

        /// <summary>
        /// Polls the condition until it holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutSeconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public static string OutputFolder => Path.GetDirectoryName(typeof(TestEnvironment).Assembly.Location);

        /// <summary>
        /// Runs stubs/signals.py (see its help) with the arguments; file names are in the HOME.
        /// </summary>
        public static void Signals(params string[] arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("python3",
                Path.Combine(OutputFolder, "stubs", "signals.py") + " " + string.Join(" ", arguments.Select(a => "\"" + a + "\"")))
                { UseShellExecute = false, WorkingDirectory = Home }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        public static string HomeFile(string name) => Path.Combine(Home, name);

        /// <summary>
        /// The iMet-1 sample packets of signals.py, written to packets.bin, one list per packet.
        /// </summary>
        public static List<byte[]> SamplePackets(string fileName = "packets.bin")
        {
            Signals("packets", HomeFile(fileName));
            return SplitPackets(File.ReadAllBytes(HomeFile(fileName)));
        }

        /// <summary>
        /// Splits back-to-back iMet-1 packets by their ids' sizes.
        /// </summary>
        public static List<byte[]> SplitPackets(byte[] data)
        {
            List<byte[]> packets = new List<byte[]>();
            for (int i = 0; i < data.Length;)
            {
                int length = new[] { 0, 14, 18, data[i + 2] + 5, 20, 30 }[data[i + 1]];
                packets.Add(data.Skip(i).Take(length).ToArray());
                i += length;
            }
            return packets;
        }

        public static string Hex(IEnumerable<byte> bytes) => string.Concat(bytes.Select(b => b.ToString("X2")));

        /// <summary>
        /// Starts a stand-in script of stubs/serial and returns it with the pseudo-terminal path it
        /// prints.
        /// </summary>
        public static (Process process, string portName) StartSerialStandIn(string script, string packetFile)
        {
            Process process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(OutputFolder, "stubs", script) + "\" \"" + packetFile + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            return (process, process.StandardOutput.ReadLine());
        }

        /// <summary>
        /// On the GUI thread: answers the next window of type T that opens, for example a modal
        /// dialog that the call after this one shows.
        /// </summary>
        public static void AnswerNextWindow<T>(Action<T> answer, Func<T, bool> match = null) where T : Form
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                T window = Application.OpenForms.OfType<T>().FirstOrDefault(match ?? (form => true));
                if (window != null && window.Visible)
                {
                    timer.Stop();
                    answer(window);
                }
            };
            timer.Start();
        }

        public static object Field(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            return type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static).GetValue(owner is Type ? null : owner);
        }
    }

    [CollectionDefinition("SkySonde")]
    public class SkySondeCollection : ICollectionFixture<TestEnvironment>
    {
    }
}
