namespace ZalraVel
{
    /// <summary>
    /// Base of the radio drivers. A driver sets FinalSamplingRateHz and FinalCenterFrequencyMHz in
    /// its constructor, so a receiver can design its filters before the radio starts, and hands
    /// every block of I/Q samples to SamplesAvailable once StartSDR has run.
    /// </summary>
    public abstract class AbstractSDR
    {
        /// <summary>
        /// Raw pointers into buffers owned by the driver; they are reused on the next block, so a
        /// receiver must copy anything it keeps.
        /// </summary>
        public unsafe delegate void SamplesAvailableDelegate(short* i, short* q, uint count);

        /// <summary>
        /// Sample rate of the blocks passed to SamplesAvailable, after any decimation.
        /// </summary>
        public uint FinalSamplingRateHz { get; protected set; }

        /// <summary>
        /// Frequency the radio is tuned to, kept in step by SetFrequency.
        /// </summary>
        public double FinalCenterFrequencyMHz { get; protected set; }

        protected SamplesAvailableDelegate SamplesAvailable { get; set; }

        public UsefulDelegates.ReportMessageDelegate ReportStatus { get; set; }

        public UsefulDelegates.ReportMessageDelegate ReportError { get; set; }

        public abstract void StartSDR();

        public abstract void SetFrequency(double frequencyMHz);

        public abstract void CloseSDR();
    }
}
