namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD元件的种类。PT是由梯形图指令构成的方框（见FBDUnitType.ListOfPT）。
    /// </summary>
    public enum Enum_FBDUnitType
    {
        // 方框
        AND, OR, PT,
        // 连线
        HLINE, VLINE,
        // 触点
        BigEqual, BigGreater, BigUnEqual, Up, Down,
        // 线圈
        Touch, RStrigger, Empty, Backoff, EmptyI, BackoffI
    }
}
