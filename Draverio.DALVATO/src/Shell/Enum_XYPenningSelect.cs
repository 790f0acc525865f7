/*
 * Values are powers of two, so they combine bitwise; Move | Velocity gives 3.
 */
using System.ComponentModel;
namespace Draverio.DALVATO.Shell
{
    public enum Enum_XYPenningSelect
    {
        [Description("None")]
        None = 0,
        [Description("Move")]
        Move = 1,
        [Description("Velocit")]
        Velocity = 2,
        [Description("Accelera")]
        Accelerate = 4,
    }
}
