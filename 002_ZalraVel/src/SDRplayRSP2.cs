/*
 * Drives an SDRplay RSP2 receiver through the native mir_sdr API and passes its I/Q samples to the
 * SamplesAvailable delegate of the base class. The constructor checks and stores the settings and
 * works out the final sampling rate. StartSDR then opens the device, configures it and starts the
 * stream, in that order. From then on, the native stream callback forwards samples, and the gain
 * callback writes each IF gain value the device reports into IFgRdB. An optional 2-second timer
 * reads IFgRdB and steps the LNA state through SetLNAState, which is guarded by a pending flag
 * that the gain callback clears. SetFrequency retunes, and CloseSDR stops the timer and releases
 * the device.
 */
using System;
using System.Runtime.CompilerServices;
using static ZalraVel.SDRplayNative;

namespace ZalraVel
{
    public class SDRplayRSP2 : AbstractSDR
    {
        /// <summary>
        /// The delegates are kept in fields because native code keeps the function pointers handed
        /// to StreamInit. A delegate that is only held locally could be garbage collected while the
        /// device is still calling it.
        /// </summary>
        SDRplayNative.mir_sdr_StreamCallback_t sdrplayStreamCallback = null;
        SDRplayNative.mir_sdr_GainChangeCallback_t sdrplayGainChangeCallback = null;
        /// <summary>
        /// Starts as BAND_X and is overwritten by GetGrByFreq in StartSDR. SetFrequency compares it
        /// with the band of the new frequency to choose between a simple retune and a full reinit.
        /// </summary>
        private mir_sdr_BandT currentFreqBand = mir_sdr_BandT.mir_sdr_BAND_X;
        /// <summary>
        /// InitSDR refuses to start when the library reports an API version below this value.
        /// </summary>
        const float EXPECTED_API_VERSION_MIN = 2.01f;
        public double TunerFrequencyMHz { get; protected set; }
        public int SamplingRateHz { get; protected set; }
        public int DecimationFactor { get; protected set; }
        public string AntennaPort { get; private set; } // rsp2 has 1 antenna port, but can be switched between two types, so same port is referenced with two types
        public bool BiasTeeEnabled { get; private set; } //rsp2
        public int LNAState { get; private set; } //rsp2: 0-8
        public bool AutoLNAStateControl { get; private set; }                    //rsp2
        /// <summary>
        /// The IF gain reduction in dB, valid from 20 to 59. Besides the setters, the gain callback
        /// writes it whenever the device reports a new IF value, so under AGC it follows the
        /// hardware. The auto LNA timer reads it.
        /// </summary>
        public int IFgRdB { get; private set; }
        public mir_sdr_Bw_MHzT IFFilterBandwidth { get; private set; }
        public bool IFAGCEnabled { get; private set; }
        public int AGCSetpointDB { get; private set; }
        public bool DCOffsetCorrection { get; private set; }
        public bool IQImbalanceCorrection { get; private set; }
        public bool UseLowIFAndDownconvert { get; private set; }

        /// <summary>
        /// Created only by StartSDR, and only when AutoLNAStateControl is set; otherwise it stays
        /// null, which CloseSDR checks for.
        /// </summary>
        private System.Timers.Timer autoLNAStateControlTimer;

        /// <summary>
        /// Set by SetLNAState before it asks the device for a gain change, and cleared by the gain
        /// callback, which runs on a native thread. It is volatile so that each thread sees the
        /// other's write.
        /// </summary>
        private volatile bool lnaStateChangePending = false;

        /// <summary>
        /// Shared by all three kinds of gain-callback status message, so together they produce at
        /// most one report per 200 ms. It is only moved forward when a message is actually
        /// reported.
        /// </summary>
        private DateTime prevMessageDate = DateTime.MinValue;

        public SDRplayRSP2(double tunerFrequencyMHz, int samplingRateHz, int decimationFactor,
                            string antennaPort, bool biasTeeEnabled, int lNAState, bool autoLNAStateControl,
                            int ifgRdB, mir_sdr_Bw_MHzT ifFilterBandwidth, bool iFAGCEnabled, int aGCSetpointDB,
                            bool dcOffsetCorrection, bool iqImbalanceCorrection, bool useLowIFAndDownconvert,
                            SamplesAvailableDelegate samplesAvailable)
        {
            TunerFrequencyMHz = tunerFrequencyMHz;
            SamplingRateHz = samplingRateHz;
            DecimationFactor = decimationFactor;
            AntennaPort = antennaPort;
            BiasTeeEnabled = biasTeeEnabled;
            LNAState = lNAState;
            AutoLNAStateControl = autoLNAStateControl;
            IFgRdB = ifgRdB;
            IFFilterBandwidth = ifFilterBandwidth;
            IFAGCEnabled = iFAGCEnabled;
            AGCSetpointDB = aGCSetpointDB;
            DCOffsetCorrection = dcOffsetCorrection;
            IQImbalanceCorrection = iqImbalanceCorrection;
            UseLowIFAndDownconvert = useLowIFAndDownconvert;

            // The checks run on the values as passed, before low-IF mode overrides them. A
            // decimation factor of 3 therefore throws even when UseLowIFAndDownconvert would
            // replace it with 1. LNAState is not range-checked here.
            if (TunerFrequencyMHz < 0.0 || TunerFrequencyMHz > 2000.0)
            {
                throw new Exception("Invalid tuner frequency: " + TunerFrequencyMHz.ToString());
            }
            if (SamplingRateHz < 2000000 || SamplingRateHz > 10000000)
            {
                throw new Exception("Invalid sampling rate: " + SamplingRateHz.ToString());
            }
            if (AntennaPort != "A" && AntennaPort != "B")
            {
                throw new Exception("Invalid antenna port: " + AntennaPort);
            }
            if (IFgRdB < 20 || IFgRdB > 59)
            {
                throw new Exception("Invalid IFgRdB: " + IFgRdB);
            }
            // Auto LNA control acts on IF gain reduction values that reach IFgRdB through the gain
            // callback. Without AGC those values would not move on their own.
            if (AutoLNAStateControl && IFAGCEnabled == false)
            {
                throw new Exception("IF AGC required for auto LNA state control");
            }
            if (DecimationFactor != 1 && DecimationFactor != 2 && DecimationFactor != 4
                    && DecimationFactor != 8 && DecimationFactor != 16 && DecimationFactor != 32)
            {
                throw new Exception("Invalid decimation factor supplied to sdrplay code: " + DecimationFactor);
            }
            if (UseLowIFAndDownconvert)
            {
                IFFilterBandwidth = mir_sdr_Bw_MHzT.mir_sdr_BW_0_300;
                SamplingRateHz = 2000000;
                DecimationFactor = 1;
                // Low-IF mode fixes the device at 2 MHz sampling, a 300 kHz filter and no hardware
                // decimation. The caller is told the rate after the later downconversion:
                // 2,000,000 / 4 = 500,000 Hz.
                FinalSamplingRateHz = (uint)(SamplingRateHz / 4);
            }
            else
            {
                // For example, 8,000,000 Hz with a decimation of 4 gives 2,000,000 Hz, and
                // 10,000,000 / 32 gives 312,500 Hz.
                FinalSamplingRateHz = (uint)(SamplingRateHz / DecimationFactor);
            }
            SamplesAvailable = samplesAvailable;
            FinalCenterFrequencyMHz = TunerFrequencyMHz;
        }

        unsafe private void StreamCallbackFunction(short* xi, short* xq, uint firstSampleNum, int grChanged,
                                                        int rfChanged, int fsChanged, uint numSamples, uint reset,
                                                        IntPtr cbContext)
        {
            try
            {
                SamplesAvailable(xi, xq, numSamples);
            }
            catch (Exception E)
            {
                ReportError?.Invoke("SDRplay RSP2 Stream Callback Error: " + E.ToString());
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Handles three kinds of message from the device. ADC overload detected and overload
        /// corrected are both acknowledged to the API with
        /// mir_sdr_GainChangeCallbackMessageReceived. Any value below mir_sdr_GAIN_MESSAGE_START_ID
        /// is treated as a new IF gain reduction. Reports are throttled: with messages at 0, 150
        /// and 250 ms, the first and third are reported, and the one at 150 ms is dropped.
        /// </summary>
        private void GainChangeCallbackFunction(uint gRdB, uint lnaGRdB, IntPtr cbContext)
        {
            DateTime currMsgDate = DateTime.UtcNow;
            if (gRdB == mir_sdr_ADC_OVERLOAD_DETECTED)
            {
                //ADC overload
                mir_sdr_GainChangeCallbackMessageReceived();
                if ((currMsgDate - prevMessageDate).TotalMilliseconds > 200.0)
                {
                    ReportStatus?.Invoke("ADC overload detected!");
                    prevMessageDate = currMsgDate;
                }
            }
            else if (gRdB == mir_sdr_ADC_OVERLOAD_CORRECTED)
            {
                //ADC overload corrected
                mir_sdr_GainChangeCallbackMessageReceived();

                if ((currMsgDate - prevMessageDate).TotalMilliseconds > 200.0)
                {
                    ReportStatus?.Invoke("ADC overload corrected!");
                    prevMessageDate = currMsgDate;
                }
            }
            else if (gRdB < mir_sdr_GAIN_MESSAGE_START_ID) //valid if < 0x80000000
            { //all other message are gains
                // This is how AGC adjustments become visible to the auto LNA timer and to later
                // SetLNAState calls, which pass IFgRdB back to the device.
                IFgRdB = (int)gRdB;

                if ((currMsgDate - prevMessageDate).TotalMilliseconds > 200.0)
                {
                    // The total adds the IF and LNA reductions as unsigned values, for example 40
                    // + 24 = 64.
                    ReportStatus?.Invoke("gain change: IF gRdB = " + gRdB + "  LNA state = " + LNAState + "  Total System gRdB = " + (gRdB + lnaGRdB));
                    prevMessageDate = currMsgDate;
                }
                // Any gain value clears the flag, not just one caused by an LNA change. That
                // reopens SetLNAState for the next request.
                if (lnaStateChangePending == true)
                {
                    lnaStateChangePending = false;
                }
            }
        }

        unsafe private void InitSDR()
        {
            // Both delegates are stored in fields before StartSDR passes them to
            // mir_sdr_StreamInit.
            sdrplayStreamCallback = StreamCallbackFunction;
            sdrplayGainChangeCallback = GainChangeCallbackFunction;
            mir_sdr_ErrT res;
            float ver;
            res = mir_sdr_ApiVersion(out ver);
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Error retrieving sdrplay API version");
            }
            if (ver < EXPECTED_API_VERSION_MIN)
            {
                throw new Exception("API version " + ver + " is out of date, update to at least " + EXPECTED_API_VERSION_MIN);
            }
            ReportStatus?.Invoke("API version: " + ver);
            res = mir_sdr_DebugEnable(1);
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set debug mode");
            }

            //detect # devices
            uint numDevices;
            // The array size caps how many devices GetDevices can report.
            uint MAX_DEVICES = 4;
            mir_sdr_DeviceT[] devs = new mir_sdr_DeviceT[MAX_DEVICES];
            res = mir_sdr_GetDevices(devs, out numDevices, MAX_DEVICES);
            if (res == mir_sdr_ErrT.mir_sdr_Success)
            {
                if (numDevices < 1)
                {
                    throw new Exception("No SDRPlay devices found");
                }
                string deviceName = devs[0].GetDeviceName();
                string sernum = devs[0].GetSerialNumber();
                ReportStatus?.Invoke("found " + numDevices + " sdrplay devices");
                ReportStatus?.Invoke("device 0 name: " + deviceName);
                ReportStatus?.Invoke("device 0 serial number: " + sernum);
                // The first device found is always selected, even when several are present.
                mir_sdr_SetDeviceIdx(0);
            }
            byte pVer = 0;
            res = mir_sdr_GetHwVersion(ref pVer);
            if (res == mir_sdr_ErrT.mir_sdr_Success)
            {
                ReportStatus?.Invoke("hw version: " + pVer);
            }
        }

        /// <summary>
        /// Must be called once before retuning or changing gain. The steps are: open and select the
        /// device, set the notch filter, antenna and LO mode, query the band, start the stream, and
        /// then set decimation, DC mode, AGC and bias tee, which all act on the running stream. The
        /// timer is started last, so its first tick comes 2 s after streaming begins.
        /// </summary>
        public override void StartSDR()
        {
            InitSDR();
            mir_sdr_ErrT res;

            //RSP2 only:
            res = mir_sdr_RSPII_RfNotchEnable(0);//off
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Couldn't configure notch filter");
            }
            if (AntennaPort == "A")
            {
                // SetAntennaType also deselects the AM port and records the port letter.
                SetAntennaType(mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_A);
            }
            else if (AntennaPort == "B")
            {
                SetAntennaType(mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_B);
            }
            else
            {
                throw new Exception("Invalid antenna type: " + AntennaPort);
            }

            res = mir_sdr_SetLoMode(mir_sdr_LoModeT.mir_sdr_LO_Auto);
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set lo mode");
            }
            res = mir_sdr_DCoffsetIQimbalanceControl((uint)(DCOffsetCorrection ? 1 : 0), (uint)(IQImbalanceCorrection ? 1 : 0));
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to configure dc offset and iq imbalance adjustment");
            }

            //Get final gain reduction value:
            int gRdBsystem = -1;
            int mutableIfGrReductiondB = IFgRdB;
            // Fills currentFreqBand with the band for the tuner frequency. It may also write new
            // values into the IF and system gain reduction variables passed by reference.
            mir_sdr_GetGrByFreq(TunerFrequencyMHz, ref currentFreqBand, ref mutableIfGrReductiondB, LNAState, ref gRdBsystem, mir_sdr_SetGrModeT.mir_sdr_USE_RSP_SET_GR);
            ReportStatus?.Invoke("Freq band: " + currentFreqBand);
            ReportStatus?.Invoke("Initial IF gain reduction (before streaminit): " + mutableIfGrReductiondB);
            ReportStatus?.Invoke("LNA state: " + LNAState);
            ReportStatus?.Invoke("gRdBsystem: " + gRdBsystem);

            // Resets the value GetGrByFreq may have changed, so StreamInit receives the configured
            // IF gain reduction.
            mutableIfGrReductiondB = IFgRdB;
            ReportStatus?.Invoke("IF filter bandwidth: " + IFFilterBandwidth);

            //low IF mode uses a 2 MHz sampling rate, 300 kHz bandwidth and 450 kHz IF to downconvert later
            mir_sdr_If_kHzT nomIf = mir_sdr_If_kHzT.mir_sdr_IF_Zero;
            if (UseLowIFAndDownconvert)
            {
                nomIf = mir_sdr_If_kHzT.mir_sdr_IF_0_450;
            }
            int numSamplesPerPacket = 0;

            // The API takes rates in MHz, so 2,000,000 Hz is passed as 2.0. The stored delegate
            // fields are handed over as the stream and gain callbacks, with no context pointer.
            res = mir_sdr_StreamInit(ref mutableIfGrReductiondB, SamplingRateHz / 1e6, TunerFrequencyMHz,
                IFFilterBandwidth, nomIf, LNAState, ref gRdBsystem, mir_sdr_SetGrModeT.mir_sdr_USE_RSP_SET_GR, ref numSamplesPerPacket, sdrplayStreamCallback, sdrplayGainChangeCallback, IntPtr.Zero);

            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to open SDRplay RSP device stream");
            }
            // StreamInit can write back a different IF value. Startup only continues if the device
            // accepted the configured one exactly.
            if (mutableIfGrReductiondB != IFgRdB)
            {
                throw new Exception("IF gRdB mismatch after streaminit");
            }
            ReportStatus?.Invoke("Successfully started SDR data stream");
            ReportStatus?.Invoke("Initial Sampling Rate Hz: " + SamplingRateHz);
            ReportStatus?.Invoke("Center Frequency MHz: " + TunerFrequencyMHz);
            ReportStatus?.Invoke("Samples per packet (before decim): " + numSamplesPerPacket);

            // A factor of 1 turns hardware decimation off. Any other factor, already limited to 2
            // to 32 by the constructor, turns it on.
            if (DecimationFactor == 1)
            {
                res = mir_sdr_DecimateControl(0,  //disable decimation
                    2, //ignored if decimation is disabled
                    0);
                if (res != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Failed to configure decimation");
                }
                ReportStatus?.Invoke("Decimation disabled");
            }
            else
            {
                res = mir_sdr_DecimateControl(1,  //enable decimation
                    (uint)DecimationFactor,
                    1);
                if (res != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Failed to configure decimation");
                }
                ReportStatus?.Invoke("Set decimation factor of " + DecimationFactor);
            }

            //init dc offset correction to start early, shouldn't need to do anything else with it later
            res = mir_sdr_SetDcMode(1, 1);
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to configure dc offset mode");
            }
            System.Threading.Thread.Sleep(200);

            //set up gain controls:
            //by default just using initial IFgRdB unless AGCEnabled is true
            mir_sdr_AgcControlT agcControlState = mir_sdr_AgcControlT.mir_sdr_AGC_DISABLE;
            if (IFAGCEnabled)
            {
                agcControlState = mir_sdr_AgcControlT.mir_sdr_AGC_100HZ;
            }

            res = mir_sdr_AgcControl(agcControlState,
                AGCSetpointDB,
                0, 0, //ignored
                0, 0,
                LNAState);
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to configure agc: " + res);
            }
            ReportStatus?.Invoke("Turned AGC " + (IFAGCEnabled ? "on" : "off"));
            System.Threading.Thread.Sleep(10);

            // The bias tee is set after the stream is running, as the status messages note.
            mir_sdr_ErrT biasTRes = mir_sdr_RSPII_BiasTControl((uint)(BiasTeeEnabled ? 1 : 0));
            if (biasTRes != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to configure bias-t, error code: " + biasTRes);
            }

            if (BiasTeeEnabled)
            {
                ReportStatus?.Invoke("Enabled bias tee (post-streaminit)");
            }
            else
            {
                ReportStatus?.Invoke("Disabled bias tee (post-streaminit)");
            }

            if (AutoLNAStateControl)
            {
                // A System.Timers.Timer repeats by default and raises Elapsed on a thread-pool
                // thread. Ticks may therefore run alongside other callers of SetLNAState, which is
                // why that method is synchronized.
                autoLNAStateControlTimer = new System.Timers.Timer(2000); //do mode switches slowly
                autoLNAStateControlTimer.Stop();
                autoLNAStateControlTimer.Elapsed += AutoLNAStateControlTimer_Elapsed;
                autoLNAStateControlTimer.Start();
            }

            ReportStatus?.Invoke(String.Format("Started SDRplay, final sampling rate [Hz]: {0:d}", FinalSamplingRateHz));
        }

        /// <summary>
        /// Runs every 2 s. When the IF reduction sits at its lower limit of 20, it moves one LNA
        /// state down, clamped at 0. When the IF reduction is at or above 59, it moves one state
        /// up, clamped at 8. For example, IFgRdB 59 with LNA state 3 requests state 4, while with
        /// state 8 nothing is requested. Only one step is taken per tick, and the request is
        /// refused while an earlier change is pending.
        /// </summary>
        private void AutoLNAStateControlTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (IFgRdB <= 20) //min ifgrdb
            {
                int candidateLNAState = LNAState - 1;  //lower lnastate to lower gain
                if (candidateLNAState < 0)
                {
                    candidateLNAState = 0;
                }
                if (candidateLNAState != LNAState)
                {
                    SetLNAState(candidateLNAState);
                }
            }
            if (IFgRdB >= 59)
            {
                int candidateLNAState = LNAState + 1;  //increase the lnastate to decrease the gain
                if (candidateLNAState > 8)  //rsp2: 0-8
                {
                    candidateLNAState = 8;
                }
                if (candidateLNAState != LNAState)
                {
                    SetLNAState(candidateLNAState);
                }
            }
        }

        /// <summary>
        /// Asks GetGrByFreq which band the new frequency falls in. A band change needs
        /// mir_sdr_Reinit with the current gain, filter and IF settings. Within the same band,
        /// mir_sdr_SetRf is enough. The frequency is passed on without the constructor's 0 to 2000
        /// MHz check. If either call fails, the method throws and the stored frequency and band
        /// keep their old values.
        /// </summary>
        public override void SetFrequency(double frequencyMHz)
        {
            int mutableIfGrReductiondB = IFgRdB;

            //re-get gain reduction value, determine if the frequency band changed
            int gRdBsystem = -1;
            mir_sdr_BandT possibleNewIfBand = mir_sdr_BandT.mir_sdr_BAND_X;

            mir_sdr_GetGrByFreq(frequencyMHz, ref possibleNewIfBand, ref mutableIfGrReductiondB, LNAState, ref gRdBsystem, mir_sdr_SetGrModeT.mir_sdr_USE_RSP_SET_GR);

            if (possibleNewIfBand != currentFreqBand)
            {
                //must do full reinit:
                mir_sdr_If_kHzT nomIf = mir_sdr_If_kHzT.mir_sdr_IF_Zero;
                if (UseLowIFAndDownconvert)
                {
                    nomIf = mir_sdr_If_kHzT.mir_sdr_IF_0_450;
                }
                int numSamplesPerPacket = 0;

                mir_sdr_ErrT reinitRes = mir_sdr_Reinit(ref mutableIfGrReductiondB, SamplingRateHz / 1e6, frequencyMHz,
                       IFFilterBandwidth, nomIf, mir_sdr_LoModeT.mir_sdr_LO_Auto, LNAState, ref gRdBsystem, mir_sdr_SetGrModeT.mir_sdr_USE_RSP_SET_GR,
                       ref numSamplesPerPacket, mir_sdr_ReasonForReinitT.mir_sdr_CHANGE_RF_FREQ);
                if (reinitRes != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Could not reinit the SDR for frequency band change");
                }
                // Updated only after a successful reinit, so the next call compares against the
                // band the device is actually in.
                currentFreqBand = possibleNewIfBand;
            }
            else
            {
                //just set frequency:
                mir_sdr_ErrT rfRes = mir_sdr_SetRf(frequencyMHz * 1e6, 1, 0);
                if (rfRes != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Failed to change rf frequency");
                }
            }

            TunerFrequencyMHz = frequencyMHz;
            FinalCenterFrequencyMHz = TunerFrequencyMHz;
            ReportStatus?.Invoke("freq band: " + possibleNewIfBand);
            ReportStatus?.Invoke("IF gain reduction: " + mutableIfGrReductiondB);
            ReportStatus?.Invoke("LNA state: " + LNAState);
            ReportStatus?.Invoke("gRdBsystem: " + gRdBsystem);
            ReportStatus?.Invoke("New RF frequency: " + frequencyMHz);

            // The method waits 125 ms after retuning before it returns.
            System.Threading.Thread.Sleep(125);
        }

        public override void CloseSDR()
        {
            // The timer is stopped first so that no tick can call SetLNAState while the stream is
            // being torn down.
            if (autoLNAStateControlTimer != null && autoLNAStateControlTimer.Enabled == true)
            {
                autoLNAStateControlTimer.Stop();
            }
            // The stream is uninitialized before the device index is released. If uninit fails,
            // the method throws before the release is attempted.
            mir_sdr_ErrT res = mir_sdr_StreamUninit();
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to uninit sdr stream");
            }
            res = mir_sdr_ReleaseDeviceIdx();
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to release device index");
            }

            ReportStatus?.Invoke("Stopped/closed SDRplay");
        }

        /// <summary>
        /// Returns false, and reports an error instead of throwing, when the value is outside 20 to
        /// 59 or the device rejects it. GainUpdateError means an earlier gain change has not yet
        /// completed. IFgRdB is updated only on success, and the gain callback may overwrite it
        /// later.
        /// </summary>
        public bool SetIFGainReduction(int grdb)
        {
            if (grdb < 20 || grdb > 59)
            {
                ReportError?.Invoke("Invalid IF gain reduction value of " + grdb);
                return false;
            }
            mir_sdr_ErrT res = mir_sdr_RSP_SetGr(grdb, LNAState, 1, 0);
            if (res == mir_sdr_ErrT.mir_sdr_GainUpdateError)
            {
                ReportError?.Invoke("Previous IF gain reduction wasn't completed before new setting, error");
                return false;
            }
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                ReportError?.Invoke("Set rsp IF gain reduction failed: " + res);
                return false;
            }

            IFgRdB = grdb;
            ReportStatus?.Invoke("Set new IF gRdB: " + grdb);

            return true;
        }

        /// <summary>
        /// Returns false without doing anything when the requested state is the current one or a
        /// change is pending. Calls run one at a time and the pending flag is set before the call,
        /// so a concurrent timer tick is refused. It is cleared either on failure or when the gain
        /// callback arrives. The range 0..8 is not checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool SetLNAState(int newLNAState)
        {
            if (newLNAState == LNAState)
            {
                ReportStatus?.Invoke("Already in lna state " + newLNAState + ", no need to set it.");
                return false;
            }
            if (lnaStateChangePending == true)
            {
                ReportStatus?.Invoke("LNA state change pending, can't change to new state yet.  Currently in state: " + LNAState + ", desired state: " + newLNAState);
                return false;
            }

            // The flag is raised before the device call, so a concurrent timer tick is refused
            // while the change is in flight.
            lnaStateChangePending = true;
            // Holds the previous state so it can be restored if the device rejects the change.
            int previousLNAState = LNAState;
            LNAState = newLNAState;
            // The current IFgRdB is passed back unchanged so that only the LNA state changes.
            mir_sdr_ErrT res = mir_sdr_RSP_SetGr(IFgRdB, //no change in IF
                LNAState,  //update the lnastate
                1, 0);

            if (res == mir_sdr_ErrT.mir_sdr_GainUpdateError)
            {
                ReportStatus?.Invoke("Previous gain change wasn't completed before new setting, error");
                //revert
                LNAState = previousLNAState;
                lnaStateChangePending = false;
                return false;
            }
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                ReportStatus?.Invoke("Set rsp gr failed: " + res);
                //revert
                LNAState = previousLNAState;
                lnaStateChangePending = false;
                return false;
            }

            //re-specify AGC settings with the new LNA state
            mir_sdr_AgcControlT agcControlState = mir_sdr_AgcControlT.mir_sdr_AGC_DISABLE;
            if (IFAGCEnabled)
            {
                agcControlState = mir_sdr_AgcControlT.mir_sdr_AGC_100HZ;
            }
            res = mir_sdr_AgcControl(agcControlState,
                AGCSetpointDB,
                0, 0, //ignored
                0, 0,
                LNAState);
            // Unlike the two failures above, this failure throws. LNAState then keeps the new
            // value, and the pending flag stays set until a gain callback clears it.
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to configure agc: " + res);
            }
            ReportStatus?.Invoke("Turned AGC " + (IFAGCEnabled ? "on" : "off"));

            ReportStatus?.Invoke("Set new LNA state: " + LNAState);
            return true;
        }

        /// <summary>
        /// The AM port is deselected before the antenna is chosen. AntennaPort is updated only for
        /// antenna A or B; any other enum value leaves it unchanged.
        /// </summary>
        public void SetAntennaType(mir_sdr_RSPII_AntennaSelectT antenna)
        {
            //RSP2 only
            mir_sdr_ErrT res = mir_sdr_AmPortSelect(0);//not using AM port
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set antenna port");
            }
            res = mir_sdr_RSPII_AntennaControl(antenna);
            if (res != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set antenna");
            }
            ReportStatus?.Invoke("Set antenna " + antenna);
            if (antenna == mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_A)
            {
                AntennaPort = "A";
            }
            else if (antenna == mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_B)
            {
                AntennaPort = "B";
            }
        }
    }
}
