/*
 * Gives the two software-defined radio kinds the fixed numbers 0 and 1.
 */
namespace SkySonde_Server.SoftwareDefinedRadio
{
    public enum SDRType
    {
        SDRplay = 0,
        RTLSDR = 1
    }
}
