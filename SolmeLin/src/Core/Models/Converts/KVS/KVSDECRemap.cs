/*
 * Converted the same way as KVSINCRemap, including its repeated first operand.
 */
namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSDECRemap : KVSINCRemap { }
}
