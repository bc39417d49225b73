/*
 * Runs a 40-tap finite impulse response filter over a stream of samples. Each call shifts the new
 * sample into a delay line and returns the weighted sum of the last 40 inputs. The audio modem
 * passes every 16-bit sample through one instance as its mark filter.
 */
namespace SkySonde_Server.AudioModem
{
    internal class FIRBandpassBessel1200 : IFilter
    {
        protected const int Ntap = 40;

        protected float[] FIRCoef = { -0.05270877f, -0.051182307f, -0.048342668f, -0.044247895f, -0.038989592f, -0.032690816f, -0.025503078f, -0.017602576f, -0.009185651f, -0.00046369724f, 0.008342437f, 0.017008353f, 0.02531221f, 0.03304088f, 0.039996155f, 0.046000980f, 0.050906587f, 0.054603405f, 0.0570544f, 0.058633838f, 0.0570544f, 0.054603405f, 0.050906587f, 0.046000980f, 0.039996155f, 0.03304088f, 0.02531221f, 0.017008353f, 0.008342437f, -0.00046369724f, -0.009185651f, -0.017602576f, -0.025503078f, -0.032690816f, -0.038989592f, -0.044247895f, -0.048342668f, -0.051182307f, -0.05270877f, -0.052898735f};
        /// <summary>
        /// Delay line: x[0] is the newest input. It starts all zero, so the first 39 outputs use
        /// only partial history.
        /// </summary>
        protected float[] x = new float[Ntap];

        public float FilterValue(float input)
        {
            float output = 0;

            // Shifts from the top down so that no value is overwritten before it has been copied.
            for (int j = Ntap - 1; j > 0; j--)
            {
                x[j] = x[j - 1];
            }
            x[0] = input;

            for (int j = 0; j < Ntap; j++)
            {
                output += FIRCoef[j]*x[j];
            }

            return output;
        }
    }
}
