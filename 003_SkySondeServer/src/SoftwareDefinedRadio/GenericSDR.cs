using MathNet.Filtering.FIR;
using MathNet.Filtering.Windowing;
using System.Linq;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    public abstract class GenericSDR
    {
        public int SamplingRateHz { get; set; }

        public double FrequencyMHz { get; set; }

        public unsafe delegate void SamplesAvailableDelegate(short* bufferI, short* bufferQ, uint length);

        public unsafe SamplesAvailableDelegate SamplesAvailable { protected get; set; }

        public UsefulDelegates.ReportMessageDelegate ReportMessage { protected get; set; }

        public static double[] CalcLowpassFilterMathDotNet(double sampleRate, double cutoffFrequency, int filterLength,
            Window window)
        {
            // Math.NET takes a half order and returns 2·half+1 taps, so filterLength 64 gives 65
            // coefficients and 63 gives 63.
            var coeff = FirCoefficients.LowPass(sampleRate, cutoffFrequency, filterLength / 2);

            /* Apply a window */
            window.Width = coeff.Length;
            // The window width is set to the coefficient count first, so there is exactly one
            // weight for each tap in the loop below.
            window.Precompute();
            var samples = window.CopyToArray();

            /* Do a pointwise multiplication */
            for (var i = 0; i < coeff.Count(); i++)
            {
                coeff[i] *= samples[i];
            }
            return coeff;
        }


        public static double[] CalcBandpassFilterMathDotNet(double sampleRate, double cutoffFrequencyLow,
            double cutoffFrequencyHigh, int filterLength, Window window)
        {
            // Same half-order convention as the low-pass helper: filterLength 100 gives 101
            // band-pass taps.
            var coeff = FirCoefficients.BandPass(sampleRate, cutoffFrequencyLow, cutoffFrequencyHigh, filterLength / 2);

            /* Apply a window */
            window.Width = coeff.Length;
            window.Precompute();
            var samples = window.CopyToArray();

            /* Do a pointwise multiplication */
            for (var i = 0; i < coeff.Count(); i++)
            {
                coeff[i] *= samples[i];
            }
            return coeff;
        }

        public abstract void InitSDR();

        public abstract void SetFrequency(double frequencyMHz);

        public abstract void CloseSDR();
    }
}
