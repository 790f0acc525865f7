/*
 * Lists the XD device areas, with a numeric suffix marking separate sub-ranges of one area, as in
 * M0 and M1 or HR0 to HR2.
 */
namespace SolmeLin.Utility.Files.XD
{
    /// <summary>XD 软元件区的种类（见 XDValueRange.Items）</summary>
    public enum Enum_XDValue
    {
        X, Y, AI, AO,
        /// <summary>普通与保持辅助继电器</summary>
        M0, M1,
        /// <summary>特殊辅助继电器</summary>
        SM,
        S0, S,
        Timer1ms, HT,
        C0, C1, HC,
        /// <summary>普通、保持数据寄存器与保持区 HD</summary>
        HR0, HR1, HR2,
        /// <summary>特殊数据寄存器</summary>
        SR,
    }
}
