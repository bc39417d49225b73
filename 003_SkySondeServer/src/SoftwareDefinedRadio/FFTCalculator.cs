/*
 * Turns blocks of I/Q samples into an averaged, carrier-centred magnitude spectrum for plotting.
 * Each block is copied into internal arrays, Blackman-windowed and transformed in place, and its
 * bin magnitudes are added to a running sum. After 40 blocks the averages are converted to dB and
 * handed to FFTPlotDataAvailable with their range and the time since the previous report, and the
 * sums are cleared. Work runs either on the caller's thread through StartCalculation, or on one
 * lazily created worker woken by a manual-reset event through StartCalculationAsync and stopped by
 * ProgramClosing. Both paths share the same arrays and accumulator.
 */
using System;
using System.Threading;
using System.Diagnostics;
using ZedGraph;
using NWaves.Transforms;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// Helper class with numeric filter coefficients
    /// </summary>
    class FilterCoeffs
    {
        public FilterCoeffs()
        {
        }


        /// <summary>
        /// Generated using https://fiiir.com/
        /// - 101 taps
        /// - 50ksps
        /// - 600 to 1750Hz bandpass
        /// - window kaiser beta 4.6
        /// </summary>
        public static double[] kaiser_bessel_bp_1200_50ksps =
            { 4.7e-05, 9.2e-05, 0.000153, 0.000231, 0.000326, 0.000434, 0.000552, 0.000677, 0.000801, 0.000919, 0.00102, 0.001098, 0.001142, 0.001144, 0.001095, 0.000987, 0.000817, 0.000579, 0.000273, -9.9e-05, -0.000532, -0.001018, -0.001546, -0.002101, -0.002666, -0.003222, -0.003748, -0.004223, -0.004625, -0.004934, -0.00513, -0.005199, -0.005126, -0.004905, -0.004531, -0.004006, -0.003337, -0.002537, -0.001623, -0.000618, 0.000452, 0.001557, 0.002665, 0.003743, 0.004759, 0.00568, 0.006478, 0.007127, 0.007607, 0.007901, 0.008, 0.007901, 0.007607, 0.007127, 0.006478, 0.00568, 0.004759, 0.003743, 0.002665, 0.001557, 0.000452, -0.000618, -0.001623, -0.002537, -0.003337, -0.004006, -0.004531, -0.004905, -0.005126, -0.005199, -0.00513, -0.004934, -0.004625, -0.004223, -0.003748, -0.003222, -0.002666, -0.002101, -0.001546, -0.001018, -0.000532, -9.9e-05, 0.000273, 0.000579, 0.000817, 0.000987, 0.001095, 0.001144, 0.001142, 0.001098, 0.00102, 0.000919, 0.000801, 0.000677, 0.000552, 0.000434, 0.000326, 0.000231, 0.000153, 9.2e-05, 4.7e-05};

        /// <summary>
        /// Generated using https://fiiir.com/
        /// - 101 taps
        /// - 50ksps
        /// - 1750 to 2650Hz bandpass
        /// - window kaiser beta 4.5
        /// </summary>
        public static double[] kaiser_bessel_bp_2200_50ksps =
            { 4.7e-05, 0.000114, 0.000203, 0.000304, 0.000405, 0.000491, 0.000541, 0.000538, 0.000463, 0.000307, 6.6e-05, -0.000253, -0.000632, -0.00104, -0.00144, -0.001785, -0.002027, -0.002119, -0.002026, -0.001725, -0.001209, -0.000498, 0.000371, 0.001334, 0.002315, 0.003222, 0.003962, 0.004446, 0.004603, 0.004383, 0.00377, 0.00278, 0.001469, -7.4e-05, -0.001731, -0.003367, -0.004839, -0.006008, -0.006757, -0.006999, -0.00669, -0.00583, -0.00447, -0.002708, -0.000677, 0.00146, 0.003527, 0.005352, 0.006779, 0.007688, 0.008, 0.007688, 0.006779, 0.005352, 0.003527, 0.00146, -0.000677, -0.002708, -0.00447, -0.00583, -0.00669, -0.006999, -0.006757, -0.006008, -0.004839, -0.003367, -0.001731, -7.4e-05, 0.001469, 0.00278, 0.00377, 0.004383, 0.004603, 0.004446, 0.003962, 0.003222, 0.002315, 0.001334, 0.000371, -0.000498, -0.001209, -0.001725, -0.002026, -0.002119, -0.002027, -0.001785, -0.00144, -0.00104, -0.000632, -0.000253, 6.6e-05, 0.000307, 0.000463, 0.000538, 0.000541, 0.000491, 0.000405, 0.000304, 0.000203, 0.000114, 4.7e-05};
    }

    /// <summary>
    /// Calculate an FFT on a chunk of IQ data and trigger an event to report a composite version of the data
    /// </summary>
    public class FFTCalculator
    {
        #region Events

        /// <summary>
        /// Event delegates for FFT
        /// </summary>
        public delegate void FFTPlotDataAvailableDelegate(PointPairList fftPlotData, double minPowerDB, double maxPowerDB, double millisecondsPerCycle);

        /// <summary>
        /// Event to be called when plot data is available
        /// </summary>
        public FFTPlotDataAvailableDelegate FFTPlotDataAvailable { get; set; }

        #endregion

        #region Constructor and Properties

        /// <summary>
        /// FFT size to use (/ 2 for the number of complex points)
        /// </summary>
        public int FFT_SIZE {get; private set;} 

        /// <summary>
        /// Base-2 logarithm of the FFT size, truncated to an integer: 1024 gives 10, and a size
        /// that is not a power of two rounds down, so 1000 gives 9.
        /// </summary>
        public int FFT_ORDER;

        /// <summary>
        /// Added to every bin frequency so the plot's x axis reads in absolute MHz rather than as
        /// an offset from the tuned centre.
        /// </summary>
        public double CarrierFrequencyMHz { get; set; }
        /// <summary>
        /// In samples per second; half of it, in MHz, sets the span shown on each side of the
        /// carrier.
        /// </summary>
        public double SampleRate { get; set; }

        public FFTCalculator(double carrierFreqMHz, double sampleRate, int fftSizeToUse)
        {
            // Every working array is sized to this, and both start methods reject input of any
            // other length.
            FFT_SIZE = fftSizeToUse;
            FFT_ORDER = (int)Math.Log(FFT_SIZE, 2);

            fftRealArray = new float[FFT_SIZE];
            fftImagArray = new float[FFT_SIZE];

            nwavesFFT = new Fft(FFT_SIZE);
            // Built once and reused for every block; converted to float to match the arrays the
            // transform works on.
            var tempWindow = MathNet.Numerics.Window.Blackman(FFT_SIZE);
            windowFloatCoeffs = Array.ConvertAll(tempWindow, x => (float)x);

            fftAverageAmplitudeBuffer = new double[FFT_SIZE];
            fftFrequencyBuffer = new double[FFT_SIZE];
            for (int i = 0; i < FFT_SIZE; i++)
            {
                fftAverageAmplitudeBuffer[i] = 0.0;
            }
            // The accumulator starts empty, so the first report comes only after 40 blocks.
            fftAverageCount = 0;

            CarrierFrequencyMHz = carrierFreqMHz;
            SampleRate = sampleRate;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the whole calculation on the calling thread. With no handler attached the block is
        /// ignored entirely and does not count toward the average.
        /// </summary>
        public void StartCalculation(float[] inputBufferI, float[] inputBufferQ)
        {
            if (FFTPlotDataAvailable is null)
                return;

            if (inputBufferI.Length != FFT_SIZE || inputBufferQ.Length != FFT_SIZE)
                throw new Exception("Invalid i/q buffer lengths passed to FFT code");

            // Copying keeps the caller's buffers intact, because windowing and the transform
            // overwrite these arrays.
            Array.Copy(inputBufferI, fftRealArray, FFT_SIZE);
            Array.Copy(inputBufferQ, fftImagArray, FFT_SIZE);

            DoFFTCalculation();
        }

        /// <summary>
        /// Expects fresh samples in fftRealArray and fftImagArray and overwrites them as it goes,
        /// so each block must be copied in before every call.
        /// </summary>
        private void DoFFTCalculation()
        {

            // apply Blackman window
            for (int i = 0; i < FFT_SIZE; i++)
            {
                float win = windowFloatCoeffs[i];

                fftRealArray[i] *= win;
                fftImagArray[i] *= win;
            }

            // Works in place: afterwards the arrays hold each bin's real and imaginary parts,
            // positive frequencies in the lower half and negative ones in the upper half.
            nwavesFFT.Direct(fftRealArray, fftImagArray);

            int fftIndex = 0;

            // copy from the upper half of the FFT to the lower half
            for (int i = fftRealArray.Length / 2; i < fftRealArray.Length; i++)
            {
                // The upper-half bins are the negative frequencies. With FFT_SIZE 8 and SampleRate
                // 2e6 the scale is 1 MHz per half, so i=4 gives -1 MHz and i=7 gives -0.25 MHz,
                // stored in output slots 0 to 3 before the carrier is added.
                double freq = ((double)i - fftRealArray.Length) / (fftRealArray.Length / 2) * (SampleRate / 2.0 / 1e6);
                freq += CarrierFrequencyMHz;
                double amplitude = Math.Sqrt(fftRealArray[i] * fftRealArray[i] + fftImagArray[i] * fftImagArray[i]);

                fftAverageAmplitudeBuffer[fftIndex] += amplitude;
                fftFrequencyBuffer[fftIndex] = freq;
                fftIndex++;
            }
            // .. and the lower half to the upper half

            for (int i = 0; i < fftRealArray.Length / 2; i++)
            {
                // These fill slots 4 to 7: in the same example i=0 is the carrier itself and i=3
                // is +0.75 MHz, so the output runs in rising frequency order.
                double freq = ((double)i) / (fftRealArray.Length / 2) * (SampleRate / 2.0 / 1e6);
                freq += CarrierFrequencyMHz;
                double amplitude = Math.Sqrt(fftRealArray[i] * fftRealArray[i] + fftImagArray[i] * fftImagArray[i]);

                fftAverageAmplitudeBuffer[fftIndex] += amplitude;
                fftFrequencyBuffer[fftIndex] = freq;
                fftIndex++;
            }

            fftAverageCount++;
            // Forty blocks are summed before each report, which smooths noise and limits how often
            // the display is updated.
            if (fftAverageCount >= 40)
            {
                // pass the FFT stream to the zedgraph display

                PointPairList fftData = new PointPairList();

                double minPower = double.MaxValue;
                double maxPower = double.MinValue;

                for (int i = 0; i < FFT_SIZE; i++)
                {
                    // A bin whose mean magnitude is exactly zero yields negative infinity in dB,
                    // which also becomes minPower.
                    double value = fftAverageAmplitudeBuffer[i] / (fftAverageCount);
                    // The values are magnitudes, not powers, so 20 log10 gives dB
                    double decibelValue = 20.0 * Math.Log10(value);

                    fftData.Add(fftFrequencyBuffer[i], decibelValue);

                    if (decibelValue < minPower)
                        minPower = decibelValue;

                    if (decibelValue > maxPower)
                        maxPower = decibelValue;
                }

                // NaN on the first report, since the stopwatch is only started after a report;
                // later reports carry the time taken to collect the last 40 blocks.
                double elapsedMilliseconds = double.NaN;

                if (stopwatch.IsRunning)
                {
                    stopwatch.Stop();
                    elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
                }

                if (FFTPlotDataAvailable != null)
                    FFTPlotDataAvailable(fftData, minPower, maxPower, elapsedMilliseconds);

                // reset average arrays
                stopwatch.Restart();
                // Clearing the sums and count starts the next averaging window; frequencies are
                // rewritten for every block and need no reset.
                for (int i = 0; i < FFT_SIZE; i++)
                {
                    fftAverageAmplitudeBuffer[i] = 0.0;
                }
                fftAverageCount = 0;
            }
        }
        #endregion
        #region FFT async calculation code

        /// <summary>
        /// Created once for the object's lifetime and cancelled by ProgramClosing; it is never
        /// replaced.
        /// </summary>
        private readonly CancellationTokenSource fftThreadCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Signals that the thread should exit
        /// </summary>
        public void ProgramClosing()
        {
            // Cancels only when a worker exists, because without one there is no wait to
            // interrupt.
            if (fftThreadCancellationTokenSource != null && thread != null)
            {
                fftThreadCancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// True from the moment a block is handed to the worker until the worker finishes it, so it
        /// serves as the busy flag for StartCalculationAsync.
        /// </summary>
        public bool FFTThreadCalculationRunning { get { return fftDataReadyEvent.IsSet; }}


        private ManualResetEventSlim fftDataReadyEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Copy the input data so work can happen in another thread
        /// </summary>
        /// <param name="inputBufferI"></param>
        /// <param name="inputBufferQ"></param>
        public void StartCalculationAsync(float[] inputBufferI, float[] inputBufferQ)
        {
            // A block offered while the previous one is still being processed is dropped rather
            // than queued, so the shared arrays are never overwritten mid-calculation.
            if (FFTThreadCalculationRunning)
                return;

            if (FFTPlotDataAvailable is null)
                return;

            if (inputBufferI.Length != FFT_SIZE || inputBufferQ.Length != FFT_SIZE)
                throw new Exception("Invalid i/q buffer lengths passed to FFT code");

            Array.Copy(inputBufferI, fftRealArray, FFT_SIZE);
            Array.Copy(inputBufferQ, fftImagArray, FFT_SIZE);

            // Created on the first asynchronous call and not marked as background, so
            // ProgramClosing's cancellation is what lets it end.
            if (thread is null)
            {
                thread = new Thread(ThreadMethod);
                thread.Priority = ThreadPriority.Normal;
                thread.Start();
            }

            // Set only after both copies finish, so the worker never starts on a half-filled
            // block.
            fftDataReadyEvent.Set();
        }

        /// <summary>
        /// Run the calculation of the FFT in a separate thread so it doesn't lag the GUI
        /// </summary>
        private void ThreadMethod()
        {
            try
            {
                CancellationToken cancellationToken = fftThreadCancellationTokenSource.Token;

                while (!cancellationToken.IsCancellationRequested)
                {
                    // Blocks until a block is ready; cancellation during the wait throws
                    // OperationCanceledException, handled below as a normal shutdown.
                    fftDataReadyEvent.Wait(cancellationToken);

                    // Covers a cancellation arriving together with a set event, so no calculation
                    // starts after shutdown is requested.
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    DoFFTCalculation();

                    // Reset only after the calculation, keeping FFTThreadCalculationRunning true
                    // for its whole duration.
                    fftDataReadyEvent.Reset();
                }
            }
            catch (OperationCanceledException)
            {
                ErrorStatusHandler.ReportStatus("FFT thread exit requested, shutting down");
            }
            catch (Exception ex)
            {
                // The worker ends here, and because the event was never reset, later
                // StartCalculationAsync calls all return early.
                ErrorStatusHandler.ReportError("FFT thread error: " + ex.ToString());
            }
        }

        private Thread thread;

        #endregion

        #region Internal Data

        private float[] fftRealArray;
        private float[] fftImagArray;
        private Fft nwavesFFT;

        private double[] fftAverageAmplitudeBuffer;
        private double[] fftFrequencyBuffer;
        private int fftAverageCount;

        private Stopwatch stopwatch = new Stopwatch();
        private float[] windowFloatCoeffs;

        #endregion
    }
}
