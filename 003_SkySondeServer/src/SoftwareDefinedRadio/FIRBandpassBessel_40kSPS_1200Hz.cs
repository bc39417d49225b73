/*
 * Filters a stream of float samples one at a time with a 40-tap FIR: each FilterValue call pushes
 * the sample into a per-instance history and returns its weighted sum with FIRCoef. The history is
 * never cleared, so two streams sharing one instance mix their samples.
 */
using SkySonde_Server.AudioModem;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    class FIRBandpassBessel_40kSPS_1200Hz:IFilter
    {
        private const int Ntap = 40;
        public float FilterValue(float input)
        {
            float returnValue=0.0f;
            // Shifting from the top index down moves each sample before it is overwritten; the
            // hardcoded 39 assumes x holds Ntap values.
            for(int i=39;i>0;i--)
            {
                x[i] = x[i-1];
            }
            x[0] = input;
            for (int i = 0; i < Ntap; i++)
            {
                // From an all-zero history, input 1.0 returns FIRCoef[0], -0.048586864.
                returnValue += FIRCoef[i] * x[i];
            }
            return returnValue;
        }
        float[] FIRCoef = new float [ ]{
             -0.048586864f ,
 -0.052549627f ,
 -0.05466384f ,
 -0.054826375f ,
 -0.053005826f ,
 -0.049244694f ,
 -0.043658733f ,
 -0.036433462f ,
 -0.02781789f ,
 -0.018115707f ,
 -0.0076742335f ,
 0.003128476f ,
 0.013897909f ,
 0.024238218f ,
 0.033767674f ,
 0.042134058f ,
 0.049029853f ,
 0.054208804f ,
 0.057514973f ,
 0.059100207f ,
 0.057514973f ,
 0.054208804f ,
 0.049029853f ,
 0.042134058f ,
 0.033767674f ,
 0.024238218f ,
 0.013897909f ,
 0.003128476f ,
 -0.0076742335f ,
 -0.018115707f ,
 -0.02781789f ,
 -0.036433462f ,
 -0.043658733f ,
 -0.049244694f ,
 -0.053005826f ,
 -0.054826375f ,
 -0.05466384f ,
 -0.052549627f ,
 -0.048586864f ,
 -0.042945527f };
        float [] x= new float[40];
    }
}
