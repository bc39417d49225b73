using System;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// SDRPlay implementation for SkySondeServer
    /// </summary>
    public class SDRPlayReceiver : SDRReceiver
    {
        ZalraVel.SDRplayV3 sdrplay;


        unsafe void ProcessSamples(short* buffI, short* buffQ, uint length)
        {
            for (uint i = 0; i < length; i++)
            {
                float I = buffI[i];
                float Q = buffQ[i];

                ProcessSample(I, Q);
            }
        }

        public unsafe SDRPlayReceiver(double initialFrequencyMHz, string initialAntenna, UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackAFSK, 
            UsefulDelegates.ByteReceivedDelegate byteReceivedCallbackBFSK, UsefulDelegates.ReportMessageDelegate reportStatusCallback, 
            UsefulDelegates.ReportMessageDelegate reportErrorCallback) : base(byteReceivedCallbackAFSK, byteReceivedCallbackBFSK, reportStatusCallback, reportErrorCallback)
        {
            SDRName = "SDRplay";

            // Requests 2,000,000 Hz from the hardware; the receiver expects 500,000 Hz after the
            // library's own processing, and SDRWithSpectrum throws if FinalSamplingRateHz does not
            // equal that.
            sdrplay = new ZalraVel.SDRplayV3(initialFrequencyMHz, 2000000, 1, 
                initialAntenna == "A" ? ZalraVel.SDRplayV3.Antenna.ANTENNA_A : ZalraVel.SDRplayV3.Antenna.ANTENNA_B,
                true, 0,
                true, 20,
                ZalraVel.SDRplayAPIv3.SDRplayAPI_Tuner.sdrplay_api_Bw_MHzT.sdrplay_api_BW_1_536, //Try to use a large bandwidth setting to get rid of spurs in shifted IQ
                true, -30, 
                true, true, true, ProcessSamples);

            // The callbacks are wrapped as library delegates so that status and error messages
            // raised inside the library reach the same handlers as this receiver's.
            sdrplay.ReportStatus = new ZalraVel.UsefulDelegates.ReportMessageDelegate(reportStatusCallback.Invoke);
            sdrplay.ReportError = new ZalraVel.UsefulDelegates.ReportMessageDelegate(reportErrorCallback.Invoke);

            // Must run before the end of the constructor, because the base class reads SDR for the
            // sample rate, centre frequency, start and stop.
            this.SDR = sdrplay;
        }

        /// <summary>
        /// Set which antenna to use on the radio (only SDRplay purpose built for dual antenna, applies to SDRplay only).
        /// Selecting antenna B throws if Bias-T is not enabled.
        /// </summary>
        /// <param name="antennaType">Values must be A or B</param>
        /// <exception cref="Exception"></exception>
        public void SetAntenna(string antennaType)
        {
            // Only the exact strings "A" and "B" are accepted; any other value, including lower
            // case, throws.
            if (antennaType == "A")
                sdrplay.SetAntennaType(ZalraVel.SDRplayV3.Antenna.ANTENNA_A);
            else if (antennaType == "B")
            {
                // The antenna is switched before the Bias-T check, so antenna B stays selected
                // even when the exception is thrown.
                sdrplay.SetAntennaType(ZalraVel.SDRplayV3.Antenna.ANTENNA_B);
                if (sdrplay.BiasTeeEnabled == false)
                    throw new Exception("Bias-T not enabled");
            }
            else
                throw new Exception("Invalid antenna type: " + antennaType);
        }

        /// <summary>
        /// Set the center frequency on the SDRplay, will report an error if the requested frequency
        /// is out of bounds of the SDRplay
        /// </summary>
        /// <param name="frequencyMHz"></param>
        public override void SetCenterFrequency(double frequencyMHz)
        {
            try
            {
                // Accepts 0.01 to 2000 MHz inclusive. Out-of-range values and failures from the
                // radio are reported rather than thrown, so callers never see an exception here.
                if (frequencyMHz < 0.01 || frequencyMHz > 2000)
                    throw new Exception("Out of range frequency value for SDRplay");

                base.SetCenterFrequency(frequencyMHz);
            }
            catch (Exception ex)
            {
                ErrorStatusHandler.ReportError("Failed to set frequency " + frequencyMHz.ToString() + " MHz: " + ex.Message);
            }
        }
    }
}
