using System;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// FM discriminator for one I/Q stream; it keeps the previous sample, so each stream needs its
    /// own instance. Positive output means the phase turns counterclockwise (above the carrier).
    /// </summary>
    public class FMDiscriminator
    {
        private double prevIQuavedex = 0;
        private double prevQQuavedex = 0;
        const int fmGainQuavedex = 15625; //250000/16 = 15625

        public double FMDiscrimQuavedexFast(double I, double Q)
        {
            // Normalising to unit length removes amplitude, so the output depends only on the
            // phase change between consecutive samples.
            double length_IQ = Math.Sqrt((I * I) + (Q * Q));
            if (length_IQ > 0)
            {
                length_IQ = 1.0 / length_IQ;
                I *= length_IQ;
                Q *= length_IQ;
            }

            double num = I - prevIQuavedex;
            double den = Q - prevQQuavedex;

            // Cross product of the current sample and the step from the previous one, scaled by
            // 15625 (250000 / 16). This is proportional to the instantaneous frequency.
            double result = ((I * den) - (Q * num)) * fmGainQuavedex;

            prevIQuavedex = I;
            prevQQuavedex = Q;
            return result;
        }
    }
}
