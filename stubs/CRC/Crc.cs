// Stand-in for the CRC library (namespace CRC) that no package registry here serves: a generic
// table-less CRC of up to 64 bits, with the parameter sets SkySonde Server uses.
using System.Collections.Generic;
using System.Security.Cryptography;

namespace CRC
{
    public enum CrcAlgorithms
    {
        Crc16AugCcitt,
        Crc32Mpeg2
    }

    /// <summary>
    /// The usual description of a CRC: width in bits, polynomial, initial value, input and output
    /// reflection and final xor. Check is the CRC of the ASCII bytes "123456789".
    /// </summary>
    public class Parameters
    {
        public string Name { get; }
        public int HashSize { get; }
        public ulong Poly { get; }
        public ulong Init { get; }
        public bool RefIn { get; }
        public bool RefOut { get; }
        public ulong XorOut { get; }
        public ulong Check { get; }

        public Parameters(string name, int hashSize, ulong poly, ulong init, bool refIn, bool refOut, ulong xorOut, ulong check)
        {
            Name = name;
            HashSize = hashSize;
            Poly = poly;
            Init = init;
            RefIn = refIn;
            RefOut = refOut;
            XorOut = xorOut;
            Check = check;
        }
    }

    public static class CrcStdParams
    {
        public static readonly Dictionary<CrcAlgorithms, Parameters> StandartParameters = new Dictionary<CrcAlgorithms, Parameters>
        {
            { CrcAlgorithms.Crc16AugCcitt, new Parameters("CRC-16/AUG-CCITT", 16, 0x1021, 0x1D0F, false, false, 0x0, 0xE5CC) },
            { CrcAlgorithms.Crc32Mpeg2, new Parameters("CRC-32/MPEG-2", 32, 0x04C11DB7, 0xFFFFFFFF, false, false, 0x0, 0x0376E6E7) },
        };
    }

    /// <summary>
    /// The hash is the CRC value as the 8 bytes of BitConverter.GetBytes(ulong), least significant
    /// byte first; HashSize is the CRC width in bits.
    /// </summary>
    public class Crc : HashAlgorithm
    {
        private readonly Parameters parameters;
        private readonly ulong mask;
        private readonly ulong topBit;
        private ulong register;

        public Crc(Parameters parameters)
        {
            this.parameters = parameters;
            HashSizeValue = parameters.HashSize;
            topBit = 1UL << (parameters.HashSize - 1);
            mask = topBit | (topBit - 1);
            Initialize();
        }

        public override void Initialize()
        {
            register = parameters.Init & mask;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
            {
                ulong value = parameters.RefIn ? Reflect(array[i], 8) : array[i];
                register ^= value << (parameters.HashSize - 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    register = (register & topBit) != 0 ? (register << 1) ^ parameters.Poly : register << 1;
                }
                register &= mask;
            }
        }

        protected override byte[] HashFinal()
        {
            ulong value = parameters.RefOut ? Reflect(register, parameters.HashSize) : register;
            return System.BitConverter.GetBytes((value ^ parameters.XorOut) & mask);
        }

        private static ulong Reflect(ulong value, int width)
        {
            ulong reflected = 0;
            for (int i = 0; i < width; i++)
            {
                if ((value & (1UL << i)) != 0)
                {
                    reflected |= 1UL << (width - 1 - i);
                }
            }
            return reflected;
        }
    }
}
