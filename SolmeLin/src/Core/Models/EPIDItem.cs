using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// PID的一个回路：目标、测量和输出地址，PID参数，自整定参数，以及参数区各寄存器的说明（Args）
    /// </summary>
    public class EPIDItem
    {
        public enum OutputTypes { Analog, PWM }

        public EPIDItem(int _loopindex)
        {
            // LoopIndex cannot change after construction.
            LoopIndex = _loopindex;
            // Name and Output start empty, never null. Args starts as an empty list that is filled
            // elsewhere.
            Name = Output = string.Empty;
            Args = new List<EPIDArg>();
        }

        public int LoopIndex { get; private set; }
        public string Name { get; set; }
        /// <summary>目标值、测量值的D寄存器号</summary>
        public int Target { get; set; }
        public int Measure { get; set; }
        public OutputTypes OutputType { get; set; }
        public string Output { get; set; }
        /// <summary>采样周期、比例增益、积分时间、微分时间、死区、输出下限和上限</summary>
        public double TS { get; set; }
        public double KB { get; set; }
        public double TI { get; set; }
        public double TD { get; set; }
        public double DZ { get; set; }
        public double V0 { get; set; }
        public double V1 { get; set; }
        /// <summary>输出方向：0反向，1正向</summary>
        public int Direct { get; set; }
        public double CalcRange { get; set; }
        /// <summary>自整定</summary>
        public bool IsSeEn { get; set; }
        public int NSP { get; set; }
        public double SeOutAdj { get; set; }
        public IList<EPIDArg> Args { get; private set; }
    }
}
