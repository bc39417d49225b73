using System.Collections.Generic;
using NAudio;

namespace SkySonde_Server
{
    // Delegates called by the background thread to report status et al. These must be invoked on the UI thread.
    public static class UsefulDelegates
    {
        public delegate void ReportMessageDelegate(string message);
        public delegate void ReportMessageBoolDelegate(string message, bool value);
        public delegate void PacketReceivedDelegate(RadiosondeByteProcessing.PacketType packetType, List<byte> packetList, bool performShallowCopy);

        public delegate void ByteReceivedDelegate(byte value);

    }

}
