/*
 * Declares the managed bindings for a native receiver library: static extern entry points, the
 * enums and struct they pass, and the two unmanaged callback delegate types. Every import uses the
 * Cdecl calling convention and returns mir_sdr_ErrT, where only zero means success.
 * mir_sdr_StreamInit is the one import that takes the sample and gain-change delegates, plus an
 * opaque IntPtr that has the same type as the last parameter of both callbacks. Delegate instances
 * given to native code must stay referenced from managed code for as long as the library may call
 * them, or the garbage collector can reclaim them.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalraVel
{
    /// <summary>
    /// All members are constants, static externs or nested types, so an instance of this class
    /// carries no state.
    /// </summary>
    public class SDRplayNative
    {
        /* Application Programer Interface to MiriSDR - Mirics API2 v2.13 */
        /* Prototypes */

        private const string DLL_FILENAME = @"mir_sdr_api_2_13.dll";

        /// <summary>
        /// Message codes are offsets from this base, whose top bit is set, so ADC_OVERLOAD_DETECTED
        /// is 0x80000001 and ADC_OVERLOAD_CORRECTED is 0x80000002.
        /// </summary>
        public const uint mir_sdr_GAIN_MESSAGE_START_ID = 0x80000000;

        /// \brief This message means that there is ADC overload.
        ///
        /// The API call back function will return this message when it detects an ADC overload situation.
        /// gRdB value will be the current gain being used at the time the message was generated.
        public const uint mir_sdr_ADC_OVERLOAD_DETECTED = mir_sdr_GAIN_MESSAGE_START_ID + 1;

        /// \brief This message means that a correction procedure as a result of an ADC overload situation has been completed.
        ///
        /// The API call back function will return this message when the correct procedure follows and ADC overload detection.
        /// gRdB value will be the current gain being used at the time the message was generated.
        public const uint mir_sdr_ADC_OVERLOAD_CORRECTED = mir_sdr_GAIN_MESSAGE_START_ID + 2;


        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_GainChangeCallbackMessageReceived")]
        public static extern mir_sdr_ErrT mir_sdr_GainChangeCallbackMessageReceived();

        /// <summary>
        /// Each ref int is passed as a pointer, so the native side can write gRdB, gRdBsystem and
        /// samplesPerPacket back into the caller's variables. Read them after the call, not before.
        /// Frequencies here are in MHz, while mir_sdr_SetRf takes Hz.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_StreamInit")]
        public static extern mir_sdr_ErrT mir_sdr_StreamInit(
            ref int gRdB,
            double fsMHz,
            double rfMHz,
            mir_sdr_Bw_MHzT bwType,
            mir_sdr_If_kHzT ifType,
            int LNAstate,
            ref int gRdBsystem,
            mir_sdr_SetGrModeT setGrMode,
            ref int samplesPerPacket,
            mir_sdr_StreamCallback_t StreamCbFn,
            mir_sdr_GainChangeCallback_t GainChangeCbFn,
            IntPtr cbContext);

        /// <summary>
        /// Takes the same in/out gain and packet-size arguments as mir_sdr_StreamInit, plus a LO
        /// mode and a mir_sdr_ReasonForReinitT value.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_Reinit")]
        public static extern mir_sdr_ErrT mir_sdr_Reinit(
            ref int gRdB,
            double fsMHz,
            double rfMHz,
            mir_sdr_Bw_MHzT bwType,
            mir_sdr_If_kHzT ifType,
            mir_sdr_LoModeT loMode,
            int LNAstate,
            ref int gRdBsystem,
            mir_sdr_SetGrModeT setGrMode,
            ref int samplesPerPacket,
            mir_sdr_ReasonForReinitT reasonForReinit);

        /// <summary>
        /// Pass the enum values, which are 5 and 6, rather than 0 or 1.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_RSPII_AntennaControl")]
        public static extern mir_sdr_ErrT mir_sdr_RSPII_AntennaControl(mir_sdr_RSPII_AntennaSelectT select);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_AmPortSelect")]
        public static extern mir_sdr_ErrT mir_sdr_AmPortSelect(int port);

        /// <summary>
        /// The library writes the version into the out float, which holds a meaningful value only
        /// when the call returns mir_sdr_Success.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_ApiVersion")]
        public static extern mir_sdr_ErrT mir_sdr_ApiVersion(out float version);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_SetDcMode")]
        public static extern mir_sdr_ErrT mir_sdr_SetDcMode(int dcCal, int speedUp);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_SetDcTrackTime")]
        public static extern mir_sdr_ErrT mir_sdr_SetDcTrackTime(int trackTime);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_RSPII_BiasTControl")]
        public static extern mir_sdr_ErrT mir_sdr_RSPII_BiasTControl(uint enable);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_DebugEnable")]
        public static extern mir_sdr_ErrT mir_sdr_DebugEnable(uint enable);

        /// <summary>
        /// drfHz is in hertz, unlike the MHz arguments of mir_sdr_StreamInit and mir_sdr_Reinit.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_SetRf")]
        public static extern mir_sdr_ErrT mir_sdr_SetRf(double drfHz, int abs, int syncUpdate);

        /// <summary>
        /// Parameter types must match the native prototype exactly. decay_ms is unsigned while
        /// hang_ms is signed, so keep them distinct when changing this signature.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_AgcControl")]
        public static extern mir_sdr_ErrT mir_sdr_AgcControl(
            mir_sdr_AgcControlT enable,
            int setPoint_dBfs,
            int knee_dBfs,
            uint decay_ms,
            int hang_ms,
            int syncUpdate,
            int lnaState);


        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_RSP_SetGr")]
        public static extern mir_sdr_ErrT mir_sdr_RSP_SetGr(int gRdB, int LNAstate, int abs, int syncUpdate);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_StreamUninit")]
        public static extern mir_sdr_ErrT mir_sdr_StreamUninit();

        /// <summary>
        /// The array is passed as a pointer to its first element, and [Out] copies the filled
        /// elements back after the call. The native side learns the size only from maxDevs, so
        /// allocate at least maxDevs elements. numDevs is written by the call.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_GetDevices")]
        public static extern mir_sdr_ErrT mir_sdr_GetDevices([Out()]mir_sdr_DeviceT[] devices, out uint numDevs, uint maxDevs);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_SetDeviceIdx")]
        public static extern mir_sdr_ErrT mir_sdr_SetDeviceIdx(uint idx);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_ReleaseDeviceIdx")]
        public static extern mir_sdr_ErrT mir_sdr_ReleaseDeviceIdx();

        /// <summary>
        /// ver is passed by reference so the library can write a single byte into the caller's
        /// variable.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_GetHwVersion")]
        public static extern mir_sdr_ErrT mir_sdr_GetHwVersion(ref byte ver);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_RSPII_RfNotchEnable")]
        public static extern mir_sdr_ErrT mir_sdr_RSPII_RfNotchEnable(uint enable);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_SetLoMode")]
        public static extern mir_sdr_ErrT mir_sdr_SetLoMode(mir_sdr_LoModeT loMode);


        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_DCoffsetIQimbalanceControl")]
        public static extern mir_sdr_ErrT mir_sdr_DCoffsetIQimbalanceControl(uint DCenable, uint IQenable);

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_DecimateControl")]
        public static extern mir_sdr_ErrT mir_sdr_DecimateControl(
            uint enable,
            uint decimationFactor,
            uint wideBandSignal);

        /// <summary>
        /// band, gRdB and gRdBsystem are passed by reference, so the library can update them, while
        /// LNAstate and setGrMode are inputs only.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_GetGrByFreq")]
        public static extern mir_sdr_ErrT mir_sdr_GetGrByFreq(double rfMHz, ref mir_sdr_BandT band, ref int gRdB, int LNAstate, ref int gRdBsystem, mir_sdr_SetGrModeT setGrMode);

        /// <summary>
        /// Takes raw pointers, so the caller must pin the three short buffers, for example with
        /// fixed, for the whole call, inside an unsafe context. samplesPerPacket is unsigned here
        /// but a ref int in mir_sdr_StreamInit, so convert it between the two calls.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "mir_sdr_DownConvert")]
        public static extern unsafe mir_sdr_ErrT mir_sdr_DownConvert(
            short* input,
            short* xi,
            short* xq,
            uint samplesPerPacket,
            mir_sdr_If_kHzT ifType,
            uint M,
            uint preReset);

        /* Callback used to return samples to the user application */
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public unsafe delegate void mir_sdr_StreamCallback_t(
            short* xi,
            short* xq,
            uint firstSampleNum,
            int grChanged,
            int rfChanged,
            int fsChanged,
            uint numSamples,
            uint reset,
            IntPtr cbContext);

        /* Callback used to notify a gain change */
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public delegate void mir_sdr_GainChangeCallback_t(uint gRdB, uint lnaGRdB, IntPtr cbContext);

        /// <summary>
        /// No explicit values, so members number 0 through 7 in declaration order, and reordering
        /// them changes what is sent to native code.
        /// </summary>
        public enum mir_sdr_BandT : int
        {
            mir_sdr_BAND_AM_LO, mir_sdr_BAND_AM_MID, mir_sdr_BAND_AM_HI,
            mir_sdr_BAND_VHF, mir_sdr_BAND_3, mir_sdr_BAND_X,
            mir_sdr_BAND_4_5, mir_sdr_BAND_L
        }

        /// <summary>
        /// Each value is the bandwidth in kHz, which is the MHz figure in the name times 1000. For
        /// example, mir_sdr_BW_1_536 is 1536, which is 1.536 MHz.
        /// </summary>
        public enum mir_sdr_Bw_MHzT : int
        {

            mir_sdr_BW_0_200 = 200,
            mir_sdr_BW_0_300 = 300,
            mir_sdr_BW_0_600 = 600,
            mir_sdr_BW_1_536 = 1536,
            mir_sdr_BW_5_000 = 5000,
            mir_sdr_BW_6_000 = 6000,
            mir_sdr_BW_7_000 = 7000,
            mir_sdr_BW_8_000 = 8000,
        }

        /// <summary>
        /// Values are the intermediate frequency in kHz, with zero-IF as 0.
        /// </summary>
        public enum mir_sdr_If_kHzT : int
        {
            mir_sdr_IF_Zero = 0,
            mir_sdr_IF_0_450 = 450,
            mir_sdr_IF_1_620 = 1620,
            mir_sdr_IF_2_048 = 2048,
        }

        /// <summary>
        /// Implicitly numbered 0 to 4, so default(mir_sdr_LoModeT) is mir_sdr_LO_Undefined.
        /// </summary>
        public enum mir_sdr_LoModeT : int
        {
            mir_sdr_LO_Undefined,
            mir_sdr_LO_Auto,
            mir_sdr_LO_120MHz,
            mir_sdr_LO_144MHz,
            mir_sdr_LO_168MHz,
        }

        /// <summary>
        /// Compare results against mir_sdr_Success, since every other value is a distinct failure
        /// code.
        /// </summary>
        public enum mir_sdr_ErrT : int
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
        }

        /// <summary>
        /// Values are powers of two, so reasons can be combined with bitwise OR even without a
        /// Flags attribute. For example, CHANGE_GR | CHANGE_RF_FREQ gives 1 | 4 = 5.
        /// </summary>
        public enum mir_sdr_ReasonForReinitT : int
        {
            mir_sdr_CHANGE_NONE = 0,    // normal should never be seen
            mir_sdr_CHANGE_GR = 1,
            mir_sdr_CHANGE_FS_FREQ = 2,
            mir_sdr_CHANGE_RF_FREQ = 4,
            mir_sdr_CHANGE_BW_TYPE = 8,
            mir_sdr_CHANGE_IF_TYPE = 16,
            mir_sdr_CHANGE_LO_MODE = 32,
        }

        public enum mir_sdr_RSPII_AntennaSelectT : int
        {
            mir_sdr_RSPII_ANTENNA_A = 5,
            mir_sdr_RSPII_ANTENNA_B = 6,
        }

        /// <summary>
        /// 0 turns AGC off, and the other three values each select a rate.
        /// </summary>
        public enum mir_sdr_AgcControlT : int
        {
            mir_sdr_AGC_DISABLE = 0,
            mir_sdr_AGC_100HZ = 1,
            mir_sdr_AGC_50HZ = 2,
            mir_sdr_AGC_5HZ = 3
        }

        public enum mir_sdr_SetGrModeT : int
        {
            mir_sdr_USE_SET_GR = 0,
            mir_sdr_USE_SET_GR_ALT_MODE = 1,
            mir_sdr_USE_RSP_SET_GR = 2
        }

        /// <summary>
        /// Layout is sequential by default for a struct, so the field order and types must match
        /// the native record: two pointers, then two bytes.
        /// </summary>
        public struct mir_sdr_DeviceT
        {
            /// <summary>
            /// The strings stay as raw IntPtr fields, so the marshaler neither converts nor frees
            /// the memory they point to.
            /// </summary>
            readonly IntPtr SerNo;
            readonly IntPtr DevNm;
            public Byte hwVer;
            public Byte devAvail;

            public string GetDeviceName()
            {
                // Reads a null-terminated ANSI string at DevNm, and returns null when the pointer
                // is IntPtr.Zero.
                return Marshal.PtrToStringAnsi(DevNm);
            }

            public string GetSerialNumber()
            {
                return Marshal.PtrToStringAnsi(SerNo);
            }
        };

    }
}
