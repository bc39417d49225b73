/*
 * Runs the same 40-tap delay-line filter as the mark filter, with its own coefficient table. The
 * audio modem uses it as the space filter and compares its averaged magnitude with the mark result
 * for each sample. Each call costs 40 multiply-adds, and each instance keeps its own history.
 */
namespace SkySonde_Server.AudioModem
{
    internal class FIRBandpassBessel2200 : IFilter
    {
        protected const int Ntap = 40;

        protected float[] FIRCoef = { 0.047080643f, 0.031182688f, 0.012515107f, -0.0073920973f, -0.026889369f, -0.044345703f, -0.058286365f, -0.067518440f, -0.071233430f, -0.069077894f, -0.061186116f, -0.048171480f, -0.031077346f, -0.011291171f, 0.009571057f, 0.029800830f, 0.047743507f, 0.061948210f, 0.071340550f, 0.075890250f, 0.071340550f, 0.061948210f, 0.047743507f, 0.029800830f, 0.009571057f, -0.011291171f, -0.031077346f, -0.048171480f, -0.061186116f, -0.069077894f, -0.071233430f, -0.067518440f, -0.058286365f, -0.044345703f, -0.026889369f, -0.0073920973f, 0.012515107f, 0.031182688f, 0.047080643f, 0.058925320f};
        /// <summary>
        /// Holds this instance's last 40 inputs, newest at x[0]. Sharing one instance between two
        /// streams would mix their histories.
        /// </summary>
        protected float[] x = new float[Ntap];

        public float FilterValue(float input)
        {
            float output = 0;

            for (int j = Ntap - 1; j > 0; j--)
            {
                x[j] = x[j - 1];
            }
            x[0] = input;

            // The output is the dot product of the coefficients with the delay line, newest sample
            // times FIRCoef[0].
            for (int j = 0; j < Ntap; j++)
            {
                output += FIRCoef[j]*x[j];
            }

            return output;
        }
    }
}
