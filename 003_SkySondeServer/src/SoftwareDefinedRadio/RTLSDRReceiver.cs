using NWaves.Filters.Base;
using System;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    public class RTLSDRReceiver : SDRReceiver
    {
        NWaves.Filters.Base.FirFilter receiverSideDecimFilterI;
        NWaves.Filters.Base.FirFilter receiverSideDecimFilterQ;
        private int decimCount;
        private ZalraVel.RTLSDR rtlsdr;

        /// <summary>
        /// This must match the divide-by-four in ProcessSamples, since downstream code treats this
        /// as the rate of the samples it receives.
        /// </summary>
        public override double FinalSamplingRateHz { get => SDR.FinalSamplingRateHz / 4u; }

        /// <summary>
        /// Filtering runs on every input sample so that each filter's history stays continuous.
        /// Only the output is thinned, keeping samples where decimCount was 0, 4, 8 and so on.
        /// </summary>
        private unsafe void ProcessSamples(short* buffI, short* buffQ, uint length)
        {
            for (uint i = 0; i < length; i++)
            {
                float I = *(buffI + i);
                float Q = *(buffQ + i);

                I = receiverSideDecimFilterI.Process(I);
                Q = receiverSideDecimFilterQ.Process(Q);

                if (decimCount++ % 4 == 0)
                {
                    ProcessSample(I, Q);
                }
            }
        }

        public unsafe RTLSDRReceiver(double initialFrequencyMHz, UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackAFSK, UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackBFSK, UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback)
            : base(byteReceivedCallbackAFSK, byteReceivedCallbackBFSK, reportStatusCallback, reportErrorCallback)
        {
            SDRName = "RTL-SDR";

            rtlsdr = new ZalraVel.RTLSDR(initialFrequencyMHz, 2000000, true, true, ProcessSamples);
            rtlsdr.ReportStatus = reportStatusCallback.Invoke;
            rtlsdr.ReportError = reportErrorCallback.Invoke;

            SDR = rtlsdr;

            // The cutoff is a quarter of the rate divided by two, which is the Nyquist limit after
            // decimation by four. For example, a 2,000,000 Hz input rate gives a 250 kHz cutoff
            // and a 500 kHz output rate.
            double[] b = GenericSDR.CalcLowpassFilterMathDotNet(rtlsdr.FinalSamplingRateHz, rtlsdr.FinalSamplingRateHz / 4.0 / 2.0, 41, new MathNet.Filtering.Windowing.BlackmanWindow());

            receiverSideDecimFilterI = new NWaves.Filters.Base.FirFilter(b);
            receiverSideDecimFilterQ = new NWaves.Filters.Base.FirFilter(b);
        }

        public override void SetCenterFrequency(double frequencyMHz)
        {
            try
            {
                // Any failure, whether from this range check or from the base call, is reported
                // and swallowed, so callers never see an exception.
                if (frequencyMHz < 25 || frequencyMHz > 1750)
                {
                    throw new Exception("Out of range frequency value for RTL-SDR");
                }

                base.SetCenterFrequency(frequencyMHz);
            }
            catch (Exception ex)
            {
                ErrorStatusHandler.ReportError($"Failed to set frequency {frequencyMHz} MHz: {ex.Message}");
            }
        }
    }
}
