using CRC;
using MathNet.Numerics.Statistics;
using NAudio.Wave;
using RadiosondeParsingLibrary;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace SkySonde_Server.RadiosondeByteProcessing
{

    /// <summary>
    /// Used to parse bytes left over from demodulation of iMet-54 into actual framed packet
    /// Also, decode FEC from on-the-wire packets and extract data
    /// </summary>
    class iMet54ByteProcessor : ByteProcessorBase
    {
        /// <summary>
        /// Sizes count the revision byte plus the coded bytes, so each is 1 plus a multiple of 8:
        /// 113 = 1 + 14 blocks, 217 = 1 + 27 blocks, 433 = 1 + 112 header bytes + 320 xdata bytes.
        /// </summary>
        private const int REVISION_1_2_WITH_XDATA_BYTES = 217;
        private const int REVISION_1_2_WITHOUT_XDATA_BYTES = 113;
        private const int REVISION_3_WITH_XDATA_BYTES = 433;
        private const int REVISION_3_WITHOUT_XDATA_BYTES = 113;
        Hamming84Decoder fecDecoder = new Hamming84Decoder();
        /// <summary>
        /// Starts at 0xFF so the first byte can never complete a 00/55 pair.
        /// </summary>
        byte prevByte = 0xFF;
        /// <summary>
        /// Counts 00-to-55 and 55-to-00 transitions in the preamble. startValuesFound counts 0x24
        /// bytes seen once that count reaches 8.
        /// </summary>
        int preambleBytesFound = 0;
        int startValuesFound = 0;
        bool packetFound = false;

        /// <summary>
        /// Holds the raw coded bytes of the current frame, starting with the revision byte.
        /// </summary>
        List<byte> packetBuffer = new List<byte>();

        Crc crcCalculator = null;


        public iMet54ByteProcessor(UsefulDelegates.PacketReceivedDelegate packetReceived, UsefulDelegates.ReportMessageDelegate reportStatusCallback, UsefulDelegates.ReportMessageDelegate reportErrorCallback) : 
            base(packetReceived, reportStatusCallback, reportErrorCallback)
        {
            if (packetReceived == null)
            {
                throw new Exception("PacketReceived delegate can't be null for iMet-54 byte processing");
            }
            var crc32Params = CrcStdParams.StandartParameters[CrcAlgorithms.Crc32Mpeg2];
                                                                                          //This "MPEG-2" variation is not the same as the one from the C standard library in zlib/crc32.c!
            crcCalculator = new Crc(crc32Params);
        }

        delegate void ByteReceivedDelegate(byte byteValue);

        public override void ProcessByte(byte byteValue)
        {
            //Check for IMET-54 packet
            //Use the pre-amble and start of data bytes to find it
            if (packetFound)
            {
                //Buffer bytes until we get the right number

                //When we have all the bytes, run it to see if we get a packet
                packetBuffer.Add(byteValue);

                // Re-read on every byte. Bits 0-5 are the revision, bit 6 flags xdata and bit 7
                // flags encryption. For example, 0x43 is revision 3 with xdata.
                byte revisionType = packetBuffer[0];
                byte revision = (byte)(revisionType & 0x3F);
                bool xdataIncluded = (revisionType & 0x40) != 0;
                bool encrypted = (revisionType & 0x80) != 0;
                var packetSizeExpected = 0;
                // This is decided on the first buffered byte, so an encrypted frame is dropped at
                // once and its remaining bytes go back to the preamble search.
                if (encrypted)
                {
                    ReportStatus?.Invoke("iMet-54 packet appears to be encoded, cannot decode in SkySonde");
                    packetBuffer.Clear();
                    packetFound = false;
                    return;
                }
                if (revision == 1 || revision == 2)
                {
                    if (xdataIncluded)
                    {
                        packetSizeExpected = REVISION_1_2_WITH_XDATA_BYTES;
                    }
                    else
                    {
                        packetSizeExpected = REVISION_1_2_WITHOUT_XDATA_BYTES;
                    }
                    if (packetBuffer.Count == packetSizeExpected)
                    {
                        //process packet
                        ProcessIMet54PacketRevision2(revisionType, packetBuffer, xdataIncluded, encrypted);
                        // Whether processing succeeds or fails, the buffer is cleared and the hunt
                        // for the next preamble restarts.
                        packetBuffer.Clear();
                        packetFound = false;
                    }
                }
                else if (revision == 3)
                {
                    if (xdataIncluded)
                    {
                        packetSizeExpected = REVISION_3_WITH_XDATA_BYTES;
                    }
                    else
                    {
                        packetSizeExpected = REVISION_3_WITHOUT_XDATA_BYTES;
                    }
                    if (packetBuffer.Count == packetSizeExpected)
                    {
                        //process packet
                        ProcessIMet54PacketRevision3(revisionType, packetBuffer, xdataIncluded, encrypted);
                        packetBuffer.Clear();
                        packetFound = false;
                    }
                }
                else
                {
                    // An unknown revision is dropped after its first byte, the same way as an
                    // encrypted frame.
                    ReportStatus?.Invoke("iMet-54 packet revision (" + revision + ") is unrecognized, maybe from corruption");
                    packetBuffer.Clear();
                    packetFound = false;
                    return;
                }
            }
            else
            {
                // After 8 preamble transitions, each 0x24 counts toward the four start bytes. The
                // 0x24 branch below leaves the preamble count alone, so it stays at 8 or more
                // through the run.
                if (preambleBytesFound >= 8 && byteValue == 0x24)
                {
                    startValuesFound++;
                    if (startValuesFound == 4)
                    {
                        preambleBytesFound = 0;
                        startValuesFound = 0;
                        packetFound = true;
                    }
                }
                //Looking for preamble
                if (prevByte == 0 && byteValue == 0x55)
                {
                    preambleBytesFound++;
                }
                else if (prevByte == 0x55 && byteValue == 0)
                {
                    preambleBytesFound++;
                }
                else if (byteValue == 0x24)
                {
                    //no change
                }
                else //reset bytes found to 0
                {
                    // Any other byte breaks the alternating 00/55 run, and both counts start over.
                    preambleBytesFound = 0;
                    startValuesFound = 0;
                }
            }
            // Updated for every byte, including bytes buffered into a frame.
            prevByte = byteValue;
        }

        /// <summary>
        /// Joins pairs low nibble first, so [0x3, 0xA] gives 0xA3. Throws on an odd count or a
        /// value above 15. The output has half as many entries as the input.
        /// </summary>
        List<byte> LSBNibblesToBytes(List<byte> nibbles)
        {
            if (nibbles.Count % 2 != 0)
            {
                throw new Exception("Nibble count not even");
            }
            var ret = new List<byte>();

            for (int i = 0; i < nibbles.Count; i += 2)
            {
                var loNibble = nibbles[i];
                if (loNibble > 15)
                {
                    throw new Exception("Low nibble too large");
                }
                var hiNibble = nibbles[i + 1];
                if (hiNibble > 15)
                {
                    throw new Exception("High nibble too large");
                }

                byte byteValue = loNibble;
                byteValue |= (byte)(hiNibble << 4);
                ret.Add(byteValue);
            }
            return ret;
        }

        /// <summary>
        /// Assumes the packet is encoded and not the FEC decoded values
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="startBit"></param>
        /// <returns></returns>
        static byte[] RotateByteBlock(List<byte> packet, int startBit)
        {
            // startBit is a byte index, and eight bytes from it must exist.
            if (startBit + 8 > packet.Count)
            {
                throw new Exception("Not enough bytes in packet for rotation");
            }
            var ret = new byte[8];
            // Transposes an 8x8 bit block: bit j of input byte startBit + k becomes bit k of
            // output byte 7 - j. If input byte startBit is 0x01 and the rest are 0, ret[7] is 0x01
            // and all other bytes are 0.
            for (int i = startBit + 7; i >= startBit; i--)
            {
                var thisByte = packet[i];

                for (int j = 0; j < 8; j++)
                {
                    //Get the j from the thisByte, and add it to the ret byte
                    byte bitValue = (byte)(((1 << j) & thisByte) != 0 ? 1 : 0);

                    ret[7 - j] <<= 1;
                    ret[7 - j] |= bitValue;
                }
            }
            return ret;
        }

        bool ProcessIMet54PacketRevision2(byte revisionByte, List<byte> packet, bool xdataIncluded, bool isEncrypted)
        {
            if (isEncrypted)
            {
                ReportError?.Invoke("Encrypted iMet-54 revision 1/2 packet received, this is not possible to decode in SkySonde");
                return false;
            }
            // Guards the fixed block count that the loops below rely on.
            if (xdataIncluded && packet.Count != REVISION_1_2_WITH_XDATA_BYTES)
            {
                ReportError?.Invoke("Invalid byte count received for revision 1/2 packet with xdata: " + packet.Count);
                return false;
            }
            if (!xdataIncluded && packet.Count != REVISION_1_2_WITHOUT_XDATA_BYTES)
            {
                ReportError?.Invoke("Invalid byte count received for revision 1/2 packet without xdata: " + packet.Count);
                return false;
            }
            //Start with increment of 1 to skip revision byte
            var decodedFECBytes = new List<byte>();
            // The loop skips the revision byte. Because Count - 1 is a multiple of 8, the last
            // block ends exactly at Count.
            for (int i = 1; i < packet.Count; i += 8)
            {
                //Rotate the eight bits
                var rotatedNibbles = RotateByteBlock(packet, i);

                foreach (var item in rotatedNibbles)
                {
                    decodedFECBytes.Add(item);
                }
            }
            //Run through the FEC decoder to get the packet nibbles
            var decodedPacketNibbles = new List<byte>();
            for (int i = 0; i < decodedFECBytes.Count; i++)
            {
                var byteEncoded = decodedFECBytes[i];
                // One uncorrectable code byte drops the whole packet without any report.
                if (fecDecoder.DecodeHamming84(byteEncoded, out byte decodedByte))
                {
                    decodedPacketNibbles.Add(decodedByte);
                }
                else
                {
                    return false;
                }
            }
            // Each code byte yields one nibble, so 112 code bytes become 56 data bytes and 216
            // become 108.
            var packetBytes = LSBNibblesToBytes(decodedPacketNibbles).ToArray();

            // Layout: 40 telemetry bytes, 2, 1, an optional 50 xdata bytes, a 9-byte auth header,
            // then 4 CRC bytes at offset 52, or 102 with xdata.
            int packetOffset = 0;

            //Skip the telemetry fields ahead of the xdata
            packetOffset += 4 * 10;
            packetOffset += 2;
            packetOffset += 1;

            if (xdataIncluded)
            {
                var xdataBytes = new byte[50];
                Array.Copy(packetBytes, packetOffset, xdataBytes, 0, 50);
                packetOffset += 50;
            }

            var gpsAuthHeader = new byte[9];
            Array.Copy(packetBytes, packetOffset, gpsAuthHeader, 0, 9);
            packetOffset += 9;

            var authHeaderLength = gpsAuthHeader[0];

            var crcBytesFirst4 = new byte[4];
            Array.Copy(packetBytes, packetOffset, crcBytesFirst4, 0, 4);

            //Validate CRC before asserting everything is right
            //Build data for CRC using 1 extra byte at the start (the revision)
            var dataForCRC = new byte[packetOffset + 1];
            // The CRC input is the revision byte plus every decoded byte before the CRC: 1 + 52 =
            // 53 bytes for a 56-byte packet, or 1 + 102 = 103 bytes with xdata.
            dataForCRC[0] = revisionByte;
            Array.Copy(packetBytes, 0, dataForCRC, 1, packetOffset);
            var calculatedCRC = crcCalculator.ComputeHash(dataForCRC);

            //Add 1 to the first crc byte to match the value carried in the packet
            if (crcCalculator.HashSize != 32 || calculatedCRC.Length < 4)
            {
                // Four bytes are compared below, so anything other than a 32-bit hash is rejected.
                return false;
            }
            // Byte addition wraps, so 0xFF becomes 0x00.
            calculatedCRC[0] += 1;
            if (crcBytesFirst4[0] != calculatedCRC[0] || crcBytesFirst4[1] != calculatedCRC[1] || 
                crcBytesFirst4[2] != calculatedCRC[2] || crcBytesFirst4[3] != calculatedCRC[3])
            {
                return false;
            }

            // A copy is passed because packetBuffer is cleared as soon as this returns. The
            // callback gets the raw coded frame with its revision byte, not the decoded bytes.
            List<byte> valCopy = new List<byte>(packet);
            this.PacketReceived?.Invoke(PacketType.IMET_54, valCopy, false);
            return true;
        }
        bool ProcessIMet54PacketRevision3(byte revisionByte, List<byte> packet, bool xdataIncluded, bool isEncrypted)
        {
            if (isEncrypted)
            {
                ReportError?.Invoke("Encrypted iMet-54 revision 3 packet received, this is not possible to decode in SkySonde");
                return false;
            }
            if (xdataIncluded && packet.Count != REVISION_3_WITH_XDATA_BYTES)
            {
                ReportError?.Invoke("Invalid byte count received for revision 3 packet with xdata: " + packet.Count);
                return false;
            }
            if (!xdataIncluded && packet.Count != REVISION_3_WITHOUT_XDATA_BYTES)
            {
                ReportError?.Invoke("Invalid byte count received for revision 3 packet without xdata: " + packet.Count);
                return false;
            }
            //Start with increment of 1 to skip revision byte
            var decodedFECBytes = new List<byte>();
            // Only the 112 header bytes are coded here; any xdata after them is handled below.
            for (int i = 1; i < REVISION_3_WITHOUT_XDATA_BYTES; i += 8)
            {
                //Rotate the eight bits
                var rotatedNibbles = RotateByteBlock(packet, i);

                foreach (var item in rotatedNibbles)
                {
                    decodedFECBytes.Add(item);
                }
            }
            //Run through the FEC decoder to get the packet nibbles
            var decodedPacketNibbles = new List<byte>();
            for (int i = 0; i < decodedFECBytes.Count; i++)
            {
                var byteEncoded = decodedFECBytes[i];
                if (fecDecoder.DecodeHamming84(byteEncoded, out byte decodedByte))
                {
                    decodedPacketNibbles.Add(decodedByte);
                }
                else
                {
                    return false;
                }
            }
            var packetBytes = LSBNibblesToBytes(decodedPacketNibbles).ToArray();

            //Decoding packet
            int packetOffset = 0;

            //Skip the telemetry fields ahead of the flags
            packetOffset += 4 * 10;

            // The flags follow the 40 telemetry bytes. Bit 0x2000 marks that a command frame
            // follows.
            int GPSflags = ExtraCalculations.UInt16FromBytes(packetBytes, packetOffset, true);
            packetOffset += 2;

            bool commandFrameFollows = (GPSflags & 0x2000) != 0;
            packetOffset += 1;

            var gpsAuthHeader = new byte[9];
            Array.Copy(packetBytes, packetOffset, gpsAuthHeader, 0, 9);
            packetOffset += 9;

            var authHeaderLength = gpsAuthHeader[0];
            var crcBytesFirst4 = new byte[4];
            Array.Copy(packetBytes, packetOffset, crcBytesFirst4, 0, 4);

            //don't advance packet offset


            //Validate CRC before asserting everything is right
            //Build data for CRC using 1 extra byte at the start (the revision)
            var dataForCRC = new byte[52 + 1]; //52 bytes of data from start to crc
            // Covers the revision byte and decoded bytes 0-51, which is everything before the CRC
            // at 52. Unlike revision 1/2, the first CRC byte gets no adjustment.
            dataForCRC[0] = revisionByte;
            //52 bytes from start to crc
            Array.Copy(packetBytes, 0, dataForCRC, 1, 52);
            var calculatedCRC = crcCalculator.ComputeHash(dataForCRC);


            if (crcCalculator.HashSize != 32 || calculatedCRC.Length < 4)
            {
                return false;
            }
            if (crcBytesFirst4[0] != calculatedCRC[0] || crcBytesFirst4[1] != calculatedCRC[1] ||
                crcBytesFirst4[2] != calculatedCRC[2] || crcBytesFirst4[3] != calculatedCRC[3])
            {
                return false;
            }

            // The xdata is the last 320 raw bytes of the frame: 433 = 1 + 112 + 320.
            int xDataByteCount = 5 * 8 * 8; //5 rows * 8 columns * 8 bytes
            if (xdataIncluded)
            {
                var xDataBytes = packet.GetRange(packet.Count - xDataByteCount, xDataByteCount);
                // Only with this flag are the xdata bytes transposed and FEC-decoded, turning 320
                // code bytes into 160 data bytes. Otherwise the CRC below runs over the raw
                // received bytes.
                if (commandFrameFollows)
                {

                    var xDataDecodedEncodedBytes = new List<byte>();
                    // Starts at 0 because this list holds no revision byte.
                    for (int i = 0; i < xDataBytes.Count; i += 8)
                    {
                        //Rotate the eight bits
                        var rotatedNibbles = RotateByteBlock(xDataBytes, i);

                        foreach (var item in rotatedNibbles)
                        {
                            xDataDecodedEncodedBytes.Add(item);
                        }
                    }
                    //Run through the FEC decoder to get the packet nibbles
                    var xDataDecodedNibbles = new List<byte>();

                    for (int i = 0; i < xDataDecodedEncodedBytes.Count; i++)
                    {
                        var byteEncoded = xDataDecodedEncodedBytes[i];
                        if (fecDecoder.DecodeHamming84(byteEncoded, out byte decodedByte))
                        {
                            xDataDecodedNibbles.Add(decodedByte);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    xDataBytes = LSBNibblesToBytes(xDataDecodedNibbles);
                }
                //Last 4 bytes of xData bytes received are the CRC
                var xDataCrcBytes = xDataBytes.GetRange(xDataBytes.Count - 4, 4);
                // After decoding, the CRC is the last 4 of 160 bytes and covers a 156-byte
                // payload. The xdata CRC has no revision prefix and no adjustment.
                var xDataPayloadbytes = xDataBytes.GetRange(0, xDataBytes.Count - 4).ToArray();

                var calcXDataCrc = crcCalculator.ComputeHash(xDataPayloadbytes);
                if (calcXDataCrc.Length < 4)
                {
                    return false;
                }
                if (xDataCrcBytes[0] != calcXDataCrc[0] || xDataCrcBytes[1] != calcXDataCrc[1] ||
                    xDataCrcBytes[2] != calcXDataCrc[2] || xDataCrcBytes[3] != calcXDataCrc[3])
                {
                    return false;
                }
                packetOffset += xDataByteCount;
            }

            // A copy is passed for the same reason as in revision 1/2: the buffer is cleared once
            // this returns.
            List<byte> valCopy = new List<byte>(packet);
            this.PacketReceived?.Invoke(PacketType.IMET_54, valCopy, false);
            return true;
        }
    }
}
