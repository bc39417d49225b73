using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using SkySonde_Server.RadiosondeByteProcessing;
using SkySonde_Server.SoftwareDefinedRadio;
using SkySonde_Server.AudioModem;
using SkySonde_Server.Intermet3050A;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;

namespace SkySonde_Server
{
    public partial class MainForm : Form
    {
        #region Member Variables

        // Thread on which the serial port and network items are processed - input data handler 
        private System.ComponentModel.BackgroundWorker backgroundWorkerSerialAndNetwork;

        // Listening TCP socket
        private TcpListener listener;

        // Queue containing data packets for the serial and network threads to use
        private ConcurrentQueue<List<byte>> packetQueue;
        
        // Times at which the most recent PTU(X) packets were received
        volatile private List<DateTime> ptuReceivedDateTimeList = new List<DateTime>();

        // Status of data fround by packet received and StatusClearing timers
        bool ptuReceived = false;
        bool ptuxReceived = false;
        bool gpsReceived = false;
        bool gpsxReceived = false;
        bool xdataReceived = false;

        // Timeout for clearing timer
        const int STATUS_CLEARING_INTERVAL = 300;

        // Timers used for clearing the status for the message received
        System.Windows.Forms.Timer statusClearingTimerPTU;
        System.Windows.Forms.Timer statusClearingTimerPTUX;
        System.Windows.Forms.Timer statusClearingTimerGPS;
        System.Windows.Forms.Timer statusClearingTimerGPSX;
        System.Windows.Forms.Timer statusClearingTimerXDATA;

        // Timer used to update the signal strength and display two numbers: (1) number of PTU(X) packets within a certain number of seconds and (2) how many packets are theoretically coming in
        System.Windows.Forms.Timer signalStrengthUpdateTimer;

        // Writer for raw data
        StreamWriter rawWriter;

        // The audio modem object
        AudioModem1200Baud audioModem;

        // When starting the audio modem object, it might fail because the sampling rate is not
        // available on the input device.  If that happens, try again once per second after an initial try.
        // Use a timer to do this.  This happens right now because the computer is brought out of sleep mode and restarts
        // the input device.
        System.Windows.Forms.Timer startAudioModemTimer;


        // Software-defined radio receiver
        SDRWithSpectrum sdrReceiverWithSpectrum;

        // Prewritten receiving system for the InterMet 3050A
        Intermet3050AReceiver intermet3050AReceiver;

        // Volume control window
        VolumeControlWindow volumeControlWindow = null;

        // Data source selection
        public enum InputDataSource { SDRplay, RTLSDR, Audio, SerialPortModem, Intermet3050A };
        /// <summary>
        /// Stays at the first enum value, SDRplay, until a source starts successfully. The filter
        /// menu items and the custom dialog read it.
        /// </summary>
        InputDataSource inputDataSource;

        // Radiosonde byte processing object
        iMet1ByteProcessor byteProcessor;

        // Allowable time to go back in the ptuReceivedDateTimeList to count the number of received packets
        const double PTU_RECEIVED_SECONDS_BACK_THRESHOLD = 15.1;

        // Maximum value in ptuReceivedDateTimeList (1/s effectively - PTU sent back no more than 15 times in the last 15 seconds)
        const uint PTU_RECEIVED_MAX_COUNT = 15;
        #endregion

        #region Construction and Initialization
        public MainForm()
        {
            // Invariant culture keeps the number and date text in the log, hex output and UI the
            // same on every regional setting.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            // Initialize form design
            InitializeComponent();

            // Captured once at startup, so the log name carries the start day and does not roll
            // over at UTC midnight.
            DateTime nowUTC = DateTime.UtcNow;

            // Open log file
            try
            {
                // Set callbacks
                ErrorStatusHandler.CallbackShowStatusMessage = (string message) =>
                {
                    // Messages are dropped before the window exists or while it is hidden, because
                    // there is no handle to marshal to yet.
                    if (!IsHandleCreated)
                        return;
                    if (!this.Visible)
                        return;
                    if (this.richTextBoxStatus.InvokeRequired)
                    {
                        // We're on the worker thread - call this function again, but on the GUI thread
                        if (!IsHandleCreated)
                            return;
                        // BeginInvoke queues the append on the GUI thread without blocking the
                        // reporting thread. false selects the normal color and true selects red.
                        this.BeginInvoke(new UsefulDelegates.ReportMessageBoolDelegate(RichTextBoxStatusAppend_NOT_THREAD_SAFE), message, false);
                    }
                    else
                    {
                        // We're on the GUI thread
                        RichTextBoxStatusAppend_NOT_THREAD_SAFE(message, false);
                    }
                };
                ErrorStatusHandler.CallbackShowErrorMessage = (string message) =>
                {
                    if (!IsHandleCreated)
                        return;
                    if (!this.Visible)
                        return;
                    if (this.richTextBoxStatus.InvokeRequired)
                    {
                        // We're on the worker thread - call this function again, but on the GUI thread
                        if (!IsHandleCreated)
                            return;
                        this.BeginInvoke(new UsefulDelegates.ReportMessageBoolDelegate(RichTextBoxStatusAppend_NOT_THREAD_SAFE), message, true);
                    }
                    else
                    {
                        // We're on the GUI thread
                        RichTextBoxStatusAppend_NOT_THREAD_SAFE(message, true);
                    }
                };

                // Set up radiosonde packet processing routines
                byteProcessor = new iMet1ByteProcessor(RadiosondePacketReceived, ErrorStatusHandler.ReportStatus, ErrorStatusHandler.ReportError);

                // Explicitly create raw logging folder if it doesn't exist (will not happen in proper installation, but will happen
                // during debugging)
                string rawLoggingFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SkySonde Server");
                if (!Directory.Exists(rawLoggingFolder))
                    Directory.CreateDirectory(rawLoggingFolder);

                // Create StreamWriter for raw log
                bool success = false;
                int logCount = 1;
                string rawFilename = "";
                while (!success)
                {
                    // Use current date/time in log file name (tag allows two log files to be opened
                    // at the same time
                    rawFilename = rawLoggingFolder + System.IO.Path.DirectorySeparatorChar + String.Format("{0:d4}{1:d2}{2:d2}_{3:d}.raw",
                                                            nowUTC.Year, nowUTC.Month, nowUTC.Day, logCount);

                    // Try to open log file
                    ErrorStatusHandler.ReportStatus("Opening log file for writing: " + rawFilename);
                    try
                    {
                        // FileMode.Append creates the file or appends to an existing one, so a
                        // restart on the same UTC day continues the same log. The FileStream holds
                        // the file with read sharing only, so a second instance fails here and
                        // moves on to the next number.
                        rawWriter = new StreamWriter(new FileStream(rawFilename, FileMode.Append, FileAccess.Write));
                        success = true;
                    }
                    catch (Exception)
                    {
                        // Try again with new filename
                        ErrorStatusHandler.ReportError("Unable to open log file for writing, trying a new file");
                    }

                    // Increment count for file
                    ++logCount;
                    // Numbered names are tried in turn, and the constructor gives up after the
                    // twentieth failed attempt.
                    if (!success && logCount > 20)
                    {
                        // Low sensitivity to extra long runs on the same day, don't worry about 5amTL->4amTL Sunday morning runs
                        throw new Exception("Could not open raw log file for writing (or too many SkySonde Server instances are running)");
                    }
                }
            
                // Sanity check
                if (!File.Exists(rawFilename))
                    throw new Exception("For some reason the log file was not created even though the StreamWriter construction was successful\r\n");
            }
            catch (Exception ex)
            {
                // Without a log file the constructor stops here and the rest of initialization is
                // skipped.
                MessageBox.Show(ex.Message, "Log File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            // Initialization
            try
            {
                // Append version number to title bar
                this.Text = this.Text + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // Create (unpopulated) packet queue
                packetQueue = new ConcurrentQueue<List<byte>>();

                // Construct timers used for PTU status
                statusClearingTimerPTU = new System.Windows.Forms.Timer();
                // 300 ms is how long a lamp stays lit after the last packet of its type.
                statusClearingTimerPTU.Interval = STATUS_CLEARING_INTERVAL;
                statusClearingTimerPTU.Tick += new EventHandler(PTUStatusClearingTimeout);

                // Construct timers used for PTUX status
                statusClearingTimerPTUX = new System.Windows.Forms.Timer();
                statusClearingTimerPTUX.Interval = STATUS_CLEARING_INTERVAL;
                statusClearingTimerPTUX.Tick += new EventHandler(PTUXStatusClearingTimeout);

                // Construct timers used for GPS status
                statusClearingTimerGPS = new System.Windows.Forms.Timer();
                statusClearingTimerGPS.Interval = STATUS_CLEARING_INTERVAL;
                statusClearingTimerGPS.Tick += new EventHandler(GPSStatusClearingTimeout);

                // Construct timers used for GPSX status
                statusClearingTimerGPSX = new System.Windows.Forms.Timer();
                statusClearingTimerGPSX.Interval = STATUS_CLEARING_INTERVAL;
                statusClearingTimerGPSX.Tick += new EventHandler(GPSXStatusClearingTimeout);

                // Construct timers used for XDATA status
                statusClearingTimerXDATA = new System.Windows.Forms.Timer();
                statusClearingTimerXDATA.Interval = STATUS_CLEARING_INTERVAL;
                statusClearingTimerXDATA.Tick += new EventHandler(XDATAStatusClearingTimeout);

                // Start update timer for signal strength
                signalStrengthUpdateTimer = new System.Windows.Forms.Timer();
                // Signal strength is refreshed once per second.
                signalStrengthUpdateTimer.Interval = 1000;
                signalStrengthUpdateTimer.Tick += new EventHandler(this.signalStrengthUpdateTimer_Tick);
                signalStrengthUpdateTimer.Start();

                // Start listening on a TCP port (defult port is Properties.Settings.Default.serverPort)
                bool startedListening = false;
                int tcpServerPortNum = Properties.Settings.Default.serverPort;
                // A value outside the valid TCP port range is replaced by 1234 and written back to
                // the settings so the warning is not repeated on later runs.
                if (tcpServerPortNum < 0 || tcpServerPortNum > 65535)
                {
                    Properties.Settings.Default.serverPort = 1234;
                    Properties.Settings.Default.Save();
                    tcpServerPortNum = 1234;
                    MessageBox.Show("Invalid TCP port in properties.settings, reverting to default", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                int startPort = tcpServerPortNum;
                // Try successive ports when one is taken. With serverPort 1234 and ports 1234 to
                // 1236 busy, the server listens on 1237. Ports 1234 through 1254 are tried before
                // giving up.
                while (!startedListening)
                {
                    try
                    {
                        // Try to open the starting port if successful (no port in use)
                        listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, startPort);
                        // Start throws SocketException when the port is already in use, which
                        // moves the loop on to the next port.
                        listener.Start();
                            
                        // Indicate status, stop trying to start servers
                        startedListening = true;
                    }
                    catch (SocketException)
                    {
                        // Try again on the next port
                        startPort = startPort + 1;
                    }

                    // Give up after trying 20 ports
                    if (startPort > tcpServerPortNum + 20)
                        throw new Exception("Could not find an open port for the TCP connection");
                }
                
                // Determine the host's IP address(es)
                foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // Use the IPv4-specific address of the local host.
                        toolStripStatusLabel2.Text = ip.ToString() + ":" + startPort.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Error creating form
                MessageBox.Show(this, ex.ToString(), "Initialization Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Function that executes when the main form loads - this is a much safer place to start Windows
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Process the input provider based on Properties.Settings.Default.dataSource
            string dataSource = Properties.Settings.Default.dataSource;
            // Saved names ending in "Efficient" are mapped to SDRplay and written back, so
            // Enum.Parse below accepts them.
            if (dataSource.EndsWith("Efficient")) // Fix strings with old names
            {
                dataSource = InputDataSource.SDRplay.ToString();
                Properties.Settings.Default.dataSource = dataSource;
                Properties.Settings.Default.Save();
            }
            try
            {
                // Parse and process the input source from the settings
                InputDataSource inputSource = (InputDataSource)Enum.Parse(typeof(InputDataSource), dataSource);
                StartInputDataSource(inputSource, Properties.Settings.Default.serialCOMPort);

            }
            catch (Exception ex)
            {
                // Unknown string in settings or port not available, choose a [new] option
                ErrorStatusHandler.ReportError(ex.ToString());
                MessageBox.Show(this, "Cound not connect to previous device, choose a new one.  Error Message: " + ex.Message);
                InputDataSourceSelectionDialog d = new InputDataSourceSelectionDialog(InputDataSource.Audio);
                if (d.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        StartInputDataSource(d.SelectedInputDataSource, d.COMPort);
                    }
                    catch (Exception)
                    {
                        // Give up
                        this.Close();
                    }
                }
                else
                {
                    // Cancel out without starting a data source
                    this.Close();
                }
            }

            // Start checking for data
            backgroundWorkerSerialAndNetwork = new System.ComponentModel.BackgroundWorker();
            backgroundWorkerSerialAndNetwork.DoWork += new System.ComponentModel.DoWorkEventHandler(BackgroundWorkerSerialAndNetwork_DoWork);
            backgroundWorkerSerialAndNetwork.WorkerSupportsCancellation = true;
            // Polling starts only after a source has been chosen. WorkerSupportsCancellation lets
            // FormClosing end the loop through CancelAsync.
            backgroundWorkerSerialAndNetwork.RunWorkerAsync();
        }
        #endregion

        #region Status Message Handlers
        /// <summary>
        /// Automatically clear rich text box when it reaches some specified size
        /// </summary>
        void RichTextBoxStatusAppend_NOT_THREAD_SAFE(string message, bool isError)
        {
            // Automatically clear when the status Message text box reaches some maximum size
            if (richTextBoxStatus.Text.Length > 100000)
                richTextBoxStatus.Clear();

            // Change color if this is an error, back to the normal color if not
            if (isError)
                richTextBoxStatus.SelectionColor = Color.Red;
            else
                richTextBoxStatus.SelectionColor = richTextBoxStatus.ForeColor;


            // Write the status message
            richTextBoxStatus.AppendText(message);

            // Scroll to the end of the message
            richTextBoxStatus.SelectionStart = richTextBoxStatus.Text.Length;
            richTextBoxStatus.ScrollToCaret();
        }
        #endregion

        #region Toolstrip Menu Actions
        /// <summary>
        /// Stops all data sources - unknown data source will result in one to be chosen
        /// </summary>
        void StopAllDataSources()
        {
            try
            {
                // Kill off the audio modem, if it's open
                if (audioModem != null)
                {
                    // Stop attempting to start the audio modem if it's not available; don't
                    // want it to start up when data source changes to something else
                    if (this.startAudioModemTimer != null && this.startAudioModemTimer.Enabled)
                    {
                        this.startAudioModemTimer.Stop();
                    }
                    audioModem.StopReceiving();
                }

                // Kill off the SDR, if it's open
                if (sdrReceiverWithSpectrum != null)
                {
                    sdrReceiverWithSpectrum.Stop();
                    sdrReceiverWithSpectrum = null;
                }

                // Shut off serial port if it's open
                if (Monitor.TryEnter(serialPort1, 1000))
                {
                    try
                    {
                        if (serialPort1.IsOpen)
                        {
                            serialPort1.Close();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(serialPort1);
                    }
                }

                // Shut off InterMet 3050A receiving system, if it's open
                if (intermet3050AReceiver != null)
                {
                    intermet3050AReceiver.StopReceiver();
                    intermet3050AReceiver = null;
                }

                // Disable some menu items
                selectAudioInputDeviceToolStripMenuItem.Enabled = false;
                // These audio-only menu items are re-enabled only in the Audio case of
                // StartInputDataSource.
                changeVolumeOfAudioInputToolStripMenuItem.Enabled = false;
            }
            catch (Exception ex)
            {
                // Error closing the data sources, best option is to exit
                MessageBox.Show(this, ex.ToString(), "Error Stopping Data Source", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts the specified input source (COMPort only needed for InputDataSource.SerialPortModem - can be null otherwise)
        /// </summary>
        void StartInputDataSource(InputDataSource source)
        {
            StartInputDataSource(source, "");
        }

        /// <summary>
        /// Starts the specified input source (COMPort only needed for InputDataSource.SerialPortModem - can be null otherwise)
        /// </summary>
        void StartInputDataSource(InputDataSource source, string options)
        {
            try
            {
                // Stop any data sources that are already running (can only be one running at a time)
                StopAllDataSources();

                // Start data source
                switch (source)
                {
                    case InputDataSource.SDRplay:
                        // Start SDRplay/SDR receiver with a spectrum display
                        sdrReceiverWithSpectrum = new SDRWithSpectrum(SDRType.SDRplay,
                                                      Location.X + this.Width,
                                                      Location.Y,
                                                      RadiosondePacketReceived,
                                                      ErrorStatusHandler.ReportStatus,
                                                      ErrorStatusHandler.ReportError);
                        sdrReceiverWithSpectrum.Start();
                        ErrorStatusHandler.ReportStatus("Started SDRplay");

                        break;
                    case InputDataSource.RTLSDR:
                        // Start RTLSDR receiver with a spectrum display
                        sdrReceiverWithSpectrum = new SDRWithSpectrum(SDRType.RTLSDR,
                                        Location.X + this.Width,
                                        Location.Y,
                                        RadiosondePacketReceived,
                                        ErrorStatusHandler.ReportStatus,
                                        ErrorStatusHandler.ReportError);
                        sdrReceiverWithSpectrum.Start();
                        ErrorStatusHandler.ReportStatus("Started RTLSDR");

                        break;
                    case InputDataSource.Audio:
                        // Start the audio input device and demodulator
                        StartAudioModem();

                        // Enable some menu items in case previous input source was not the audio source
                        selectAudioInputDeviceToolStripMenuItem.Enabled = true;
                        changeVolumeOfAudioInputToolStripMenuItem.Enabled = true;
                        ErrorStatusHandler.ReportStatus("Started audio modem");
                        break;
                    case InputDataSource.SerialPortModem:
                        // Connect to serial port
                        SerialPortConnectModem(options);
                        ErrorStatusHandler.ReportStatus("Connected seiral port modem");
                        break;
                    case InputDataSource.Intermet3050A:
                        // Start 3050 receiving system - receiving system isn't ready to start receiving yet,
                        // but it will start when its window is open
                        intermet3050AReceiver = new Intermet3050AReceiver(this,
                                                                          RadiosondePacketReceived,
                                                                          ErrorStatusHandler.ReportStatus, ErrorStatusHandler.ReportError);

                        // Status update
                        ErrorStatusHandler.ReportStatus("Started 3050A receiver");
                        break;
                    default:
                        throw new Exception("Unknown input source enum value");
                }

                // If everything up until this point is okay, save the input... otherwise, this is skipped when
                // an exception occurs
                inputDataSource = source;
                Properties.Settings.Default.dataSource = inputDataSource.ToString();
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                // Unknown string in settings or port not available, choose a [new] option
                StopAllDataSources();
                ErrorStatusHandler.ReportError(ex.ToString());
                MessageBox.Show(this, "Cound not connect to previous device, choose a new one.  Error Message: " + ex.Message);
                InputDataSourceSelectionDialog d = new InputDataSourceSelectionDialog(InputDataSource.Audio);
                if (d.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        StartInputDataSource(d.SelectedInputDataSource, d.COMPort);
                    }
                    catch (Exception)
                    {
                        // Give up
                        this.Close();
                    }
                }
                else
                {
                    // Cancel out without starting a data source
                    this.Close();
                }
            }
        }
        #endregion

        #region Status Display Timer Callbacks, Functions
        /// <summary>
        /// Update the current signal strength (# of PTU(X) packets received within PTU_RECEIVED_SECONDS_BACK_THRESHOLD seconds, out of PTU_RECEIVED_MAX_COUNT possible)
        /// </summary>
        void signalStrengthUpdateTimer_Tick(object sender, EventArgs e)
        {
            uint ptuReceivedCount = 0;
            // The same list is written from the thread that delivers packets. If the lock is not
            // obtained within one second, this tick leaves the display unchanged.
            if (Monitor.TryEnter(ptuReceivedDateTimeList, 1000))
            {
                try
                {
                    // Nothing is updated until the list holds a full 15 entries. Until then the
                    // label stays empty and the bar keeps its designer value (10 of 10). After
                    // that the list never shrinks, so the count decays only through the age test.
                    if (ptuReceivedDateTimeList.Count() == PTU_RECEIVED_MAX_COUNT)
                    {
                        // Count the number within the last threshold amount of seconds, but don't count any more than PTU_RECEIVED_MAX_COUNT
                        DateTime nowDateTimeUTC = DateTime.UtcNow;
                        // Counts timestamps no older than 15.1 s. With packets arriving once a
                        // second, all 15 fall inside and the display reads 15/15. If reception
                        // stopped 5 s ago, the entries run from now-5 to now-19 and only now-5
                        // through now-15 count, giving 11/15. After 20 s of silence it reads 0/15.
                        // The extra 0.1 s keeps a steady 1 per second stream from losing its
                        // oldest entry to timer jitter.
                        for (int i = ptuReceivedDateTimeList.Count() - 1; i >= 0; --i)
                            if ((nowDateTimeUTC - ptuReceivedDateTimeList[i]).TotalSeconds <= PTU_RECEIVED_SECONDS_BACK_THRESHOLD)
                                ++ptuReceivedCount;

                        // Update the label on the bottom of the window
                        toolStripStatusLabel1.Text = String.Format("PTU(X) Received/Expected: {0:d}/{1:d}", ptuReceivedCount, PTU_RECEIVED_MAX_COUNT);

                        // Only update the progress bar if it's necessary (prevent constant UI updates)
                        if (signalStrengthControl1.SignalValue != ptuReceivedCount)
                        {
                            signalStrengthControl1.MaxValue = PTU_RECEIVED_MAX_COUNT;
                            signalStrengthControl1.MinValue = 0;
                            signalStrengthControl1.SignalValue = ptuReceivedCount;
                            signalStrengthControl1.Invalidate();
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(ptuReceivedDateTimeList);
                }
            }
            else
            {
                    ErrorStatusHandler.ReportError("Timeout waiting for ptuReceivedDateTimeList in signalStrengthUpdateTimer_Tick");
            }
        }

        /// <summary>
        /// Timeout in data point received status fields
        /// </summary>
        private void PTUStatusClearingTimeout(Object obj, EventArgs args)
        {
            // These timers act as one-shots. Stopping on the first tick turns the lamp off once
            // instead of repeatedly.
            statusClearingTimerPTU.Stop();
            ptuReceived = false;
            statusPictureBox.Invalidate();
        }
        private void PTUXStatusClearingTimeout(Object obj, EventArgs args)
        {
            statusClearingTimerPTUX.Stop();
            ptuxReceived = false;
            statusPictureBox.Invalidate();
        }
        private void GPSStatusClearingTimeout(Object obj, EventArgs args)
        {
            statusClearingTimerGPS.Stop();
            gpsReceived = false;
            statusPictureBox.Invalidate();
        }
        private void GPSXStatusClearingTimeout(Object obj, EventArgs args)
        {
            statusClearingTimerGPSX.Stop();
            gpsxReceived = false;
            statusPictureBox.Invalidate();
        }
        private void XDATAStatusClearingTimeout(Object obj, EventArgs args)
        {
            statusClearingTimerXDATA.Stop();
            xdataReceived = false;
            statusPictureBox.Invalidate();
        }

        /// <summary>
        /// Delegate for cross thread call to ShowStatusIndicator
        /// </summary>
        private delegate void ShowStatusIndicatorCallback(PacketType packetType);
        
        /// <summary>
        /// Function that determines whether we received data points and 
        /// handles form drawing and lamp indicator timers
        /// </summary>
        void ShowStatusIndicator(PacketType packetType)
        {
            if (!IsHandleCreated)
                return;
            if (!this.Visible)
                return;

            // Form timers and controls must be used from the GUI thread, so a call from the worker
            // is re-queued there with BeginInvoke and returns at once.
            if (this.InvokeRequired)
            {
                ShowStatusIndicatorCallback c = new ShowStatusIndicatorCallback(ShowStatusIndicator);
                BeginInvoke(c, packetType);
            }
            else
            {
                // Display labels depending on whether the packet type is iMet-54 or not
                if (packetType == PacketType.IMET_54)
                {
                    // Comparing the label text makes the relabel happen only when the packet
                    // family changes, not on every packet. In iMet-54 mode only the first lamp is
                    // labelled.
                    if (ptuLabel.Text == "PTU")
                    {
                        ptuLabel.Text = "iMet-54";
                        ptuxLabel.Text = "";
                        gpsLabel.Text = "";
                        gpsxLabel.Text = "";
                        xdataLabel.Text = "";
                    }
                }
                else
                {
                    if (ptuLabel.Text != "PTU")
                    {
                        ptuLabel.Text = "PTU";
                        ptuxLabel.Text = "PTUX";
                        gpsLabel.Text = "GPS";
                        gpsxLabel.Text = "GPSX";
                        xdataLabel.Text = "XDATA";
                    }
                }

                // Reset timeouts in timers
                switch (packetType)
                {
                    case PacketType.PTU:
                        // Stop followed by Start restarts the 300 ms countdown, so the lamp stays
                        // lit while packets of this type keep arriving and goes out 300 ms after
                        // the last one.
                        statusClearingTimerPTU.Stop();
                        statusClearingTimerPTU.Start();
                        ptuReceived = true;
                        break;
                    case PacketType.PTUX:
                        statusClearingTimerPTUX.Stop();
                        statusClearingTimerPTUX.Start();
                        ptuxReceived = true;
                        break;
                    case PacketType.GPS:
                        statusClearingTimerGPS.Stop();
                        statusClearingTimerGPS.Start();
                        gpsReceived = true;
                        break;
                    case PacketType.GPSX:
                        statusClearingTimerGPSX.Stop();
                        statusClearingTimerGPSX.Start();
                        gpsxReceived = true;
                        break;
                    case PacketType.XDATA:
                        statusClearingTimerXDATA.Stop();
                        statusClearingTimerXDATA.Start();
                        xdataReceived = true;
                        break;
                    // An iMet-54 packet lights the first (PTU) lamp and uses the PTU timer.
                    case PacketType.IMET_54:
                        // Show iMet-54 as a PTU event
                        statusClearingTimerPTU.Stop();
                        statusClearingTimerPTU.Start();
                        ptuReceived = true;
                        break;
                }

                // Redraw the display
                statusPictureBox.Invalidate();
            }
        }

        /// <summary>
        /// Delegate for cross thread call to UpdateConnectedClientsListBox
        /// </summary>
        private delegate void UpdateConnectedClientsListBoxCallback(List<string> clientAddressList);
        
        /// <summary>
        /// Function that updates the list box of currently connnected clients - used for 
        /// cross thread call
        /// </summary>
        void UpdateConnectedClientsListBox(IEnumerable<string> clientAddressList)
        {
            if (!IsHandleCreated)
                return;
            if (!this.Visible)
                return;

            if (connectedClientsListBox.InvokeRequired)
            {
                UpdateConnectedClientsListBoxCallback c = new UpdateConnectedClientsListBoxCallback(UpdateConnectedClientsListBox);
                BeginInvoke(c, clientAddressList);
            }
            else
            {
                // The list box is rebuilt from the snapshot each time rather than edited in place.
                connectedClientsListBox.Items.Clear();
                foreach (string clientAddress in clientAddressList)
                    connectedClientsListBox.Items.Add(clientAddress);
            }
        }

        /// <summary>
        /// Add the PTU time to the list that enables the signal strength display to calculate # of PTU packets in within the last PTU_RECEIVED_SECONDS_BACK_THRESHOLD seconds
        /// </summary>
        void RecordPTUDateTimeForSignalStrengthCalculation(DateTime ptuPacketDateTime)
        {
            if (Monitor.TryEnter(ptuReceivedDateTimeList, 1000))
            {
                try
                {
                    // Add the PTU time to the list
                    ptuReceivedDateTimeList.Add(ptuPacketDateTime);

                    // Only keep track of just enough packets to calculate the signal strength later
                    if (ptuReceivedDateTimeList.Count() > PTU_RECEIVED_MAX_COUNT)
                        ptuReceivedDateTimeList.RemoveAt(0);
                }
                finally
                {
                    Monitor.Exit(ptuReceivedDateTimeList);
                }
            }
            else
            {
                ErrorStatusHandler.ReportError("Timeout waiting for ptuReceivedDateTimeList in RecordPTUDateTimeForSignalStrengthCalculation");
            }
        }

        /// <summary>
        /// Radiosonde observation transmission is ready to be transmitted - put it on the queue to be logged
        /// and sent out to the TCP clients, indicate it onscreen and record it for the signal strength display
        /// </summary>
        void RadiosondePacketReceived(PacketType packetType, List<byte> packetList, bool performShallowCopy)
        {
            // Copy when the caller will reuse or refill its buffer. Otherwise the list itself is
            // queued and is read later on the worker thread, so the caller must not touch it
            // again.
            if (performShallowCopy)
            {
                packetQueue.Enqueue(new List<byte>(packetList));
            }
            else
            {
                packetQueue.Enqueue(packetList);
            }
            
            // Indicate the packet was received on-screen
            ShowStatusIndicator(packetType);
            
            // Record number of PTU(X) and iMet-54 packets to show signal strength
            if (packetType == PacketType.PTU)
            {
                // Only PTU, PTUX and iMet-54 packets feed the signal strength count. GPS, GPSX and
                // XDATA packets do not.
                RecordPTUDateTimeForSignalStrengthCalculation(DateTime.UtcNow);
            }
            else if (packetType == PacketType.PTUX)
            {
                RecordPTUDateTimeForSignalStrengthCalculation(DateTime.UtcNow);
            }
            else if (packetType == PacketType.IMET_54)
            {
                RecordPTUDateTimeForSignalStrengthCalculation(DateTime.UtcNow);
            }
        }
        #endregion

        #region Network and Serial Port Data Source Functionality
        /// <summary>
        /// Background worker thread that:
        ///   1) Gets data from the radiosonde byte processing class (that might have received data from the modem or serial port)
        ///   2) Accepts and polls sockets for connections
        ///   3) Logs the data and sends it out to sockets
        /// </summary>
        private void BackgroundWorkerSerialAndNetwork_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Thread settings
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            
            // Make a TcpClient array list for the clients
            List<TcpClient> clientList = new List<TcpClient>();

            // Keep using the thread while the cancel request hasn't been requested (by clicking X)
            while (!backgroundWorkerSerialAndNetwork.CancellationPending)
            {
                try
                {
                    // Read any waiting data from the serial port - for byte at a time for the radiosonde processor
                    if (Monitor.TryEnter(serialPort1, 1000))
                    {
                        try
                        {
                            while (serialPort1.IsOpen && serialPort1.BytesToRead > 0)
                            {
                                byte dataByte = (Byte)serialPort1.ReadByte();
                                // For the serial source the byte processor, and so
                                // RadiosondePacketReceived, runs on this worker thread. That is
                                // why the status and list-box updates marshal to the GUI thread.
                                byteProcessor.ProcessByte(dataByte);
                            }
                        }
                        finally
                        {
                            Monitor.Exit(serialPort1);
                        }
                    }
                    else
                    {
                        ErrorStatusHandler.ReportStatus("Error acquiring serial port monitor within BackgroundWorkerSerialAndNetwork_DoWork");
                    }

                    // Accept new client connections - don't take more than 50 because it might take too much resources to keep up
                    // (none when no port could be opened; the packets are still logged)
                    if (listener.Server.IsBound && listener.Pending() && clientList.Count() < 50)
                    {
                        // Accept new TCP client and show their IP address in GUI
                        TcpClient client = listener.AcceptTcpClient();
                        clientList.Add(client);
                        // A fresh list is built each time so the GUI thread never reads the
                        // worker's client list.
                        List<string> ipAddresses = clientList.Select(c => c.Client.RemoteEndPoint.ToString()).ToList();
                        UpdateConnectedClientsListBox(ipAddresses);
                    }

                    // Process the packets from the radiosonde byte processing object
                    while (packetQueue.TryDequeue(out List<byte> packetList))
                    {
                        // Convert the packet list to a string of hex bytes
                        StringBuilder packetStringSB = new StringBuilder();
                        foreach (byte val in packetList)
                            packetStringSB.Append(String.Format("{0:X2}", val));
                        string packetString = packetStringSB.ToString();

                        // Write string to raw log file
                        DateTime nowUTC = DateTime.UtcNow;
                        // Each log line is "year/month/day, hh:mm:ss.mmm, HEX" in UTC, with zero
                        // padding. The timestamp is when the worker dequeues the packet, not when
                        // it was decoded, so it can lag by a pass or more. Flushing after every
                        // line keeps the file complete if the process dies.
                        rawWriter.WriteLine(String.Format("{0:d4}/{1:d2}/{2:d2}, {3:d2}:{4:d2}:{5:d2}.{6:d3}, {7}",
                                                                            nowUTC.Year, nowUTC.Month, nowUTC.Day,
                                                                            nowUTC.Hour, nowUTC.Minute, nowUTC.Second, nowUTC.Millisecond, packetString));
                        rawWriter.Flush();

                        // Send packet string to all connected clients
                        for (int i = clientList.Count - 1; i >= 0; --i)
                        {
                            TcpClient client = clientList[i];
                            // Connected only reflects the last socket operation. A peer that went
                            // away is usually noticed first by the write throwing IOException, and
                            // then by Connected being false on the next packet.
                            if (client.Connected)
                            {
                                try
                                {
                                    // A new writer wraps the client's stream for every packet and
                                    // is deliberately not disposed, because disposing a
                                    // StreamWriter also closes the underlying network stream.
                                    // WriteLine ends each hex string with CR LF.
                                    StreamWriter writer = new StreamWriter(client.GetStream());
                                    writer.WriteLine(packetString);
                                    writer.Flush();
                                }
                                catch (System.IO.IOException)
                                {
                                    // Remove existing client (a socket that has failed may no longer know its remote end point)
                                    ErrorStatusHandler.ReportStatus("Client removed: " + client.Client.RemoteEndPoint?.ToString());
                                    clientList.RemoveAt(i);
                                    client.Close();
                                    List<string> ipAddresses = clientList.Select(c => c.Client.RemoteEndPoint.ToString()).ToList();
                                    UpdateConnectedClientsListBox(ipAddresses);
                                }
                                catch (Exception ex)
                                {
                                    // Unusual error, just report on the status message box
                                    ErrorStatusHandler.ReportError("Unusual error when outputting TCP packet data: " + ex.ToString());
                                }
                            }
                            else
                            {
                                // Remove existing client
                                ErrorStatusHandler.ReportStatus("Client disconnected: " + client.Client.RemoteEndPoint?.ToString());
                                clientList.RemoveAt(i);
                                client.Close();
                                List<string> ipAddresses = clientList.Select(c => c.Client.RemoteEndPoint.ToString()).ToList();
                                UpdateConnectedClientsListBox(ipAddresses);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in a pass is reported, and the loop carries on with the next
                    // pass after the sleep.
                    ErrorStatusHandler.ReportStatus(ex.Message);
                }

                // Sleep so it isn't pegging the CPU
                Thread.Sleep(50);
            }

            // Shut down active TCP client connections
            foreach (TcpClient client in clientList)
            {
                if (client != null)
                {
                    if (client.Connected)
                    {
                        client.GetStream().Close();
                    }
                    client.Close();
                }
            }

            // Stop listening
            listener.Stop();

            // Stop the raw logging here, after the last packet this thread writes
            rawWriter.Close();
        }
        #endregion

        #region Form Closing and Menu Item Callbacks
        /// <summary>
        /// Shut off backround thread and quit
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stop on-going data sources - has a standard error wrapped message
            try
            {
                StopAllDataSources();
            }
            catch (Exception)
            {
                // There was a big problem stopping the data source (single error already reported, known
                // possible to occur - exit)
                Close();
            }
            
            // Stop the serial thread
            if (backgroundWorkerSerialAndNetwork != null)
            {
                // CancelAsync only sets CancellationPending and does not wait. The worker leaves
                // the loop after its current pass and then closes clients, the listener and the
                // raw log itself.
                backgroundWorkerSerialAndNetwork.CancelAsync();
            }
            
            // Stop the raw logging (when no worker is left to do it)
            else if (rawWriter != null)
            {
                // Closing the writer flushes any remaining log text to the file.
                rawWriter.Close();
            }

            // Close the status messages form
            ErrorStatusHandler.Close();

            // Close properties settings
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Show the options dialog
        /// </summary>
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SettingsForum settingsForm = new SettingsForum();
            settingsForm.ShowDialog();
        }

        /// <summary>
        /// Draws the packet reception status lamps
        /// </summary>
        private void statusPictureBox_Paint(object sender, PaintEventArgs e)
        {
            // Lamps are 30 px circles spaced 30 + 27 = 57 px apart starting at x = 22, so their
            // left edges sit at 22, 79, 136, 193 and 250, lining up with the labels above them.
            int lampDiameter = 30;
            int lampBaseX = 22;
            int horizDelta = 27;

            // PTU
            Brush brush = Brushes.Red;
            Pen pen = Pens.Red;
            if (ptuReceived)
                e.Graphics.FillEllipse(brush, new Rectangle(lampBaseX, 0, lampDiameter, lampDiameter));
            else
                e.Graphics.DrawEllipse(pen, new Rectangle(lampBaseX, 0, lampDiameter, lampDiameter));

            // PTUX
            brush = Brushes.Green;
            pen = Pens.Green;
            if (ptuxReceived)
                e.Graphics.FillEllipse(brush, new Rectangle(lampBaseX + lampDiameter + horizDelta, 0,
                                                            lampDiameter, lampDiameter));
            else
                e.Graphics.DrawEllipse(pen, new Rectangle(lampBaseX + lampDiameter + horizDelta, 0,
                                                            lampDiameter, lampDiameter));

            // GPS
            brush = Brushes.Black;
            pen = Pens.Black;
            if (gpsReceived)
                e.Graphics.FillEllipse(brush, new Rectangle(lampBaseX + lampDiameter * 2 + horizDelta * 2, 0,
                                                            lampDiameter, lampDiameter));
            else
                e.Graphics.DrawEllipse(pen, new Rectangle(lampBaseX + lampDiameter * 2 + horizDelta * 2, 0,
                                                            lampDiameter, lampDiameter));
            // GPSX
            brush = Brushes.Orange;
            pen = Pens.Orange;
            if (gpsxReceived)
                e.Graphics.FillEllipse(brush, new Rectangle(lampBaseX + lampDiameter * 3 + horizDelta * 3, 0,
                                                            lampDiameter, lampDiameter));
            else
                e.Graphics.DrawEllipse(pen, new Rectangle(lampBaseX + lampDiameter * 3 + horizDelta * 3, 0,
                                                            lampDiameter, lampDiameter));

            // XDATA
            brush = Brushes.Purple;
            pen = Pens.Purple;
            if (xdataReceived)
                e.Graphics.FillEllipse(brush, new Rectangle(lampBaseX + lampDiameter * 4 + horizDelta * 4, 0,
                                                            lampDiameter, lampDiameter));
            else
                e.Graphics.DrawEllipse(pen, new Rectangle(lampBaseX + lampDiameter * 4 + horizDelta * 4, 0,
                                                            lampDiameter, lampDiameter));
        }
        
        /// <summary>
        /// Action when the Quit toolstrip item is clicked
        /// </summary>
        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which stops the sources, cancels the worker and closes the
            // log.
            Close();
        }

        /// <summary>
        /// Action when the About toolstrip item is clicked
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }

        /// <summary>
        /// Custom function connecting the serial port to a modem (on the serial port specified)
        /// </summary>
        void SerialPortConnectModem(string portName)
        {

            if (Monitor.TryEnter(serialPort1, 1000))
            {
                try
                {
                    // Close serial port connection if its already open
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }

                    // Close audio modem if it's already open
                    if (audioModem != null)
                    {
                        // Stop attempting to start the audio modem if it's not available; don't
                        // want it to start up when data source changes to something else
                        if (this.startAudioModemTimer != null && this.startAudioModemTimer.Enabled)
                        {
                            this.startAudioModemTimer.Stop();
                        }
                        audioModem.StopReceiving();
                    }

                    // Open serial port
                    serialPort1.PortName = portName;
                    // The modem link is 1200 baud, 8 data bits, no parity, one stop bit.
                    serialPort1.BaudRate = 1200;
                    serialPort1.DataBits = 8;
                    serialPort1.StopBits = StopBits.One;
                    serialPort1.Parity = Parity.None;
                    serialPort1.Open();
                    // Open throws if the port is missing or busy, so only a port that actually
                    // opened is saved.
                    Properties.Settings.Default.serialCOMPort = serialPort1.PortName;
                    Properties.Settings.Default.Save();

                    // Indicate that we're receiving data
                    toolStripStatusLabel1.Text = "Connected to " + serialPort1.PortName;
                }
                finally
                {
                    Monitor.Exit(serialPort1);
                }
            }
            else
            {
                ErrorStatusHandler.ReportStatus("Error acquiring serial port monitor within SerialPortConnectModem");
            }
        }

        /// <summary>
        /// Starts the audio modem
        /// </summary>
        void StartAudioModem()
        {
            // Close serial port connection if its already open
            if (Monitor.TryEnter(serialPort1, 1000))
            {
                try
                {
                    // Close the connection to the serial port
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                }
                finally
                {
                    Monitor.Exit(serialPort1);
                }
            }
            else
            {
                // Throwing here lets StartInputDataSource catch it and offer another source
                // instead of starting audio alongside an open port.
                throw new Exception("Could not acquire serial port monitor to close it cleanly when starting audio modem");
            }

            // Some checks of the state
            if (audioModem != null)
            {
                audioModem.StopReceiving();
            }

            // Open a new 1200 Baud modem
            audioModem = new AudioModem1200Baud(Properties.Settings.Default.audioInputDeviceNumber);
            // A volume window made for the old modem is made again for this one when next opened
            volumeControlWindow?.Dispose();
            volumeControlWindow = null;
            // The modem can ask for a retry through this delegate, and its decoded bytes go to the
            // same byte processor as the serial port.
            audioModem.TryToRestartAudioModem = new AudioModem1200Baud.TryToRestartAudioModemDelegate(TryToRestartAudioModem);
            audioModem.ByteReceived = new UsefulDelegates.ByteReceivedDelegate(byteProcessor.ProcessByte);

            // Attempt to start it
            this.startAudioModemTimer = null;
            if (audioModem.StartReceiving())
            {                
                // Indicate that we're receiving data
                toolStripStatusLabel1.Text = "Started audio modem";

                // If the volume is low then the decoder probably won't work properly, alert the user
                if (audioModem.GetVolume() <= 10)
                    MessageBox.Show(this, "Warning: low volume on audio input, adjust this with \"Options->Change Volume of Audio Input\"",
                                    "Low Volume Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // Inution says that when the computer is coming back from sleep, the audio modem will
                // attempt to start, except at that point it doesn't have a proper sampling rate because the
                // driver needs a minute or so to boot back up.  Tell the user to plug-in the cable, and then try a few
                // times to get the audio modem going            
                toolStripStatusLabel1.Text = "No audio input found... plug-in cable to continue";
                // Starts once-per-second retries instead of failing, so the source stays selected
                // while the input device comes back.
                TryToRestartAudioModem();
            }
        }

        /// <summary>
        /// Set up a timer to try to start the audio modem until it succeeds
        /// </summary>
        void TryToRestartAudioModem()
        {
            // Don't try to do this if the timer is running
            if (this.startAudioModemTimer != null && this.startAudioModemTimer.Enabled)
                return;

            // Set up a timer
            this.startAudioModemTimer = new System.Windows.Forms.Timer();
            this.startAudioModemTimer.Interval = 1000;
            this.startAudioModemTimer.Tick += new System.EventHandler(this.TryToStartAudioModemTimerCallback);
            this.startAudioModemTimer.Start();
        }

        /// <summary>
        /// Timer tick event to try to start the audio modem back up... run once per second until it succeedes once
        /// </summary>
        void TryToStartAudioModemTimerCallback(object sender, EventArgs e)
        {
            // Retries every 1000 ms with no limit until StartReceiving succeeds once.
            if (audioModem.StartReceiving())
            {
                // Stop the timer after it has succeeded
                this.startAudioModemTimer.Stop();
                toolStripStatusLabel1.Text = "Started audio modem";
            }
        }

        /// <summary>
        /// Menu item for audio modem input
        /// </summary>
        private void audioToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.Audio);
        }

        //
        // Menu items for serial data sources and custom option
        //
        private void cOM1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.SerialPortModem, "COM1");
        }
        private void cOM2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.SerialPortModem, "COM2");
        }
        private void cOM3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.SerialPortModem, "COM3");
        }
        private void cOM4ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.SerialPortModem, "COM4");
        }
        private void cOM5ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.SerialPortModem, "COM5");
        }
        private void customToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current source. Cancelling it closes the whole application,
            // not just the dialog.
            InputDataSourceSelectionDialog d = new InputDataSourceSelectionDialog(inputDataSource);
            if (d.ShowDialog(this) == DialogResult.OK)
            {
                StartInputDataSource(d.SelectedInputDataSource, d.COMPort);
            }
            else
            {
                // Exit if no selection is made
                this.Close();
            }
        }

        //
        // SDR options
        // 
        private void sdrPlayMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.SDRplay);
        }
        private void rtlSDRMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.RTLSDR);
        }

        //
        // InterMet receiving system
        //
        private void intermet3050AReceivingSystemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartInputDataSource(InputDataSource.Intermet3050A);
        }

        /// <summary>
        /// Form to select an audio input device
        /// </summary>
        private void selectAudioInputDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Allow the user to select the audio device number
            SelectAudioInputDeviceDialog s = new SelectAudioInputDeviceDialog();
            if (s.ShowDialog() == DialogResult.OK)
            {
                // A negative device number is ignored, leaving the current audio setup running.
                if (s.SelectedAudioDeviceNumber >= 0)
                {
                    Properties.Settings.Default.audioInputDeviceNumber = s.SelectedAudioDeviceNumber;
                    Properties.Settings.Default.Save();
                    StartInputDataSource(InputDataSource.Audio);
                }
            }
        }
        
        /// <summary>
        /// Adjust the volume of the current audio input device
        /// </summary>
        private void changeVolumeOfAudioInputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Not able to do this right now
            if (audioModem == null)
                return;

            // Open the volume control if it's closed
            if (volumeControlWindow == null)
            {
                // Created once and reused on later clicks. Show brings it up again after it was
                // hidden.
                volumeControlWindow = new VolumeControlWindow(audioModem);
            }
            volumeControlWindow.Show();
            UpdateVolumeWindowPositionSize();
        }

        /// <summary>
        /// Update the volume control window's position (based on the main window's position)
        /// </summary>
        void UpdateVolumeWindowPositionSize()
        {
            // Do nothing if the volume control is closed
            if (volumeControlWindow == null)
                return;

            // Align on the right with this window and have the same height
            volumeControlWindow.Location = new Point(this.Right + 20, this.Top);
            volumeControlWindow.Height = this.Height;
        }

        /// <summary>
        /// Update the volume control window position when this window moves
        /// </summary>        
        private void MainForm_Move(object sender, EventArgs e)
        {
            // Ignore if the volume window doesn't exist
            if (volumeControlWindow != null && volumeControlWindow.Visible)
                UpdateVolumeWindowPositionSize();
        }

        /// <summary>
        /// Show the error status log
        /// </summary>
        private void showErrorStatusLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ErrorStatusHandler.ShowViewerForm(true);
        }

        /// <summary>
        /// Switch to iMet-1 / iMet-4 filters for SDR demodulation
        /// </summary>
        private void switchToIMet14FiltersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Filter sets exist only in the SDR receiver. Other sources get a message instead.
            if (inputDataSource == InputDataSource.SDRplay || inputDataSource == InputDataSource.RTLSDR)
            {
                if (sdrReceiverWithSpectrum != null)
                    sdrReceiverWithSpectrum.ChangeRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_1_4_FILTERS);
            }
            else
            {
                MessageBox.Show(this, "Only SDR data sources support changing to iMet-1/4 filters");
            }
        }

        /// <summary>
        /// Switch to iMet-54 receiving bandwidth for SDR demodulation
        /// </summary>
        private void switchToIMet54FiltersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (inputDataSource == InputDataSource.SDRplay || inputDataSource == InputDataSource.RTLSDR)
            {
                if (sdrReceiverWithSpectrum != null)
                    sdrReceiverWithSpectrum.ChangeRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_54_FILTERS);
            }
            else
            {
                MessageBox.Show(this, "Only SDR data sources support changing to iMet-54 filters");
            }
        }
        #endregion
    }
}
