/*
 * Runs the same 40-tap FIR routine with a different coefficient table: every FilterValue call
 * shifts the stored history by one, puts the new sample at index 0, and returns the dot product
 * with FIRCoef.
 */
using SkySonde_Server.AudioModem;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    class FIRBandpassBessel_40kSPS_2200Hz : IFilter
    {
        private const int Ntap = 40;
        public float FilterValue(float input)
        {
            float returnValue = 0.0f;
            // Walking downward keeps each older sample intact until it has been copied one slot
            // up.
            for (int i = 39; i > 0; i--)
            {
                x[i] = x[i - 1];
            }
            x[0] = input;
            for (int i = 0; i < Ntap; i++)
            {
                // After a single 1.0 followed by zeros, the outputs replay FIRCoef in order,
                // starting at 0.059025552.
                returnValue += FIRCoef[i] * x[i];
            }
            return returnValue;
        }
        float[] FIRCoef = new float [ ]{
 0.059025552f ,
 0.061959382f ,
 0.0575249f ,
 0.046161894f ,
 0.029151985f ,
 0.008473433f ,
 -0.0134307295f ,
 -0.03394382f ,
 -0.050590914f ,
 -0.061340135f ,
 -0.0648528f ,
 -0.060651317f ,
 -0.049183533f ,
 -0.031774875f ,
 -0.010473261f ,
 0.012195057f ,
 0.03352961f ,
 0.050984263f ,
 0.062487964f ,
 0.06684312f ,
 0.062487964f ,
 0.050984263f ,
 0.03352961f ,
 0.012195057f ,
 -0.010473261f ,
 -0.031774875f ,
 -0.049183533f ,
 -0.060651317f ,
 -0.0648528f ,
 -0.061340135f ,
 -0.050590914f ,
 -0.03394382f ,
 -0.0134307295f ,
 0.008473433f ,
 0.029151985f ,
 0.046161894f ,
 0.0575249f ,
 0.061959382f ,
 0.059025552f ,
 0.049167488f
        };
        /// <summary>
        /// Holds the newest sample at index 0 and persists across calls for the instance's
        /// lifetime.
        /// </summary>
        float [] x= new float[40];
    }
}
