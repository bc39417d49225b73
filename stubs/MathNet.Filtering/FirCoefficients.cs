// Stand-in for the FIR design part of the MathNet.Filtering library, which no package registry
// here serves: only the members SkySonde Server calls.
using System;

namespace MathNet.Filtering.FIR
{
    /// <summary>
    /// Ideal (sinc) FIR coefficients with no window applied; callers window them themselves.
    /// Each design has 2 * halfOrder + 1 taps, centred on tap halfOrder.
    /// </summary>
    public static class FirCoefficients
    {
        /// <summary>
        /// Low-pass with gain 1 at DC.
        /// </summary>
        public static double[] LowPass(double samplingRate, double cutoff, int halfOrder)
        {
            double[] coefficients = new double[2 * halfOrder + 1];
            double nu = 2.0 * cutoff / samplingRate;
            for (int i = 0; i < coefficients.Length; i++)
            {
                coefficients[i] = nu * Sinc(nu * (i - halfOrder));
            }
            return coefficients;
        }

        /// <summary>
        /// Band-pass with gain 1 between the two cutoffs: the difference of two low-passes.
        /// </summary>
        public static double[] BandPass(double samplingRate, double cutoffLow, double cutoffHigh, int halfOrder)
        {
            double[] high = LowPass(samplingRate, cutoffHigh, halfOrder);
            double[] low = LowPass(samplingRate, cutoffLow, halfOrder);
            for (int i = 0; i < high.Length; i++)
            {
                high[i] -= low[i];
            }
            return high;
        }

        /// <summary>
        /// Normalized sinc, sin(pi x) / (pi x), with sinc(0) = 1.
        /// </summary>
        private static double Sinc(double x)
        {
            if (x == 0.0)
            {
                return 1.0;
            }
            return Math.Sin(Math.PI * x) / (Math.PI * x);
        }
    }
}
