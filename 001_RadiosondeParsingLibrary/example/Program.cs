using System;
using RadiosondeParsingLibrary;

namespace ParsingLibraryExample
{
    /// <summary>
    /// Decodes three iMet-54 code words (one as sent, one with a bit flipped, one with two bits
    /// flipped) and measures the way from one point to another.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Hamming84Decoder decoder = new Hamming84Decoder();
            // 0xB4 carries the nibble 0x5; the second word has bit 3 flipped, the third bits 3 and 6
            foreach (byte word in new byte[] { 0xB4, 0xBC, 0xFC })
            {
                if (decoder.DecodeHamming84(word, out byte nibble))
                    Console.WriteLine("Code word 0x{0:X2} decodes to 0x{1:X}", word, nibble);
                else
                    Console.WriteLine("Code word 0x{0:X2} is refused: two bits are wrong", word);
            }

            // From Denver to Boulder, Colorado
            double distance = ExtraCalculations.DistanceBetweenLatLonPoints(39.7392, -104.9903, 40.0150, -105.2705);
            double bearing = ExtraCalculations.BearingBetweenLatLonPoints(39.7392, -104.9903, 40.0150, -105.2705);
            Console.WriteLine("Distance {0:0.00} km, bearing {1:0.0} degrees", distance, bearing);
        }
    }
}
