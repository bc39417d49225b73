/*
 * Drives an RTL-SDR receiver through librtlsdr's native functions. The constructor only stores
 * settings. StartSDR first calls InitSDR, which opens device 0, reports device details and sets
 * sample rate, gain and AGC. It then tunes the device and starts a highest-priority thread that
 * blocks in the native asynchronous read. Each native callback converts interleaved unsigned I/Q
 * bytes into two signed 16-bit arrays and hands them to SamplesAvailable. SetFrequency and
 * CloseSDR use the device handle that StartSDR opened, and that handle and the reader thread are
 * static, so all instances share them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ZalraVel
{
    public class RTLSDR : AbstractSDR
    {
        /// <summary>
        /// Every import below binds to this name, so the native library must be loadable under it
        /// at run time.
        /// </summary>
        public const string LibRtlSdr = "rtlsdr.dll";

        public int SamplingRateHz { get; private set; }

        public double FrequencyMHz { get; private set; }

        /// <summary>
        /// Chosen once at construction and applied only in InitSDR, so changing it needs a new
        /// instance and a restart.
        /// </summary>
        private readonly bool tunerAutomaticGain;
        private readonly bool rtlDigitalAGC;

        /// <summary>
        /// Nothing is opened here; StartSDR opens the first device and streams at this frequency
        /// and sample rate.
        /// </summary>
        public RTLSDR(double frequencyMHz, int samplingRateHz, bool tunerAutomaticGain, bool rtlDigitalAGC,
            SamplesAvailableDelegate samplesAvailable)
        {
            FrequencyMHz = frequencyMHz;
            SamplingRateHz = samplingRateHz;
            this.tunerAutomaticGain = tunerAutomaticGain;
            this.rtlDigitalAGC = rtlDigitalAGC;
            SamplesAvailable = samplesAvailable;

            // Set to the requested values, not to what the device later reports; SetFrequency
            // keeps the centre value in step, and nothing here updates the sampling rate.
            FinalSamplingRateHz = (uint)samplingRateHz;
            FinalCenterFrequencyMHz = frequencyMHz;
        }

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint rtlsdr_get_device_count();

        /// <summary>
        /// The native function returns a pointer to a C string, which rtlsdr_get_device_name
        /// converts.
        /// </summary>
        [DllImport(LibRtlSdr, EntryPoint = "rtlsdr_get_device_name", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr rtlsdr_get_device_name_native(uint index);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_get_device_usb_strings(uint index, StringBuilder manufact,
            StringBuilder product, StringBuilder serial);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_open(out IntPtr dev, uint index);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_close(IntPtr dev);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_xtal_freq(IntPtr dev, uint rtlFreq, uint tunerFreq);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_get_xtal_freq(IntPtr dev, out uint rtlFreq, out uint tunerFreq);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_get_usb_strings(IntPtr dev, StringBuilder manufact, StringBuilder product,
            StringBuilder serial);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_center_freq(IntPtr dev, uint freq);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint rtlsdr_get_center_freq(IntPtr dev);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_freq_correction(IntPtr dev, int ppm);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_get_freq_correction(IntPtr dev);

        /* gain */
        enum RtlSdrTunerType
        {
            /// <summary>
            /// Members take the values 0 to 6 in declaration order, so they must match the native
            /// tuner numbering; for an unmatched value Enum.GetName returns null and the status
            /// line shows no name.
            /// </summary>
            Unknown,
            E4000,
            FC0012,
            FC0013,
            FC2580,
            R820T,
            R828D
        }

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_get_tuner_gains(IntPtr dev, [In] [Out] int[] gains);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern RtlSdrTunerType rtlsdr_get_tuner_type(IntPtr dev);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_tuner_gain(IntPtr dev, int gain);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_get_tuner_gain(IntPtr dev);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_tuner_gain_mode(IntPtr dev, int manual);

        /* Sampling rate/quality */

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_agc_mode(IntPtr dev, int on); /* Set RTL’s digital AGC on/off */

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_direct_sampling(IntPtr dev, int on); /* On/off for RTL’s “Direct sampling mode” */

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_offset_tuning(IntPtr dev, int on);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_sample_rate(IntPtr dev, uint rate);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint rtlsdr_get_sample_rate(IntPtr dev);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_set_testmode(IntPtr dev, int on);

        /* streaming functions */
        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_reset_buffer(IntPtr dev);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_read_sync(IntPtr dev, short[] buf, int len, out int nRead);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void RtlSdrReadAsyncDelegate(byte* buf, uint len, IntPtr ctx);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_read_async(IntPtr dev, RtlSdrReadAsyncDelegate cb, IntPtr ctx, uint bufNum,
            uint bufLen);

        [DllImport(LibRtlSdr, CallingConvention = CallingConvention.Cdecl)]
        private static extern int rtlsdr_cancel_async(IntPtr dev);

        /// <summary>
        /// Static, so a second instance would overwrite the first one's thread and handle; rtlDev
        /// is written by rtlsdr_open in InitSDR and cleared in CloseSDR.
        /// </summary>
        private static Thread thread;
        private static IntPtr rtlDev;

        private static string rtlsdr_get_device_name(uint index)
        {
            // PtrToStringAnsi reads up to the terminating NUL and gives null for a zero pointer.
            return Marshal.PtrToStringAnsi(rtlsdr_get_device_name_native(index));
        }

        private void InitSDR()
        {
            // Checked before touching hardware because the read callback invokes this delegate
            // without a null check.
            if (SamplesAvailable == null) throw new Exception("Missing the samples available delegate for RTL-SDR init");

            var deviceCount = rtlsdr_get_device_count();
            if (deviceCount == 0) throw new Exception("No RTL-SDR devices found\r\n");

            // Names are only reported; the device opened below is always index 0.
            for (uint i = 0; i < deviceCount; i++)
            {
                string s = rtlsdr_get_device_name(i);
                ReportStatus?.Invoke("Device: " + s + "\r\n");
            }

            uint selectedDevice = 0;
            var v = rtlsdr_open(out rtlDev, selectedDevice);
            if (v != 0)
                throw new Exception("Could not open SDR device, error code: " + v + "\r\n");

            uint rtlFreq, tunerFreq;
            // The return code is ignored; the crystal frequencies are only reported.
            rtlsdr_get_xtal_freq(rtlDev, out rtlFreq, out tunerFreq);
            ReportStatus?.Invoke("xtal freqs [Hz]: " + rtlFreq + " " + tunerFreq + "\r\n");
            var t = rtlsdr_get_tuner_type(rtlDev);
            ReportStatus?.Invoke("Tuner type: " + Enum.GetName(typeof(RtlSdrTunerType), t) + "\r\n");

            if (rtlsdr_set_sample_rate(rtlDev, (uint) SamplingRateHz) != 0)
                throw new Exception("Could not set sample rate\r\n");

            // Reports the rate the device reports back, which can differ from the requested one.
            ReportStatus?.Invoke("Sample rate: " + rtlsdr_get_sample_rate(rtlDev) + "\r\n");
            // Each setting below throws on a nonzero result, and the device stays open when one
            // does, so only CloseSDR releases it.
            if (rtlsdr_set_testmode(rtlDev, 0) != 0) throw new Exception("Could not set test mode");
            // Gain mode 0 selects automatic tuner gain, 1 manual; the RTL digital AGC is separate.
            if (rtlsdr_set_tuner_gain_mode(rtlDev, tunerAutomaticGain ? 0 : 1) != 0) throw new Exception("Could not set tuner gain mode");
            if (rtlsdr_set_agc_mode(rtlDev, rtlDigitalAGC ? 1 : 0) != 0) throw new Exception("Could not set agc");
            // Direct sampling is off, so samples come through the tuner.
            if (rtlsdr_set_direct_sampling(rtlDev, 0) != 0) throw new Exception("Could not set direct sampling");
            // Clears the device buffer last in setup, right before StartSDR tunes and begins
            // reading.
            if (rtlsdr_reset_buffer(rtlDev) != 0) throw new Exception("Could not reset buffer");
        }

        private unsafe void ThreadMethod()
        {
            // Blocks until rtlsdr_cancel_async; the library calls RtlSdrReadAsync from within this
            // call, and buffer count and length of zero leave the library's defaults in effect.
            rtlsdr_read_async(rtlDev, RtlSdrReadAsync, IntPtr.Zero, 0, 0);
        }

        /// <summary>
        /// These buffers are reused across callbacks and replaced only when the sample count
        /// changes; the consumer gets pointers into them, so their contents are overwritten by the
        /// next callback.
        /// </summary>
        private unsafe GenericBufferUnsafe bufferI = null;
        private unsafe GenericBufferUnsafe bufferQ = null;
        private unsafe Int16* bufferPtrI = null;
        private unsafe Int16* bufferPtrQ = null;

        private unsafe void RtlSdrReadAsync(byte* buf, uint len, IntPtr ctx)
        {
            var sampleCount = len >> 1;
            if (bufferI == null || bufferI.Length != sampleCount)
            {
                // A count of zero or above one million delivers nothing for this block; the
                // previous buffers stay in place.
                if (sampleCount == 0 || sampleCount > 1000000)
                {
                    ReportError?.Invoke("Invalid sample count received: " + sampleCount);
                    return;
                }
                bufferI = GenericBufferUnsafe.Create((int)sampleCount, sizeof(Int16));
                bufferPtrI = (Int16*)(void*)bufferI;
                bufferQ = GenericBufferUnsafe.Create((int)sampleCount, sizeof(Int16));
                bufferPtrQ = (Int16*)(void*)bufferQ;
            }

            // Bytes are unsigned around 127, so 255 becomes 128, 127 becomes 0 and 0 becomes -127.
            for (uint i = 0; i < sampleCount; i++)
            {
                // probably don't need volk at such low sampling rates:
                // https://sdr.osmocom.org/trac/wiki/rtl-sdr#UsingVOLKinGNURadiotoimprovethespeeddrastically
                *(bufferPtrI + i) = (Int16)((*buf++) - 127);
                *(bufferPtrQ + i) = (Int16)((*buf++) - 127);
            }
            // Runs synchronously on the reader thread, so a slow consumer delays the next native
            // callback.
            SamplesAvailable(bufferPtrI, bufferPtrQ, sampleCount);
        }

        public override void StartSDR()
        {
            InitSDR();
            // The MHz value is scaled to whole hertz and truncated, e.g. 100.5 becomes 100500000.
            if (rtlsdr_set_center_freq(rtlDev, (uint) (FrequencyMHz * 1000000)) != 0)
                throw new Exception("Could not set center frequency\r\n");
            ReportStatus?.Invoke("Center freq: " + rtlsdr_get_center_freq(rtlDev) + "\r\n");

            // The thread is created only after setup and tuning succeed, so a failed start leaves
            // thread unset.
            thread = new Thread(ThreadMethod)
            {
                Priority = ThreadPriority.Highest
            };
            thread.Start();

            ReportStatus?.Invoke("Started RTL-SDR\r\n");
        }

        public override void SetFrequency(double frequencyMHz)
        {
            // Works while streaming but needs the handle opened by StartSDR; on failure the stored
            // frequencies keep their old values because the assignments come after the throw.
            if (rtlsdr_set_center_freq(rtlDev, (uint) (frequencyMHz * 1000000)) != 0)
                throw new Exception("Could not set center frequency\r\n");
            ReportStatus?.Invoke("Center freq: " + rtlsdr_get_center_freq(rtlDev) + "\r\n");
            FrequencyMHz = frequencyMHz;
            FinalCenterFrequencyMHz = frequencyMHz;
        }

        public override void CloseSDR()
        {
            // Cancelling first makes the blocking read return so Join can complete; the handle is
            // closed only after the reader has exited. There is no reader when the start failed
            // before it, and the closed handle is cleared so a later failed start cannot close it
            // again.
            rtlsdr_cancel_async(rtlDev);
            thread?.Join();
            rtlsdr_close(rtlDev);
            rtlDev = IntPtr.Zero;
            ReportStatus?.Invoke("Stopped/closed RTL-SDR\r\n");
        }
    }
}
