using NAudio.Wave;
using SkySonde_Server.AudioModem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MathNet.Filtering;
using MathNet.Filtering.FIR;
using MathNet.Filtering.Windowing;
using CSCore;
using CSCore.Codecs;
using CSCore.DSP;
using CSCore.Codecs.WAV;
using CSCore.Streams;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// This is a modified version of SDRPlayReceiverEfficientCPUfuncPointer which is designed to use less CPU when receiving and processing SDRplay data
    /// Mostly by performing the FIR filtering at a lower sample rate where possible.
    /// It now also uses FFTCalc.
    /// </summary>
    public class SDRPlayReceiverFast
    {
        const int FFT_SIZE_FOR_CALC = 1024;
        bool calculateFFT = false;
        

        SDRFrequencySpectrumDisplayForm sdrFrequencySpectrumDisplayForm = null;

        SkySonde_Server.AudioModem.SoftwareUART softwareUART = null;
        const double audioSamplingRate = 25000.0; 
        /// <summary>
        /// 25000 / 1200 = 20.83, rounded to 21 samples per bit. This reads baudRate before its
        /// declaration, which is fine because both are constants.
        /// </summary>
        int bitWidthInSamples = (int)Math.Round(1.0 / (baudRate / audioSamplingRate), 0); //This should be exact (or very close to) 

        const double baudRate = 1200.0;

        static OnlineFirFilter filterMark;
        static OnlineFirFilter filterSpace;
        Queue<double> averageWindow1200;
        Queue<double> averageWindow2200;


        short[] fftBufferI = null;
        short[] fftBufferQ = null;
        int fftBufferCount = 0;

        BufferedWaveProvider bwp;
        WaveOut waveOut;
        volatile bool audioOutputEnable;


        /// <summary>
        /// FM discriminator state
        /// </summary>
        private long decimCount2 = 0;
        private double prevIQuavedex = 0;
        private double prevQQuavedex = 0;
        private double discrimDenom = 1.0;
        const int fmGainQuavedex = 15625; //250000/16 = 15625

        static OnlineFirFilter preDemodFilterI;
        static OnlineFirFilter preDemodFilterQ;
        static OnlineFirFilter postDemodFilter;
        static OnlineFirFilter filterAudio;

        //New for SDRPlayReceiverFast
        static LowpassFilter testLPFCSCoreBiQuad_I;
        static LowpassFilter testLPFCSCoreBiQuad_Q;
        LowpassFilter cscoreBQFPostDemod;
        LowpassFilter cscoreBQFAudio;


        SDRplay sdr;

        public UsefulDelegates.ByteReceivedDelegate ByteReceived { get; set; }
        public UsefulDelegates.ReportMessageDelegate ReportMessage { get; set; }

        public FFTCalculator FFTCalc { get; private set; }

        /// <summary>
        /// I is in the first buffer, Q in the second.
        /// The first sample sets the discriminator denominator; every sample feeds the FFT buffers,
        /// is filtered and FM demodulated, and every 10th sample goes through the tone detectors and the software UART.
        /// </summary>
        unsafe void ProcessSamplesFast(short* buffI, short* buffQ, uint length)
        {
            // Only the first I/Q pair of each buffer sets the discriminator denominator. After
            // normalising to unit length it is 1, and it is 0 only when that first sample is (0,
            // 0), in which case every discriminator output for the whole buffer is 0.
            double I = *buffI;
            double Q = *buffQ;
            double length_IQ = Math.Sqrt((I * I) + (Q * Q));
            if (length_IQ > 0)
            {
                length_IQ = 1.0 / length_IQ;
                I *= length_IQ;
                Q *= length_IQ;
            }
            discrimDenom = (I * I) + (Q * Q);

            // This is re-evaluated for every buffer, so hiding the spectrum form stops filling the
            // FFT buffers from the next buffer on.
            calculateFFT = false;
            if (sdrFrequencySpectrumDisplayForm != null && sdrFrequencySpectrumDisplayForm.Visible)
            {
                calculateFFT = true;
            }

            for (uint i = 0; i < length; i++)
            {
                short shadowI = *(short*)(((short*)buffI) + i);
                short shadowQ = *(short*)(((short*)buffQ) + i);


                //Fill the buffers needed for calculating the FFT
                if (calculateFFT && FFTCalc != null && FFTCalc.IsCalculationRunning() == false)
                {
                    // The sample that arrives when the buffer is full only triggers the
                    // calculation and is dropped. Each FFT therefore covers 1024 samples, with one
                    // lost between blocks.
                    if (fftBufferCount < FFT_SIZE_FOR_CALC)
                    {
                        fftBufferI[fftBufferCount] = shadowI;
                        fftBufferQ[fftBufferCount] = shadowQ;
                        fftBufferCount++;
                    }
                    else
                    {
                        //We have one FFT's worth of samples to process.
                        //This is performed in a separate task.
                        //Note that if you try to start it again before it has finished the
                        //function simply returns immediately
                        FFTCalc.StartCalculationAsync(fftBufferI, fftBufferQ);
                        fftBufferCount = 0;
                    }
                }


                /// <summary>
                /// Now demodulate the I & Q
                /// </summary>
                double I_double = (double)shadowI;
                double Q_double = (double)shadowQ;

                // Every input sample is filtered before decimation, because the FIR filters carry
                // state from sample to sample and must see the full-rate stream.
                I_double = preDemodFilterI.ProcessSample(I_double);
                Q_double = preDemodFilterQ.ProcessSample(Q_double);

                double demodQuavedexFast = FMDiscrimQuavedexFast(I_double, Q_double);

                double resultpostDemodFilterSample =
                    postDemodFilter.ProcessSample((double)demodQuavedexFast);

                // This divides by 10, so the rate is 250000 / 10 = 25000, matching
                // audioSamplingRate, the 21-sample bit width and the tone filters' design rate.
                // Changing the factor means changing audioSamplingRate as well.
                if (decimCount2++ % 10 == 0)
                {
                    //10 was successfully tested without triggering isFrameSynced bug
                    //this is also probably the highest value of decimation you can use while still being able to resolve 1200 and 2200 Hz
                    //i.e. filter through 4 kHz (2x 2kHz), or lower
                    double out_sample_double = filterAudio.ProcessSample( resultpostDemodFilterSample );

                    // Rectifying the bandpass outputs gives envelope values that the moving
                    // averages below can compare.
                    double samp_1200 = Math.Abs(filterMark.ProcessSample(out_sample_double));
                    double samp_2200 = Math.Abs(filterSpace.ProcessSample(out_sample_double));


                    /// <summary>
                    /// output is just a 0 or a 1 at this stage
                    /// </summary>
                    {
                        averageWindow1200.Enqueue(samp_1200);
                        // Each queue holds at most one bit width (21 values), so each average
                        // covers exactly one bit period. Until the queues fill, the average is
                        // taken over fewer values.
                        while (averageWindow1200.Count > bitWidthInSamples)
                        {
                            averageWindow1200.Dequeue();
                        }

                        averageWindow2200.Enqueue(samp_2200);
                        while (averageWindow2200.Count > bitWidthInSamples)
                        {
                            averageWindow2200.Dequeue();
                        }

                        samp_1200 = averageWindow1200.Sum() / averageWindow1200.Count;
                        samp_2200 = averageWindow2200.Sum() / averageWindow2200.Count;
                        // The mark (1200 Hz) tone gives 1 and the space (2200 Hz) tone gives 0. If
                        // the two averages are equal, the result is 0.
                        int bitValue = (samp_1200 > samp_2200) ? 1 : 0;

                        byte rxedByte = 0;
                        // AddDemodSample takes one value per 25 kHz sample and returns true only
                        // when a complete byte has been framed into rxedByte.
                        if ( softwareUART.AddDemodSample((byte)bitValue, ref rxedByte) )
                        {
                            ByteReceived(rxedByte);
                        }
                         
                    }

                    if (audioOutputEnable == true)
                    {
                        /// <summary>
                        /// Send data to audio card sample by sample.
                        /// </summary>
                        while (bwp.BufferedBytes >= (bwp.BufferLength - 16))
                        {
                            System.Threading.Thread.Sleep(new TimeSpan(1));
                        }
                        // The cast to Int16 keeps only the integer part of the sample. A value
                        // outside the short range does not saturate.
                        byte[] b = BitConverter.GetBytes((Int16)out_sample_double);
                        bwp.AddSamples(b, 0, 2);
                    }
                } //every 10th sample

            } //end of for each sample (statement + body)

        } //ProcessSamplesFast

        double FMDiscrimQuavedexFast(double I, double Q)   
        {
            // Normalising to unit length removes amplitude, so the output depends only on the
            // phase change between consecutive samples.
            double length_IQ = Math.Sqrt((I * I) + (Q * Q));
            if (length_IQ > 0)
            {
                length_IQ = 1.0 / length_IQ;
                I *= length_IQ;
                Q *= length_IQ;
            }

            double num = I - prevIQuavedex;
            double den = Q - prevQQuavedex;

            // The previous sample is not updated on this path, so the next call differences
            // against older values.
            if (discrimDenom == 0)
            {
                return 0.0;
            }

            // Cross product of the current sample and the step from the previous one, scaled by
            // 15625 (250000 / 16). This is proportional to the instantaneous frequency.
            double result = (((I * den) - (Q * num)) / discrimDenom) * fmGainQuavedex;

            prevIQuavedex = I;
            prevQQuavedex = Q;
            return result;
        }

       public unsafe SDRPlayReceiverFast( UsefulDelegates.ByteReceivedDelegate byteReceivedCallback,
                                                UsefulDelegates.ReportMessageDelegate reportMessageCallback )
       {
            ByteReceived = byteReceivedCallback;
            ReportMessage = reportMessageCallback;

            this.fftBufferI = new short[FFT_SIZE_FOR_CALC];
            this.fftBufferQ = new short[FFT_SIZE_FOR_CALC];

            // The delegate is checked before any filter or hardware setup, because
            // ProcessSamplesFast calls ByteReceived without a null check.
            if (this.ByteReceived == null)
            {
                throw new Exception("ByteReceived not provided to the SDRPlay Receiver class");
            }


            // Capacity is twice the bit width, so the queues never need to grow while they are
            // capped at one bit width.
            this.averageWindow1200 = new Queue<double>(bitWidthInSamples * 2);
            this.averageWindow2200 = new Queue<double>(bitWidthInSamples * 2);


            // This runs before bwp is created. That is fine here because the method only sets the
            // flag and the setting.
            EnableAudioOutput( SkySonde_Server.Properties.Settings.Default.sdrAudioOutputEnable );
        
            FFTCalc = null;

            /// <summary>
            /// Implements the remaining functionality after the demodulator
            /// </summary>
            softwareUART = new AudioModem.SoftwareUART(bitWidthInSamples);


            /// <summary>
            /// Mark and space tone filters
            /// </summary>
            filterMark = new OnlineFirFilter(
                GenericSDR.CalcBandpassFilterMathDotNet(
                    audioSamplingRate,
                    800.0,
                    1385.0,
                    23,
                    new RectangularWindow()));

            filterSpace = new OnlineFirFilter(
                GenericSDR.CalcBandpassFilterMathDotNet(
                    audioSamplingRate,
                    1800.0,
                    2550.0,
                    25,
                    new RectangularWindow()));



            /// <summary>
            /// CSCore BiQuad lowpass filters (not used in the signal path)
            /// </summary>
            SkySonde_Server.SoftwareDefinedRadio.SDRPlayReceiverFast
                .testLPFCSCoreBiQuad_I = new LowpassFilter(250000, 60000.0);
            SkySonde_Server.SoftwareDefinedRadio.SDRPlayReceiverFast
                .testLPFCSCoreBiQuad_Q = new LowpassFilter(250000, 60000.0);


            /// <summary>
            /// Two LPFs with Cscore BiQuad filters for post demodulation and pre audio
            /// </summary>
            this.cscoreBQFPostDemod = new LowpassFilter(250000, 3000.0);
            this.cscoreBQFAudio = new LowpassFilter(25000, 3000.0);


            /// <summary>
            /// Pre demodulation lowpass filter, shared by I and Q
            /// </summary>
            double[] preFilterFIR = GenericSDR.CalcLowpassFilterMathDotNet(
                        250000.0,
                        48000.0,
                        45,
                        new BlackmanHarrisWindow());


            /// <summary>
            /// Post demodulation lowpass filter
            /// </summary>
            double[] postDemodFIR = GenericSDR.CalcLowpassFilterMathDotNet(
                        250000.0,
                        9500.0,
                        93,
                        new BlackmanWindow());


            double[] filterFIR =
                GenericSDR.CalcLowpassFilterMathDotNet(
                    audioSamplingRate,
                    5500.0,  //Post demod filter vital for optimzing detector performance while blocking Hams
                    41,
                    new BlackmanHarrisWindow());


            /// <summary>
            /// Now finish setting up the online FIR filters
            /// </summary>
            preDemodFilterI = new OnlineFirFilter(preFilterFIR);
            preDemodFilterQ = new OnlineFirFilter(preFilterFIR);
            postDemodFilter = new OnlineFirFilter(postDemodFIR);
            filterAudio = new OnlineFirFilter(filterFIR);


            double audioOutputSampleRate = audioSamplingRate;
            // Playback runs at the decimated rate: one 16-bit mono sample per decimated sample.
            bwp = new BufferedWaveProvider(new NAudio.Wave.WaveFormat((int)audioOutputSampleRate, 16, 1));
            waveOut = new WaveOut();
            waveOut.Init(bwp);
            waveOut.Play();

            sdr = new SDRplay();

            // The sample callback is wired before InitSDR, so no buffer arrives before the
            // filters, queues and UART exist.
            sdr.SamplesAvailable = this.ProcessSamplesFast;
            sdr.ReportMessage = this.ReportMessage;

            sdr.InitSDR();
        } //public unsafe SDRPlayReceiverFast()

        public void EnableAudioOutput(bool enable)
        {
            audioOutputEnable = enable;
            SkySonde_Server.Properties.Settings.Default.sdrAudioOutputEnable = enable;
        }

        void AntennaTypeChanged(string antennaType)
        {
            if (antennaType == "A")
            {
                sdr.SetAntennaType(SDRplay.mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_A, true);
            }
            else if (antennaType == "B")
            {
                sdr.SetAntennaType(SDRplay.mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_B, true);
            }
            else
            {
                throw new Exception("Invalid antenna type: " + antennaType);
            }
            SkySonde_Server.Properties.Settings.Default.sdrplayAntenna = antennaType;
        }

        public void StartSDR(double frequencyMHz)
        {
            // A restart replaces the form, and the old one is closed first so two spectrum windows
            // are never open at once.
            if (sdrFrequencySpectrumDisplayForm != null)
            {
                sdrFrequencySpectrumDisplayForm.Close();
                sdrFrequencySpectrumDisplayForm.Dispose();
            }

            // The third argument matches the division by 8 in the FFT and display rates below.
            // Both must stay consistent with it.
            sdr.StartSDR(frequencyMHz, true, 8);

            this.FFTCalc = new FFTCalculator
                (
                    sdr.FrequencyMHz,
                    sdr.SamplingRateHz / 8.0,
                    FFT_SIZE_FOR_CALC
                );


            sdrFrequencySpectrumDisplayForm =
                new SDRFrequencySpectrumDisplayForm
                (
                    sdr.FrequencyMHz,
                    sdr.SamplingRateHz / 8,
                    "SDRplay RSP2 (efficient cpu settings)"
                );
            sdrFrequencySpectrumDisplayForm.FrequencyChanged = SDRFrequencyChangedByUser;
            sdrFrequencySpectrumDisplayForm.EnableAudioOut = this.EnableAudioOutput;
            sdrFrequencySpectrumDisplayForm.SDRPlayAntennaTypeChanged = AntennaTypeChanged;
            sdrFrequencySpectrumDisplayForm.EnableAntennaSelectionRadioButtons(true);
            sdrFrequencySpectrumDisplayForm.Show();

            // FFTCalc is created after StartSDR, so until this point the sample loop skips FFT
            // filling because FFTCalc is null.
            FFTCalc.FFTPlotDataAvailable = new FFTCalculator.FFTPlotDataAvailableDelegate(sdrFrequencySpectrumDisplayForm.FFTPlotDataAvailable);

            //If were's here, there is no error from StartSDR that needs to be handled
            calculateFFT = true;
        }

        /// <summary>
        /// Any failure is reported instead of thrown, so a bad frequency typed by the user leaves
        /// the display and the saved setting unchanged.
        /// </summary>
        void SDRFrequencyChangedByUser(double desiredFrequencyMHz)
        {
            try
            {
                SetFrequency(desiredFrequencyMHz);
                if (sdrFrequencySpectrumDisplayForm != null)
                {
                    sdrFrequencySpectrumDisplayForm.CarrierFrequencyMHz = desiredFrequencyMHz;
                }
                SkySonde_Server.Properties.Settings.Default.sdrFrequencyMHz = desiredFrequencyMHz;
            }
            catch (Exception ex)
            {
                ErrorStatusHandler.ReportError("Failed to set frequency " + desiredFrequencyMHz + " MHz: " + ex.Message);
            }
        }

        public void ShowSDRFrequencySpectrumDisplayForm(bool show)
        {
            if (sdrFrequencySpectrumDisplayForm == null)
            {
                return;
            }

            if (show)
            {
                sdrFrequencySpectrumDisplayForm.Show();
            }
            else
            {
                sdrFrequencySpectrumDisplayForm.Hide();
            }
        }


        public void StopSDR()
        {
            sdr.CloseSDR();
            // The form is only hidden, not disposed. StartSDR closes and disposes it on the next
            // start.
            ShowSDRFrequencySpectrumDisplayForm(false);
        }

        private void SetFrequency(double frequencyMHz)
        {
            sdr.SetFrequency(frequencyMHz);
            FFTCalc.CarrierFrequencyMHz = frequencyMHz;
        }
    }
}
