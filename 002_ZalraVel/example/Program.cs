using System;
using System.Threading;
using ZalraVel;

namespace ZalraVelExample
{
    /// <summary>
    /// Opens the first RTL-SDR at 402 MHz and 2 MS/s, streams for about a second, and prints how
    /// many samples arrived at what rate.
    /// </summary>
    static class Program
    {
        static long sampleCount;

        static unsafe void Main()
        {
            RTLSDR radio = new RTLSDR(402.0, 2000000, true, true, (i, q, count) => Interlocked.Add(ref sampleCount, count));
            radio.ReportStatus = message => Console.Write(message);
            radio.ReportError = message => Console.Error.WriteLine(message);

            radio.StartSDR();
            Thread.Sleep(1000);
            radio.CloseSDR();

            Console.WriteLine("Received {0} samples at {1} samples per second", Interlocked.Read(ref sampleCount), radio.FinalSamplingRateHz);
        }
    }
}
