/*
 * Fixed numeric tags 0 to 5 for the packet kinds passed to the packet-received delegate.
 */
namespace SkySonde_Server.RadiosondeByteProcessing
{
    public enum PacketType
    {
        PTU = 0,
        PTUX = 1,
        GPS = 2,
        GPSX = 3,
        XDATA = 4,
        IMET_54 = 5
    }
}
