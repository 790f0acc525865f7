/*
 * Converts exactly as KVSBVLMOVRemap does, inheriting its context and unit building.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSBYBMOVRemap : KVSBVLMOVRemap { }
}
