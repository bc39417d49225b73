using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace RadiosondeParsingLibrary
{
    /// <summary>
    /// Decodes an extended Hamming (8,4) byte into its 4 data bits. It corrects any single-bit
    /// error and reports any double-bit error.
    /// </summary>
    public class Hamming84Decoder
    {
        // this is the parity check matrix as defined in Section 17: Decoding of Magniphysics AIR IMS-100 document 20-00101 Rev 1.3
        private readonly Matrix<float> H;
        private readonly MatrixBuilder<float> matrixBuilder;

        private List<int> syndromeVectorNibbleToHColumnIndex;

        public Hamming84Decoder()
        {
            matrixBuilder = Matrix<float>.Build;

            // Column i checks bit i of the input byte, with bit 0 as the least significant bit.
            // Rows 0 to 2 are the Hamming checks and the all-ones row 3 is the overall parity, so
            // row 3 separates single errors from double errors.
            float[,] HArray = { {0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f, 1.0f},
                                      {0.0f, 1.0f, 1.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f},
                                      {0.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f},
                                      {1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f}
                                      };

            H = matrixBuilder.DenseOfArray(HArray);

            // initialize this so that we can lookup where in the H matrix columns the syndrome indicates an error
            syndromeVectorNibbleToHColumnIndex = new List<int>();
            for (int i = 0; i <= 15; i++)
                syndromeVectorNibbleToHColumnIndex.Add(-1);

            // Keys are the columns of H read top row first, matching the shift order used to build
            // the syndrome; column 1 (1,1,1,1) gives 0b1111. Even syndromes stay -1, because a
            // non-zero syndrome with even overall parity means two bits are wrong and cannot be
            // corrected.
            syndromeVectorNibbleToHColumnIndex[0b0001] = 0;
            syndromeVectorNibbleToHColumnIndex[0b1111] = 1;
            syndromeVectorNibbleToHColumnIndex[0b0111] = 2;
            syndromeVectorNibbleToHColumnIndex[0b1011] = 3;
            syndromeVectorNibbleToHColumnIndex[0b0011] = 4;
            syndromeVectorNibbleToHColumnIndex[0b1101] = 5;
            syndromeVectorNibbleToHColumnIndex[0b0101] = 6;
            syndromeVectorNibbleToHColumnIndex[0b1001] = 7;
        }


        // decoding a Hamming8/4 two nibble per 8 bit structure that has extended Hamming (8, 4) error detecting.  This was extracted according to the D-26A TX operations guide:
        // https://www.vaisala.com/sites/default/files/documents/WEA124_TX-D26A_Operation_Guide_210318cs.pdf
        //
        // Because the PC uses LSb-style encoding, the information is slightly different.  Instead of having
        // the top nibble (bits 8 to 5) being the Hamming code data bits and the lower nibble (bits 4 to 1)
        // being the Hamming code parity bits, the LSb style used here has the parity bits in the upper
        // nibble (7 to 4) and the Hamming data in the lower nibble (3 to 0).  This is defined in
        // Section 17: Decoding of Magniphysics AIR IMS-100 document 20-00101 Rev 1.3.
        //
        // This routine decodes a byte of data given, returns true or false if there was an error, 
        // and the resultant decoded data (if the error was not a double)
        public bool DecodeHamming84(byte data, out byte outputNibble)
        {
            outputNibble = 0x00;

            // Extract the bits from the input data as floats.  
            // we use matrices for the calculations.
            Matrix<float> x = matrixBuilder.Dense(8,1);
            for (int i = 0; i < 8; i++)
                x[i, 0] = (((1 << i) & data) == 0) ? 0 : 1;

            // Decode algorithm using the Hamming8/4 code with a parity check matrix H.
            Matrix<float> S = H.Multiply(x);

            // find S modulo 2 of each instance
            for (int i = 0; i < S.RowCount; i++)
            {
                // The products are whole numbers from 0 to 8, which float holds exactly, so
                // reducing mod 2 always gives exactly 0 or 1.
                S[i, 0] = ModulusFloat(S[i, 0], 2.0f);
            }

            // need to convert column vector S into a nibble.  This is the syndrome vector that will point
            // into a column of H, which shows which bit to flip if necessary.
            int syndromeVectorNibble = 0x00;
            for (int i = 0; i < 4; i++)
            {
                // Row 0 of S ends up as the top bit of the nibble, which is the order the lookup
                // table keys assume.
                syndromeVectorNibble = syndromeVectorNibble << 1;
                syndromeVectorNibble |= (S[i, 0] == 0) ? 0 : 1;
            }


            // if the syndrome vector is all zeroes, there were no errors, just extract and return the data nibble - done
            if (syndromeVectorNibble == 0x00)
            {
                // A true result means outputNibble holds valid data, either as received or after
                // correction. A false result means the byte could not be decoded.
                outputNibble = GetHammingDataNibble(data);
                return true;
            }

            // check for syndrome vector that is in out of bounds range for lookup - indicates error (shouldn't happen but for safety)
            if((syndromeVectorNibble < 0) || (syndromeVectorNibble >= syndromeVectorNibbleToHColumnIndex.Count))
            {
                return false;
            }

            // remedy the error in the data
            int hColumnIndex = syndromeVectorNibbleToHColumnIndex[syndromeVectorNibble];
            if ((hColumnIndex >= 0) && (hColumnIndex < 8))
            {
                // Flips the single bit the syndrome points at. For example, if only bit 1 is wrong
                // the syndrome is 0b1111 and bit 1 is flipped back.
                byte bitFlipByte = (byte)(1 << hColumnIndex);
                data = (byte)(data ^ bitFlipByte);
                outputNibble = GetHammingDataNibble(data);
                return true;
            }
            else  // if it falls outside of the range, it is an error and should be handled - this should never happen
            {
                return false;
            }
        }

        // Extract the data nibble from a PC Hamming byte given.
        // This should only be done if there are no errors or if the errors have been corrected
        private byte GetHammingDataNibble(byte data)
        {
            // Bits 0, 4, 6 and 7 are the parity bits of H (its unit columns and the overall
            // parity), so the data bits are 1, 2, 3 and 5 (masks 0x02, 0x04, 0x08, 0x20), taken
            // in column order as result bits 3 to 0. For example 0xFF gives 0x0F. The masks must
            // change if the bit layout of H changes.
            return (byte)((((((0 | (((0b00000010 & data) == 0) ? 0 : 1) << 1) | (((0b00000100 & data) == 0) ? 0 : 1)) << 1) | (((0b00001000 & data) == 0) ? 0 : 1)) << 1) | (((0b00100000 & data) == 0) ? 0 : 1));
        }

        // modulus operator for floating point values - needed because % keeps the sign
        // of the dividend (e.g. modulo is actually remainder).
        private float ModulusFloat(float dividend, float divisor)
        {
            // Adding the divisor lifts a negative remainder into range: -1 % 2 is -1, and (-1 + 2)
            // % 2 gives 1.
            return ((dividend % divisor) + divisor) % divisor;
        }
    }
}
