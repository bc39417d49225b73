using System;
using System.Linq;

namespace SkySonde_Server.SoftwareDefinedRadio
{
    /// <summary>
    /// Class to organize the SDR plus the SDR frequency spectrum display.
    /// </summary>
    public class SDRWithSpectrum
    {
        SDRFrequencySpectrumDisplayForm spectrum;
        SDRType sdrType;
        int windowPosX;
        int windowPosY;

        //AFSK 1200 bps radiosonde byte decoding (iMet-1 and iMet-4)
        RadiosondeByteProcessing.iMet1ByteProcessor byteProcessorAFSK;

        //BFSK 4800bps radiosonde byte decoding (iMet-54)
        RadiosondeByteProcessing.iMet54ByteProcessor byteProcessorBFSK;


        SDRReceiver sdrReceiver;

        /// <summary>
        /// Setup the SDR demodulator and associated radiosonde byte and packet decoders.
        /// </summary>
        /// <param name="sdrType">Valid SDR type</param>
        /// <param name="windowPosX">Window position in pixels for the SDR display window</param>
        /// <param name="windowPosY">Window position in pixels for the SDR display window</param>
        /// <param name="packetReceivedCallback">Callback method to report complete and valid radiosonde packets</param>
        /// <param name="reportStatusCallback">Callback to report status messages, should not be null</param>
        /// <param name="reportErrorCallback">Callback to report error messages, should not be null</param>
        public SDRWithSpectrum(SDRType sdrType, int windowPosX, int windowPosY, UsefulDelegates.PacketReceivedDelegate packetReceivedCallback,
            UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback)
        {
            this.sdrType = sdrType;
            this.windowPosX = windowPosX;
            this.windowPosY = windowPosY;

            //Setup demodulator, AFSK 1200 bps iMet-1/4 byte and packet decoder
            byteProcessorAFSK = new RadiosondeByteProcessing.iMet1ByteProcessor((type, list, copy) =>
            {
                // sdrReceiver is still null while the decoders are being built, so the
                // null-conditional treats early packets as "no change".
                if (sdrReceiver?.ApplyRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_1_4_FILTERS) ?? false)
                {
                    if(spectrum != null)
                        spectrum.FilterSetStatusText = "iMet-1/4 Filters";
                }

                packetReceivedCallback.Invoke(type, list, copy); //Forward the callback
            }, reportStatusCallback, reportErrorCallback);

            //Setup demodulator, BFSK 4800 bps iMet-54 byte and packet decoder
            byteProcessorBFSK = new RadiosondeByteProcessing.iMet54ByteProcessor((type, list, copy) =>
            {
                if (sdrReceiver?.ApplyRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum.IMET_54_FILTERS) ?? false)
                {
                    if (spectrum != null)
                        spectrum.FilterSetStatusText = "iMet-54 Filters";
                }

                packetReceivedCallback.Invoke(type, list, copy); //Forward the callback

            }, reportStatusCallback, reportErrorCallback);


            if (this.sdrType == SDRType.SDRplay)
            {
                //Create the SDR itself
                sdrReceiver = new SDRPlayReceiver(Properties.Settings.Default.sdrFrequencyMHz, Properties.Settings.Default.sdrplayAntenna,
                    byteProcessorAFSK.ProcessByte,
                    byteProcessorBFSK.ProcessByte, reportStatusCallback, reportErrorCallback);
            }
            else if (this.sdrType == SDRType.RTLSDR)
            {
                //Make sure the RTL-SDR file is in the build directory
                if (!System.IO.File.Exists("rtlsdr.dll"))
                {
                    RTLSDRDownloadDialog downloadDialog = new RTLSDRDownloadDialog();
                    downloadDialog.ShowDialog();
                    throw new Exception("Missing RTL-SDR DLL file, manually download it from osmocom and restart SkySonde Server");
                }

                //Create the SDR itself
                sdrReceiver = new RTLSDRReceiver(Properties.Settings.Default.sdrFrequencyMHz,
                    byteProcessorAFSK.ProcessByte,
                    byteProcessorBFSK.ProcessByte, reportStatusCallback, reportErrorCallback);
            }
            else
            {
                throw new Exception("Unrecognized sdr type: " + this.sdrType.ToString());
            }


            //Start it off with audio out enabled or disabled (users settings from last) to match the spectrum control
            sdrReceiver.AudioOutput = Properties.Settings.Default.sdrAudioOutputEnable;


            // Exact equality is required: every filter and decimation factor assumes 500000 Hz.
            if (sdrReceiver.FinalSamplingRateHz != SDRReceiver.ExpectedSampleRate)
                throw new Exception($"SDR receiver sample rate ({sdrReceiver.FinalSamplingRateHz:0.} Hz) not matching expected sample rate ({SDRReceiver.ExpectedSampleRate:0.} Hz).  Packet processing may not work.  ");

            //Start the spectrum display
            this.spectrum = new SDRFrequencySpectrumDisplayForm(sdrReceiver.FinalCenterFrequencyMHz, SDRReceiver.ExpectedSampleRate,
                sdrReceiver.SDRName, Properties.Settings.Default.sdrAudioOutputEnable, Properties.Settings.Default.sdrplayAntenna);


            //Setup callbacks for the SDR interaction
            this.spectrum.FrequencyChanged = FrequencyChanged;
            this.spectrum.EnableAudioOutChanged = EnableAudioOutChanged;
            this.spectrum.SDRPlayAntennaTypeChanged = SDRPlayAntennaTypeChanged;
            this.spectrum.EnableAntennaSelectionRadioButtons(sdrType == SDRType.SDRplay);
        }

        /// <summary>
        /// Start and display the SDR spectrum control.
        /// </summary>
        public void Start()
        {
            // StartSDR must run before the FFT callback is set, because it creates FFTCalc and the
            // setter throws if FFTCalc is null.
            this.sdrReceiver.StartSDR();

            this.spectrum.Show();
            this.spectrum.Location = new System.Drawing.Point(windowPosX, windowPosY);

            //Request this data
            sdrReceiver.FFTPlotDataAvailable = new FFTCalculator.FFTPlotDataAvailableDelegate(this.spectrum.FFTPlotDataAvailable);
        }

        /// <summary>
        /// Change the current radiosonde filter set between iMet-1/iMet-4 and iMet-54.  Will update the 
        /// status message in the spectrum SDR window too.
        /// </summary>
        /// <param name="radiosondeFilterSet"></param>
        /// <exception cref="Exception"></exception>
        public void ChangeRadiosondeFilterSet(SDRReceiver.RadiosondeFilterSetEnum radiosondeFilterSet)
        {
            // Checked here so that NONE gives a message naming the value. Other invalid values
            // still throw inside ApplyRadiosondeFilterSet.
            if (radiosondeFilterSet == SDRReceiver.RadiosondeFilterSetEnum.NONE)
                throw new Exception("Unsupported radiosonde filter set: " + radiosondeFilterSet.ToString());

            if (sdrReceiver?.ApplyRadiosondeFilterSet(radiosondeFilterSet) ?? false)
            {
                switch(radiosondeFilterSet)
                {
                    case SDRReceiver.RadiosondeFilterSetEnum.IMET_1_4_FILTERS:
                        if (spectrum != null)
                            spectrum.FilterSetStatusText = "iMet-1/4 Filters";
                        break;

                    case SDRReceiver.RadiosondeFilterSetEnum.IMET_54_FILTERS:
                        if (spectrum != null)
                            spectrum.FilterSetStatusText = "iMet-54 Filters";
                        break;
                }

                
            }
        }

        /// <summary>
        /// Handle frequency changing event from the spectrum display window
        /// </summary>
        /// <param name="frequencyMHz">Parameter frequency in MHz to tune the SDR</param>
        void FrequencyChanged(double frequencyMHz)
        {
            sdrReceiver.SetCenterFrequency(frequencyMHz);
            spectrum.CarrierFrequencyMHz = frequencyMHz;
        }

        /// <summary>
        /// Handle audio out change event from the spectrum display window
        /// </summary>
        /// <param name="enable">When true, ouput audio to system speakers in real-time</param>
        void EnableAudioOutChanged(bool enable)
        {
            sdrReceiver.AudioOutput = enable;

            //Save audio when close
            Properties.Settings.Default.sdrAudioOutputEnable = enable;
        }

        /// <summary>
        /// Handle antenna type change event from the spectrum display window
        /// </summary>
        /// <param name="antennaType"></param>
        void SDRPlayAntennaTypeChanged(string antennaType)
        {
            // Non-SDRplay radios ignore the change, but the preference is still saved. For
            // SDRplay, a Bias-T failure throws before the save.
            if (sdrReceiver is SDRPlayReceiver)
                ((SDRPlayReceiver)sdrReceiver).SetAntenna(antennaType);

            //Save that user has set a preferred antenna (A/B)
            Properties.Settings.Default.sdrplayAntenna = antennaType;
        }

        /// <summary>
        /// Request to stop the SDR radio, perform required cleanup, to stop spectral display.
        /// </summary>
        public void Stop()
        {
            if (sdrReceiver != null)
                sdrReceiver.StopSDR();

            if (spectrum != null)
                spectrum.Close();
        }
    }
}
