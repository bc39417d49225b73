using System;
using System.Collections.Generic;
using System.Linq;
using RadiosondeParsingLibrary;
using Xunit;

namespace SkySondeServer.Tests
{
    /// <summary>
    /// 001_RadiosondeParsingLibrary: the iMet-54 FEC decoder and the helpers the parsers rest on.
    /// </summary>
    public class ParsingLibraryTests
    {
        /// <summary>
        /// The 16 code words: bytes that pass all four parity checks of the extended Hamming
        /// (8,4) code (bits 1,3,5,7; 1,2,5,6; 1,2,3,4; all), with data bits 1, 2, 3 and 5, the
        /// bits that are no parity bit.
        /// </summary>
        private static IEnumerable<(byte word, byte nibble)> CodeWords()
        {
            int[] checks = { 0xAA, 0x66, 0x1E, 0xFF };
            return Enumerable.Range(0, 256)
                .Where(word => checks.All(mask => CountBits(word & mask) % 2 == 0))
                .Select(word => ((byte)word, (byte)((word >> 1 & 1) << 3 | (word >> 2 & 1) << 2 | (word >> 3 & 1) << 1 | (word >> 5 & 1))));
        }

        private static int CountBits(int value) => Convert.ToString(value, 2).Count(c => c == '1');

        [Fact]
        public void Hamming84CorrectsEverySingleBitErrorAndRefusesDoubleBitErrors()
        {
            Hamming84Decoder decoder = new Hamming84Decoder();
            List<(byte word, byte nibble)> codeWords = CodeWords().ToList();
            Assert.Equal(Enumerable.Range(0, 16).Select(n => (byte)n), codeWords.Select(c => c.nibble).OrderBy(n => n));

            foreach ((byte word, byte nibble) in codeWords)
            {
                Assert.True(decoder.DecodeHamming84(word, out byte decoded));
                Assert.Equal(nibble, decoded);
                for (int bit = 0; bit < 8; bit++)
                {
                    Assert.True(decoder.DecodeHamming84((byte)(word ^ (1 << bit)), out decoded));
                    Assert.Equal(nibble, decoded);
                    for (int second = bit + 1; second < 8; second++)
                        Assert.False(decoder.DecodeHamming84((byte)(word ^ (1 << bit) ^ (1 << second)), out _));
                }
            }
        }

        [Theory]
        [InlineData(true, 0x0201, 0x04030201u, 0x04030201)]
        [InlineData(false, 0x0102, 0x01020304u, 0x01020304)]
        public void ByteConversionsFollowTheByteOrder(bool lsbFirst, int expected16, uint expectedU32, int expected32)
        {
            byte[] bytes = { 0xEE, 0x01, 0x02, 0x03, 0x04 };
            Assert.Equal(expected16, ExtraCalculations.UInt16FromBytes(bytes, 1, lsbFirst));
            Assert.Equal(expected16, ExtraCalculations.Int16FromBytes(bytes, 1, lsbFirst));
            Assert.Equal(expectedU32, ExtraCalculations.UInt32FromBytes(bytes, 1, lsbFirst));
            Assert.Equal(expected32, ExtraCalculations.Int32FromBytes(bytes, 1, lsbFirst));
            Assert.Equal(1.5f, ExtraCalculations.FloatFromBytes(lsbFirst ? new byte[] { 0, 0, 0xC0, 0x3F } : new byte[] { 0x3F, 0xC0, 0, 0 }, 0, lsbFirst));
            Assert.Throws<Exception>(() => ExtraCalculations.UInt32FromBytes(bytes, 2, lsbFirst));
        }

        [Fact]
        public void SignedAndHexConversions()
        {
            Assert.Equal(-2, ExtraCalculations.Int16FromBytes(new byte[] { 0xFE, 0xFF }, 0, true));
            Assert.Equal(0xFFD1, ExtraCalculations.IntFromLSBHexString("D1FF"));
            Assert.Equal(0x014F, ExtraCalculations.IntFromMSBHexString("014F"));
            Assert.Equal(-1, ExtraCalculations.IntFromMSBHexString("FFFFFFFF"));
        }

        [Theory]
        [InlineData(0, 0, 0, 1, 111.19, 90)]
        [InlineData(0, 0, 1, 0, 111.19, 0)]
        [InlineData(0, 1, 0, 0, 111.19, 270)]
        [InlineData(40, -105, 40, -104, 85.18, 89.68)]
        public void DistanceAndBearing(double lat1, double lon1, double lat2, double lon2, double kilometres, double degrees)
        {
            Assert.Equal(kilometres, ExtraCalculations.DistanceBetweenLatLonPoints(lat1, lon1, lat2, lon2), 2);
            Assert.Equal(degrees, ExtraCalculations.BearingBetweenLatLonPoints(lat1, lon1, lat2, lon2), 2);
        }

        [Fact]
        public void DestinationIsTheInverseOfDistanceAndBearing()
        {
            ExtraCalculations.LatLon destination = ExtraCalculations.DestinationGivenDistanceAndBearingFromStartLatLon(85.18, 89.68, 40, -105);
            Assert.Equal(40.0, destination.latitude, 2);
            Assert.Equal(-104.0, destination.longitude, 2);
        }

        [Fact]
        public void BilinearInterpolationTakesEachEdgeAtItsOwnY()
        {
            // Corners: 0 at (x1, y1), 10 at (x2, y1), 30 at (x2, y2), 20 at (x1, y2)
            Assert.Equal(0.0, ExtraCalculations.BilinearInterpolate(0, 0, 0, 0, 1, 1, 0, 10, 30, 20), 6);
            // Halfway along x the y1 edge gives 5 and the y2 edge 25; a quarter of the way to y2 is 10
            Assert.Equal(10.0, ExtraCalculations.BilinearInterpolate(0.5, 0.25, 0, 0, 1, 1, 0, 10, 30, 20), 6);
        }

        [Fact]
        public void VapourPressureOverWaterAndIce()
        {
            Assert.Equal(6.11, ExtraCalculations.VaporPressLiquid(0), 2);
            Assert.Equal(6.1071, ExtraCalculations.VaporPressIce(0.01), 4);
            Assert.Equal(1.03, ExtraCalculations.VaporPressIce(-20), 2);
            // Only humidity strictly between 0 and 100 with positive pressure adds moisture
            Assert.Equal(273.47, ExtraCalculations.VirtualTemp(1000, 0, 50), 2);
            Assert.Equal(273.15, ExtraCalculations.VirtualTemp(1000, 0, 0), 2);
        }
    }
}
