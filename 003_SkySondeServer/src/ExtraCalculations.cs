/*
 * Decodes integers and floats from byte arrays with an explicit byte order, decodes integers from
 * hex strings in either byte order, and keeps a moving average. Each byte reader checks the
 * remaining length, copies the bytes it needs, and reverses them when the requested order differs
 * from the machine's before calling BitConverter. The moving average keeps the last N samples in a
 * queue and a running double sum, so each push and each average takes constant time, and both are
 * locked on the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkySonde_Server
{
    public static class ExtraCalculations
    {
        /// <summary>
        /// LSBFirst true means the least significant byte comes first. For bytes {0x12, 0x34} at
        /// index 0, false gives 0x1234 = 4660 and true gives 0x3412 = 13330.
        /// </summary>
        public static UInt16 UInt16FromBytes(byte[] bytes, int startIndex, bool LSBFirst)
        {
            if ((bytes.Length - startIndex) < 2)
            {
                throw new Exception("Not enough bytes");
            }

            // The copy lets the reversal leave the caller's array untouched.
            byte[] bytesCopy = new byte[2];
            Array.Copy(bytes, startIndex, bytesCopy, 0, 2);

            // A reversal happens only when the requested order differs from the host's order,
            // which BitConverter uses.
            if (BitConverter.IsLittleEndian && !LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            else if (!BitConverter.IsLittleEndian && LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            return BitConverter.ToUInt16(bytesCopy, 0);
        }

        /// <summary>
        /// For example, {0x00, 0x00, 0x01, 0x00} with LSBFirst false gives 256.
        /// </summary>
        public static UInt32 UInt32FromBytes(byte[] bytes, int startIndex, bool LSBFirst)
        {
            if ((bytes.Length - startIndex) < 4)
            {
                throw new Exception("Not enough bytes");
            }

            byte[] bytesCopy = new byte[4];
            Array.Copy(bytes, startIndex, bytesCopy, 0, 4);

            if (BitConverter.IsLittleEndian && !LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            else if (!BitConverter.IsLittleEndian && LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            return BitConverter.ToUInt32(bytesCopy, 0);
        }


        /// <summary>
        /// Signed variant: {0xFF, 0xFF, 0xFF, 0xFE} with LSBFirst false gives -2.
        /// </summary>
        public static Int32 Int32FromBytes(byte[] bytes, int startIndex, bool LSBFirst)
        {
            if ((bytes.Length - startIndex) < 4)
            {
                throw new Exception("Not enough bytes");
            }

            byte[] bytesCopy = new byte[4];
            Array.Copy(bytes, startIndex, bytesCopy, 0, 4);

            if (BitConverter.IsLittleEndian && !LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            else if (!BitConverter.IsLittleEndian && LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            return BitConverter.ToInt32(bytesCopy, 0);
        }

        /// <summary>
        /// The bytes are read as an IEEE 754 single; {0x3F, 0x80, 0x00, 0x00} with LSBFirst false
        /// gives 1.0f.
        /// </summary>
        public static float FloatFromBytes(byte[] bytes, int startIndex, bool LSBFirst)
        {
            if ((bytes.Length - startIndex) < 4)
            {
                throw new Exception("Not enough bytes");
            }

            byte[] bytesCopy = new byte[4];
            Array.Copy(bytes, startIndex, bytesCopy, 0, 4);

            if (BitConverter.IsLittleEndian && !LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            else if (!BitConverter.IsLittleEndian && LSBFirst)
            {
                Array.Reverse(bytesCopy);
            }
            return BitConverter.ToSingle(bytesCopy, 0);
        }

        /// <summary>
        /// Reads the string as one big-endian hex number, so "1A2B" gives 6699; a "0x" prefix is
        /// not accepted by HexNumber.
        /// </summary>
        public static int IntFromMSBHexString(string str)
        {
            return int.Parse(str, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Reads byte pairs from the left, with the first pair as the lowest byte. "3412" gives
        /// 0x34 | (0x12 &lt;&lt; 8) = 0x1234 = 4660. A leftover single character is ignored, and an
        /// empty string returns 0.
        /// </summary>
        public static int IntFromLSBHexString(string str)
        {
            int res = 0;
            int shiftcnt = 0;
            while (str.Length >= 2)
            {

                int n = byte.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                n <<= shiftcnt;
                res |= n;

                shiftcnt += 8;
                str = str.Substring(2);
            }

            return res;
        }




        /// <summary>
        /// The sum is held as a double so that adding and subtracting many floats drifts less than
        /// a float sum would.
        /// </summary>
        public class MovingAverageFastFloatWithDoubleAccum
        {
            private System.Collections.Generic.Queue<float> samplesQueue;
            private int windowSize;
            private double sampleAccumulator;
            public int SampleCount { get { return samplesQueue.Count; } }


            public MovingAverageFastFloatWithDoubleAccum(int windowSize)
            {
                if ((windowSize <= 0) || (windowSize >= int.MaxValue))
                {
                    throw new Exception("Window size out of range");
                }
                this.windowSize = windowSize;
                // The capacity is one more than the window because Push enqueues before trimming,
                // so the queue briefly holds windowSize + 1 items.
                samplesQueue = new System.Collections.Generic.Queue<float>(windowSize+1);
            }

            public void Push(float value)
            {
                // Waits up to 500 ms for the queue's lock and throws if it cannot get it.
                if (System.Threading.Monitor.TryEnter(samplesQueue, 500))
                {
                    try
                    {
                        sampleAccumulator += value;
                        samplesQueue.Enqueue(value);

                        // Removing the oldest samples also subtracts them from the sum, which
                        // keeps the sum equal to the total of the queued samples.
                        while (samplesQueue.Count > windowSize)
                        {
                            sampleAccumulator -= samplesQueue.Dequeue();
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(samplesQueue);
                    }
                }
                else
                {
                    throw new Exception("Count not acquire queue monitor when pushing moving average sample");
                }
            }


            /// <summary>
            /// Divides by the current count, which is below the window while the queue fills. With
            /// window 3 and pushes 1, 2, 3, 4, the sum becomes 10 - 1 = 9 over 3 samples, giving 3.
            /// With no samples, 0.0 / 0 gives NaN.
            /// </summary>
            public float ComputeAverage()
            {
                float res = 0f;
                if (System.Threading.Monitor.TryEnter(samplesQueue, 500))
                {
                    try
                    {
                        res = (float)(sampleAccumulator / samplesQueue.Count);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(samplesQueue);
                    }
                }
                else
                {
                    throw new Exception("Count not acquire queue monitor when computing moving average");
                }

                return res;
            }




        }



    }
}
