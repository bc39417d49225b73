using CRC;
using System.Collections.Generic;

namespace SkySonde_Server.RadiosondeByteProcessing
{
    /// <summary>
    /// Frames the bytes of the iMet-1/iMet-4 telemetry (Bell 202, 1200 baud, 8N1). A packet is
    /// SOH, a packet id, the fields, and a CRC-16/AUG-CCITT of all bytes before it, high byte
    /// first. Packets with a matching CRC go to PacketReceived with all their bytes.
    /// </summary>
    class iMet1ByteProcessor : ByteProcessorBase
    {
        private const byte SOH = 0x01;
        private const byte PTU_ID = 0x01;
        private const byte GPS_ID = 0x02;
        private const byte XDATA_ID = 0x03;
        private const byte PTUX_ID = 0x04;
        private const byte GPSX_ID = 0x05;

        /// <summary>
        /// Sizes with SOH, id and CRC included. XDATA is N + 5, where N is the byte after the id.
        /// </summary>
        private const int PTU_BYTES = 14;
        private const int GPS_BYTES = 18;
        private const int PTUX_BYTES = 20;
        private const int GPSX_BYTES = 30;

        /// <summary>
        /// Holds the packet being framed, starting with its SOH; empty while searching for one.
        /// </summary>
        List<byte> packetBuffer = new List<byte>();

        /// <summary>
        /// Zero until the id (or, for XDATA, the length byte) tells the packet size.
        /// </summary>
        int packetSizeExpected = 0;

        Crc crcCalculator = new Crc(CrcStdParams.StandartParameters[CrcAlgorithms.Crc16AugCcitt]);

        public iMet1ByteProcessor(UsefulDelegates.PacketReceivedDelegate packetReceived, UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback) :
            base(packetReceived, reportStatusCallback, reportErrorCallback)
        {
        }

        public override void ProcessByte(byte value)
        {
            if (packetBuffer.Count == 0)
            {
                // Searching: everything up to an SOH is noise
                if (value == SOH)
                {
                    packetBuffer.Add(value);
                }
                return;
            }

            packetBuffer.Add(value);
            if (packetBuffer.Count == 2)
            {
                switch (value)
                {
                    case PTU_ID: packetSizeExpected = PTU_BYTES; break;
                    case GPS_ID: packetSizeExpected = GPS_BYTES; break;
                    case PTUX_ID: packetSizeExpected = PTUX_BYTES; break;
                    case GPSX_ID: packetSizeExpected = GPSX_BYTES; break;
                    case XDATA_ID: packetSizeExpected = 0; break;
                    default:
                        // An unknown id means the SOH was no packet start
                        RestartAfterSOH();
                        return;
                }
            }
            else if (packetBuffer.Count == 3 && packetBuffer[1] == XDATA_ID)
            {
                packetSizeExpected = value + 5;
            }

            if (packetBuffer.Count == packetSizeExpected)
            {
                ProcessPacket();
            }
        }

        private void ProcessPacket()
        {
            int dataCount = packetBuffer.Count - 2;
            byte[] calculatedCRC = crcCalculator.ComputeHash(packetBuffer.ToArray(), 0, dataCount);
            if (packetBuffer[dataCount] != calculatedCRC[1] || packetBuffer[dataCount + 1] != calculatedCRC[0])
            {
                ReportStatus?.Invoke("iMet-1 packet CRC mismatch, packet dropped");
                RestartAfterSOH();
                return;
            }

            PacketType packetType;
            switch (packetBuffer[1])
            {
                case PTU_ID: packetType = PacketType.PTU; break;
                case GPS_ID: packetType = PacketType.GPS; break;
                case PTUX_ID: packetType = PacketType.PTUX; break;
                case GPSX_ID: packetType = PacketType.GPSX; break;
                default: packetType = PacketType.XDATA; break;
            }

            // The buffer is handed on and a new one started, so the receiver may keep the list
            List<byte> packet = packetBuffer;
            packetBuffer = new List<byte>();
            packetSizeExpected = 0;
            PacketReceived?.Invoke(packetType, packet, false);
        }

        /// <summary>
        /// Drops the SOH that began the buffer and searches the bytes after it again, so a real
        /// packet behind a false start is still found.
        /// </summary>
        private void RestartAfterSOH()
        {
            List<byte> rest = packetBuffer.GetRange(1, packetBuffer.Count - 1);
            packetBuffer.Clear();
            packetSizeExpected = 0;
            ProcessBytes(rest);
        }
    }
}
