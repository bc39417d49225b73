/*
 * Declares the native entry points of sdrplay_api.dll as P/Invoke imports and copies its enums and
 * structs field for field, so managed code can call the API and read or write its parameter blocks
 * through raw pointers. Calls are linked by handle: GetDevices fills sdrplay_api_DeviceT entries,
 * and each entry's dev field is what GetDeviceParams, Init, Update, Uninit and GetLastError take.
 * GetDeviceParams yields a pointer to a block of three further pointers, which lead to a
 * DevParamsT and to RxChannelParamsT blocks. After those blocks are edited, Update names the
 * changed fields by flag bits, and sample blocks and events come back through the delegates handed
 * to Init.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalraVel.SDRplayAPIv3
{
    // Bindings of the SDRplay API 3.09 (sdrplay_api.dll), one static class per header, laid out
    // as the headers lay them out for 32-bit Windows. SDRplayV3.StartSDR checks the struct sizes
    // before the first call.

    /// <summary>
    /// sdrplay_api.h: entry points, error codes, device enumeration and update reasons
    /// </summary>
    public static class SDRplayAPI
    {
        /// <summary>
        /// The name is resolved when any import below is first called, not when the class loads, so
        /// a missing sdrplay_api.dll shows up as a DllNotFoundException at that first call; every
        /// import declares Cdecl, so the caller cleans the stack as the native side expects.
        /// </summary>
        private const string DLL_FILENAME = "sdrplay_api.dll";

        /// <summary>
        /// Every entry point returns this type, and only Success is 0. An int the API returns that
        /// has no name here still casts to the enum without error; its ToString then prints just
        /// the number.
        /// </summary>
        public enum sdrplay_api_ErrT : int
        {
            sdrplay_api_Success = 0,
            sdrplay_api_Fail = 1,
            sdrplay_api_InvalidParam = 2,
            sdrplay_api_OutOfRange = 3,
            sdrplay_api_GainUpdateError = 4,
            sdrplay_api_RfUpdateError = 5,
            sdrplay_api_FsUpdateError = 6,
            sdrplay_api_HwError = 7,
            sdrplay_api_AliasingError = 8,
            sdrplay_api_AlreadyInitialised = 9,
            sdrplay_api_NotInitialised = 10,
            sdrplay_api_NotEnabled = 11,
            sdrplay_api_HwVerError = 12,
            sdrplay_api_OutOfMemError = 13,
            sdrplay_api_ServiceNotResponding = 14,
            sdrplay_api_StartPending = 15,
            sdrplay_api_StopPending = 16,
            sdrplay_api_InvalidMode = 17,
            sdrplay_api_FailedVerification1 = 18,
            sdrplay_api_FailedVerification2 = 19,
            sdrplay_api_FailedVerification3 = 20,
            sdrplay_api_FailedVerification4 = 21,
            sdrplay_api_FailedVerification5 = 22,
            sdrplay_api_FailedVerification6 = 23,
            sdrplay_api_InvalidServiceVersion = 24
        }

        /// <summary>
        /// Single bits; the top one does not fit a signed int.
        /// </summary>
        public enum sdrplay_api_ReasonForUpdateT : uint
        {
            /// <summary>
            /// Each value is one bit, so several changes are named in one Update call by bitwise
            /// OR, e.g. Update_Tuner_Gr | Update_Tuner_Frf = 0x00008000 | 0x00020000 = 0x00028000;
            /// with no [Flags] attribute, ToString of that combination prints 163840 rather than
            /// the two names.
            /// </summary>
            sdrplay_api_Update_None = 0x00000000,
            sdrplay_api_Update_Dev_Fs = 0x00000001,
            sdrplay_api_Update_Dev_Ppm = 0x00000002,
            sdrplay_api_Update_Dev_SyncUpdate = 0x00000004,
            sdrplay_api_Update_Dev_ResetFlags = 0x00000008,
            sdrplay_api_Update_Rsp1a_BiasTControl = 0x00000010,
            sdrplay_api_Update_Rsp1a_RfNotchControl = 0x00000020,
            sdrplay_api_Update_Rsp1a_RfDabNotchControl = 0x00000040,
            sdrplay_api_Update_Rsp2_BiasTControl = 0x00000080,
            sdrplay_api_Update_Rsp2_AmPortSelect = 0x00000100,
            sdrplay_api_Update_Rsp2_AntennaControl = 0x00000200,
            sdrplay_api_Update_Rsp2_RfNotchControl = 0x00000400,
            sdrplay_api_Update_Rsp2_ExtRefControl = 0x00000800,
            sdrplay_api_Update_RspDuo_ExtRefControl = 0x00001000,
            sdrplay_api_Update_Master_Spare_1 = 0x00002000,
            sdrplay_api_Update_Master_Spare_2 = 0x00004000,
            sdrplay_api_Update_Tuner_Gr = 0x00008000,
            sdrplay_api_Update_Tuner_GrLimits = 0x00010000,
            sdrplay_api_Update_Tuner_Frf = 0x00020000,
            sdrplay_api_Update_Tuner_BwType = 0x00040000,
            sdrplay_api_Update_Tuner_IfType = 0x00080000,
            sdrplay_api_Update_Tuner_DcOffset = 0x00100000,
            sdrplay_api_Update_Tuner_LoMode = 0x00200000,
            sdrplay_api_Update_Ctrl_DCoffsetIQimbalance = 0x00400000,
            sdrplay_api_Update_Ctrl_Decimation = 0x00800000,
            sdrplay_api_Update_Ctrl_Agc = 0x01000000,
            sdrplay_api_Update_Ctrl_AdsbMode = 0x02000000,
            sdrplay_api_Update_Ctrl_OverloadMsgAck = 0x04000000,
            sdrplay_api_Update_RspDuo_BiasTControl = 0x08000000,
            sdrplay_api_Update_RspDuo_AmPortSelect = 0x10000000,
            sdrplay_api_Update_RspDuo_Tuner1AmNotchControl = 0x20000000,
            sdrplay_api_Update_RspDuo_RfNotchControl = 0x40000000,
            sdrplay_api_Update_RspDuo_RfDabNotchControl = 0x80000000
        }

        /// <summary>
        /// This is a second, separate flag word passed as Update's fourth argument; its bits start
        /// again at 0x00000001, so a value here never means the same as the equal value in the
        /// first word, and Update_Ext1_None is passed when only the first word names a change.
        /// </summary>
        public enum sdrplay_api_ReasonForUpdateExtension1T : uint
        {
            sdrplay_api_Update_Ext1_None = 0x00000000,
            sdrplay_api_Update_RspDx_HdrEnable = 0x00000001,
            sdrplay_api_Update_RspDx_BiasTControl = 0x00000002,
            sdrplay_api_Update_RspDx_AntennaControl = 0x00000004,
            sdrplay_api_Update_RspDx_RfNotchControl = 0x00000008,
            sdrplay_api_Update_RspDx_RfDabNotchControl = 0x00000010,
            sdrplay_api_Update_RspDx_HdrBw = 0x00000020
        }

        /// <summary>
        /// One entry of the device list; dev is the handle every later call takes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct sdrplay_api_DeviceT
        {
            /// <summary>
            /// With CharSet.Ansi each char marshals as one byte, so SerNo fills 64 bytes at offset
            /// 0 and the marshaller always fills all 64 slots; trim at the first '\0' to get the
            /// serial as a string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public char[] SerNo;
            /// <summary>
            /// In a 32-bit process hwVer sits at offset 64, padding moves the four-byte tuner enum
            /// to 68, rspDuoMode sits at 72 and valid at 76, padding moves the double to 80, dev
            /// sits at 88, and the struct rounds up to 96 bytes.
            /// </summary>
            public byte hwVer;
            public SDRplayAPI_Tuner.sdrplay_api_TunerSelectT tuner;
            public SDRplayAPI_RSPduo.sdrplay_api_RspDuoModeT rspDuoMode;
            /// <summary>
            /// byte keeps the native one-byte width; a bool here would marshal as four bytes and
            /// shift every later field.
            /// </summary>
            public byte valid;
            public double rspDuoSampleFreq;
            /// <summary>
            /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offsets and the
            /// 96-byte size given for this struct hold only in 32-bit.
            /// </summary>
            public IntPtr dev;
        }

        /// <summary>
        /// Three pointers into driver-owned parameter blocks, 12 bytes in a 32-bit process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_DeviceParamsT
        {
            /// <summary>
            /// Each pointer is read with Marshal.PtrToStructure into a DevParamsT or an
            /// RxChannelParamsT; that gives a copy, so an edit reaches the driver only once written
            /// back with Marshal.StructureToPtr or through an unsafe pointer before Update. In a
            /// 64-bit process this block is 24 bytes.
            /// </summary>
            public IntPtr devParams;
            public IntPtr rxChannelA;
            public IntPtr rxChannelB;
        }

        /// <summary>
        /// Two 256-byte Ansi buffers, a four-byte line number at offset 512 and a 1024-byte buffer,
        /// 1540 bytes in all; read it from a nonzero GetLastError result with
        /// Marshal.PtrToStructure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct sdrplay_api_ErrorInfoT
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public char[] file;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public char[] function;
            public int line;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public char[] message;
        }

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_Open();

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_Close();

        /// <summary>
        /// apiVer is written by the native side through a pointer to a four-byte float.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_ApiVersion(out float apiVer);

        /// <summary>
        /// Neither this nor UnlockDeviceApi takes a device handle.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_LockDeviceApi();

        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_UnlockDeviceApi();

        /// <summary>
        /// [In, Out] makes the marshaller copy the array into native memory before the call and
        /// copy the entries back after it, so the caller allocates the array and maxDevs must not
        /// exceed its length; numDevs reports how many of the entries to read.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_GetDevices([In, Out] sdrplay_api_DeviceT[] devices, out uint numDevs, uint maxDevs);

        /// <summary>
        /// ref passes the struct in and copies it back on return, so any field the API changes
        /// shows in the caller's variable; pass an entry taken from the GetDevices array.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_SelectDevice(ref sdrplay_api_DeviceT device);

        /// <summary>
        /// Takes the same entry that was given to SelectDevice.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_ReleaseDevice(ref sdrplay_api_DeviceT device);

        /// <summary>
        /// Returns a pointer to a static ANSI string owned by the API.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr sdrplay_api_GetErrorString(sdrplay_api_ErrT err);

        /// <summary>
        /// Returns a pointer to an sdrplay_api_ErrorInfoT, or zero when there is none.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr sdrplay_api_GetLastError(IntPtr device);

        /// <summary>
        /// deviceParams receives a pointer to an sdrplay_api_DeviceParamsT in driver memory, which
        /// is read with Marshal.PtrToStructure before its three pointers are followed.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_GetDeviceParams(IntPtr dev, out IntPtr deviceParams);

        /// <summary>
        /// The API keeps the callback pointers until Uninit, so the delegates must stay referenced.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_Init(IntPtr dev, ref SDRplayAPI_Callback.sdrplay_api_CallbackFnsT callbackFns, IntPtr cbContext);

        /// <summary>
        /// Takes the same dev handle that was given to Init.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_Uninit(IntPtr dev);

        /// <summary>
        /// tuner chooses the channel whose block holds the changes, and the two flag words name
        /// which fields changed, e.g. Update_Tuner_Gr | Update_Tuner_Frf together with
        /// Update_Ext1_None.
        /// </summary>
        [DllImport(DLL_FILENAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern sdrplay_api_ErrT sdrplay_api_Update(IntPtr dev, SDRplayAPI_Tuner.sdrplay_api_TunerSelectT tuner,
            sdrplay_api_ReasonForUpdateT reasonForUpdate, sdrplay_api_ReasonForUpdateExtension1T reasonForUpdateExt1);
    }

    /// <summary>
    /// sdrplay_api_callback.h: stream and event callbacks and their parameters
    /// </summary>
    public static class SDRplayAPI_Callback
    {
        /// <summary>
        /// Reached through the powerOverloadParams member of sdrplay_api_EventParamsT.
        /// </summary>
        public enum sdrplay_api_PowerOverloadChangeT : int
        {
            sdrplay_api_Overload_Detected = 0,
            sdrplay_api_Overload_Corrected = 1
        }

        /// <summary>
        /// Reached through the rspDuoModeParams member of sdrplay_api_EventParamsT.
        /// </summary>
        public enum sdrplay_api_RspDuoModeChangeT : int
        {
            sdrplay_api_MasterInitialised = 0,
            sdrplay_api_SlaveAttached = 1,
            sdrplay_api_SlaveDetached = 2,
            sdrplay_api_SlaveInitialised = 3,
            sdrplay_api_SlaveUninitialised = 4,
            sdrplay_api_MasterDllDisappeared = 5,
            sdrplay_api_SlaveDllDisappeared = 6
        }

        /// <summary>
        /// The event callback gets this to choose which member of its sdrplay_api_EventParamsT to
        /// read.
        /// </summary>
        public enum sdrplay_api_EventT : int
        {
            sdrplay_api_GainChange = 0,
            sdrplay_api_PowerOverloadChange = 1,
            sdrplay_api_DeviceRemoved = 2,
            sdrplay_api_RspDuoModeChange = 3
        }

        /// <summary>
        /// Two uints at offsets 0 and 4 and a double at 8, 16 bytes; this is the largest member of
        /// the union, so it sets the union's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_GainCbParamT
        {
            public uint gRdB;
            public uint lnaGRdB;
            public double currGain;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_PowerOverloadCbParamT
        {
            public sdrplay_api_PowerOverloadChangeT powerOverloadChangeType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_RspDuoModeCbParamT
        {
            public sdrplay_api_RspDuoModeChangeT modeChangeType;
        }

        /// <summary>
        /// A union: which member is valid depends on the event.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct sdrplay_api_EventParamsT
        {
            /// <summary>
            /// All three members start at offset 0, so they share the same bytes: reading
            /// powerOverloadParams during a gain event returns gRdB's bits as the enum, e.g. a gRdB
            /// of 40 reads as an enum value of 40, which has no name.
            /// </summary>
            [FieldOffset(0)] public sdrplay_api_GainCbParamT gainParams;
            [FieldOffset(0)] public sdrplay_api_PowerOverloadCbParamT powerOverloadParams;
            [FieldOffset(0)] public sdrplay_api_RspDuoModeCbParamT rspDuoModeParams;
        }

        /// <summary>
        /// Five four-byte fields with no padding, 20 bytes; numSamples appears both here and as a
        /// separate callback argument.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_StreamCbParamsT
        {
            public uint firstSampleNum;
            public int grChanged;
            public int rfChanged;
            public int fsChanged;
            public uint numSamples;
        }

        /// <summary>
        /// The Cdecl attribute must match how the native side calls the pointer; xi and xq are raw
        /// pointers that are only good during the call, and Params arrives by ref as a pointer into
        /// native memory.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate void sdrplay_api_StreamCallback_t(short* xi, short* xq, ref sdrplay_api_StreamCbParamsT Params,
            uint numSamples, uint reset, IntPtr cbContext);

        /// <summary>
        /// Params arrives by ref as a pointer to the 16-byte union.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void sdrplay_api_EventCallback_t(sdrplay_api_EventT eventId, SDRplayAPI_Tuner.sdrplay_api_TunerSelectT tuner,
            ref sdrplay_api_EventParamsT Params, IntPtr cbContext);

        /// <summary>
        /// Each delegate field marshals as a function pointer and a null field as a null pointer;
        /// the order stream A, stream B, event must match the native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_CallbackFnsT
        {
            public sdrplay_api_StreamCallback_t StreamACbFn;
            public sdrplay_api_StreamCallback_t StreamBCbFn;
            public sdrplay_api_EventCallback_t EventCbFn;
        }
    }

    /// <summary>
    /// sdrplay_api_tuner.h: bandwidth, IF, LO, gain and RF settings of one tuner
    /// </summary>
    public static class SDRplayAPI_Tuner
    {
        /// <summary>
        /// Each value is the figure in its name times 1000, e.g. BW_1_536 = 1536 and BW_8_000 =
        /// 8000.
        /// </summary>
        public enum sdrplay_api_Bw_MHzT : int
        {
            sdrplay_api_BW_Undefined = 0,
            sdrplay_api_BW_0_200 = 200,
            sdrplay_api_BW_0_300 = 300,
            sdrplay_api_BW_0_600 = 600,
            sdrplay_api_BW_1_536 = 1536,
            sdrplay_api_BW_5_000 = 5000,
            sdrplay_api_BW_6_000 = 6000,
            sdrplay_api_BW_7_000 = 7000,
            sdrplay_api_BW_8_000 = 8000
        }

        /// <summary>
        /// Undefined is -1, so default(sdrplay_api_If_kHzT), which is 0, is IF_Zero and not
        /// Undefined.
        /// </summary>
        public enum sdrplay_api_If_kHzT : int
        {
            sdrplay_api_IF_Undefined = -1,
            sdrplay_api_IF_Zero = 0,
            sdrplay_api_IF_450 = 450,
            sdrplay_api_IF_1_620 = 1620,
            sdrplay_api_IF_2_048 = 2048
        }

        /// <summary>
        /// Undefined is 0, so the default of this enum is Undefined.
        /// </summary>
        public enum sdrplay_api_LoModeT : int
        {
            sdrplay_api_LO_Undefined = 0,
            sdrplay_api_LO_Auto = 1,
            sdrplay_api_LO_120MHz = 2,
            sdrplay_api_LO_144MHz = 3,
            sdrplay_api_LO_168MHz = 4
        }

        public enum sdrplay_api_MinGainReductionT : int
        {
            sdrplay_api_EXTENDED_MIN_GR = 0,
            sdrplay_api_NORMAL_MIN_GR = 20
        }

        /// <summary>
        /// Both = 3 = Tuner_A (1) | Tuner_B (2), so (t &amp; Tuner_A) != 0 holds for A and for Both
        /// even though the enum has no [Flags] attribute.
        /// </summary>
        public enum sdrplay_api_TunerSelectT : int
        {
            sdrplay_api_Tuner_Neither = 0,
            sdrplay_api_Tuner_A = 1,
            sdrplay_api_Tuner_B = 2,
            sdrplay_api_Tuner_Both = 3
        }

        /// <summary>
        /// Three floats, 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_GainValuesT
        {
            public float curr;
            public float max;
            public float min;
        }

        /// <summary>
        /// gRdB at 0, LNAstate at 4, syncUpdate at 5, two padding bytes, minGr at 8 and gainVals at
        /// 12, 24 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_GainT
        {
            public int gRdB;
            public byte LNAstate;
            public byte syncUpdate;
            public sdrplay_api_MinGainReductionT minGr;
            public sdrplay_api_GainValuesT gainVals;
        }

        /// <summary>
        /// A double plus one byte, padded to 16 bytes and aligned to 8, which is why it starts at
        /// offset 40 inside sdrplay_api_TunerParamsT rather than 36.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_RfFreqT
        {
            public double rfHz;
            public byte syncUpdate;
        }

        /// <summary>
        /// Two bytes, then padding so trackTime starts at 4; 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_DcOffsetTunerT
        {
            public byte dcCal;
            public byte speedUp;
            public int trackTime;
            public int refreshRateTime;
        }

        /// <summary>
        /// bwType at 0, ifType at 4, loMode at 8, gain over 12 to 35, four padding bytes, rfFreq
        /// over 40 to 55, dcOffsetTuner over 56 to 67, then rounded up to 72 bytes for the double's
        /// alignment.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_TunerParamsT
        {
            public sdrplay_api_Bw_MHzT bwType;
            public sdrplay_api_If_kHzT ifType;
            public sdrplay_api_LoModeT loMode;
            public sdrplay_api_GainT gain;
            public sdrplay_api_RfFreqT rfFreq;
            public sdrplay_api_DcOffsetTunerT dcOffsetTuner;
        }
    }

    /// <summary>
    /// sdrplay_api_control.h: DC offset, decimation and AGC settings of one tuner
    /// </summary>
    public static class SDRplayAPI_Control
    {
        public enum sdrplay_api_AgcControlT : int
        {
            sdrplay_api_AGC_DISABLE = 0,
            sdrplay_api_AGC_100HZ = 1,
            sdrplay_api_AGC_50HZ = 2,
            sdrplay_api_AGC_5HZ = 3,
            sdrplay_api_AGC_CTRL_EN = 4
        }

        public enum sdrplay_api_AdsbModeT : int
        {
            sdrplay_api_ADSB_DECIMATION = 0,
            sdrplay_api_ADSB_NO_DECIMATION_LOWPASS = 1,
            sdrplay_api_ADSB_NO_DECIMATION_BANDPASS_2MHZ = 2,
            sdrplay_api_ADSB_NO_DECIMATION_BANDPASS_3MHZ = 3
        }

        /// <summary>
        /// Two one-byte fields, 2 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_DcOffsetT
        {
            public byte DCenable;
            public byte IQenable;
        }

        /// <summary>
        /// Three one-byte fields, 3 bytes, so the AgcT that follows in sdrplay_api_ControlParamsT
        /// is padded from offset 5 to 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_DecimationT
        {
            public byte enable;
            public byte decimationFactor;
            public byte wideBandSignal;
        }

        /// <summary>
        /// enable at 0, setPoint_dBfs at 4, four ushorts over 8 to 15 and syncUpdate at 16, 20
        /// bytes; syncUpdate here is a four-byte int, unlike the one-byte syncUpdate fields in
        /// other structs, and that width has to stay.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_AgcT
        {
            public sdrplay_api_AgcControlT enable;
            public int setPoint_dBfs;
            public ushort attack_ms;
            public ushort decay_ms;
            public ushort decay_delay_ms;
            public ushort decay_threshold_dB;
            public int syncUpdate;
        }

        /// <summary>
        /// dcOffset over 0 to 1, decimation over 2 to 4, padding, agc over 8 to 27 and adsbMode at
        /// 28, 32 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_ControlParamsT
        {
            public sdrplay_api_DcOffsetT dcOffset;
            public sdrplay_api_DecimationT decimation;
            public sdrplay_api_AgcT agc;
            public sdrplay_api_AdsbModeT adsbMode;
        }
    }

    /// <summary>
    /// sdrplay_api_rx_channel.h: everything set per tuner
    /// </summary>
    public static class SDRplayAPI_RXChannel
    {
        /// <summary>
        /// One byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_Rsp1aTunerParamsT
        {
            public byte biasTEnable;
        }

        /// <summary>
        /// 144 bytes in a 32-bit process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_RxChannelParamsT
        {
            /// <summary>
            /// tunerParams at 0, ctrlParams at 72, rsp1aTunerParams at 104, rsp2TunerParams at 108,
            /// rspDuoTunerParams at 124 and rspDxTunerParams at 136, ending at 140 before padding
            /// to a multiple of 8.
            /// </summary>
            public SDRplayAPI_Tuner.sdrplay_api_TunerParamsT tunerParams;
            public SDRplayAPI_Control.sdrplay_api_ControlParamsT ctrlParams;
            public sdrplay_api_Rsp1aTunerParamsT rsp1aTunerParams;
            public SDRplayAPI_RSP2.sdrplay_api_Rsp2TunerParamsT rsp2TunerParams;
            public SDRplayAPI_RSPduo.sdrplay_api_RspDuoTunerParamsT rspDuoTunerParams;
            public SDRplayAPI_RSPdx.sdrplay_api_RspDxTunerParamsT rspDxTunerParams;
        }
    }

    /// <summary>
    /// sdrplay_api_dev.h: everything set per device rather than per tuner
    /// </summary>
    public static class SDRplayAPI_Dev
    {
        public enum sdrplay_api_TransferModeT : int
        {
            sdrplay_api_ISOCH = 0,
            sdrplay_api_BULK = 1
        }

        /// <summary>
        /// A double and two bytes padded to 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_FsFreqT
        {
            public double fsHz;
            public byte syncUpdate;
            public byte reCal;
        }

        /// <summary>
        /// Two uints, 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_SyncUpdateT
        {
            public uint sampleNum;
            public uint period;
        }

        /// <summary>
        /// Three one-byte fields, 3 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_ResetFlagsT
        {
            public byte resetGainUpdate;
            public byte resetRfUpdate;
            public byte resetFsUpdate;
        }

        /// <summary>
        /// Two one-byte fields, 2 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_Rsp1aParamsT
        {
            public byte rfNotchEnable;
            public byte rfDabNotchEnable;
        }

        /// <summary>
        /// 64 bytes in a 32-bit process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_DevParamsT
        {
            /// <summary>
            /// ppm at 0, fsFreq at 8, syncUpdate at 24, resetFlags at 32, mode at 36, samplesPerPkt
            /// at 40, rsp1aParams at 44, rsp2Params at 46, rspDuoParams at 48 and rspDxParams at
            /// 52, ending at 64.
            /// </summary>
            public double ppm;
            public sdrplay_api_FsFreqT fsFreq;
            public sdrplay_api_SyncUpdateT syncUpdate;
            public sdrplay_api_ResetFlagsT resetFlags;
            public sdrplay_api_TransferModeT mode;
            public uint samplesPerPkt;
            public sdrplay_api_Rsp1aParamsT rsp1aParams;
            public SDRplayAPI_RSP2.sdrplay_api_Rsp2ParamsT rsp2Params;
            public SDRplayAPI_RSPduo.sdrplay_api_RspDuoParamsT rspDuoParams;
            public SDRplayAPI_RSPdx.sdrplay_api_RspDxParamsT rspDxParams;
        }
    }

    /// <summary>
    /// sdrplay_api_rspDuo.h
    /// </summary>
    public static class SDRplayAPI_RSPduo
    {
        /// <summary>
        /// Besides Unknown = 0 the values are single bits 1, 2, 4 and 8, so no value is 3.
        /// </summary>
        public enum sdrplay_api_RspDuoModeT : int
        {
            sdrplay_api_RspDuoMode_Unknown = 0,
            sdrplay_api_RspDuoMode_Single_Tuner = 1,
            sdrplay_api_RspDuoMode_Dual_Tuner = 2,
            sdrplay_api_RspDuoMode_Master = 4,
            sdrplay_api_RspDuoMode_Slave = 8
        }

        /// <summary>
        /// AMPORT_1 is 1 and AMPORT_2 is 0, so the default of this enum is AMPORT_2; the explicit
        /// values keep the marshalled numbers fixed even if the members are reordered.
        /// </summary>
        public enum sdrplay_api_RspDuo_AmPortSelectT : int
        {
            sdrplay_api_RspDuo_AMPORT_1 = 1,
            sdrplay_api_RspDuo_AMPORT_2 = 0
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_RspDuoParamsT
        {
            /// <summary>
            /// extRefOutputEn is a four-byte int here but a single byte in sdrplay_api_Rsp2ParamsT;
            /// each width has to stay as declared.
            /// </summary>
            public int extRefOutputEn;
        }

        /// <summary>
        /// biasTEnable at 0, tuner1AmPortSel at 4 and three bytes over 8 to 10, padded to 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_RspDuoTunerParamsT
        {
            public byte biasTEnable;
            public sdrplay_api_RspDuo_AmPortSelectT tuner1AmPortSel;
            public byte tuner1AmNotchEnable;
            public byte rfNotchEnable;
            public byte rfDabNotchEnable;
        }
    }

    /// <summary>
    /// sdrplay_api_rsp2.h
    /// </summary>
    public static class SDRplayAPI_RSP2
    {
        /// <summary>
        /// Values are 5 and 6, so default(sdrplay_api_Rsp2_AntennaSelectT), which is 0, matches no
        /// named antenna.
        /// </summary>
        public enum sdrplay_api_Rsp2_AntennaSelectT : int
        {
            sdrplay_api_Rsp2_ANTENNA_A = 5,
            sdrplay_api_Rsp2_ANTENNA_B = 6
        }

        /// <summary>
        /// As with the RSPduo port enum, AMPORT_2 is 0 and is therefore the default.
        /// </summary>
        public enum sdrplay_api_Rsp2_AmPortSelectT : int
        {
            sdrplay_api_Rsp2_AMPORT_1 = 1,
            sdrplay_api_Rsp2_AMPORT_2 = 0
        }

        /// <summary>
        /// One byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_Rsp2ParamsT
        {
            public byte extRefOutputEn;
        }

        /// <summary>
        /// biasTEnable at 0, amPortSel at 4, antennaSel at 8 and rfNotchEnable at 12, padded to 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_Rsp2TunerParamsT
        {
            public byte biasTEnable;
            public sdrplay_api_Rsp2_AmPortSelectT amPortSel;
            public sdrplay_api_Rsp2_AntennaSelectT antennaSel;
            public byte rfNotchEnable;
        }
    }

    /// <summary>
    /// sdrplay_api_rspDx.h
    /// </summary>
    public static class SDRplayAPI_RSPdx
    {
        /// <summary>
        /// ANTENNA_A is 0, so it is the default of this enum.
        /// </summary>
        public enum sdrplay_api_RspDx_AntennaSelectT : int
        {
            sdrplay_api_RspDx_ANTENNA_A = 0,
            sdrplay_api_RspDx_ANTENNA_B = 1,
            sdrplay_api_RspDx_ANTENNA_C = 2
        }

        public enum sdrplay_api_RspDx_HdrModeBwT : int
        {
            sdrplay_api_RspDx_HDRMODE_BW_0_200 = 0,
            sdrplay_api_RspDx_HDRMODE_BW_0_500 = 1,
            sdrplay_api_RspDx_HDRMODE_BW_1_200 = 2,
            sdrplay_api_RspDx_HDRMODE_BW_1_700 = 3
        }

        /// <summary>
        /// Two bytes, antennaSel at 4 and two bytes at 8 and 9, padded to 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_RspDxParamsT
        {
            public byte hdrEnable;
            public byte biasTEnable;
            public sdrplay_api_RspDx_AntennaSelectT antennaSel;
            public byte rfNotchEnable;
            public byte rfDabNotchEnable;
        }

        /// <summary>
        /// A single four-byte enum.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct sdrplay_api_RspDxTunerParamsT
        {
            public sdrplay_api_RspDx_HdrModeBwT hdrBw;
        }
    }
}
