using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>转换为多行的指令组：原指令每一行一个输出，Temps 为需要的临时变量类型（LOCAL_BIT 等）</summary>
    public class FPUnitFuncConvert : FPUnitConvert
    {
        /// <summary>
        /// One entry per line of the source instruction.
        /// </summary>
        public List<FPUnitFuncOutput> Outputs { get; } = new List<FPUnitFuncOutput>();
        public List<string> Temps { get; } = new List<string>();
    }
}
