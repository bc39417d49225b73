using System;
using System.Timers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    public class SDRplay : GenericSDR
    {
        #region PInvoke imports
        /// <summary>
        /// Sets the gain reduction and LNA state of a device, 
        /// any other parameters not set are loaded with default values, 
        /// streaming is started and the callback functions are called with data.
        /// Once the device is initialised the gain reduction and LNA state can be changed by calling mir_sdr_SetGr(Abs) and mir_sdr_RSP_SetGr(Abs).
        /// If the gain reduction parameter is out of range it is clipped, the unclipped gain reduction is returned in gRdBsystem.
        /// </summary>
        /// <param name="gRdB">Gain reduction [20,59].</param>
        /// <param name="fsMHz">Sample rate: 10*round(100000*[Sample Rate]/10).</param>
        /// <param name="rfMHz">RF: Frequency 10*round(100000*[Frequency]/10).</param>
        /// <param name="bwType">Bandwidth type</param>
        /// <param name="ifType">IF type</param>
        /// <param name="LNAstate">LNA state setting [0-8].</param>
        /// <param name="gRdBsystem">Additional attenuation to be applied by the tuner driver [0-]: this parameter is only required to support various 3rd party tuners</param>
        /// <param name="setGrMode">Setting this to 1 will cause gain reduction values specified to be measured at the antenna connector; a value of 0 will cause gain reduction values specified to be measured at the input to the tuner chip,</param>
        /// <param name="samplesPerPacket">Output: Number of samples per data packet from the API (fixed at 32 for RSP2*, RSP1A, RSPduo and RSPdx and 24 for RSP1 and RSPdx).</param>
        /// <param name="StreamCbFn">Function pointer to callback called every batch of samples.</param>
        /// <param name="GainChangeCbFn">Function pointer to callback called when any gain changes occur that are triggered by the API.</param>
        /// <param name="cbContext">This parameter cn be set to any adtional context need within the callback function.</param>
        /// <returns>0 for success and error code for failure</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_StreamInit(ref int gRdB, double fsMHz, double rfMHz,
            mir_sdr_Bw_MHzT bwType, mir_sdr_If_kHzT ifType, int LNAstate, ref int gRdBsystem,
            mir_sdr_SetGrModeT setGrMode, ref int samplesPerPacket,
            mir_sdr_StreamCallback_t StreamCbFn, mir_sdr_GainChangeCallback_t GainChangeCbFn, IntPtr cbContext);

        /// <summary>
        /// This function is used to change the sampling mode and RF frequency. The enumerated parameter <paramref name="reasonForReinit"/> is used to tell the API which parameter to change, the other parameter values are ignored. The function must only be used once streaming has been initialised, i.e. after mir_sdr_Init has been successfully called. NOTE: Gain change commands (see below) must be also sent after reinitialising the hardware.
        /// </summary>
        /// <param name="gRdB">Gain reduction [20,59].</param>
        /// <param name="fsMHz">Sample rate: 10*round(100000*[Sample Rate]/10).</param>
        /// <param name="rfMHz">RF Frequency: 10*round(100000*[Frequency]/10).</param>
        /// <param name="bwType">Bandwidth type: enum mir_sdr_Bw_MHzT.</param>
        /// <param name="ifType">IF type: enum mir_sdr_If_kHzT.</param>
        /// <param name="loMode">LO mode: enum mir_sdr_LoModeT.</param>
        /// <param name="LNAstate">LNA state setting [0-8].</param>
        /// <param name="gRdBsystem">Additional attenuation to be applied by the tuner driver [0-]: this parameter is only required to support various 3rd party tuners.</param>
        /// <param name="setGrMode">Setting this to 1 will cause gain reduction values specified to be measured at the antenna connector; a value of 0 will cause gain reduction values specified to be measured at the input to the tuner chip.</param>
        /// <param name="samplesPerPacket">Number of samples per data packet from the API (fixed at 32 for RSP2*, RSP1A, RSPduo and RSPdx and 24 for RSP1 and RSPdx).</param>
        /// <param name="reasonForReinit">Reinitialisation mode enum mir_sdr_ReasonForReinitT.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_Reinit(ref int gRdB, double fsMHz, double rfMHz,
            mir_sdr_Bw_MHzT bwType, mir_sdr_If_kHzT ifType, mir_sdr_LoModeT loMode,
            int LNAstate, ref int gRdBsystem, mir_sdr_SetGrModeT setGrMode,
            ref int samplesPerPacket, mir_sdr_ReasonForReinitT reasonForReinit);

        /// <summary>
        /// Select between Antenna A and Antenna B.
        /// </summary>
        /// <param name="select">Switch control, either Antenna A or Antenna B.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_RSPII_AntennaControl(mir_sdr_RSPII_AntennaSelectT select);

        /// <summary>
        /// Selection between 50Ω and Hi-Z inputs. For DevxM and DevxL only.
        /// </summary>
        /// <param name="port">Switch control: Port 1 =1 (50Ω), Port 2 = 2 (Hi-Z).</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_AmPortSelect(int port);

        /// <summary>
        /// This function is used to read the API version.
        /// </summary>
        /// <param name="version">Current version on API installed.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_ApiVersion(out float version);

        /// <summary>
        /// Configures the DC correction parameters. Each of the DC offset correction mechanisms can be enabled or disabled and the speedup for the initial transient can be configured.
        /// </summary>
        /// <param name="dcCal">DC mode : 0 - Disabled, 1 - One-shot, 2 - Periodic, 3 - Tracking, 4 - Tracking Cal (RSP1 only).</param>
        /// <param name="speedUp">Speedup : 0 - Normal, 1 - Fast, 2 - Very fast.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_SetDcMode(int dcCal, int speedUp);

        /// <summary>
        /// Changes the DC offset tracking time constant for tracking and Tracking Cal (RSP1 only) DC calibration modes
        /// </summary>
        /// <param name="trackTime">Subsampled tracking mode [63, 31, 15, 7].</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_SetDcTrackTime(int trackTime);

        /// <summary>
        /// Enables or disables the Bias-T power.
        /// </summary>
        /// <param name="enable">Enable Bias-T: 0 - Disable, 1 - Enable.</param>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_RSPII_BiasTControl(uint enable);

        /// <summary>
        /// Debug enable.
        /// </summary>
        /// <param name="enable">This parameter is reserved for future use.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_DebugEnable(uint enable);

        /// <summary>
        /// This function can be used to change the RF - tuner frequency while streaming.
        /// </summary>
        /// <param name="drfHz">RF - tuner frequency in Hz.</param>
        /// <param name="abs">Use absolute RF frequency : 1 - Absolute frequency use, 0 - RF frequency relative to IF.</param>
        /// <param name="syncUpdate">Synchronous Update: This parameter is reserved for future use.</param>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_SetRf(double drfHz, int abs, int syncUpdate);

        /// <summary>
        /// Enables or disables the AGC, and sets the AGC set - point and dynamic range parameters. This function should be called after mir_sdr_StreamInit().
        /// </summary>
        /// <param name="enable">0 - Disabled, 1 - 100Hz, 2 - 50Hz, 3 - 5Hz.</param>
        /// <param name="setPoint_dBfs">This sets the AGC target level\nin dB below full scale.</param>
        /// <param name="knee_dBfs">This sets the level\nabove the set point in dB where the AGC\nswitches from slow to fast mode.</param>
        /// <param name="decay_ms">
        /// This sets the AGC decay time constant in ms.\n
        /// Settings of zero use the default values,which depend\n
        /// on the selected AGC loop bandwidth.
        /// </param>
        /// <param name="hang_ms">
        /// This sets the AGC hang time constant in ms.\n
        /// Settings of zero use the default values, which depend\n
        /// on the selected AGC loop bandwidth.
        /// </param>
        /// <param name="syncUpdate">Synchronous Update: This parameter is reserved for future use.</param>
        /// <param name="lnaState">
        /// Set the LNA state used in the AGC.\n
        /// Setting this value to -1 means that the AGC\n
        /// will automatically adjust the LNA state\n
        /// based on the measured received antenna\n
        /// power level.\n
        /// However, on boot up, the AGC will use the\n
        /// mir_sdr_StreamInit call value initially.\n
        /// Setting this to a non-negative value means \n
        /// that the LNA state is held constant at \n
        /// the value set for this parameter.\n
        /// </param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_AgcControl(mir_sdr_AgcControlT enable, int setPoint_dBfs,
            int knee_dBfs, uint decay_ms, int hang_ms, int syncUpdate, int lnaState);

        /// <summary>
        /// This function is used to control the gain reduction on the RSP by setting IF gain reduction (dB) and LNA state (dimensionless integer);
        /// <para/>
        /// LNA state, IF gain reduction pairs at the extremes: 0-20 8/9-59.
        /// <para/>
        /// Call this function after device has been initialised with the mir_sdr_StreamInit(…) function.
        /// </summary>
        /// <param name="gRdB">Sets the IF gain reduction (dB) [20,59].</param>
        /// <param name="LNAstate">Sets the LNA state (dimensionless) [0-8]</param>
        /// <param name="abs">When this is set to a non-zero value, the specified gain reduction is measured at the antenna.</param>
        /// <param name="syncUpdate">Synchronous Update: This parameter is reserved for future use.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_RSP_SetGr(int gRdB, int LNAstate, int abs, int syncUpdate);

        /// <summary>
        /// Uninitialise the API, closes down the device.
        /// </summary>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_StreamUninit();

        /// <summary>
        /// Gets the attached device's details and number of detected devices. Can be called before mir_sdr_StreamInit or mir_sdr_SetDeviceIdx.
        /// </summary>
        /// <param name="devices">A pointer to an array of mir_sdr_DeviceT objects, which will be populated with the currently available devices.</param>
        /// <param name="numDevs">The total number of devices detected, up to the maximum specified in maxDevs.</param>
        /// <param name="maxDevs">Specifies the size of the array, a maximum of 4 devices will be returned.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_GetDevices([Out]mir_sdr_DeviceT[] devices, out uint numDevs, uint maxDevs);

        /// <summary>
        /// Selects the device for the given device index. Can only be called before mir_sdr_StreamInit.
        /// </summary>
        /// <param name="idx">The device attached to the index that device is chosen.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_SetDeviceIdx(uint idx);

        /// <summary>
        /// Release the device already aquired. Can only be called after mir_sdr_StreamUninit.
        /// </summary>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_ReleaseDeviceIdx();

        /// <summary>
        /// Gets the hardware version of the current device.
        /// </summary>
        /// <param name="ver">A pointer to a variable that is populated with the hardware version.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_GetHwVersion(ref byte ver);

        /// <summary>
        /// This enabled the 0.1 - 30MHz notch.
        /// This function is only supported by the RSP2.
        /// </summary>
        /// <param name="enable">Enable RF Notch filter: 1 - Enabled, 0 - Disabled.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_RSPII_RfNotchEnable(uint enable);

        /// <summary>
        /// Set the tuner LO mode.
        /// At the moment this sets if the lower LO should be used.This is mainly relevant for VHF and L band where the lower LO gives better attenuation to offset frequency signals.
        /// </summary>
        /// <param name="loMode"> Unchanged mir_sdr_LO_Undefined, auto mir_sdr_LO_Auto, 120 MHz mir_sdr_LO_120MHz, 144 MHz mir_sdr_LO_144MHz, 168 MHz mir_sdr_LO_168MHz. </param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_SetLoMode(mir_sdr_LoModeT loMode);

        /// <summary>
        /// Eable or disable the DC offset correction
        /// </summary>
        /// <param name="DCenable">Enable DC offset correction: 1 - Enable, 0 - Disable</param>
        /// <param name="IQenable">Enable IQ imbalance correction: 1 - Enable, 0 - Disable</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_DCoffsetIQimbalanceControl(uint DCenable, uint IQenable);

        /// <summary>
        /// Disable or enable the on-board decimation, and specify the decimation factor.
        /// </summary>
        /// <param name="enable">1 - Enable, 0 - Disable.</param>
        /// <param name="decimationFactor">This determines the decimation factor when enable=1. Allowed values are 2, 4, 8, 16, 32, 64</param>
        /// <param name="wideBandSignal">Set to 1 this parameter indicates that the total bandwidth occupied by the wanted signal channel is close to the nominal IF bandwidth being used. Set to 0 the total bandwidth occupied by the wanted signal channel is much narrower than the nominal IF bandwidth being used.</param>
        /// <returns>0 for success and error code for failure.</returns>
        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_DecimateControl(uint enable, uint decimationFactor, uint wideBandSignal);

        [DllImport("mir_sdr_api.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern mir_sdr_ErrT mir_sdr_GetGrByFreq(double rfMHz, ref mir_sdr_BandT band, ref int gRdB, int LNAstate, ref int gRdBsystem, mir_sdr_SetGrModeT setGrMode);
        #endregion

        #region Constants 
        /// <summary>
        /// Message IDs that arrive in the gRdB argument of the gain callback, in place of a gain
        /// value.
        /// </summary>
        private const uint mir_sdr_GAIN_MESSAGE_START_ID = 0x80000000;
        private const uint mir_sdr_ADC_OVERLOAD_DETECTED = 0x80000001;
        private const uint mir_sdr_ADC_OVERLOAD_CORRECTED = 0x80000002;
        /// <summary>
        /// InitSDR refuses to run with an API older than this.
        /// </summary>
        private const float EXPECTED_API_VERSION_MIN = 2.09f;
        #endregion

        private int samplesPerPacket;
        private int samplesPerPacketAfterDecimation;

        private unsafe void StreamCallbackFunction(short* xi, short* xq, uint firstSampleNum, int grChanged, 
            int rfChanged, int fsChanged, uint numSamples, uint reset, nint cbContext)
        {
            // Packets whose size differs from the expected post-decimation count are dropped
            // without notice. Example: 32 samples per packet with decimation 8 expects exactly 4,
            // so any other size never reaches SamplesAvailable.
            if (numSamples != samplesPerPacketAfterDecimation)
            {
                return;
            }

            SamplesAvailable(xi, xq, numSamples);
        }

        /// <summary>
        /// Called by the API whenever it changes gain itself, including through the AGC. It keeps
        /// current_gRdB and current_LNAstate in step with the hardware.
        /// </summary>
        private void GainChangeCallbackFunction(uint gRdB, uint lnaGRdB, nint cbContext)
        {
            if (gRdB == mir_sdr_ADC_OVERLOAD_DETECTED)
            {
                ReportMessage?.Invoke("ADC overload detected!");
            }
            else if (gRdB == mir_sdr_ADC_OVERLOAD_CORRECTED)
            {
                ReportMessage?.Invoke("ADC overload corrected!");
            }
            else if (gRdB < mir_sdr_GAIN_MESSAGE_START_ID)
            {
                // The LNA gain-reduction to state table is known only for the band this class
                // starts in. Any other band is reported and then ignored without updating the
                // gain.
                if (currentFreqBand == mir_sdr_BandT.mir_sdr_BAND_X)
                {
                    // Maps the LNA gain reduction reported by the API back to a state from 0 to 8.
                    // An unknown value leaves current_LNAstate unchanged but still updates
                    // current_gRdB below.
                    switch (lnaGRdB)
                    {
                        case 0: current_LNAstate = 0; break; // 33 * 50Ω max.
                        case 10: current_LNAstate = 1; break; // 22 * 50Ω max.
                        case 15: current_LNAstate = 2; break; // 16 * 50Ω max.
                        case 21: current_LNAstate = 3; break; // 12 * 50Ω max.
                        case 24: current_LNAstate = 4; break; // 9 * 50Ω max.
                        case 34: current_LNAstate = 5; break; // 3 * 50Ω max.
                        case 39: current_LNAstate = 6; break; // -1 * 50Ω max.
                        case 45: current_LNAstate = 7; break; // -22 * 50Ω max.
                        case 64: current_LNAstate = 8; break; // -42 * 50Ω max.
                        default:
                            ReportMessage?.Invoke("Unrecognized lna grdb: " + lnaGRdB);
                            break;
                    }
                }
                else
                {
                    ReportMessage?.Invoke("Unrecognized frequency band in gain change callback: " + currentFreqBand);
                    return;
                }
                current_gRdB = (int)gRdB;
                ReportMessage?.Invoke("gain change: IF gRdB = " + gRdB + "  LNA state = " + current_LNAstate +
                    "  Total System gRdB = " + (gRdB + lnaGRdB));

                // Any gain-change report clears the pending flag, which lets SetLNAState accept
                // the next request.
                if (lnaStateChangePending)
                {
                    lnaStateChangePending = false;
                }
            }
        }

        /// <summary>
        /// Set by SetLNAState and cleared in the gain callback on another thread, so it is
        /// volatile. SetLNAState clears it itself when the gain call fails, since no callback
        /// follows.
        /// </summary>
        volatile bool lnaStateChangePending = false;
        private mir_sdr_StreamCallback_t sdrplayStreamCallback;
        private mir_sdr_GainChangeCallback_t sdrplayGainChangeCallback;
        private System.Timers.Timer autoLNAStateControlTimer;

        /// <summary>
        /// Prepares the device before streaming: it checks the API version, selects the first
        /// device, and sets the antenna, LO mode, correction and decimation. StartSDR must run
        /// afterwards to begin the stream.
        /// </summary>
        public override unsafe void InitSDR()
        {
            // The rate is stored in Hz and passed to the API in MHz, so 2000000 becomes 2.0.
            SamplingRateHz = 2000000;

            autoLNAStateControlTimer = new System.Timers.Timer();
            autoLNAStateControlTimer.Interval = 2000;
            // The timer stays stopped until StartSDR, so the LNA is not stepped before a stream
            // exists.
            autoLNAStateControlTimer.Stop();
            autoLNAStateControlTimer.Elapsed += AutoLNAStateControlTimer_Elapsed;

            // The delegates are held in fields so the garbage collector cannot free them while
            // native code still holds the function pointers. Passing method groups directly would
            // leave those pointers dangling.
            sdrplayStreamCallback = StreamCallbackFunction;
            sdrplayGainChangeCallback = GainChangeCallbackFunction;

            float version;
            if (mir_sdr_ApiVersion(out version) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Error retrieving sdrplay API version");
            }
            if (version < EXPECTED_API_VERSION_MIN)
            {
                throw new Exception("API version " + version + " is out of date, update to at least "
                    + EXPECTED_API_VERSION_MIN);
            }

            ReportMessage?.Invoke("API version: " + version);

            if (mir_sdr_DebugEnable(1) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set debug mode");
            }

            // The API returns at most 4 devices. Only index 0 is ever selected.
            mir_sdr_DeviceT[] sdrPlayDevices = new mir_sdr_DeviceT[4];
            uint numAvailableSDRplayDevs;
            // If GetDevices fails, no device index is set and no exception is thrown here. Later
            // calls then report their own failures.
            if (mir_sdr_GetDevices(sdrPlayDevices, out numAvailableSDRplayDevs, (uint)(sdrPlayDevices.Length)) == mir_sdr_ErrT.mir_sdr_Success)
            {
                if (numAvailableSDRplayDevs < 1)
                {
                    throw new Exception("No SDRPlay devices found");
                }

                string name = sdrPlayDevices[0].GetDeviceName();
                string serialNumber = sdrPlayDevices[0].GetSerialNumber();

                ReportMessage?.Invoke("found " + numAvailableSDRplayDevs + " sdrplay devices");
                ReportMessage?.Invoke("device 0 name: " + name);
                ReportMessage?.Invoke("device 0 serial number: " + serialNumber);

                mir_sdr_SetDeviceIdx(0);
            }

            byte hwVer = 0;

            if (mir_sdr_GetHwVersion(ref hwVer) == mir_sdr_ErrT.mir_sdr_Success)
            {
                ReportMessage?.Invoke("hw version: " + hwVer);
            }

            if (mir_sdr_RSPII_RfNotchEnable(0) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Couldn't configure notch filter");
            }

            string antenna = Properties.Settings.Default.sdrplayAntenna;
            if (antenna == "A")
            {
                // The bias tee is only recorded here, not switched on. StartSDR applies it after
                // StreamInit.
                SetAntennaType(mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_A, false);
            }
            else if (antenna == "B")
            {
                SetAntennaType(mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_B, false);
            }
            else
            {
                throw new Exception("Invalid antenna type: " + antenna);
            }

            if (mir_sdr_SetLoMode(mir_sdr_LoModeT.mir_sdr_LO_Auto) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set lo mode");
            }

            if (mir_sdr_DCoffsetIQimbalanceControl(1, 1) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to configure dc offset and iq imbalance adjustment");
            }

            // Decimation starts disabled and is configured again in StartSDR from the factor given
            // there.
            if (mir_sdr_DecimateControl(0, 2, 0) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to configure decimation");
            }
        }

        /// <summary>
        /// Runs every 2 seconds and moves the LNA one step at a time, clamped to 0..8. When the IF
        /// reduction is at the low end (20 or less), the state goes down. When it is at the high
        /// end (59 or more), the state goes up. Example: gRdB 59 in state 2 requests state 3.
        /// </summary>
        private void AutoLNAStateControlTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (current_gRdB <= 20)
            {
                int newLNAState = current_LNAstate - 1;
                if (newLNAState < 0)
                {
                    newLNAState = 0;
                }
                if (newLNAState != current_LNAstate)
                {
                    // SetLNAState can refuse the change while a previous one is pending, in which
                    // case this tick does nothing.
                    SetLNAState(newLNAState);
                }
            }
            if (current_gRdB >= 59)
            {
                int newLNAState = current_LNAstate + 1;
                if (newLNAState > 8)
                {
                    newLNAState = 8;
                }
                if (newLNAState != current_LNAstate)
                {
                    SetLNAState(newLNAState);
                }
            }
        }

        /// <summary>
        /// These start values are fed into GetGrByFreq and StreamInit. The API and the gain
        /// callback then overwrite them.
        /// </summary>
        private int current_gRdB = 40;
        private int current_LNAstate = 2;
        private mir_sdr_BandT currentFreqBand = mir_sdr_BandT.mir_sdr_BAND_X;
        public int CurrentLNAState
        {
            get
            {
                return current_LNAstate;
            }
        }
        public int CurrentIFGainReduction
        {
            get
            {
                return current_gRdB;
            }
        }

        /// <summary>
        /// Opens the stream at the given frequency and applies the settings in a fixed order. The
        /// order is StreamInit, then decimation, then DC mode, then AGC, then the bias tee, then
        /// the LNA timer. decimationFactor must be 1 or a power of two up to 64, where 1 means
        /// decimation off.
        /// </summary>
        public void StartSDR(double frequencyMHz, bool useSmallerBandwidthFilter, uint decimationFactor)
        {
            if (decimationFactor != 1 && decimationFactor != 2 && decimationFactor != 4
                && decimationFactor != 8 && decimationFactor != 16 && decimationFactor != 32
                && decimationFactor != 64)
            {
                throw new Exception("Invalid decimation factor supplied to sdrplay code: " + decimationFactor);
            }

            FrequencyMHz = frequencyMHz;

            // not sure this is entirely necessary, since stream init sort of does same thing as this function, but you have to pass in band
            int gRdBsystem = -1;
            // Fills currentFreqBand, and SetFrequency later requires the band to stay the same. It
            // also adjusts current_gRdB, which StreamInit then takes as its starting value.
            mir_sdr_GetGrByFreq(frequencyMHz, ref currentFreqBand,
                ref current_gRdB, current_LNAstate, ref gRdBsystem, mir_sdr_SetGrModeT.mir_sdr_USE_RSP_SET_GR);
            ReportMessage?.Invoke("freq band: " + currentFreqBand);
            ReportMessage?.Invoke("IF gain reduction: " + current_gRdB);
            ReportMessage?.Invoke("LNA state: " + current_LNAstate);
            ReportMessage?.Invoke("gRdBsystem: " + gRdBsystem);

            mir_sdr_Bw_MHzT bandwidth;

            if (useSmallerBandwidthFilter)
            {
                bandwidth = mir_sdr_Bw_MHzT.mir_sdr_BW_0_200; // for lora check messages
            }
            else
            {
                bandwidth = mir_sdr_Bw_MHzT.mir_sdr_BW_1_536; // for am ascent
            }

            // current_gRdB and samplesPerPacket are passed by ref and are overwritten by the API.
            mir_sdr_ErrT err = mir_sdr_StreamInit(ref current_gRdB, SamplingRateHz / 1e6, frequencyMHz,
                bandwidth, mir_sdr_If_kHzT.mir_sdr_IF_Zero, current_LNAstate, ref gRdBsystem,
                mir_sdr_SetGrModeT.mir_sdr_USE_RSP_SET_GR, ref samplesPerPacket,
                    sdrplayStreamCallback, sdrplayGainChangeCallback, IntPtr.Zero);

            if (err != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to open SDRplay RSP device stream");
            }

            ReportMessage?.Invoke("samples per packet: " + samplesPerPacket);
            // The packet size reported by StreamInit is the undecimated size. It is divided below
            // when decimation is on, and StreamCallbackFunction compares against the result.
            samplesPerPacketAfterDecimation = samplesPerPacket;

            if (decimationFactor == 1)
            {
                // For a factor of 1, decimation is disabled. The factor of 2 passed here is
                // ignored while enable is 0.
                if (mir_sdr_DecimateControl(0, 2, 0) != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Failed to configure decimation");
                }
            }
            else
            {
                if (mir_sdr_DecimateControl(1, decimationFactor, 1) != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Failed to configure decimation");
                }
                ReportMessage?.Invoke("Set decimation factor of " + decimationFactor);
                // Example: 32 samples per packet with factor 64 gives 0 through integer division,
                // which no callback packet could match, so such a factor is refused.
                samplesPerPacketAfterDecimation /= (int)decimationFactor;
                if (samplesPerPacketAfterDecimation == 0)
                {
                    throw new Exception("Decimation factor " + decimationFactor + " is larger than the " + samplesPerPacket + " samples per packet");
                }
            }

            // must be performed after streaminit
            if (mir_sdr_SetDcMode(3, 0) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set DC mode");
            }

            // need to pause before calling agccontrol to give lna a chance to set up and avoid an error
            Thread.Sleep(200);

            // Passing a non-negative LNA state keeps the AGC from changing the LNA itself. LNA
            // stepping is left to the timer and SetLNAState. The AGC aims 30 dB below full scale.
            err = mir_sdr_AgcControl(mir_sdr_AgcControlT.mir_sdr_AGC_100HZ, -30, 0, 0, 0, 0, current_LNAstate);
            if (err != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set agc: " + err);
            }
            ReportMessage?.Invoke("Enabled AGC with LNA state " + current_LNAstate);

            Thread.Sleep(10);

            // StreamInit can reset the bias tee, so the setting chosen for the antenna is applied
            // again here.
            if (biasTShouldBeEnabled)
            {
                mir_sdr_ErrT res = mir_sdr_RSPII_BiasTControl(1);
                if (res != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Failed to re-enable bias tee, error code: " + res);
                }
                else
                {
                    ReportMessage?.Invoke("Enabled bias tee again post-streaminit");
                }
            }
            else
            {
                // ensure bias tee is disabled after stream init
                mir_sdr_ErrT biasTeeError = mir_sdr_RSPII_BiasTControl(0);
                if (biasTeeError != mir_sdr_ErrT.mir_sdr_Success)
                {
                    throw new Exception("Failed to disable bias-t, error code: " + biasTeeError);
                }
                else
                {
                    ReportMessage?.Invoke("Disabled bias-t again post-streaminit");
                }
            }

            autoLNAStateControlTimer.Start();

            ReportMessage?.Invoke("Started SDRplay");
        }

        /// <summary>
        /// Retunes while streaming. This only works within the band found by StartSDR. Leaving that
        /// band throws, because the LNA mapping in the gain callback is only known for that band.
        /// </summary>
        public override void SetFrequency(double frequencyMHz)
        {
            int gRdBsystem = -1;
            mir_sdr_BandT freqBand = mir_sdr_BandT.mir_sdr_BAND_X;
            mir_sdr_GetGrByFreq(frequencyMHz, ref freqBand,
                ref current_gRdB, current_LNAstate, ref gRdBsystem, mir_sdr_SetGrModeT.mir_sdr_USE_RSP_SET_GR);
            if (freqBand != currentFreqBand)
            {
                throw new Exception("Tuned out of band, not supported");
            }
            ReportMessage?.Invoke("freq band: " + currentFreqBand);
            ReportMessage?.Invoke("IF gain reduction: " + current_gRdB);
            ReportMessage?.Invoke("LNA state: " + current_LNAstate);
            ReportMessage?.Invoke("gRdBsystem: " + gRdBsystem);

            // The API takes Hz, and abs=1 makes the value an absolute frequency. Example: 403.5
            // MHz becomes 403500000.
            if (mir_sdr_SetRf(frequencyMHz * 1e6, 1, 0) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to change rf frequency");
            }
            FrequencyMHz = frequencyMHz;
            ReportMessage?.Invoke("New RF frequency: " + frequencyMHz);
            // Gives the tuner time to settle before samples are used at the new frequency.
            Thread.Sleep(75);
        }

        /// <summary>
        /// The stream must be uninitialised before the device index can be released. The timer is
        /// stopped first so it cannot issue gain calls on a closed stream.
        /// </summary>
        public override void CloseSDR()
        {
            autoLNAStateControlTimer.Stop();
            if (mir_sdr_StreamUninit() != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to uninit sdr stream");
            }

            if (mir_sdr_ReleaseDeviceIdx() != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to release device index");
            }
            ReportMessage?.Invoke("Stopped/closed SDRplay");
        }

        /// <summary>
        /// Returns false without changing anything when the state is unchanged, when a change is
        /// still pending, or when SetGr fails. On failure the pending flag is cleared again. The
        /// timer thread calls this too, so calls run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool SetLNAState(int newLNAState)
        {
            if (newLNAState == current_LNAstate)
            {
                ReportMessage?.Invoke("Already in lna state " + newLNAState + ", no need to set it.");
                return false;
            }

            if (lnaStateChangePending)
            {
                ReportMessage?.Invoke("LNA state change pending, can't change to new state yet.  Currently in state: " + 
                    current_LNAstate + ", desired state: " + newLNAState);
                return false;
            }

            lnaStateChangePending = true;

            // Keeps the current IF reduction and changes only the LNA state. abs=1 measures the
            // reduction at the antenna.
            mir_sdr_ErrT err = mir_sdr_RSP_SetGr(current_gRdB, newLNAState, 1, 0);
            if (err == mir_sdr_ErrT.mir_sdr_GainUpdateError)
            {
                ReportMessage?.Invoke("Previous gain change wasn't completed before new setting, error");
                lnaStateChangePending = false;
                return false;
            }
            else if (err != mir_sdr_ErrT.mir_sdr_Success)
            {
                ReportMessage?.Invoke("Set rsp gr failed: " + err);
                lnaStateChangePending = false;
                return false;
            }

            // The AGC is re-armed with the new state, or it would hold the LNA at the previous
            // fixed value.
            err = mir_sdr_AgcControl(mir_sdr_AgcControlT.mir_sdr_AGC_100HZ, -30, 0, 0, 0, 0, newLNAState);
            if (err != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set agc: " + err);
            }

            ReportMessage?.Invoke("Set new LNA state: " + newLNAState);


            return true;
        }

        public void EnableAutoLNAState(bool enable)
        {
            if(enable)
            {
                autoLNAStateControlTimer.Start();
            }
            else
            {
                autoLNAStateControlTimer.Stop();
            }
        }

        private bool biasTShouldBeEnabled = false;
        /// <summary>
        /// Antenna A always means the bias tee is off, and antenna B means it is on. When
        /// configureBiasTImmediately is false, only the wanted state is recorded, for StartSDR to
        /// apply after StreamInit.
        /// </summary>
        public void SetAntennaType(mir_sdr_RSPII_AntennaSelectT antenna, bool configureBiasTImmediately)
        {
            if (mir_sdr_AmPortSelect(0) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set antenna port");
            }

            if (mir_sdr_RSPII_AntennaControl(antenna) != mir_sdr_ErrT.mir_sdr_Success)
            {
                throw new Exception("Failed to set antenna");
            }
            ReportMessage?.Invoke("Set antenna " + antenna);

            if (antenna == mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_A)
            {
                if (configureBiasTImmediately)
                {
                    // ensure bias tee is disabled upon connection
                    mir_sdr_ErrT biasTeeError = mir_sdr_RSPII_BiasTControl(0);
                    if (biasTeeError != mir_sdr_ErrT.mir_sdr_Success)
                    {
                        throw new Exception("Failed to disable bias-t, error code: " + biasTeeError);
                    }
                    else
                    {
                        ReportMessage?.Invoke("Disabled bias-t");
                    }
                }
                biasTShouldBeEnabled = false;
            }
            else if (antenna == mir_sdr_RSPII_AntennaSelectT.mir_sdr_RSPII_ANTENNA_B)
            {
                if (configureBiasTImmediately)
                {
                    mir_sdr_ErrT biasTeeError = mir_sdr_RSPII_BiasTControl(1);
                    if (biasTeeError != mir_sdr_ErrT.mir_sdr_Success)
                    {
                        throw new Exception("Failed to enable bias-t, error code: " + biasTeeError);
                    }
                    else
                    {
                        ReportMessage?.Invoke("Enabled bias-t");
                    }
                }
                biasTShouldBeEnabled = true;
            }
            else
            {
                throw new Exception("Unsupported antenna type: " + antenna);
            }
        }

        private enum mir_sdr_ErrT : int
        {
            mir_sdr_Success = 0,
            mir_sdr_Fail = 1,
            mir_sdr_InvalidParam = 2,
            mir_sdr_OutOfRange = 3,
            mir_sdr_GainUpdateError = 4,
            mir_sdr_RfUpdateError = 5,
            mir_sdr_FsUpdateError = 6,
            mir_sdr_HwError = 7,
            mir_sdr_AliasingError = 8,
            mir_sdr_AlreadyInitialised = 9,
            mir_sdr_NotInitialised = 10,
        };

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void mir_sdr_StreamCallback_t(short* xi, short* xq, uint firstSampleNum,
            int grChanged, int rfChanged, int fsChanged, uint numSamples, uint reset, nint cbContext);
        
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void mir_sdr_GainChangeCallback_t(uint gRdB, uint lnaGRdB, nint cbContext);

        /// <summary>
        /// The field order and types match the native device record, because the array is filled by
        /// native code. The name and serial fields are pointers to ANSI strings.
        /// </summary>
        private struct mir_sdr_DeviceT
        {
            private nint SerNo;
            private nint DevNm;
            public byte hwVer;
            public byte devAvail;

            public string GetDeviceName()
            {
                return Marshal.PtrToStringAnsi(DevNm);
            }

            public string GetSerialNumber()
            {
                return Marshal.PtrToStringAnsi(SerNo);
            }
        }

        public enum mir_sdr_RSPII_AntennaSelectT : int
        {
            mir_sdr_RSPII_ANTENNA_A = 5,
            mir_sdr_RSPII_ANTENNA_B = 6,
        }

        private enum mir_sdr_Bw_MHzT : int
        {
            mir_sdr_BW_0_200 = 200,
            mir_sdr_BW_0_300 = 300,
            mir_sdr_BW_0_600 = 600,
            mir_sdr_BW_1_536 = 1536,
            mir_sdr_BW_5_000 = 5000,
            mir_sdr_BW_6_000 = 6000,
            mir_sdr_BW_7_000 = 7000,
            mir_sdr_BW_8_000 = 8000,
        };

        private enum mir_sdr_If_kHzT : int
        {
            mir_sdr_IF_Zero = 0,
            mir_sdr_IF_0_450 = 450,
            mir_sdr_IF_1_620 = 1620,
            mir_sdr_IF_2_048 = 2048,
        };

        private enum mir_sdr_SetGrModeT : int
        {
            mir_sdr_USE_SET_GR = 0,
            mir_sdr_USE_SET_GR_ALT_MODE = 1,
            mir_sdr_USE_RSP_SET_GR = 2,
        };

        private enum mir_sdr_ReasonForReinitT : int
        {
            mir_sdr_CHANGE_NONE = 0,
            mir_sdr_CHANGE_GR = 1,
            mir_sdr_CHANGE_FS_FREQ = 2,
            mir_sdr_CHANGE_RF_FREQ = 4,
            mir_sdr_CHANGE_BW_TYPE = 8,
            mir_sdr_CHANGE_IF_TYPE = 16,
            mir_sdr_CHANGE_LO_MODE = 32,
        };

        private enum mir_sdr_LoModeT : int
        {
            mir_sdr_LO_Undefined = 0,
            mir_sdr_LO_Auto = 1,
            mir_sdr_LO_120MHz = 2,
            mir_sdr_LO_144MHz = 3,
            mir_sdr_LO_168MHz = 4,
        }

        private enum mir_sdr_AgcControlT : int
        {
            mir_sdr_AGC_DISABLE = 0,
            mir_sdr_AGC_100HZ = 1,
            mir_sdr_AGC_50HZ = 2,
            mir_sdr_AGC_5HZ = 3,
        };

        private enum mir_sdr_BandT : int
        {
            mir_sdr_BAND_AM_LO = 0,
            mir_sdr_BAND_AM_MID = 1,
            mir_sdr_BAND_AM_HI = 2,
            mir_sdr_BAND_VHF = 3,
            mir_sdr_BAND_3 = 4,
            mir_sdr_BAND_X = 5,
            mir_sdr_BAND_4_5 = 6,
            mir_sdr_BAND_L = 7,
        };
    }
}
