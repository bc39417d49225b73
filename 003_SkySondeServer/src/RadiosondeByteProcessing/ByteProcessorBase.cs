/*
 * Base for radiosonde byte processors. It holds the packet, status and error callbacks for
 * subclasses. Each subclass implements ProcessByte as a per-byte parser, and ProcessBytes feeds a
 * whole sequence through it in order.
 */
using CRC;
using NAudio.Wave;
using ZalraVel;
using System.Collections.Generic;

namespace SkySonde_Server.RadiosondeByteProcessing
{
    public abstract class ByteProcessorBase
    {
        protected UsefulDelegates.ReportMessageDelegate ReportStatus;
        protected UsefulDelegates.ReportMessageDelegate ReportError;
        public UsefulDelegates.PacketReceivedDelegate PacketReceived { get; private set; }

        /// <summary>
        /// Called once per byte, and subclasses keep parsing state between calls, so bytes must
        /// arrive in stream order.
        /// </summary>
        public abstract void ProcessByte(byte value);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="packetReceived">Callback function that should be called when the processor finds a packet</param>
        public ByteProcessorBase(UsefulDelegates.PacketReceivedDelegate packetReceived, UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback)
        {
            // No callback is checked for null here; a subclass such as the iMet-54 processor may
            // reject a null packet callback itself.
            PacketReceived = packetReceived;
            ReportStatus = reportStatusCallback;
            ReportError = reportErrorCallback;
        }

        public void ProcessBytes(IEnumerable<byte> valueList)
        {
            // Bytes are passed one at a time in enumeration order, and an empty sequence does
            // nothing.
            foreach (var item in valueList)
            {
                ProcessByte(item);
            }
        }

    }
}
