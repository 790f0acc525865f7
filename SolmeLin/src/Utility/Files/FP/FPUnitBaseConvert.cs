using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>转换为一条目标指令 NewName：IsMatchAll 时目标的第 i 个操作数取原指令的第 i 个，否则按 Items</summary>
    public class FPUnitBaseConvert : FPUnitConvert
    {
        public string NewName { get; set; }
        public bool IsMatchAll { get; set; }
        public List<FPItemConvert> Items { get; } = new List<FPItemConvert>();
    }
}
