/*
 * A filter that takes one sample and returns one filtered sample; both FIR filters implement it.
 */
namespace SkySonde_Server.AudioModem
{
    public interface IFilter
    {
        float FilterValue(float input);
    }
}
