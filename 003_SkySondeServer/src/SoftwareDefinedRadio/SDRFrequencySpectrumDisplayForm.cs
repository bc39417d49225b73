/*
 * Shows a live FFT power spectrum for the radio and relays user choices back to its owner. The
 * owner supplies these through the FrequencyChanged, EnableAudioOutChanged and
 * SDRPlayAntennaTypeChanged delegates. FFT frames can arrive on any thread. FFTPlotDataAvailable
 * moves each frame to the UI thread, drops frames that come less than 200 ms after the last one
 * drawn, and smooths the Y range across frames. The X range follows CarrierFrequencyMHz and
 * SampleRate, with a zoom that narrows it. A background worker polls the process's CPU use each
 * second and writes it to the status strip until the form closes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ZedGraph;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    public partial class SDRFrequencySpectrumDisplayForm : Form
    {
        /// <summary>
        /// These callbacks are invoked with ?.Invoke, so an unset delegate turns the matching UI
        /// change into a no-op.
        /// </summary>
        public delegate void FrequencyChangedDelegate(double frequencyMHz);
        public FrequencyChangedDelegate FrequencyChanged { set; get; }
        public delegate void EnableAudioOutDelegate(bool enable);
        public EnableAudioOutDelegate EnableAudioOutChanged { set; get; }
        public delegate void SDRPlayAntennaTypeChangedDelegate(string antennaType);
        public SDRPlayAntennaTypeChangedDelegate SDRPlayAntennaTypeChanged { set; get; }

        /// <summary>
        /// The zoom checkbox handler writes this, and the CarrierFrequencyMHz setter reads it to
        /// choose the X span.
        /// </summary>
        private volatile bool fftZoomIn;
        private double carrierFrequencyMHz;
        private double sampleRate;

        public string FilterSetStatusText
        {
            get => toolStripStatusFilterSet.Text;
            set => toolStripStatusFilterSet.Text = value;
        }

        private DateTime timeOfLastAxisChange = DateTime.MinValue;
        /// <summary>
        /// True makes the next frame seed both averages directly instead of blending from the
        /// -80/20 defaults.
        /// </summary>
        private bool resetGraphYAverage = true;
        private double graphYMinAvg = -80;
        private double graphYMaxAvg = 20;

        /// <summary>
        /// Holds the time of the last frame actually drawn, which the 200 ms throttle compares
        /// against.
        /// </summary>
        private DateTime prevDateTime = DateTime.UtcNow;

        public void FFTPlotDataAvailable(PointPairList fftPlotData, double minPowerDB, double maxPowerDB, double millisecondsPerCycle)
        {
            if (!Visible) return;
            if (!IsHandleCreated) return;
            // The method re-posts itself with the same arguments to the UI thread and returns, so
            // the drawing code below only ever runs on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new FFTCalculator.FFTPlotDataAvailableDelegate(FFTPlotDataAvailable), fftPlotData, minPowerDB, maxPowerDB, millisecondsPerCycle);
                return;
            }

            try
            {
                DateTime currentTime = DateTime.UtcNow;
                // Late frames are discarded, not queued. At 50 ms per frame, about one frame in
                // four gets drawn.
                if ((currentTime - prevDateTime).TotalMilliseconds < 200)
                {
                    return;
                }

                prevDateTime = currentTime;

                msPerCycleToolStrip.Text = $"ms/cycle: {millisecondsPerCycle:0.00}";

                // The single curve is rebuilt each frame, so CurveList[0] is always the new trace.
                zedGraphControlFFT.GraphPane.CurveList.Clear();
                zedGraphControlFFT.GraphPane.AddCurve("fft", fftPlotData, Color.Black);
                ((LineItem)zedGraphControlFFT.GraphPane.CurveList[0]).Symbol.IsVisible = false;

                centerLine.Location.X1 = carrierFrequencyMHz;

                // A 5 dB margin above and below keeps the trace from touching the plot edges.
                double graphYMin = minPowerDB - 5.0;
                double graphYMax = maxPowerDB + 5.0;

                if (resetGraphYAverage)
                {
                    graphYMinAvg = graphYMin;
                    graphYMaxAvg = graphYMax;
                    resetGraphYAverage = false;
                }

                // This is exponential smoothing with weight 0.2 on the new value. For example, an
                // average of -80 with a new minimum of -60 becomes 0.8·-80 + 0.2·-60 = -76, so the
                // axis drifts instead of jumping each frame.
                double leakIn = 0.2;
                graphYMinAvg = (1.0 - leakIn) * graphYMinAvg + leakIn * graphYMin;
                graphYMaxAvg = (1.0 - leakIn) * graphYMaxAvg + leakIn * graphYMax;

                zedGraphControlFFT.GraphPane.YAxis.Scale.Min = graphYMinAvg;
                zedGraphControlFFT.GraphPane.YAxis.Scale.Max = graphYMaxAvg;

                // The shaded box spans ±40 kHz around the carrier, which is 0.08 MHz wide, and
                // covers the full current Y range.
                double selectionBoxBW = 40e3;

                selectionBox.Location.X = carrierFrequencyMHz - selectionBoxBW / 1e6;
                selectionBox.Location.Y = zedGraphControlFFT.GraphPane.YAxis.Scale.Max;
                selectionBox.Location.Width = 2 * selectionBoxBW / 1e6;
                selectionBox.Location.Height = zedGraphControlFFT.GraphPane.YAxis.Scale.Max - zedGraphControlFFT.GraphPane.YAxis.Scale.Min;

                zedGraphControlFFT.AxisChange();
                zedGraphControlFFT.Refresh();
            }
            catch (Exception ex)
            {
                // Drawing errors are reported rather than thrown, because this runs on the UI
                // thread from a posted call.
                ErrorStatusHandler.ReportError(ex.ToString());
            }
        }

        /// <summary>
        /// The line uses XScaleYChartFraction, so Y from 0 to 1 always covers the full chart
        /// height, whatever the dB scale.
        /// </summary>
        private LineObj centerLine;

        /// <summary>
        /// Setting this recentres the X axis. With a 2e6 sample rate at 403 MHz, the full view is
        /// 402–404 MHz, and the zoomed view (±rate/8) is 402.75–403.25 MHz.
        /// </summary>
        public double CarrierFrequencyMHz
        {
            get => carrierFrequencyMHz;

            set
            {
                carrierFrequencyMHz = value;
                if (fftZoomIn)
                {
                    zedGraphControlFFT.GraphPane.XAxis.Scale.Min = carrierFrequencyMHz - (sampleRate / 8.0) / 1e6;
                    zedGraphControlFFT.GraphPane.XAxis.Scale.Max = carrierFrequencyMHz + (sampleRate / 8.0) / 1e6;
                }
                else
                {
                    zedGraphControlFFT.GraphPane.XAxis.Scale.Min = carrierFrequencyMHz - (sampleRate / 2.0) / 1e6;
                    zedGraphControlFFT.GraphPane.XAxis.Scale.Max = carrierFrequencyMHz + (sampleRate / 2.0) / 1e6;
                }

                zedGraphControlFFT.AxisChange();
                zedGraphControlFFT.Refresh();
            }
        }

        /// <summary>
        /// This setter always applies the full ±rate/2 span, whatever the zoom state.
        /// </summary>
        public double SampleRate
        {
            get => sampleRate;
            set
            {
                sampleRate = value;
                zedGraphControlFFT.GraphPane.XAxis.Scale.Min = carrierFrequencyMHz - (sampleRate / 2.0) / 1e6;
                zedGraphControlFFT.GraphPane.XAxis.Scale.Max = carrierFrequencyMHz + (sampleRate / 2.0) / 1e6;

                zedGraphControlFFT.AxisChange();
                zedGraphControlFFT.Refresh();
            }
        }

        BoxObj selectionBox = new BoxObj();

        public SDRFrequencySpectrumDisplayForm(double carrierFreqMHz, double sampRate, string radioDescription, bool enableAudioOutput, 
            string sdrplayAntenna)
        {
            InitializeComponent();

            Text = "Frequency Spectrum (" + radioDescription + ") (using SDRplay beta API)";

            // The delegates stay null while the controls below are set. Setting Checked or Value
            // fires their change handlers, and this keeps those handlers from calling the owner
            // during construction.
            FrequencyChanged = null;
            EnableAudioOutChanged = null;
            SDRPlayAntennaTypeChanged = null;

            enableAudioOutCheckBox.Checked = enableAudioOutput;

            // "A" or "B" selects that antenna and enables the choice. Any other value checks A but
            // disables both buttons.
            if (sdrplayAntenna == "A")
            {
                sdrplayAntennaARadioButton.Checked = true;
                EnableAntennaSelectionRadioButtons(true);

            }
            else if (sdrplayAntenna == "B")
            {
                sdrPlayAntennaBPlusBiasTeeRadioButton.Checked = true;
                EnableAntennaSelectionRadioButtons(true);
            }
            else
            {
                sdrplayAntennaARadioButton.Checked = true;
                EnableAntennaSelectionRadioButtons(false);
            }

            centerLine = new LineObj(carrierFreqMHz, 0, carrierFreqMHz, 1.0);
            centerLine.Location.CoordinateFrame = CoordType.XScaleYChartFraction;
            centerLine.Line.Width = 1.0f;
            centerLine.Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
            centerLine.Line.Color = Color.Gray;

            zedGraphControlFFT.GraphPane.GraphObjList.Add(centerLine);

            selectionBox.Border.IsVisible = false;

            Color selectionBoxColor = Color.Green;
            selectionBox.Fill.Color = Color.FromArgb(40, selectionBoxColor.R, selectionBoxColor.G, selectionBoxColor.B);
            selectionBox.IsVisible = true;
            zedGraphControlFFT.GraphPane.GraphObjList.Add(selectionBox);

            numericUpDownFrequencyMHz.Value = ((decimal)carrierFreqMHz);

            zedGraphControlFFT.GraphPane.Legend.IsVisible = false;
            zedGraphControlFFT.GraphPane.Title.IsVisible = false;
            zedGraphControlFFT.GraphPane.YAxis.Scale.Min = 0;
            zedGraphControlFFT.GraphPane.YAxis.Scale.Max = 100;
            zedGraphControlFFT.GraphPane.XAxis.Title.Text = "Frequency [MHz]";
            zedGraphControlFFT.GraphPane.YAxis.Title.Text = "Power [dB]";

            zedGraphControlFFT.IsEnableWheelZoom = false;

            // SampleRate must be set before CarrierFrequencyMHz, because the carrier setter runs
            // last and so applies the current zoom span.
            SampleRate = sampRate;
            CarrierFrequencyMHz = carrierFreqMHz;

            zedGraphControlFFT.AxisChange();
            zedGraphControlFFT.Refresh();

            // The worker is cancelled in FormClosing. Its loop notices within about one second.
            backgroundWorkerCPUUsage.RunWorkerAsync();
        }

        private void SDRFrequencySpectrumDisplayForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            backgroundWorkerCPUUsage.CancelAsync();
        }

        private void numericUpDownFrequencyMHz_ValueChanged(object sender, EventArgs e)
        {
            double frequencyMHz = (double)numericUpDownFrequencyMHz.Value;
            FrequencyChanged?.Invoke(frequencyMHz);
        }

        /// <summary>
        /// Alt+left-click tunes to the clicked frequency. The click is converted to an X-scale
        /// value and clamped to the up-down control's bounds. Assigning Value then raises
        /// ValueChanged and therefore FrequencyChanged. Returning false lets ZedGraph continue its
        /// own mouse handling.
        /// </summary>
        private bool zedGraphControlFFT_MouseDownEvent(ZedGraphControl sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left && ModifierKeys == Keys.Alt)
            {
                Point mousePoint = e.Location;
                zedGraphControlFFT.GraphPane.ReverseTransform(mousePoint, out double x, out _);

                if (x < (double)numericUpDownFrequencyMHz.Minimum)
                {
                    x = (double)numericUpDownFrequencyMHz.Minimum;
                }

                if (x > (double)numericUpDownFrequencyMHz.Maximum)
                {
                    x = (double)numericUpDownFrequencyMHz.Maximum;
                }

                numericUpDownFrequencyMHz.Value = (decimal)x;
            }

            return false;
        }

        private void enableAudioOutCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableAudioOutChanged?.Invoke(enableAudioOutCheckBox.Checked);
        }

        /// <summary>
        /// Only the A button is wired to this handler. Selecting B still reaches it, because
        /// checking B unchecks A and so fires A's CheckedChanged.
        /// </summary>
        private void sdrplayAntennaRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            string antennaType = "";

            if (sdrplayAntennaARadioButton.Checked)
            {
                antennaType = "A";
            }
            else if (sdrPlayAntennaBPlusBiasTeeRadioButton.Checked)
            {
                antennaType = "B";
            }
            else
            {
                // Neither button checked is a transient state, so nothing is reported.
                return;
            }

            SDRPlayAntennaTypeChanged?.Invoke(antennaType);
        }

        public void EnableAntennaSelectionRadioButtons(bool enable)
        {
            sdrplayAntennaARadioButton.Enabled = enable;
            sdrPlayAntennaBPlusBiasTeeRadioButton.Enabled = enable;
        }

        private void zoomInCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            fftZoomIn = zoomInCheckBox.Checked;
            // Reassigning the same value reruns the setter, which reapplies the X span for the new
            // zoom state.
            CarrierFrequencyMHz = carrierFrequencyMHz;
        }

        /// <summary>
        /// The worker thread calls this, so it posts itself to the UI thread. It is skipped when
        /// the form is hidden or has no handle yet.
        /// </summary>
        private void ShowStatus(string message)
        {
            if (!IsHandleCreated) return;
            if (!Visible) return;
            if (InvokeRequired)
            {
                if (!IsHandleCreated) return;
                BeginInvoke(new UsefulDelegates.ReportMessageDelegate(ShowStatus), message);
                return;
            }

            toolStripStatusLabel1.Text = message.Trim();
        }

        private void BackgroundWorkerCPUUsage_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // "% Processor Time" for a process can exceed 100 on multi-core machines, so it is
                // divided by the core count. A reading of 200 on 8 cores shows 25.0 %.
                using (PerformanceCounter pc = new PerformanceCounter("Process", "% Processor Time", Process.GetCurrentProcess().ProcessName))
                {
                    while (!backgroundWorkerCPUUsage.CancellationPending)
                    {
                        var cpuUsage = pc.NextValue();
                        var messageText = $"Process CPU Usage: { cpuUsage / Environment.ProcessorCount:0.0} %";
                        ShowStatus(messageText);
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any counter failure ends the loop after one status message. No further CPU
                // readings follow.
                ShowStatus($"CPU usage thread error: {ex.Message}");
            }
        }
    }
}
