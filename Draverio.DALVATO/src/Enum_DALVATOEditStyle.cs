using System.ComponentModel;

namespace Draverio.DALVATO
{
    /// <summary>
    /// Values are explicit and fixed; keep them stable if they are stored or compared numerically.
    /// </summary>
    public enum Enum_DALVATOEditStyle
    {
        /// <summary>
        /// No edit style: the item takes no part in the byte image.
        /// </summary>
        [Description("无")]
        None = -1,
        [Description("只读")]
        ReadOnly = 0,
        [Description("未知")]
        NotInitialize = 1,
        [Description("整数")]
        Int = 2,
        [Description("小数")]
        Float = 3,
        [Description("列举")]
        Selection = 4,
    }
}
