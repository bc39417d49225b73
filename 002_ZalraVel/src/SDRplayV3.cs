using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

using ZalraVel.SDRplayAPIv3;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_Callback;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_Tuner;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_RXChannel;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_Control;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_Dev;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_RSPduo;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_RSP2;
using static ZalraVel.SDRplayAPIv3.SDRplayAPI_RSPdx;

namespace ZalraVel
{
    public class SDRplayV3 : AbstractSDR
    {
        sdrplay_api_StreamCallback_t sdrplayStreamACallback;
        sdrplay_api_StreamCallback_t sdrplayStreamBCallback;
        sdrplay_api_EventCallback_t sdrplayEventCallback;

        sdrplay_api_DeviceT chosenDevice;
        sdrplay_api_DeviceParamsT deviceParams;
        sdrplay_api_DevParamsT devParams;
        sdrplay_api_RxChannelParamsT rxParamsA;
        Timer autoLNAStateControlTimer;
        int minLNAState;
        int maxLNAState = 3;  // 3 is the max state for the classic Sky model

        public double TunerFrequencyMHz { get; protected set; }
        public int SamplingRateHz { get; protected set; }
        public int DecimationFactor { get; protected set; }
        public Antenna AntennaPort { get; private set; }
        public bool BiasTeeEnabled { get; private set; }
        public int LNAState { get; private set; }
        public bool AutoLNAStateControl { get; private set; }
        public int IFgRdB { get; private set; }
        public sdrplay_api_Bw_MHzT IFFilterBandwidth { get; private set; }
        public bool IFAGCEnabled { get; private set; }
        public int AGCSetpointDB { get; private set; }
        public bool DCOffsetCorrection { get; private set; }
        public bool IQImbalanceCorrection { get; private set; }
        public bool UseLowIFAndDownconvert { get; private set; }

        int masterInitialised;

        public unsafe SDRplayV3(
            double tunerFrequencyMHz, int samplingRateHz, int decimationFactor, 
            Antenna antennaPort, bool biasTeeEnabled, int lNAState, bool autoLNAStateControl, int ifgRdB, 
            sdrplay_api_Bw_MHzT ifFilterBandwidth, bool iFAGCEnabled, 
            int aGCSetpointDB, bool dcOffsetCorrection, bool iqImbalanceCorrection, bool useLowIFAndDownconvert,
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

            SamplesAvailable = samplesAvailable;


            // 02/05/2021 moved these here so that they don't go out of scope and destory our callback function pointers (which native code keeps references to) at the end of the start stream function
            sdrplayStreamACallback = new sdrplay_api_StreamCallback_t(StreamACallback);
            sdrplayStreamBCallback = new sdrplay_api_StreamCallback_t(StreamBCallback);
            sdrplayEventCallback = new sdrplay_api_EventCallback_t(EventCallback);
            

            

            // ------VERIFY SETTINGS AND APPLY CHANGES NEEDED TO MAKE THE SDR WORK-----

            // auto lna state control requires agc
            if (AutoLNAStateControl == true && IFAGCEnabled == false)
            {
                // Checked again in StartSDR, since the auto LNA step reads IFgRdB, which is only
                // refreshed by gain change events that the IF AGC produces.
                throw new Exception("IF AGC required for auto LNA state control");
            }

            // ignore gain set point when using IF AGC
            if (IFAGCEnabled == true)
            {
                // Not sure how this applies to the classic sky.  The API says that the setpoint
                // should be 0 for the RSPDx, but we basically never use that.
                // see HDRx settings though -15 for that in other mode

                // gRdB means gain reduction dB, lower gRdB means higher gain
                IFgRdB = 20;
            }


            // Low IF mode overrides the caller's bandwidth, rate, decimation and DC correction.
            // The output rate is a fixed quarter of the ADC rate, e.g. 2,000,000 / 4 = 500,000 Hz,
            // regardless of DecimationFactor.
            if (UseLowIFAndDownconvert == true)
            {
                ReportStatus?.Invoke("Low IF mode enabled, using hard-coded IF BW, Fs, and decim");
                IFFilterBandwidth = sdrplay_api_Bw_MHzT.sdrplay_api_BW_0_300;
                SamplingRateHz = 2000000; // works
                DecimationFactor = 1;
                DCOffsetCorrection = false;
                IQImbalanceCorrection = true;
                FinalSamplingRateHz = (uint)(SamplingRateHz / 4);
            } else
            {
                // Integer division, e.g. 8,000,000 / 4 = 2,000,000 Hz. A DecimationFactor of zero
                // throws DivideByZeroException here, before any device is opened.
                FinalSamplingRateHz = (uint)(SamplingRateHz / DecimationFactor);
            }


            // The reported centre is the tuner frequency in both modes; SetFrequency keeps this in
            // step later.
            FinalCenterFrequencyMHz = TunerFrequencyMHz;
        }

        /// <summary>
        /// Native fixed-size char arrays are padded with nulls after the text, so trailing '\0'
        /// characters are stripped; an all-null array gives an empty string.
        /// </summary>
        private string CStrNullTermToString(char[] cStrNullTerm)
        {
            return new string(cStrNullTerm).TrimEnd('\0');
        }

        /// <summary>
        /// Runs on a driver thread. The pointers are valid only until this method returns, so
        /// SamplesAvailable must finish with the buffers or copy them before returning.
        /// </summary>
        private unsafe void StreamACallback(short* xi, short* xq,
            ref sdrplay_api_StreamCbParamsT Params, uint numSamples,
            uint reset, IntPtr cbContext)
        {
            // note: this function does not return until we finish working
            // with the buffers so it means the API is waiting for us, so
            // YES we DO need to worry about executing slowly its fine to
            // take some amount of time to handle this data
            try
            {
                // A throwing handler must not escape into native code, so every exception is
                // caught and reported here.
                SamplesAvailable(xi, xq, numSamples);
            }
            catch (Exception e)
            {
                ReportError?.Invoke("SDRplay V3 Stream Callback Error: " + e.ToString());
                // slow down since we get errors lots of times in a row.
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Only tuner A is configured, so this only reports when the driver signals a reset on
        /// tuner B; sample data passed here is dropped.
        /// </summary>
        private unsafe void StreamBCallback(short* xi, short* xq,
            ref sdrplay_api_StreamCbParamsT Params, uint numSamples,
            uint reset, IntPtr cbContext)
        {
            // currently not using tuner B in this application,
            // if we start receiving data here, its a problem
            if (reset > 0)
            {
                ReportError?.Invoke("Streaming Error: receiving callbacks for tuner B, but this library should only support tuner A.  Check coniguration.");
            }
        }

        /// <summary>
        /// Runs on a driver thread, concurrently with the timer thread that reads IFgRdB.
        /// </summary>
        private void EventCallback(sdrplay_api_EventT eventId,
            sdrplay_api_TunerSelectT tuner, ref sdrplay_api_EventParamsT Params,
            IntPtr cbContext)
        {
            switch (eventId)
            {
                case sdrplay_api_EventT.sdrplay_api_GainChange:
                    ReportStatus?.Invoke(String.Format("Gain change: tuner={0}, gRdB={1:d}, lnaGRdB={2:d}, systemGain={3:0.00}",
                        (tuner == sdrplay_api_TunerSelectT.sdrplay_api_Tuner_A) ? "A" : "B",
                        Params.gainParams.gRdB, Params.gainParams.lnaGRdB,
                        Params.gainParams.currGain));
                    // This is the only place IFgRdB changes after start, and it is the value the
                    // auto LNA timer compares against 20 and 59.
                    IFgRdB = (int)Params.gainParams.gRdB;
                    break;
                // The overload event is acknowledged back to the driver through sdrplay_api_Update
                // with the OverloadMsgAck reason; the returned error is not checked.
                case sdrplay_api_EventT.sdrplay_api_PowerOverloadChange:
                    ReportStatus?.Invoke(String.Format("Power overload: tuner={0}, {1}",
                        (tuner == sdrplay_api_TunerSelectT.sdrplay_api_Tuner_A) ? "A" : "B",
                        (Params.powerOverloadParams.powerOverloadChangeType == sdrplay_api_PowerOverloadChangeT.sdrplay_api_Overload_Detected) ? "Overload Detected" : "Overload Corrected"));
                    // Send update message to acknowledge power overload message received
                    sdrplay_api_Update(chosenDevice.dev, tuner,
                        sdrplay_api_ReasonForUpdateT.sdrplay_api_Update_Ctrl_OverloadMsgAck,
                        sdrplay_api_ReasonForUpdateExtension1T.sdrplay_api_Update_Ext1_None);
                    break;
                case sdrplay_api_EventT.sdrplay_api_RspDuoModeChange:
                    ReportStatus?.Invoke(String.Format("RSPduo mode change: tuner={0}, modeChangeType={1}", 
                        (tuner == sdrplay_api_TunerSelectT.sdrplay_api_Tuner_A) ? "A" : "B", Params.rspDuoModeParams.modeChangeType.ToString()));

                    // Set from the event thread and polled by the StartPending wait loop in
                    // StartSDR; once set it is never cleared.
                    if (Params.rspDuoModeParams.modeChangeType == sdrplay_api_RspDuoModeChangeT.sdrplay_api_MasterInitialised)
                    {
                        masterInitialised = 1;
                    }
                    break;
                case sdrplay_api_EventT.sdrplay_api_DeviceRemoved:
                    ReportError?.Invoke(String.Format("Device removed"));
                    break;
                default:
                    ReportError?.Invoke(String.Format("Unknown event: {0}", eventId.ToString()));
                    break;
            }
        }

        /// <summary>
        /// Teardown order is timer stop, Uninit, ReleaseDevice, Close. On Uninit failure the device
        /// is still released and the API closed before throwing.
        /// </summary>
        public override void CloseSDR()
        {
            // Stopped first so no elapsed handler calls sdrplay_api_Update on a device being torn
            // down.
            if (autoLNAStateControlTimer != null && autoLNAStateControlTimer.Enabled)
            {
                autoLNAStateControlTimer.Stop();
            }

            sdrplay_api_ErrT err = sdrplay_api_Uninit(chosenDevice.dev);
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                sdrplay_api_ReleaseDevice(ref chosenDevice);
                sdrplay_api_Close();
                throw new Exception(String.Format("sdrplay_api_Uninit failed: {0}",
                    Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err))));
            }
            sdrplay_api_ReleaseDevice(ref chosenDevice);
            err = sdrplay_api_Close();
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                throw new Exception(String.Format("Error closing sdrplay api: {0}",
                    Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err))));
            }

            ReportStatus?.Invoke("Stopped/closed SDRplay");
        }

        /// <summary>
        /// Valid only after StartSDR; before that deviceParams.rxChannelA is IntPtr.Zero and
        /// StructureToPtr fails. Runs one at a time with the timer's LNA changes, which write the
        /// same parameter structure.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void SetFrequency(double frequencyMHz)
        {
            rxParamsA.tunerParams.rfFreq.rfHz = frequencyMHz * 1e6;
            // The driver reads the native structure, so the managed copy must be written back
            // before the Update call names the changed field.
            Marshal.StructureToPtr(rxParamsA, deviceParams.rxChannelA, false);
            sdrplay_api_ErrT err = sdrplay_api_Update(chosenDevice.dev,
                chosenDevice.tuner, sdrplay_api_ReasonForUpdateT.sdrplay_api_Update_Tuner_Frf,
                sdrplay_api_ReasonForUpdateExtension1T.sdrplay_api_Update_Ext1_None);
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {                
                ReportError?.Invoke("Could not set frequency: " + Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err)));
            }
            // Updated even when the driver rejects the change, so this can differ from the tuned
            // frequency after an error.
            FinalCenterFrequencyMHz = frequencyMHz;
        }

        public enum Antenna
        {
            ANTENNA_A = 0,
            ANTENNA_B = 1
        }

        /// <summary>
        /// Sequence: verify struct sizes, open the API (with retries), check the version, lock,
        /// enumerate, validate for the model, select, unlock, write the parameters, register
        /// callbacks and Init, then start the LNA timer.
        /// </summary>
        public override void StartSDR()
        {
            // confirm sdrplay struct packing is as expected (just to make sure nothing broke in porting)
            if (Marshal.SizeOf(typeof(sdrplay_api_DeviceParamsT)) != 12)
                throw new Exception("sdrplay_api_DeviceParamsT size mismatch to C API expected size, check struct packing");
            // Sizes must match the native layout exactly; a mismatch would make every
            // PtrToStructure and StructureToPtr below read or write the wrong offsets.
            if (Marshal.SizeOf(typeof(sdrplay_api_DevParamsT)) != 64)
                throw new Exception("sdrplay_api_DevParamsT size mismatch to C API expected size, check struct packing");
            if (Marshal.SizeOf(typeof(sdrplay_api_RxChannelParamsT)) != 144)
                throw new Exception("sdrplay_api_RxChannelParamsT size mismatch to C API expected size, check struct packing");


            // open a connection to the API
            sdrplay_api_ErrT err;
            // Up to five Open attempts roughly 100 ms apart; after the fifth failure the exception
            // is thrown.
            int nopencalls = 0;
            sdrplay_api_ErrT retOpenStatus = sdrplay_api_ErrT.sdrplay_api_Fail;
            while (retOpenStatus != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                retOpenStatus = sdrplay_api_Open();
                if (retOpenStatus != sdrplay_api_ErrT.sdrplay_api_Success)
                {
                    // Above loop is here so that just launching the sdr process can work in case its launched before the api is fully active
                    // I think this includes if we ctrl+c the program after sdrplay_api_Open has been called, and then restart without restarting debug/restarting program. Added close clause below in this case.
                    Thread.Sleep(100);
                    // Close after a failed Open lets the next attempt start from a clean API
                    // state.
                    sdrplay_api_Close();
                }
                nopencalls += 1;
                if (retOpenStatus != sdrplay_api_ErrT.sdrplay_api_Success && nopencalls >= 5)
                {
                    throw new Exception("sdrplay_api_Open failed.  This may be due to an API version " +
                        "mismatch (expecting version " + 3.09f.ToString() + "), try installing the latest SDRplay " +
                        "API V3 from the official website.  If the installed API is newer than " + 
                        3.09f.ToString() + ", try copying sdrplay_api.dll " +
                        "from the SDRplay API directory (C:\\Program Files\\SDRplay\\API\\x86) into this " +
                        "program's install directory.  " + 
                        retOpenStatus.ToString());
                }
            }
            // check API version
            float serverVersion;
            err = sdrplay_api_ApiVersion(out serverVersion);
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
                throw new Exception("sdrplay_api_ApiVersion failed: " + Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err)));
            // Exact float comparison works because both sides use the same literal; a different
            // version is only reported, not refused.
            if (serverVersion != 3.09f)
            {
                ReportError?.Invoke(String.Format("Unexpected API version (expected={0:0.00}, actual dll={1:0.00}), if this causes issues contact first.contact@mail.example or second.contact@mail.example",
                    3.09f, serverVersion));
            } else
            {
                ReportStatus?.Invoke(String.Format("API version: {0:0.000}", serverVersion));
            }


            // The lock covers enumeration and selection; it is released right after SelectDevice,
            // or on the failure paths that close the API.
            err = sdrplay_api_LockDeviceApi();
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                ReportError?.Invoke("sdrplay_api_LockDeviceApi failed: " + Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err)));
                // continue, this might not be a big deal
            }


            // At most six devices are enumerated; only the first one is used.
            sdrplay_api_DeviceT[] devices = new sdrplay_api_DeviceT[6];
            uint ndev;
            err = sdrplay_api_GetDevices(devices, out ndev, 6);
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                sdrplay_api_UnlockDeviceApi();
                sdrplay_api_Close();
                throw new Exception("sdrplay_api_GetDevices failed: " + Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err)));
            }
            if (ndev <= 0)
            {
                sdrplay_api_UnlockDeviceApi();
                sdrplay_api_Close();
                throw new Exception("No SDRplay devices found, check connections and drivers");
            }
            ReportStatus?.Invoke(String.Format("Number of SDRplay devices found: {0:d}", ndev));
            // only one device is supported in this program at a time
            chosenDevice = devices[0];

            string serNo = CStrNullTermToString(chosenDevice.SerNo);
            ReportStatus?.Invoke(String.Format("Serial number: {0}", serNo));


            // Repeated from the constructor; the values cannot change between the two checks
            // because the setters are private.
            if (AutoLNAStateControl == true && IFAGCEnabled == false)
            {
                throw new Exception("IF AGC required for auto LNA state control");
            }


            // Each model branch validates frequency, sample rate, IFgRdB and LNA state against
            // that model's limits and sets min/maxLNAState, which the auto LNA timer clamps to.
            if (chosenDevice.hwVer == 1)  // 1 == 0x01 == RSP1
            {
                ReportError?.Invoke("Warning: the RSP1 has not been tested with SkySonde");
                
                if (AntennaPort == Antenna.ANTENNA_B)
                {
                    throw new Exception("No antenna B on the RSP1");
                }
                if (TunerFrequencyMHz < 0.01 || TunerFrequencyMHz > 2000)
                {
                    throw new Exception("Invalid tuner frequency: " + TunerFrequencyMHz);
                }
                if (SamplingRateHz < 2*1000*1000 || SamplingRateHz > 10.66*1000*1000)
                {
                    throw new Exception("Invalid sampling rate: " + SamplingRateHz);
                }
                // The 20 to 59 range matches the constructor forcing IFgRdB to 20 when IF AGC is
                // on, so AGC always passes this check.
                if (IFgRdB < 20 || IFgRdB > 59)
                {
                    throw new Exception("Invalid IFgRdB: " + IFgRdB);
                }

                minLNAState = 0;
                maxLNAState = 3;

                // in theory validation could be done at the level of the 
                // chosen device, rather than for each individual model
                if (LNAState < minLNAState || LNAState > maxLNAState)
                {
                    throw new Exception("Invalid LNA state: " + LNAState);
                }
            }
            else if (chosenDevice.hwVer == 255)  // 255 == 0xFF == RSP1A
            {
                ReportError?.Invoke("Warning: the RSP1A has not been tested with SkySonde");

                if (AntennaPort == Antenna.ANTENNA_B)
                {
                    throw new Exception("No antenna B on the RSP1A");
                }
                if (TunerFrequencyMHz < 0.001 || TunerFrequencyMHz > 2000)
                {
                    throw new Exception("Invalid tuner frequency: " + TunerFrequencyMHz);
                }
                if (SamplingRateHz < 2*1000*1000 || SamplingRateHz > 10.66*1000*1000)
                {
                    throw new Exception("Invalid sampling rate: " + SamplingRateHz);
                }
                if (IFgRdB < 20 || IFgRdB > 59)
                {
                    throw new Exception("Invalid IFgRdB: " + IFgRdB);
                }

                minLNAState = 0;
                maxLNAState = 9;
                if (maxLNAState != 9)
                {
                    throw new Exception("Mismatch in max num lna states");
                }

                // in theory validation could be done at the level of the 
                // chosen device, rather than for each individual model
                if (LNAState < minLNAState || LNAState > maxLNAState)
                {
                    throw new Exception("Invalid LNA state: " + LNAState);
                }
            }
            else if (chosenDevice.hwVer == 2)  // HW VERSION 02 - THIS IS THE RSP2
            {
                ReportStatus?.Invoke("Configuring the RSP2");

                if (TunerFrequencyMHz < 0.001 || TunerFrequencyMHz > 2000)
                {
                    throw new Exception("Invalid tuner frequency: " + TunerFrequencyMHz);
                }
                if (SamplingRateHz < 2 * 1000 * 1000 || SamplingRateHz > 10.66 * 1000 * 1000)
                {
                    throw new Exception("Invalid sampling rate: " + SamplingRateHz);
                }
                if (IFgRdB < 20 || IFgRdB > 59)
                {
                    throw new Exception("Invalid IFgRdB: " + IFgRdB);
                }

                minLNAState = 0;
                maxLNAState = 8;
                if (maxLNAState != 8)
                {
                    throw new Exception("Mismatch in max num lna states");
                }

                // in theory validation could be done at the level of the 
                // chosen device, rather than for each individual model
                if (LNAState < minLNAState || LNAState > maxLNAState)
                {
                    throw new Exception("Invalid LNA state: " + LNAState);
                }
            }
            else if (chosenDevice.hwVer == 4)  // HW VERSION 04 - THIS IS THE DX
            {
                ReportStatus?.Invoke("Configuring the RSPdx");

                if (TunerFrequencyMHz < 0.001 || TunerFrequencyMHz > 2000)
                {
                    throw new Exception("Invalid tuner frequency: " + TunerFrequencyMHz);
                }
                if (SamplingRateHz < 2 * 1000 * 1000 || SamplingRateHz > 10.66 * 1000 * 1000)
                {
                    throw new Exception("Invalid sampling rate: " + SamplingRateHz);
                }
                if (IFgRdB < 20 || IFgRdB > 59)   // RDX_TUNER_PARAMS_EX: rspDCTunerParams[0].gain.gRdB  --- The actual reduced gRdB gain value reported by the API may differ from the requested value. --- Set to 0 to ignore gRdB value and use lnaGRdB value to set gain reduction. --- Value ignored when using IF AGC control
                { // I think this may be the value ignored if we use HDRx or DxR2x settings. gRdB is a field within gainVals of sdrplay_api_GainT .. sdrplay_api_TunerParamsT .. sdrplay_api_RxChannelParamsT .. sdrplay_api_DeviceParamsT
                    throw new Exception("Invalid IFgRdB: " + IFgRdB);
                }
                // RDX_TUNER PARAMS: In CNTRL mode: rspDCTunerParams[0].gain.LNAstate---  LNA state setting. --- In ALT-SP mode: can only be 0 (LNA off) or 15 (LNA on, top setting for 2.0-5.0 GHz) -- (LNAstate 15 used component selected for master input only; LNAstate 14 uses setting for the 4-band input)  --- field within gain/RxChannelParamsT
                minLNAState = 0;
                // The RSPdx has the widest LNA range here, 0 to 27.
                maxLNAState = 27; // SDRPLAY_RSPDx_MAX_LNA_GR - for different frequency bands, can analyize this API SDK for this

                if (maxLNAState != 27)
                {
                    throw new Exception("Mismatch in max num lna states");
                }

                // in theory validation could be done at the level of the 
                // chosen device, rather than for each individual model
                if (LNAState < minLNAState || LNAState > maxLNAState)
                {
                    throw new Exception("Invalid LNA state: " + LNAState);
                }
                if (DCOffsetCorrection == false)
                {
                    // For some reason this causes the bias t to blink off and on for about 
                    // a second when antenna ports are switched
                    ReportError?.Invoke("The RSPdx has a bug where disabling the DC offset correction causes " +
                        "AGC problems when changing antennas.  Forcing it back to enabled.  ");
                    // Overrides the caller's setting, including the false forced by low IF mode.
                    DCOffsetCorrection = true;
                }
            }
            else if (chosenDevice.hwVer == 3)  // 3 == 0x03 == RSPduo
            {
                // assume for now that we mean tuner A
                ReportError?.Invoke("Warning: the RSPduo has not been tested with SkySonde");
                
                // Changes the managed copy only; the driver sees it when SelectDevice is given
                // chosenDevice below.
                if (chosenDevice.rspDuoMode != sdrplay_api_RspDuoModeT.sdrplay_api_RspDuoMode_Single_Tuner)
                {
                    chosenDevice.rspDuoMode = sdrplay_api_RspDuoModeT.sdrplay_api_RspDuoMode_Single_Tuner;
                    ReportStatus?.Invoke("Set RSPduo to single tuner mode");
                }
                // Update and SetFrequency pass chosenDevice.tuner, so this fixes tuner A for the
                // lifetime of the object.
                chosenDevice.tuner = sdrplay_api_TunerSelectT.sdrplay_api_Tuner_A;
                ReportStatus?.Invoke("Set RSPduo to use tuner A");



                if (TunerFrequencyMHz < 0.001 || TunerFrequencyMHz > 2000)
                {
                    throw new Exception("Invalid tuner frequency: " + TunerFrequencyMHz);
                }
                if (SamplingRateHz < 2 * 1000 * 1000 || SamplingRateHz > 10.66 * 1000 * 1000)
                {
                    throw new Exception("Invalid sampling rate: " + SamplingRateHz);
                }
                if (IFgRdB < 20 || IFgRdB > 59)
                {
                    throw new Exception("Invalid IFgRdB: " + IFgRdB);
                }

                minLNAState = 0;
                maxLNAState = 9;
                if (maxLNAState != 9)
                {
                    throw new Exception("Mismatch in max num lna states");
                }

                // in theory validation could be done at the level of the 
                // chosen device, rather than for each individual model
                if (LNAState < minLNAState || LNAState > maxLNAState)
                {
                    throw new Exception("Invalid LNA state: " + LNAState);
                }
            }
            else  // e.g. RSPduo master (0x11)
            {
                
                // Unknown models skip every range check, and min/maxLNAState keep their previous
                // values (0 and 3 on a fresh object).
                ReportError?.Invoke(String.Format("Warning: using an unknown RSP device ({0:X2}), it may not work", chosenDevice.hwVer));
            }



            // SelectDevice takes the modified RSPduo mode and tuner from chosenDevice.
            err = sdrplay_api_SelectDevice(ref chosenDevice);
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                sdrplay_api_UnlockDeviceApi();
                sdrplay_api_Close();
                throw new Exception("sdrplay_api_SelectDevice failed: " + Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err)));
            }

            sdrplay_api_UnlockDeviceApi();

            // get structures for configuring device
            IntPtr devicePtr = IntPtr.Zero;
            err = sdrplay_api_GetDeviceParams(chosenDevice.dev, out devicePtr);
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                sdrplay_api_ReleaseDevice(ref chosenDevice);
                sdrplay_api_Close();
                throw new Exception("sdrplay_api_GetDeviceParams failed: " + Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err)));
            }
            if (devicePtr == IntPtr.Zero)
            {
                sdrplay_api_ReleaseDevice(ref chosenDevice);
                sdrplay_api_Close();
                throw new Exception("sdrplay_api_GetDeviceParams returned NULL deviceParams pointer");
            }
            // deviceParams holds pointers into driver-owned memory; the structures read below are
            // managed copies that must be written back with StructureToPtr before they take
            // effect.
            deviceParams = Marshal.PtrToStructure<sdrplay_api_DeviceParamsT>(devicePtr);
            if (deviceParams.devParams == IntPtr.Zero || deviceParams.rxChannelA == IntPtr.Zero)
            {
                sdrplay_api_ReleaseDevice(ref chosenDevice);
                sdrplay_api_Close();
                throw new Exception("NULL dev params");
            }
            devParams = Marshal.PtrToStructure<sdrplay_api_DevParamsT>(deviceParams.devParams);
            // set sample rate
            devParams.fsFreq.fsHz = SamplingRateHz;
            // The sample rate set above is only in the managed copy until the write-back before
            // Init.
            rxParamsA = Marshal.PtrToStructure<sdrplay_api_RxChannelParamsT>(deviceParams.rxChannelA);



            // set if AGC type before setting GR (could change gain)
            // center frequency
            rxParamsA.tunerParams.rfFreq.rfHz = TunerFrequencyMHz * 1e6;
            // bandwidth
            rxParamsA.tunerParams.bwType = IFFilterBandwidth;
            // IF mode
            rxParamsA.tunerParams.ifType = (UseLowIFAndDownconvert == true ? sdrplay_api_If_kHzT.sdrplay_api_IF_450 : sdrplay_api_If_kHzT.sdrplay_api_IF_Zero);
            // LO mode
            rxParamsA.tunerParams.loMode = sdrplay_api_LoModeT.sdrplay_api_LO_Auto;
            // manual gain in dB (0 - 59)
            rxParamsA.tunerParams.gain.gRdB = IFgRdB;
            // The cast to byte truncates; the model checks above keep known devices within 0 to
            // 27.
            rxParamsA.tunerParams.gain.LNAstate = (byte)LNAState;
            // DC offset correction
            rxParamsA.ctrlParams.dcOffset.DCenable = (byte)(DCOffsetCorrection == true ? 1 : 0);
            rxParamsA.ctrlParams.dcOffset.IQenable = (byte)(IQImbalanceCorrection == true ? 1 : 0);
            // apply decimation by factor of 2n
            rxParamsA.ctrlParams.decimation.decimationFactor = (byte)DecimationFactor;
            // Decimation is enabled only for factors above 1; in low IF mode the factor is forced
            // to 1, so it stays off.
            rxParamsA.ctrlParams.decimation.enable = (byte)(DecimationFactor > 1 ? 1 : 0);
            rxParamsA.ctrlParams.decimation.wideBandSignal = 1; // 1 is wide, 0 is narrow
            // if AGC
            rxParamsA.ctrlParams.agc.setPoint_dBfs = AGCSetpointDB;
            // AGC timing is fixed here and is not configurable through the constructor.
            rxParamsA.ctrlParams.agc.attack_ms = 500;
            rxParamsA.ctrlParams.agc.decay_ms = 500;
            rxParamsA.ctrlParams.agc.decay_delay_ms = 200;
            rxParamsA.ctrlParams.agc.decay_threshold_dB = 5;
            // possible enum values simplified here: "sdrplay_api_AGC_DISABLE", "sdrplay_api_AGC_100HZ", "sdrplay_api_AGC_50HZ", or "sdrplay_api_AGC_5HZ"
            rxParamsA.ctrlParams.agc.enable = (IFAGCEnabled == true ? 
                sdrplay_api_AgcControlT.sdrplay_api_AGC_50HZ : 
                sdrplay_api_AgcControlT.sdrplay_api_AGC_DISABLE);

            // antenna-specific things
            if (chosenDevice.hwVer == 1)  // RSP1
            {
                // nothing yet, but we check for an invalid antenna earlier and make note of it with the
                // RSP since its a common mistake/source of confusion and we need to be very clear about that
            }
            else if (chosenDevice.hwVer == 255)  // RSP1A
            {
                // Device-level settings go in devParams and per-tuner settings in rxParamsA, so
                // the two structures must both be written back below.
                devParams.rsp1aParams.rfDabNotchEnable = 0;
                devParams.rsp1aParams.rfNotchEnable = 0;


                rxParamsA.rsp1aTunerParams.biasTEnable = (byte)(BiasTeeEnabled ? 1 : 0);
                if (BiasTeeEnabled == true)
                {
                    ReportStatus?.Invoke("Enabled RSP1A Bias-T");
                }
            }
            else if (chosenDevice.hwVer == 2)  // RSP2
            {
                devParams.rsp2Params.extRefOutputEn = 0;
                rxParamsA.rsp2TunerParams.antennaSel = AntennaPort == Antenna.ANTENNA_A ? sdrplay_api_Rsp2_AntennaSelectT.sdrplay_api_Rsp2_ANTENNA_A : sdrplay_api_Rsp2_AntennaSelectT.sdrplay_api_Rsp2_ANTENNA_B;
                rxParamsA.rsp2TunerParams.biasTEnable = (byte)(BiasTeeEnabled ? 1 : 0);
                // The RF notch is forced off for the RSP2.
                rxParamsA.rsp2TunerParams.rfNotchEnable = 0; // test
            }
            else if (chosenDevice.hwVer == 4)  // RSPdx
            {
                // Bit of an annoying bug / need of adjustment
                devParams.rspDxParams.antennaSel = AntennaPort == Antenna.ANTENNA_A ? sdrplay_api_RspDx_AntennaSelectT.sdrplay_api_RspDx_ANTENNA_A : sdrplay_api_RspDx_AntennaSelectT.sdrplay_api_RspDx_ANTENNA_B;
                // On the RSPdx, antenna and bias-T live in the device-level structure rather than
                // the tuner structure.
                devParams.rspDxParams.biasTEnable = (byte)(BiasTeeEnabled ? 1 : 0);
            }
            else if (chosenDevice.hwVer == 3)  // RSPduo
            {
                devParams.rspDuoParams.extRefOutputEn = 0;
                rxParamsA.rspDuoTunerParams.biasTEnable = (byte)(BiasTeeEnabled ? 1 : 0);
            }

            // Both write-backs must happen before Init, which reads the whole parameter set when
            // streaming starts.
            Marshal.StructureToPtr(devParams, deviceParams.devParams, false);
            Marshal.StructureToPtr(rxParamsA, deviceParams.rxChannelA, false);

            // per MATLAB sample code, only call sdrplay_api_Init after calling callback init
            sdrplay_api_CallbackFnsT cbFns = new sdrplay_api_CallbackFnsT();
            // The fields are assigned from the long-lived delegates, not new ones, so the pointers
            // handed to native code remain valid after this method returns.
            cbFns.StreamACbFn = sdrplayStreamACallback;
            cbFns.StreamBCbFn = sdrplayStreamBCallback;
            cbFns.EventCbFn = sdrplayEventCallback;

            // this starts the stream
            err = sdrplay_api_Init(chosenDevice.dev, ref cbFns, IntPtr.Zero);
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                // https://www.sdrplay.com/docs/SDRplay_API_Specification_v3.09.pdf
                // "When using sdrplay_api_rspDuoMode_Master or sdrplay_api_rspDuoMode_Slave
                // when sdrplay_api_Init() is called sdrplay_api_StartPend will be generated
                // if master is not running or if slave is running already on master exists.""
                if (err == sdrplay_api_ErrT.sdrplay_api_StartPending)  
                {
                    // Waits up to ten seconds for the master initialised event. If it never
                    // arrives, the device is released and the start fails.
                    for (int cnt = 0; cnt < 10; cnt++)
                    {
                        Thread.Sleep(1000);
                        if (masterInitialised > 0)
                        {
                            // Init is called again with the same callbacks once the master is
                            // running; any failure at this point is fatal.
                            err = sdrplay_api_Init(chosenDevice.dev, ref cbFns, IntPtr.Zero);
                            if (err == sdrplay_api_ErrT.sdrplay_api_Success)
                            {
                                break;
                            }
                            else
                            {
                                sdrplay_api_ReleaseDevice(ref chosenDevice);
                                sdrplay_api_Close();
                                throw new Exception(String.Format("sdrplay_api_Init failed after master init: {0}",
                                    Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err))));
                            }
                        } else
                        {
                            ReportStatus?.Invoke("Waiting for master to initialise");
                        }
                    }
                    if (err != sdrplay_api_ErrT.sdrplay_api_Success)
                    {
                        sdrplay_api_ReleaseDevice(ref chosenDevice);
                        sdrplay_api_Close();
                        throw new Exception("sdrplay_api_Init: the master did not initialise within ten seconds");
                    }
                } else
                {
                    // The last error is fetched before Close, as closing the API may discard it.
                    IntPtr lastErrPtr = sdrplay_api_GetLastError(IntPtr.Zero);
                    sdrplay_api_ReleaseDevice(ref chosenDevice);
                    sdrplay_api_Close();
                    if (lastErrPtr != IntPtr.Zero)
                    {
                        sdrplay_api_ErrorInfoT errorInfo = Marshal.PtrToStructure<sdrplay_api_ErrorInfoT>(lastErrPtr);
                        throw new Exception(String.Format("sdrplay_api_Init error: file = {0}, function = {1}, line = {2:d}, message = {3}",
                            CStrNullTermToString(errorInfo.file), CStrNullTermToString(errorInfo.function), errorInfo.line, CStrNullTermToString(errorInfo.message)));
                    }
                    else
                    {
                        throw new Exception(String.Format("sdrplay_api_Init failed: {0}",
                            Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err))));
                    }
                }
            }

            if (AutoLNAStateControl == true)
            {
                if (autoLNAStateControlTimer != null && autoLNAStateControlTimer.Enabled)
                {
                    autoLNAStateControlTimer.Stop();
                }
                // A new two-second timer is created each start; the old one is only stopped, and
                // keeps its handler attached.
                autoLNAStateControlTimer = new Timer(2000);                
                autoLNAStateControlTimer.Stop();
                autoLNAStateControlTimer.Elapsed += AutoLNAStateControlTimer_Elapsed;
                // Elapsed runs on a thread-pool thread, concurrently with driver callbacks and
                // caller calls to SetLNAState.
                autoLNAStateControlTimer.Start();
            }


            ReportStatus?.Invoke("SDRplay started successfully");
        }

        // redundant/similar search logic, but not programatically accessible so I dropped this
        // IFG 20 - 59 say
        // 55 starting to saturate
        private void AutoLNAStateControlTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Make lower LNA state so gain increases, opposite of what you might expect
            if (IFgRdB <= 20)
            {
                // Moves one step per two-second tick, clamped to the model's LNA range.
                int newLNAState = LNAState - 1;
                if (newLNAState < minLNAState)
                {
                    newLNAState = minLNAState;
                }
                if (newLNAState != LNAState)
                {
                    SetLNAState(newLNAState);                    
                }
            }
            // Make higher LNA state so gain decreases
            if (IFgRdB >= 59)
            {
                int newLNAState = LNAState + 1;
                if (newLNAState > maxLNAState)
                {
                    newLNAState = maxLNAState;
                }
                if (newLNAState != LNAState)
                {
                    SetLNAState(newLNAState);
                }
            }
        }

        /// <summary>
        /// Returns false only for an unchanged state. A failed driver update still records the new
        /// state and returns true. The timer thread calls this too, so calls run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool SetLNAState(int newLNAState)
        {
            if (newLNAState == LNAState)
            {
                ReportStatus?.Invoke("Already in lna state " + newLNAState + ", no need to set it.");
                return false;
            }

            // The cast to byte does not check the model range; only the timer path clamps to
            // min/maxLNAState.
            rxParamsA.tunerParams.gain.LNAstate = (byte)(newLNAState);

            Marshal.StructureToPtr(rxParamsA, deviceParams.rxChannelA, false);
            // The Gr reason makes the driver reapply gain from the written structure, which can
            // trigger a gain change event that updates IFgRdB.
            sdrplay_api_ErrT err = sdrplay_api_Update(chosenDevice.dev,
                chosenDevice.tuner, sdrplay_api_ReasonForUpdateT.sdrplay_api_Update_Tuner_Gr,
                sdrplay_api_ReasonForUpdateExtension1T.sdrplay_api_Update_Ext1_None);

            // I'm not sure how it can fail (maybe when a request comes in before we've started talking with the API)
            // so for now we issue a warning that it failed and let the int get set. The next request will catch us 
            // up if we are out sycn with the API
            if (err != sdrplay_api_ErrT.sdrplay_api_Success)
            {
                ReportError?.Invoke("Unable to update LNA state, will try again: " + Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err)));
            }

            // Recorded even on failure, so a later call with the same value returns early and will
            // not resend it.
            LNAState = newLNAState;
            ReportStatus?.Invoke("Set new LNA state: " + LNAState);
            return true;
        }

        /// <summary>
        /// Only the RSP2 and RSPdx can switch. Other models return without changing AntennaPort,
        /// reporting only an error. Runs one at a time with the timer's LNA changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SetAntennaType(Antenna newAntenna)
        {
            if (chosenDevice.hwVer == 1)  // RSP1
            {
                if (newAntenna == Antenna.ANTENNA_B)
                {
                    ReportError?.Invoke("No antenna B available this RSP model");
                }
                return;
            } else if (chosenDevice.hwVer == 255)  // RSP1A
            {
                if (newAntenna == Antenna.ANTENNA_B)
                {
                    ReportError?.Invoke("No antenna B available this RSP model");
                }
                return;
            }
            else if (chosenDevice.hwVer == 2)  // RSP2
            {
                // On the RSP2 the antenna is a tuner-level field, while the RSPdx stores it in
                // devParams; each uses its own update reason.
                rxParamsA.rsp2TunerParams.antennaSel = newAntenna == Antenna.ANTENNA_A ? sdrplay_api_Rsp2_AntennaSelectT.sdrplay_api_Rsp2_ANTENNA_A : sdrplay_api_Rsp2_AntennaSelectT.sdrplay_api_Rsp2_ANTENNA_B;
                Marshal.StructureToPtr(devParams, deviceParams.devParams, false);
                Marshal.StructureToPtr(rxParamsA, deviceParams.rxChannelA, false);

                sdrplay_api_ErrT err = sdrplay_api_Update(chosenDevice.dev, chosenDevice.tuner,
                sdrplay_api_ReasonForUpdateT.sdrplay_api_Update_Rsp2_AntennaControl,
                sdrplay_api_ReasonForUpdateExtension1T.sdrplay_api_Update_Ext1_None);
                if (err != sdrplay_api_ErrT.sdrplay_api_Success)
                {                    
                    throw new Exception(String.Format("Unable to change antenna port: {0}", Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err))));
                }
                ReportStatus?.Invoke(String.Format("Changed to antenna: {0}", newAntenna.ToString()));
            }
            else if (chosenDevice.hwVer == 4)  // RSPdx
            {
                devParams.rspDxParams.antennaSel = newAntenna == Antenna.ANTENNA_A ? sdrplay_api_RspDx_AntennaSelectT.sdrplay_api_RspDx_ANTENNA_A : sdrplay_api_RspDx_AntennaSelectT.sdrplay_api_RspDx_ANTENNA_B;

                Marshal.StructureToPtr(devParams, deviceParams.devParams, false);
                Marshal.StructureToPtr(rxParamsA, deviceParams.rxChannelA, false);

                // RSPdx antenna control is an extension-1 reason, so the main reason is
                // Update_None.
                sdrplay_api_ErrT err = sdrplay_api_Update(chosenDevice.dev, chosenDevice.tuner,
                sdrplay_api_ReasonForUpdateT.sdrplay_api_Update_None,
                sdrplay_api_ReasonForUpdateExtension1T.sdrplay_api_Update_RspDx_AntennaControl);
                if (err != sdrplay_api_ErrT.sdrplay_api_Success)
                {                    
                    throw new Exception(String.Format("Unable to change antenna port: {0}", Marshal.PtrToStringAnsi(sdrplay_api_GetErrorString(err))));
                }
                ReportStatus?.Invoke(String.Format("Changed to antenna: {0}", newAntenna.ToString()));
            }
            else if (chosenDevice.hwVer == 3)  // RSPduo
            {
                ReportError?.Invoke("Only tuner A supported on the RSP duo for now");
                return;
            }
            else
            {
                ReportError?.Invoke("Unknown RSP model for antenna change");
                return;
            }
            // Reached only after a successful RSP2 or RSPdx update; failures throw before this
            // point.
            AntennaPort = newAntenna;
        }
    }
}
