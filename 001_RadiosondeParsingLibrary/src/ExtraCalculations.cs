using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RadiosondeParsingLibrary
{
    public static class ExtraCalculations
    {
        public const double EARTH_RADIUS = 6371;   // Earth's radius in Km
        public const double DEGREES_TO_RADIANS = 0.017453292519943295;
        public const double RADIANS_TO_DEGREES = 57.29577951308232;


        // calculate the destination lat/lon given a distance (in km) and a bearing (in degrees) from starting point
        public struct LatLon
        {
            public double latitude;
            public double longitude;
        };

        public static LatLon DestinationGivenDistanceAndBearingFromStartLatLon(double distance,
                                                                   double bearing,
                                                                   double startLatitude,
                                                                   double startLongitude)
        {
            // convert to radians
            startLatitude *= DEGREES_TO_RADIANS;
            startLongitude *= DEGREES_TO_RADIANS;
            bearing *= DEGREES_TO_RADIANS;

            // The arc length is distance / EARTH_RADIUS in radians. Example: from (0, 0) with
            // bearing 0, 111.19 km, which is one degree of arc, gives latitude 1 and longitude 0.
            double finalLatitude = Math.Asin(((Math.Sin(startLatitude)) * (Math.Cos(distance / EARTH_RADIUS))) +
                                   ((Math.Cos(startLatitude)) * (Math.Sin(distance / EARTH_RADIUS)) * (Math.Cos(bearing))));

            double finalLongitude = startLongitude + Math.Atan2((Math.Sin(bearing)) * (Math.Sin(distance / EARTH_RADIUS)) * (Math.Cos(startLatitude)),
                                                   (Math.Cos(distance / EARTH_RADIUS)) - ((Math.Sin(startLatitude)) * (Math.Sin(finalLatitude))));

            // normalize to -PI-PI (the raw value lies within -2 PI to 2 PI, so adding 3 PI keeps the
            // remainder's operand positive)
            finalLongitude = (finalLongitude + 3 * Math.PI) % (2 * Math.PI) - Math.PI;

            LatLon retVal;
            retVal.latitude = finalLatitude * RADIANS_TO_DEGREES;
            retVal.longitude = finalLongitude * RADIANS_TO_DEGREES;

            return retVal;
        }

        public static double DistanceBetweenLatLonPoints(double lat1,
                                                        double lon1,
                                                        double lat2,
                                                        double lon2)
        {
            double latDiff = (lat2 - lat1) * DEGREES_TO_RADIANS;
            double lonDiff = (lon2 - lon1) * DEGREES_TO_RADIANS;

            // convert to radians
            lat1 *= DEGREES_TO_RADIANS;
            lat2 *= DEGREES_TO_RADIANS;

            // Haversine formula. Example: (0, 0) to (0, 1) gives a of about 7.6e-5 and c of about
            // 0.01745 rad, which is about 111.19 km.
            double a = Math.Pow(Math.Sin(latDiff / 2.0), 2.0) + (Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(lonDiff / 2.0), 2.0));
            double c = 2.0 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return EARTH_RADIUS * c;
        }

        public static double BearingBetweenLatLonPoints(double lat1,
                                                 double lon1,
                                                 double lat2,
                                                 double lon2)
        {
            double deltaLong = lon2 - lon1;
            // Atan2 returns -180 to 180. Adding 360 and taking % 360 maps this to 0 to 360, so due
            // west comes out as 270.
            return (((RADIANS_TO_DEGREES * (Math.Atan2(Math.Sin(deltaLong * DEGREES_TO_RADIANS) * Math.Cos(lat2 * DEGREES_TO_RADIANS),
                (Math.Cos(lat1 * DEGREES_TO_RADIANS) * Math.Sin(lat2 * DEGREES_TO_RADIANS)) - (Math.Sin(lat1 * DEGREES_TO_RADIANS) * Math.Cos(lat2 * DEGREES_TO_RADIANS) * Math.Cos(deltaLong * DEGREES_TO_RADIANS)))))) + 360) % 360;
        }

        public static void MidpointBetweenLatLonPoints(double lat1,
                                               double lon1,
                                               double lat2,
                                               double lon2,
                                               out double midLat,
                                               out double midLon)
        {
            double deltaLong = lon2 - lon1;
            double a = Math.Cos(lat2 * DEGREES_TO_RADIANS) * Math.Cos(deltaLong * DEGREES_TO_RADIANS);
            double b = Math.Cos(lat2 * DEGREES_TO_RADIANS) * Math.Sin(deltaLong * DEGREES_TO_RADIANS);

            // Example: (0, 0) and (0, 90) give a = 0 and b = 1, so the midpoint is latitude 0 and
            // longitude 45.
            midLat = Math.Atan2(Math.Sin(lat1 * DEGREES_TO_RADIANS) + Math.Sin(lat2 * DEGREES_TO_RADIANS),
                                Math.Sqrt(Math.Pow(Math.Cos(lat1 * DEGREES_TO_RADIANS) + a, 2) + Math.Pow(b, 2))) * RADIANS_TO_DEGREES;
            midLon = lon1 + Math.Atan2(b, Math.Cos(lat1 * DEGREES_TO_RADIANS) + a) * RADIANS_TO_DEGREES;

        }

        // parse the starting time from the rec file -
        // the records ARE NOT in UTC in the raw file
        // this is needed when reprocessing a raw .RAW file
        public static DateTime GetStartUTCDateTimeFromRAW(string fileNameWithPath)
        {
            // first we need to obtain the date and time of the first data record
            // as we'll need this when reprocessing

            using (StreamReader csvFile = new StreamReader(new FileStream(fileNameWithPath, FileMode.Open, FileAccess.Read)))
            {
                // Only the first line is read. An empty file or a blank first line throws, and
                // the file is closed either way.
                if (csvFile.EndOfStream)
                {
                    throw new Exception("No raw data in file when parsing initial date/time for reprocessing");
                }
                string rawDataRecord = csvFile.ReadLine().Trim();
                if (rawDataRecord.Length == 0)
                {
                    throw new Exception("No raw data in file when parsing initial date/time for reprocessing");
                }
                string[] dataStrings = rawDataRecord.Split(new char[] { ',' });

                // DateTime.Parse uses the current culture, so the date in the file must match the
                // machine's format. The result has an unspecified Kind and no time zone conversion
                // happens here. A first line with fewer than two comma-separated fields throws an
                // IndexOutOfRangeException.
                DateTime dataUTCDateTime = DateTime.Parse(dataStrings[0].Trim() + " " + dataStrings[1].Trim());
                csvFile.Close();
                return dataUTCDateTime;
            }
        }


        // compute the NMEA checksum of a sentence as a two-character hexadecimal string
        public static string GetNMEAChecksum(string sentence)
        {
            int checkSum = 0;
            // Since 0 ^ c equals c, the first-character branch gives the same result as a plain
            // XOR. A '$' is skipped wherever it appears. Characters above 255 make Convert.ToByte
            // throw. Example: "AB" gives 0x41 ^ 0x42, which is "03".
            foreach (char c in sentence)
            {
                // Ignore the dollar sign
                if (c == '$')
                {
                    continue;
                }

                // Stop processing before the asterisk
                if (c == '*')
                {
                    break;
                }

                // Is this the first value for the checksum?
                if (checkSum == 0)
                {
                    // Yes. Set the checksum to the value
                    checkSum = Convert.ToByte(c);
                }
                else
                {
                    // No. XOR the checksum with this character's value
                    checkSum ^= Convert.ToByte(c);
                }
            }

            // Return the checksum formatted as a two-character hexadecimal
            return checkSum.ToString("X2");
        }


        public static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.00;
        }

        public static double RadiansToDegrees(double radians)
        {
            return radians * 180.00 / Math.PI;
        }


        // returns the indices of the elements in a list that surround a value
        // in other words, the value is between list[upperIndex] and list[lowerIndex], where lowerIndex is
        // one less than upperIndex
        public static void FindSurroundingIndices(double value,
                                                  List<double> searchList,
                                                  out int lowerIndex,
                                                  out int upperIndex)
        {
            // The list must be sorted ascending. lowerIndex is the last element below value and
            // upperIndex is the first element at or above it. A value below every element gives
            // lowerIndex -1, and a value above every element gives upperIndex -1.
            lowerIndex = searchList.FindLastIndex(item => item < value);
            upperIndex = searchList.FindIndex(item => item >= value);
        }

        // linear interpolation formula
        public static double LinearInterpolate(double x,
                                       double x0, double y0,
                                       double x1, double y1)
        {
            // If x1 equals x0 the double division yields infinity or NaN and no exception is
            // thrown. Example: x = 5 between (0, 10) and (10, 20) gives 15.
            return y0 + ((x - x0) * (y1 - y0) / (x1 - x0));
        }

        // if x is outside upper or lower limits of xList, just return the associated min/max value in yList,
        // i.e. no extrapolation allowed - use for humidity only right now so yList cant go below 0 or higher than 100

        // linearinterpolate between given list of points - no extrapolation
        public static double LinearInterpolateNoExtrap(double x,
                                                 List<double> xList,
                                                 List<double> yList)
        {
            if (xList.Count <= 0)
            {
                throw new Exception("no data elements for interpolation");
            }

            if (xList.Count != yList.Count)
            {
                throw new Exception("data list sizes don't match for interpolation");
            }

            int numElements = xList.Count;

            // Clamping at both ends means FindSurroundingIndices always finds both neighbours, so
            // neither index is -1. xList must be ascending. Then the two x values always differ
            // and the interpolation never divides by zero.
            if (x <= xList[0])
            {
                return yList[0];
            }

            if (x >= xList[numElements - 1])
            {
                return yList[numElements - 1];
            }

            int lowerIndex, upperIndex;

            FindSurroundingIndices(x, xList, out lowerIndex, out upperIndex);

            return LinearInterpolate(x, xList[lowerIndex], yList[lowerIndex], xList[upperIndex], yList[upperIndex]);
        }

        // interpolate x and y within a rectangle of points
        public static double BilinearInterpolate(double x, double y,
                                          double x1, double y1, double x2, double y2,
                                          double z11, double z21, double z22, double z12)
        {
            // Interpolates along x on both edges first, then along y between those two results.
            double r2 = LinearInterpolate(x, x1, z12, x2, z22);
            double r1 = LinearInterpolate(x, x1, z11, x2, z21);
            return LinearInterpolate(y, y1, r1, y2, r2);
        }


        // obtain virtual temperature (in Kelvin)
        public static double VirtualTemp(double p, double t, double u)
        {
            double vaporPressure, virtualTemp;

            // The moisture term is added only when humidity is strictly between 0 and 100 and
            // pressure is positive. Any other input returns the plain Kelvin temperature.
            if (u > 0.0 && u < 100.0 && p > 0.0)
            {
                vaporPressure = VaporPressLiquid(t);
                // 0.37821 is 1 - 0.62179, the ratio of the molar masses of water and dry air.
                // Example: p = 1000, t = 0 and u = 50 give e = 6.11 and Tv = 273.15 × 1.001155,
                // about 273.47 K.
                virtualTemp = (t + 273.15) * (1.0 + 0.37821 * ((u * vaporPressure) / (100.0 * p)));
            }
            else
            {
                virtualTemp = t + 273.15;
            }

            return virtualTemp;

        }



        // obtain vapor pressure of liquid water
        public static double VaporPressLiquid(double T)
        {
            const double c1 = -5800.2206;
            const double c2 = 1.3914993;
            const double c3 = -0.048640239;
            const double c4 = 0.000041764768;
            const double c5 = -0.000000014452093;
            const double c6 = 6.5459673;

            // Both vapour pressure functions take the temperature in °C and work in kelvin.
            T += 273.15;
            double logP = c1 / T + c2 + c3 * T + c4 * Math.Pow(T, 2) + c5 * Math.Pow(T, 3) + c6 * Math.Log(T);
            // Worked example: t = 0 °C gives exp(6.416) / 100, about 6.11. Callers must therefore
            // give pressure in the same unit as this result.
            return Math.Exp(logP) / 100;
        }


        // obtain vapor pressure of ice
        public static double VaporPressIce(double T)
        {
            const double c1 = -9.09718;
            const double c2 = -3.56654;
            const double c3 = 0.876793;
            const double c4 = 6.1071;
            const double c5 = 273.16;

            T += 273.15;
            // c5 is in kelvin and c4 is the pressure at c5. So t = 0.01 °C gives logP =
            // log10(6.1071), which returns 6.1071.
            double logP = c1 * (c5 / T - 1) + c2 * Math.Log10(c5 / T) + c3 * (1.0 - T / c5) + Math.Log10(c4);
            return Math.Pow(10.0, logP);
        }

        // break an LSB-encoded hex string into an integer bitwise
        // for example, if you pass it two bytes - 0xD1FF, the
        // MSb encoding would be 0xFFD1.  This would take 0xFFD1 and return
        // an integer formed by the first byte being bits 0:7, and the second
        // byte creating bits 8:15, left to right.  In this case, for the data
        // returned from IMET sondes, It takes the PPD, which is 16 bits, and returns
        // a 4 digit integer that is the PPD. This appears to be the scheme used in the AIR sonde as well.
        public static int IntFromLSBHexString(string str)
        {
            int retVal = 0;
            int bitsRead = 0;

            while (str.Length >= 2)
            {
                // The first hex pair becomes the lowest byte. For example "D1FF" gives 0xD1 | 0xFF
                // << 8 = 0xFFD1 = 65489. A trailing odd character is ignored.
                int curInt = byte.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                curInt = curInt << bitsRead;
                retVal |= curInt;
                bitsRead += 8;
                str = str.Substring(2);
            }

            return retVal;
        }


        // break a MSb-encoded hex string into an integer bitwise
        // for example, if you pass it a two byte string - 014f, the
        // encoding for 0x014f, say, the MSb encoding would be 0x4f01.  This
        // would take 0x4f01 and return an integer formed by the first byte
        // being bits 8:15, and the second byte creating bits 0:7, left to right
        // In this case it would yield a temp data (AIR sonde) of 0x4f01, which is
        // the "TTT" data in the SondeHub-V2 data
        public static int IntFromMSBHexString(string str)
        {
            // The leftmost digits are the most significant, so "014F" gives 335. Eight digits with
            // the top bit set come out negative, for example "FFFFFFFF" gives -1.
            return int.Parse(str, System.Globalization.NumberStyles.HexNumber);
        }

        // convert bytes starting at startIndex into int16, in the given byte order
        public static Int16 Int16FromBytes(Byte[] bytes, int startIndex, bool LSBFirst)
        {
            if (bytes.Length - startIndex < 2)
            {
                throw new Exception("Not enough bytes");
            }

            // Working on a copy leaves the caller's array unchanged when it is reversed. The
            // reversals make the result the same on either machine byte order. Example: bytes
            // {0x01, 0x02} read LSB first give 513, and MSB first give 258.
            byte[] int16Bytes = new byte[2];
            Array.Copy(bytes, startIndex, int16Bytes, 0, 2);

            if ((BitConverter.IsLittleEndian) && (!LSBFirst))
            {
                Array.Reverse(int16Bytes);
            }

            if ((!BitConverter.IsLittleEndian) && (LSBFirst))
            {
                Array.Reverse(int16Bytes);
            }

            return BitConverter.ToInt16(int16Bytes, 0);
        }


        // convert bytes starting at startIndex into uint16, in the given byte order
        public static UInt16 UInt16FromBytes(Byte[] bytes, int startIndex, bool LSBFirst)
        {
            if (bytes.Length - startIndex < 2)
            {
                throw new Exception("Not enough bytes");
            }

            // Same copy-and-reverse rule as Int16FromBytes.
            byte[] int16Bytes = new byte[2];
            Array.Copy(bytes, startIndex, int16Bytes, 0, 2);

            if ((BitConverter.IsLittleEndian) && (!LSBFirst))
            {
                Array.Reverse(int16Bytes);
            }

            if ((!BitConverter.IsLittleEndian) && (LSBFirst))
            {
                Array.Reverse(int16Bytes);
            }

            return BitConverter.ToUInt16(int16Bytes, 0);
        }

        // convert bytes starting at startIndex into uint32, in the given byte order
        public static UInt32 UInt32FromBytes(Byte[] bytes, int startIndex, bool LSBFirst)
        {
            if (bytes.Length - startIndex < 4)
            {
                throw new Exception("Not enough bytes");
            }

            // Same copy-and-reverse rule, over four bytes.
            byte[] int32Bytes = new byte[4];
            Array.Copy(bytes, startIndex, int32Bytes, 0, 4);

            if ((BitConverter.IsLittleEndian) && (!LSBFirst))
            {
                Array.Reverse(int32Bytes);
            }

            if ((!BitConverter.IsLittleEndian) && (LSBFirst))
            {
                Array.Reverse(int32Bytes);
            }

            return BitConverter.ToUInt32(int32Bytes, 0);
        }

        // convert bytes starting at startIndex into int32, in the given byte order
        public static Int32 Int32FromBytes(Byte[] bytes, int startIndex, bool LSBFirst)
        {
            if (bytes.Length - startIndex < 4)
            {
                throw new Exception("Not enough bytes");
            }

            // Same copy-and-reverse rule, over four bytes.
            byte[] int32Bytes = new byte[4];
            Array.Copy(bytes, startIndex, int32Bytes, 0, 4);

            if ((BitConverter.IsLittleEndian) && (!LSBFirst))
            {
                Array.Reverse(int32Bytes);
            }

            if ((!BitConverter.IsLittleEndian) && (LSBFirst))
            {
                Array.Reverse(int32Bytes);
            }

            return BitConverter.ToInt32(int32Bytes, 0);
        }

        // convert bytes starting at startIndex into float, in the given byte order
        public static float FloatFromBytes(Byte[] bytes, int startIndex, bool LSBFirst)
        {
            if (bytes.Length - startIndex < 4)
            {
                throw new Exception("Not enough bytes");
            }

            // Same copy-and-reverse rule. The four bytes are read as an IEEE 754 single.
            byte[] floatBytes = new byte[4];
            Array.Copy(bytes, startIndex, floatBytes, 0, 4);

            if ((BitConverter.IsLittleEndian) && (!LSBFirst))
            {
                Array.Reverse(floatBytes);
            }

            if ((!BitConverter.IsLittleEndian) && (LSBFirst))
            {
                Array.Reverse(floatBytes);
            }

            return BitConverter.ToSingle(floatBytes, 0);
        }
    }
}
