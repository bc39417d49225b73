using System;
using System.Collections.Generic;

namespace SkySonde_Server.AudioModem
{
    /// <summary>
    /// Frames demodulated samples into 8N1 bytes: a 0 start bit, 8 data bits LSB first, and a 1
    /// stop bit. Each bit is sampled once, near the middle of its bit time.
    /// </summary>
    public class SoftwareUART
    {
        protected bool startConditionFound = false;
        protected int bitTimer = 0;
        protected int bitWidthInSamples;

        protected List<byte> demodList = new List<byte>();
        protected List<byte> bitList = new List<byte>();

        public SoftwareUART(int bitWidthInSamples)
        {
            this.bitWidthInSamples = bitWidthInSamples;
        }

        // Returns TRUE if we have a decoded byte to process
        public bool AddDemodSample(byte demod, ref byte byteValue)
        {
            demodList.Add(demod);

            if (startConditionFound)
            {
                //we are looking for a serial byte

                bool resynchNeeded = false;

                byte bitValue = 0;
                if (GetBit(demod, ref bitValue))
                {
                    bitList.Add(bitValue);
                    // The first bit sampled after a 1-to-0 edge must be 0. Anything else means the
                    // edge was noise.
                    if (bitList.Count == 1 && bitValue != 0)
                    {
                        //this is an error (lost synch)
                        resynchNeeded = true;
                    }
                    if (bitList.Count == 10)
                    {
                        //check the stop bit
                        if (bitValue == 1)
                        {
                            //valid stop bit - decode the byte
                            byteValue = 0;
                            // Bits 1 to 8 are the data bits, LSB first. Shifting right and
                            // inserting at bit 7 puts bitList[1] into bit 0.
                            for (int i = 1; i <= 8; i++)
                            {
                                byteValue = (byte)(byteValue >> 1);
                                byteValue = (byte)(byteValue | (bitList[i] << 7));
                            }
                            //got what we wanted - return the decoded byte
                            startConditionFound = false;
                            return true;
                        }
                        else
                        {
                            //invalid stop bit (lost synch)
                            resynchNeeded = true;
                        }
                    }
                }

                if (resynchNeeded)
                {
                    //re-establish synch (look for 1-0)
                    bitList.Clear();
                    startConditionFound = false;
                    int removeCount = 0;
                    // Finds the earliest 1-0 edge in the buffered samples, then drops everything
                    // before the 0 sample so that sample starts the replay.
                    for (int i=0; !startConditionFound && i < demodList.Count - 1; i++)
                    {
                        if (demodList[i] == 1 && demodList[i + 1] == 0)
                        {
                            startConditionFound = true;
                        }
                        removeCount = i + 1;
                    }
                    demodList.RemoveRange(0, removeCount);
                    if (startConditionFound)
                    {
                        // Starting at half a bit (20) means the first sample is taken mid-bit, 20
                        // samples after the edge.
                        bitTimer = ((int)(bitWidthInSamples / 2.0));
                        //replay the bits from the start - this will kick off state machine agin
                        for (int i = 0; i < demodList.Count; i++)
                        {
                            if (GetBit(demodList[i], ref bitValue))
                            {
                                bitList.Add(bitValue);
                            }
                        }
                    }
                    resynchNeeded = false;
                }
            }
            else
            {
                //looking for start condition 
                //look for a 1-0 condition but discard other samples
                int sampleCount = demodList.Count;
                if (sampleCount >= 2)
                {
                    if (demodList[sampleCount - 2] == 1 && demodList[sampleCount - 1] == 0)
                    {
                        startConditionFound = true;
                        demodList.Clear();
                        bitList.Clear();
                        // With 40 samples per bit this is 21. GetBit then fires 19 samples later,
                        // near the middle of the start bit.
                        bitTimer = (int)(bitWidthInSamples / 2.0) + 1; //a bit behind the real timing
                    }

                    // This caps memory while idle. Only the last two samples matter for edge
                    // detection.
                    if (sampleCount > 500) //it is really only 2 needed
                    {
                        //truncate the list
                        demodList.Clear();
                        demodList.Add(demod);
                    }
                }
            }

            return false; //repeat the call with the next sample
        }

        //returns the accumulated output value in bitValue if TRUE is returned
        protected bool GetBit(byte demod, ref byte bitValue)
        {
            this.bitTimer++;
            // Fires once every bitWidthInSamples calls. bitTimer must start below that value or
            // the exception is thrown.
            if (this.bitTimer == bitWidthInSamples)
            {
                this.bitTimer = 0;
                bitValue = demod;
                return true;
            }
            else if (this.bitTimer > bitWidthInSamples)
            {
                throw new Exception("Invalid bit timer value");
            }
            return false;
        }

    }
}
