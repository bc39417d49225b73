namespace ZalraVel {
    /// <summary>
    /// This module uses delegates to perform useful things.
    /// </summary>
    public static class UsefulDelegates {

        /// <summary>
        /// Signature for reporting a message together with a flag; the flag's meaning is set by
        /// each caller.
        /// </summary>
        public delegate void ReportMessageBoolDelegate(string message, bool value);

        /// <summary>
        /// Signature for passing one received byte at a time.
        /// </summary>
        public delegate void ByteReceivedDelegate(byte value);

        public delegate void ReportMessageDelegate(string message);
    }
}
