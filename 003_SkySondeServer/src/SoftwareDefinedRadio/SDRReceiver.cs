using MathNet.Filtering.Windowing;
using NAudio.Wave;
using NWaves.Filters.Base;
using ZalraVel;
using System;
using System.Threading;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// Shared demodulation pipeline for every radio: IQ low-pass, FM discriminator, post filter,
    /// then an iMet-54 path decimated by 8 and an iMet-1/4 path decimated by 16, each feeding a
    /// software UART. Subclasses must set SDR in their constructor.
    /// </summary>
    public abstract class SDRReceiver
    {
        // Number of samples that we expect the SDR to send us. If not then we'll report a warning to the user, they can fix
        // the hardware sampling rate to correct this issue.
        public const int ExpectedSampleRate = 500000;
        /// <summary>
        /// Both rates are set in UpdateFilters, which the constructor reaches through
        /// ApplyRadiosondeFilterSet before the UARTs and the audio format use them.
        /// </summary>
        private int afskSampleRatePostDecim;
        private int bfskSampleRatePostDecim;

        private readonly object audioLockObj = new object();
        private BufferedWaveProvider bwp;
        private WaveOut waveOut;
        /// <summary>
        /// Volatile because the UI thread writes it and the sample thread reads it, and the sample
        /// thread may clear it after an audio failure.
        /// </summary>
        private volatile bool audioOutput;

        protected AbstractSDR SDR;

        // Software UARTs used for BFSK and AFSK
        private AudioModem.SoftwareUART softwareUARTiMet1;
        private AudioModem.SoftwareUART softwareUARTiMet54;

        // Helper class used to prevent AVX jitter on iMet-1/iMet-4 multi-physical-sample-per-UART-bit
        private ExtraCalculations.MovingAverageFastFloatWithDoubleAccum averageWindow1200;        
        private ExtraCalculations.MovingAverageFastFloatWithDoubleAccum averageWindow2200;

        // Helper class used to prevent AVX jitter on BFSK
        private ExtraCalculations.MovingAverageFastFloatWithDoubleAccum averageWindowBFSK;
        

        private FMDiscriminator FMDiscrim = new FMDiscriminator();

        // FFT buffer/display variables
        private const int FFT_SIZE_FOR_CALC = 4096;
        private FFTCalculator FFTCalc;
        private float[] fftBufferI;
        private float[] fftBufferQ;
        private int fftBufferCount;

        // Decimation and bit-rate variables
        private int decimCountAudio;
        private int decimCountBFSK;

        //Filters for AFSK processing

        //Filter to isolate the 1200 Hz MARK AFSK carrier for the iMet-1/iMet-4 decoding
        private FirFilter filterMark;

        //Filter to isolate the 2200 Hz SPACE AFSK carrier for the iMet-1/iMet-4 decoding
        private FirFilter filterSpace;

        //Low-pass filter for I and Q components before the discriminator
        private FirFilter preDiscrimFilterI;
        private FirFilter preDiscrimFilterQ;

        //Post discriminator filter,
        //Time domain: For removing H1'', H2'', and for smoothing the waveform for or for BFSK
        private FirFilter postDiscrimFilter;

        //The combination of filters used by the SDR to detect radiosondes.  Must initialize SDR with a valid
        //radiosonde type.  Can dynamically update the filter set via the ApplyRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum) method.
        private RadiosondeFilterSetEnum currentRadiosondeFilterSet;

        /// <summary>
        /// Controls whether to send the SDR-demodulated audio to the default
        /// Windows audio output (bass out, etc) or not.  Setter method is thread-safe.
        /// </summary>
        public bool AudioOutput
        {
            get
            {
                return audioOutput;
            }

            set
            {
                // Waits at most 2 s for ProcessSample to release the audio objects; on timeout the
                // value is left unchanged and only an error is reported.
                if (Monitor.TryEnter(audioLockObj, 2000))//No timeout suspends indefinitely
                {
                    try
                    {
                        if (value) //Enabling audio
                        {
                            if (waveOut != null && waveOut.PlaybackState == PlaybackState.Playing)
                                waveOut.Stop();
                            waveOut?.Dispose();

                            // A new buffer and output device are built on each enable, at the AFSK
                            // post-decimation rate (31250 Hz, 16-bit mono), matching one sample
                            // written every 16 radio samples.
                            bwp = new BufferedWaveProvider(new WaveFormat(afskSampleRatePostDecim, 16, 1));
                            waveOut = new WaveOut();
                            waveOut.Init(bwp);

                            waveOut.Play();

                            //Set the property value after the audio successfully starts
                            audioOutput = value;

                        }
                        else //Disabling audio
                        {
                            // Cleared before the device stops, so ProcessSample stops writing
                            // first.
                            audioOutput = value;

                            if (waveOut != null && waveOut.PlaybackState == PlaybackState.Playing)
                                waveOut.Stop();

                            waveOut?.Dispose();
                            waveOut = null;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(audioLockObj);
                    }
                }
                else
                    ErrorStatusHandler.ReportError("Could not acquire monitor for audio output boolean accessor");
            }
        }

        /// <summary>
        /// Callback method that can be defined by SDRReceiver subclasses. Receives a 
        /// byte demodulated by AFSK from an iMet-1 or iMet-4 radiosonde.
        /// </summary>
        public UsefulDelegates.ByteReceivedDelegate ByteReceivedAFSK { get; set; }

        /// <summary>
        /// Callback method that can be defined by SDRReceiver subclasses. Receives a 
        /// byte demodulated by BFSK from an iMet-54 radiosonde.
        /// </summary>
        public UsefulDelegates.ByteReceivedDelegate ByteReceivedBFSK { get; set; }

        /// <summary>
        /// Callback method that can be defined by SDRReceiver subclasses. Provides status messages
        /// to the user of external software using the SDRReceiver class.
        /// </summary>
        public UsefulDelegates.ReportMessageDelegate ReportStatus { get; set; }

        /// <summary>
        /// Callback method that can be defined by SDRReceiver subclasses. Provides error status messages
        /// to the user of external software using the SDRReceiver class.
        /// </summary>
        public UsefulDelegates.ReportMessageDelegate ReportError { get; set; }

        /// <summary>
        /// Setter method for setting FFT plot data callback.  This callback
        /// will be called with FFT data from the FFT calculation routine.
        /// Should be set right after instantiating an SDRReceiver subclass.
        /// </summary>
        public FFTCalculator.FFTPlotDataAvailableDelegate FFTPlotDataAvailable
        {
            set 
            {
                // FFTCalc is only created in StartSDR, so this setter must be called after
                // StartSDR.
                if (this.FFTCalc == null)
                    throw new Exception("FFT calculator not initialized yet");

                FFTCalc.FFTPlotDataAvailable = value;
            }
        }        

        /// <summary>
        /// This variable is useful when subclassing SDRReceiver to store the SDR name in the
        /// subclass, getter method provided to get the SDR name from external software if needed.
        /// </summary>
        public string SDRName { get; protected set; }


        /// <summary>
        /// Final sample rate available from the SDR, after hardware/software modifications, will
        /// be greater or equal to the parameter sample rate passed to the constructor
        /// </summary>
        public virtual double FinalSamplingRateHz => SDR.FinalSamplingRateHz;


        /// <summary>
        /// The final center frequency set by the SDR, use this value instead of what is set in
        /// in the parameter center frequency constructor value because of hardware/software frequency
        /// shifting.
        /// </summary>
        public double FinalCenterFrequencyMHz => SDR.FinalCenterFrequencyMHz;

        /// <summary>
        /// Boolean property that if true results in the FFT being calculated and the SpectrumLib
        /// being updated.
        /// </summary>
        public bool CalculateFFT { get; protected set; }


        /// <summary>
        /// Change filters used to process radiosonde packets and data.  Throws exception during invalid
        /// use.
        /// </summary>
        /// <param name="newFilterSet"></param>
        /// <returns></returns>
        public bool ApplyRadiosondeFilterSet(RadiosondeFilterSetEnum newFilterSet)
        {
            // Returns false and leaves the filters untouched when the set is already active;
            // callers use true to know when to update the status text.
            if(this.currentRadiosondeFilterSet == newFilterSet)
            {
                //No changes needed
                return false;
            }

            switch(newFilterSet)
            {
                // The iMet-1/4 set uses a wider IQ low-pass (38153 Hz) and a 15 kHz post filter.
                // Mark and space band-passes are built at the 31250 Hz AFSK rate.
                case RadiosondeFilterSetEnum.IMET_1_4_FILTERS:
                    SDRFilterInformation filterInfo1 = new SDRFilterInformation();
                    filterInfo1.PreDiscrimNumCoeffs = 70;
                    filterInfo1.PreDiscrimFc = 38153;
                    filterInfo1.PreDiscrimWindow = DummySDRReceiver.GetWindowFromInteger(5); //Cosine
                    filterInfo1.PostDiscrimNumCoeffs = 101;
                    filterInfo1.PostDiscrimFc = 15000;
                    filterInfo1.PostDiscrimWindow = DummySDRReceiver.GetWindowFromInteger(2); //Blackman-Harris                    
                    filterInfo1.MarkSpaceNumCoeffs = 151;
                    filterInfo1.MarkFc1 = 1023;
                    filterInfo1.MarkFc2 = 2138;
                    filterInfo1.SpaceFc1 = 1200;
                    filterInfo1.SpaceFc2 = 2372;
                    filterInfo1.MarkSpaceWindow = DummySDRReceiver.GetWindowFromInteger(8); //Hamming

                    UpdateFilters(filterInfo1);
                    ReportStatus?.Invoke("Set iMet-1/4 SDR filters");
                    break;

                // The iMet-54 set uses shorter, narrower filters. Mark and space filters are still
                // rebuilt, so the AFSK path keeps running while this set is active.
                case RadiosondeFilterSetEnum.IMET_54_FILTERS:
                    SDRFilterInformation filterInfo2 = new SDRFilterInformation();
                    filterInfo2.PreDiscrimNumCoeffs = 31;
                    filterInfo2.PreDiscrimFc = 25000;
                    filterInfo2.PreDiscrimWindow = DummySDRReceiver.GetWindowFromInteger(1); //Bartlett - triangular
                    filterInfo2.PostDiscrimNumCoeffs = 68;
                    filterInfo2.PostDiscrimFc = 11433;
                    filterInfo2.PostDiscrimWindow = DummySDRReceiver.GetWindowFromInteger(1);  //Bartlett - triangular
                    filterInfo2.MarkSpaceNumCoeffs = 151;
                    filterInfo2.MarkFc1 = 1023;
                    filterInfo2.MarkFc2 = 2138;
                    filterInfo2.SpaceFc1 = 1200;
                    filterInfo2.SpaceFc2 = 2372;
                    filterInfo2.MarkSpaceWindow = DummySDRReceiver.GetWindowFromInteger(8); //Hamming

                    UpdateFilters(filterInfo2);
                    ReportStatus?.Invoke("Set iMet-54 SDR filters");
                    break;

                // NONE and any undefined value throw here, and the current set stays as it was.
                default:
                    throw new Exception("Unsupported radiosonde filter set");
            }
            
            // Updated only after the filters are built, so if UpdateFilters throws, the same set
            // can be tried again.
            this.currentRadiosondeFilterSet = newFilterSet;
            return true;
        }



        /// <summary>
        /// Constructor, takes in callbacks for demodulated bits that were extracted from the radio signal
        /// and callback messages for reporting of program status updates and error messages
        /// </summary>
        /// <param name="byteReceivedCallbackAFSK">Callback method used to send AFSK demodulated bytes to the user</param>
        /// <param name="byteReceivedCallbackBFSK">Callback method used to send BFSK demodulated bytes to the user</param>
        /// <param name="reportStatusCallback">Callback method used to report status messages to the user</param>
        /// <param name="reportErrorCallback">Callback method used to report error messages to the user</param>
        public SDRReceiver(UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackAFSK, UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackBFSK,
            UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback)
        {
            ByteReceivedAFSK = byteReceivedCallbackAFSK;
            ByteReceivedBFSK = byteReceivedCallbackBFSK;
            ReportStatus = reportStatusCallback;
            ReportError = reportErrorCallback;


            fftBufferI = new float[FFT_SIZE_FOR_CALC];
            fftBufferQ = new float[FFT_SIZE_FOR_CALC];

            FFTCalc = null;

            CalculateFFT = true;

            //Setup default filters for AFSK (filter may not be used when BFSK mode enabled)
            ApplyRadiosondeFilterSet(RadiosondeFilterSetEnum.IMET_1_4_FILTERS);

            //Setup AFSK demodulator
            double iMetBaudRate = 1200;

            //How many physical samples does one UART bit constitute
            int samplesPerSymbolAFSK = (int)Math.Round(afskSampleRatePostDecim / iMetBaudRate, 0); //31250/1200 in this case due to 500k final sample rate accounting for 16 decim
            
            //Setup the software UART
            softwareUARTiMet1 = new AudioModem.SoftwareUART(samplesPerSymbolAFSK);
             
            averageWindow1200 = new ExtraCalculations.MovingAverageFastFloatWithDoubleAccum(samplesPerSymbolAFSK);
            averageWindow2200 = new ExtraCalculations.MovingAverageFastFloatWithDoubleAccum(samplesPerSymbolAFSK);



            double iMetBaudRateBFSK = 4800;
            // 500000 / 4800 = 104.17, which rounds to 104. This window runs at the full radio
            // rate, because Push happens before the decimation by 8.
            int samplesPerSymbol = (int)Math.Round(ExpectedSampleRate / iMetBaudRateBFSK, 0); // 500k/4800 in this case

            //Moving average window to remove jitter for BFSK, one symbol long at the radio sample rate
            averageWindowBFSK = new ExtraCalculations.MovingAverageFastFloatWithDoubleAccum(samplesPerSymbol);

            //Setup BFSK demodulator

            //How many physical samples does one UART bit constitute, based on sample rate actual of 500k after hardware/software combined decimation
            int samplesPerSymbolBFSK = (int)Math.Round(bfskSampleRatePostDecim / iMetBaudRateBFSK, 0); //62500/4800 in this case due to 500k final sample rate accounting for 8 decim
            softwareUARTiMet54 = new AudioModem.SoftwareUART(samplesPerSymbolBFSK);
            
        }

        /// <summary>
        /// Change filters, used in genetic algorithm and for configuring the SDR to receive various types of radiosonde/radio signals.
        /// </summary>
        /// <param name="filterInfo">Information needed to create finite impulse response filters used to decode AFSK/BFSK</param>
        public void UpdateFilters(SDRFilterInformation filterInfo)
        {
            // Even coefficient counts are bumped to the next odd number, so each FIR filter has a
            // centre tap. For example, 68 becomes 69. This changes the caller's object.
            if (filterInfo.PreDiscrimNumCoeffs % 2 == 0)
                filterInfo.PreDiscrimNumCoeffs += 1;

            //Pre-discriminator filter in time domain for removing H1'
            double[] preDiscrimFilter = GenericSDR.CalcLowpassFilterMathDotNet(ExpectedSampleRate, filterInfo.PreDiscrimFc,
                filterInfo.PreDiscrimNumCoeffs, filterInfo.PreDiscrimWindow);

            preDiscrimFilterI = new FirFilter(preDiscrimFilter);
            preDiscrimFilterQ = new FirFilter(preDiscrimFilter);

            //Post-discriminator filter in time domain for removing H1'' and H2''
            if (filterInfo.PostDiscrimNumCoeffs % 2 == 0)
                filterInfo.PostDiscrimNumCoeffs += 1;

            double[] postDiscrimFilter = GenericSDR.CalcLowpassFilterMathDotNet(ExpectedSampleRate, filterInfo.PostDiscrimFc,
                filterInfo.PostDiscrimNumCoeffs, filterInfo.PostDiscrimWindow);

            this.postDiscrimFilter = new FirFilter(postDiscrimFilter);

            //Sample rates after software decimation (8 for BFSK, 16 for AFSK)
            bfskSampleRatePostDecim = 62500;
            afskSampleRatePostDecim = 31250;

            //Use the load bandpass filters if the number of coefficients is positive
            if (filterInfo.MarkSpaceNumCoeffs > 0)
            {
                if (filterInfo.MarkSpaceNumCoeffs % 2 == 0)
                    filterInfo.MarkSpaceNumCoeffs += 1;

                //Time & frequency domain: Mark carrier for AFSK decoding (not required for BFSK decoding)                
                this.filterMark = new FirFilter(GenericSDR.CalcBandpassFilterMathDotNet(afskSampleRatePostDecim,
                    filterInfo.MarkFc1, filterInfo.MarkFc2, filterInfo.MarkSpaceNumCoeffs, filterInfo.MarkSpaceWindow));

                //Time & frequency domain: Space carrier for AFSK decoding (not required for BFSK decoding)                
                this.filterSpace = new FirFilter(GenericSDR.CalcBandpassFilterMathDotNet(afskSampleRatePostDecim,
                    filterInfo.SpaceFc1, filterInfo.SpaceFc2, filterInfo.MarkSpaceNumCoeffs, filterInfo.MarkSpaceWindow));
            }
        }

        /// <summary>
        /// Start the SDR, begin small software decimation and demodulation steps
        /// </summary>
        public void StartSDR()
        {
            // The FFT calculator is created here, not in the constructor, so it uses the centre
            // frequency the radio actually ended up on.
            if (CalculateFFT)
                FFTCalc = new FFTCalculator(SDR.FinalCenterFrequencyMHz, ExpectedSampleRate, FFT_SIZE_FOR_CALC);

            SDR.StartSDR();
        }

        public void StopSDR()
        {
            try
            {
                if (SDR != null)
                    SDR.CloseSDR();

                if (FFTCalc != null)
                    FFTCalc.ProgramClosing();
            }
            catch (Exception ex)
            {
                ReportError?.Invoke(ex.Message);
            }
        }
        
        /// <summary>
        /// Allows the user to retune the SDR without stopping / restarting
        /// </summary>
        /// <param name="frequencyMHz"></param>
        /// <exception cref="Exception"></exception>
        public virtual void SetCenterFrequency(double frequencyMHz)
        {
            SDR.SetFrequency(frequencyMHz);

            if (FFTCalc != null)
                FFTCalc.CarrierFrequencyMHz = frequencyMHz;

            //Save in properties after frequency change
            Properties.Settings.Default.sdrFrequencyMHz = frequencyMHz;
        }

        /// <summary>
        /// Process an I/Q pair
        /// </summary>
        /// <param name="I">I from the IQ pair</param>
        /// <param name="Q">Q from the IQ pair</param>
        public void ProcessSample(float I, float Q)
        {
            //FFT
            if (CalculateFFT)
            {
                //Collect up our FFT buffer
                if (fftBufferCount < FFT_SIZE_FOR_CALC)
                {
                    //FFT buffer isn't full yet, add calls to it until we are ready to run the FFT
                    fftBufferI[fftBufferCount] = I;
                    fftBufferQ[fftBufferCount] = Q;
                    fftBufferCount++;
                }
                else if (FFTCalc != null && !FFTCalc.FFTThreadCalculationRunning)
                {
                    //FFT buffer is ready to go, and the last calculation has completed (threads could overlap if
                    //the calc time is slower than the full FFT buffer fill time).
                    FFTCalc.StartCalculationAsync(fftBufferI, fftBufferQ);
                    fftBufferCount = 0;
                }
            }

            //Low-pass filter IQ to improve the discriminated output quality from AM.  Commonly performed in SDR applications
            //to improve audio output quality
            I = (float)preDiscrimFilterI.Process(I);
            Q = (float)preDiscrimFilterQ.Process(Q);
            //I and Q are now low-pass filtered

            float discriminatedFreqAdjusted = (float)FMDiscrim.FMDiscrimQuavedexFast(I, Q);
            
            //Apply low-pass filter time domain to remove H2'' in FM spectrum
            discriminatedFreqAdjusted = (float)postDiscrimFilter.Process(discriminatedFreqAdjusted);

            //BFSK - SPACE
            if (ByteReceivedBFSK != null)
            {
                averageWindowBFSK.Push(discriminatedFreqAdjusted);

                // Post-increment with % 8 means the first sample is used and then every 8th one
                // after it: 500000 / 8 = 62500 Hz into the UART.
                if ((decimCountBFSK++ % 8) == 0) //Decimate, bitrate / historical length isn't *equal* (though close).  Final rate is oversampled
                {
                    //BFSK: Decimate and send to the software UART for processing if it is done
                    float averageBFSK = averageWindowBFSK.ComputeAverage();

                    byte lastBit = 1;
                    // A negative average discriminator output is read as bit 0, and zero or
                    // positive as 1.
                    if (averageBFSK < 0.0f)
                        lastBit = 0;

                    byte singleByte = 0;
                    if (softwareUARTiMet54.AddDemodSample(lastBit, ref singleByte))
                        ByteReceivedBFSK?.Invoke(singleByte);
                }
            }

            //AFSK - MARK, SPACE
            if (ByteReceivedAFSK != null)
            {
                //Decimation & averaging
                if (decimCountAudio++ % 16 == 0)
                {

                    //AFSK: Find the larger of the MARK/SPACE (1200/2200 Hz)
                    float sampleAfter1200 = Math.Abs(filterMark.Process(discriminatedFreqAdjusted));
                    float sampleAfter2200 = Math.Abs(filterSpace.Process(discriminatedFreqAdjusted));
                    averageWindow1200.Push(sampleAfter1200);
                    averageWindow2200.Push(sampleAfter2200);

                    float avg1200 = averageWindow1200.ComputeAverage();
                    float avg2200 = averageWindow2200.ComputeAverage();

                    // 1 when the mark band has more average energy, 0 when the space band does,
                    // with ties counted as 0.
                    int lastBit = avg1200 > avg2200 ? 1 : 0;

                    byte singleByte = 0;
                    if (softwareUARTiMet1.AddDemodSample((byte)lastBit, ref singleByte))
                        ByteReceivedAFSK?.Invoke(singleByte);


                    

                    if (audioOutput)
                    {
                        //Audio out
                        if (Monitor.TryEnter(audioLockObj, 200))
                        {
                            //Monitor entered successfully
                            try
                            {
                                //Check if audio playback buffer is full, if so sleep until it empties
                                //sampling is super slow if it happens at all
                                uint bufferSpinCount = 0;
                                // The last 16 bytes of the buffer are left free. The loop waits up
                                // to about 1000 × 1 ms before giving up and disabling audio.
                                while(bwp.BufferedBytes >= (bwp.BufferLength - 16))
                                {
                                    System.Threading.Thread.Sleep(1);
                                    if(++bufferSpinCount > 1000) //Wait a maximum of one second for the buffer to clear
                                    {
                                        throw new Exception("Timeout waiting for audio output buffer to clear, try disabling SDR audio output.");
                                    }
                                }


                                // The discriminator value is cast to short without scaling, so it
                                // plays at its raw amplitude.
                                byte[] audioSampleBytes = BitConverter.GetBytes((short)(discriminatedFreqAdjusted));
                                bwp.AddSamples(audioSampleBytes, 0, 2);
                            }
                            catch (Exception ex)
                            {
                                //any exceptions, kill the audio output
                                this.audioOutput = false;
                                ErrorStatusHandler.ReportError(ex.Message);
                            }
                            finally
                            {
                                Monitor.Exit(audioLockObj);
                            }
                        }
                        else
                        {
                            this.audioOutput = false;
                            ErrorStatusHandler.ReportError("Timeout waiting for audio output monitor in ProcessSample");
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Filter information, used for changing filters on the fly
        /// </summary>
        public class SDRFilterInformation
        {
            public SDRFilterInformation()
            {
            }

            //Pre-discriminator filter to remove 'H1
            public int PreDiscrimNumCoeffs { get; set; }
            public double PreDiscrimFc { get; set; }
            public Window PreDiscrimWindow { get; set; }

            //Post-discriminator filter to remove 'H1' and 'H2' in the frequency domain, remove 'H1' in the time-domain
            public int PostDiscrimNumCoeffs { get; set; }
            public double PostDiscrimFc {get; set; }
            public Window PostDiscrimWindow { get; set; }

            //Mark / space filter constructor parameters for iMet-1/iMet-4
            //To disable this filter set the numCoeffs to -1, setting any other
            //value will result in the this type of filter being generated.            
            public int MarkSpaceNumCoeffs { get; set; }

            //Mark low frequency (typically 1023 Hz)
            public double MarkFc1 { get; set; }

            //Mark high frequency (typically 2138 Hz)
            public double MarkFc2 { get; set; }

            //Space low frequency (typically 1200 Hz)
            public double SpaceFc1 { get; set; }
            
            //Space high frequency (typically 2372 Hz)
            public double SpaceFc2 { get; set; }

            //Mark / space window for both filters (typically Hamming, index 8)
            public Window MarkSpaceWindow { get; set; }
        }
        
        /// <summary>
        /// Describes the filter set used by the SDR demodulator/decoder, must set one of
        /// these using ApplyRadiosondeFilterSet
        /// </summary>
        public enum RadiosondeFilterSetEnum:int
        {
            //Used for error checking, this should never be applied using ApplyRadiosondeFilterSet
            NONE = 0,

            //iMet-1 and iMet-4, AFSK 1,200/2,200 Hz MARK and SPACE
            IMET_1_4_FILTERS,

            //iMet-54, BFSK 4,800 Hz (~+50/-50 Hz shift)
            IMET_54_FILTERS
        }

    }
}
