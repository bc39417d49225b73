using MathNet.Filtering.Windowing;
using System;
using System.Collections.Generic;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// Receiver with no radio, fed recorded samples. The FFT is off, so no calculator is ever
    /// created, and audio is forced off.
    /// </summary>
    public class DummySDRReceiver : SDRReceiver
    {

        public DummySDRReceiver(UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackAFSK, UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackBFSK, 
            UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback) : 
            base(byteReceivedCallbackAFSK, byteReceivedCallbackBFSK, reportStatusCallback, reportErrorCallback)
        {
            CalculateFFT = false;
            // The base constructor has already applied the iMet-1/4 filters, so samples can be
            // processed before any chromosome is applied.
            AudioOutput = false;
        }

        //This is used by the optimizer program to apply the best filters to the radiosonde decoder
        public static Window GetWindowFromInteger(int windowIndex)
        {
            if (windowIndex == 0)
                return new BartlettHannWindow();
            if (windowIndex == 1)
                return new BartlettWindow();
            if (windowIndex == 2)
                return new BlackmanHarrisWindow();
            if (windowIndex == 3)
                return new BlackmanNuttallWindow();
            if (windowIndex == 4)
                return new BlackmanWindow();
            if (windowIndex == 5)
                return new CosineWindow();
            if (windowIndex == 6)
                return new FlatTopWindow();
            if (windowIndex == 7)
                return new GaussWindow(0.1);
            if (windowIndex == 8)
                return new HammingWindow();
            if (windowIndex == 9)
                return new HannWindow();
            if (windowIndex == 10)
                return new LanczosWindow();
            if (windowIndex == 11)
                return new NuttallWindow();
            if (windowIndex == 12)
                return new RectangularWindow();
            if (windowIndex == 13)
                return new TriangularWindow();

            throw new Exception("window index out of range: " + windowIndex.ToString());
        }
        
        /// <summary>
        /// Configure filters from a list that contains the best filter from the genetic algorithm optimizer, used for iMet-1/iMet-99 compatible signals
        /// </summary>
        /// <param name="input">Genetic sample based on iMet-1/iMet-99 radiosonde SDR filters</param>
        public void SetFilterInfoFromChromosomeIMet1(int[] input)
        {
            // The genes are, in order: pre-discriminator count, cutoff and window;
            // post-discriminator count, cutoff and window; mark/space count; mark low and high;
            // space low and high; mark/space window.
            if(input.Length != 12)
                throw new Exception("Unexpected input length");

            SDRFilterInformation filterInfo = new SDRFilterInformation();
            filterInfo.PreDiscrimNumCoeffs = input[0];
            filterInfo.PreDiscrimFc = input[1];
            filterInfo.PreDiscrimWindow = GetWindowFromInteger(input[2]);
            filterInfo.PostDiscrimNumCoeffs = input[3];
            filterInfo.PostDiscrimFc = input[4];
            filterInfo.PostDiscrimWindow = GetWindowFromInteger(input[5]);
            filterInfo.MarkSpaceNumCoeffs = input[6];
            filterInfo.MarkFc1 = input[7];
            filterInfo.MarkFc2 = input[8];
            filterInfo.SpaceFc1 = input[9];
            filterInfo.SpaceFc2 = input[10];
            filterInfo.MarkSpaceWindow = GetWindowFromInteger(input[11]);

            UpdateFilters(filterInfo);
        }

        /// <summary>
        /// Configure filters from a list that contains the best filter from the genetic algorithm optimizer, used for iMet-54 compatible signals
        /// </summary>
        /// <param name="input">Genetic sample based on iMet-54 radiosonde SDR filters</param>
        public void SetFilterInfoFromChromosomeIMet54(int[] input)
        {
            if (input.Length != 6)
                throw new Exception("Unexpected input length");

            SDRFilterInformation filterInfo = new SDRFilterInformation();
            filterInfo.PreDiscrimNumCoeffs = input[0];
            filterInfo.PreDiscrimFc = input[1];
            filterInfo.PreDiscrimWindow = GetWindowFromInteger(input[2]);
            filterInfo.PostDiscrimNumCoeffs = input[3];
            filterInfo.PostDiscrimFc = input[4];
            filterInfo.PostDiscrimWindow = GetWindowFromInteger(input[5]);

            //No Mark/Space filters for BFSK (regular UART 8n1 framing with Mark = 0, Space = 1)
            filterInfo.MarkSpaceNumCoeffs = -1;

            UpdateFilters(filterInfo);
        }

        /// <summary>
        /// Inject samples into the SDR demodulator and process each IQ pair.  Used for simulation inside
        /// of the SDR SkySondeServer application for testing software revisions and for the genetic algorithm optimizer
        /// in finding the best filters given a set of known good and randomized filter sets.
        /// </summary>
        /// <param name="bufferI">List of samples containing I values</param>
        /// <param name="bufferQ">List of samples containing Q values</param>
        /// <param name="randomBuffer">List of Gaussian noise samples (white noise)</param>
        /// <param name="attenuationFactor">Attenuation factor, 1 for no attenuation, used to attenuate the entire signal.  Used to test ADC range handling.</param>
        /// <param name="noiseFactor">Controls how much white noise is added to the signal.  Used to test performance in noisy conditions.</param>
        public void ProcessSamples(List<float> bufferI, List<float> bufferQ, List<float> randomBuffer, float attenuationFactor, float noiseFactor)
        {
            for (int i = 0; i < bufferI.Count; i++)
            {
                // Q takes its noise from the other end of the list, so I and Q get independent
                // samples
                float I = bufferI[i] * attenuationFactor + noiseFactor * randomBuffer[i];
                float Q = bufferQ[i] * attenuationFactor + noiseFactor * randomBuffer[bufferI.Count - 1 - i];

                ProcessSample(I, Q);
            }
        }

        /// <summary>
        /// Inject samples into the SDR demodulator and process each IQ pair.  Used for simulation inside
        /// of the SDR SkySondeServer application for testing software revisions and for the genetic algorithm optimizer
        /// in finding the best filters given a set of known good and randomized filter sets.
        /// </summary>
        /// <param name="bufferI">List of samples containing I values</param>
        /// <param name="bufferQ">List of samples containing Q values</param>
        public void ProcessSamples(List<float> bufferI, List<float> bufferQ)
        {
            for (int i = 0; i < bufferI.Count; i++)
            {
                float I = bufferI[i];
                float Q = bufferQ[i];
                ProcessSample(I, Q);
            }
        }

    }
}
