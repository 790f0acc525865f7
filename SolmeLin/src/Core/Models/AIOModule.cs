
/*
 * Sampling tick choices and analog input modes for AIO modules.
 */
namespace SolmeLin.Core.Models
{
    public enum Enum_AIOAnalogSampleTick
    {
        _4, _8, _16, _32
    }
    public enum Enum_AIOAnalogMode
    {
        _0_5_V, _4_20_mA, _0_10_V, K_Hot, T_Hot, PT100, NI120
    }
}
