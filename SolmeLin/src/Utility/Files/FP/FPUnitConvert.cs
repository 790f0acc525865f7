using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>FP 指令的转换规则，按原指令名查找</summary>
    public abstract class FPUnitConvert
    {
        /// <summary>
        /// Filled by the static constructor; a duplicate OldName makes Add throw, which fails type
        /// initialization on first use.
        /// </summary>
        public static readonly Dictionary<string, FPUnitConvert> ItemOfNames = new Dictionary<string, FPUnitConvert>();

        static FPUnitConvert()
        {
            // 触点与线圈：操作数就是指令格本身
            foreach (var p in new[] {
                new[] { "ST", "LD" }, new[] { "ST/", "LDI" }, new[] { "OT", "OUT" }, new[] { "SET", "SET" }, new[] { "RST", "RST" },
                new[] { "DF", "PLS" }, new[] { "DF/", "PLF" } })
                Add(new FPUnitBaseConvert { OldName = p[0], NewName = p[1], IsMatchAll = true });
            // 定时器、计数器：定时器号与设定值
            foreach (var n in new[] { "TMX", "TMR", "TML" })
                Add(new FPUnitBaseConvert { OldName = n, NewName = "TON", IsMatchAll = true });
            // CT keeps source operands 0 and 1, in that order.
            Add(new FPUnitBaseConvert { OldName = "CT", NewName = "CTUD", Items = { new FPUnitBaseMatch { OID = 0 }, new FPUnitBaseMatch { OID = 1 } } });
            // 高级指令
            Add(new FPUnitBaseConvert { OldName = "F0_MV", NewName = "MOV", IsMatchAll = true });
            Add(new FPUnitBaseConvert { OldName = "F1_DMV", NewName = "MOVD", IsMatchAll = true });
            // Source operand 1 is both the first and third target operand, with operand 0 between
            // them.
            Add(new FPUnitBaseConvert { OldName = "F20_+", NewName = "ADD", Items = { new FPUnitBaseMatch { OID = 1 }, new FPUnitBaseMatch { OID = 0 }, new FPUnitBaseMatch { OID = 1 } } });
            Add(new FPUnitBaseConvert { OldName = "F25_-", NewName = "SUB", Items = { new FPUnitBaseMatch { OID = 1 }, new FPUnitBaseMatch { OID = 0 }, new FPUnitBaseMatch { OID = 1 } } });
        }

        private static void Add(FPUnitConvert c)
        {
            ItemOfNames.Add(c.OldName, c);
        }

        public string OldName { get; set; }
    }
}
