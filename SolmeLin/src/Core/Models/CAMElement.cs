namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 凸轮开关表的一项：目标值、操作的地址和操作方式。表格显示的文字由CreateToDataGrid生成。
    /// </summary>
    public class CAMElement
    {
        public enum Modes { Set, Reset }

        public CAMElement()
        {
            // Both strings start empty so the grid never shows null before CreateToDataGrid runs.
            Address = string.Empty;
            Target_S = Address_S = Mode_S = string.Empty;
        }

        public long Target { get; set; }
        public string Address { get; set; }
        public Modes Mode { get; set; }

        public string Target_S { get; private set; }
        public string Address_S { get; private set; }
        public string Mode_S { get; private set; }

        /// <summary>按当前的值生成表格中的文字</summary>
        public void CreateToDataGrid()
        {
            Target_S = Target.ToString();
            Address_S = Address;
            // Any mode other than Set shows as RST.
            Mode_S = Mode == Modes.Set ? "SET" : "RST";
        }
    }
}
