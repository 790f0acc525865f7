using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 高速计数比较指令HSCS：计数到表中各目标值时调用对应的中断子程序，可循环执行
    /// </summary>
    public class HSCSModel : LadderUnitModel
    {
        public enum InvokeModes { Single, Cycle }
        public enum CounterModes { Relative, Absolute }

        public HSCSModel(LadderNetworkModel _parent) : base(_parent, Types.HSCS)
        {
            // Created once, because the setter is private. It holds a double word and is the
            // repeat count when InvokeMode is Cycle.
            Cycle = new ValueModel(this, new ValueFormat("Cycle", ValueModel.Types.DWord));
            // The table starts empty, and callers add HSCSItem entries to it.
            Items = new List<HSCSItem>();
        }

        public InvokeModes InvokeMode { get; set; }
        /// <summary>循环次数（循环执行时）</summary>
        public ValueModel Cycle { get; private set; }
        public CounterModes CounterMode { get; set; }
        public IList<HSCSItem> Items { get; private set; }
    }
}
