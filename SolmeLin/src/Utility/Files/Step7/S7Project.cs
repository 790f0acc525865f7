using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>读入的 S7 工程：各段程序与用到的元件（按存储区、编号排序）</summary>
    public class S7Project
    {
        public List<S7Program> Progs { get; } = new List<S7Program>();
        /// <summary>键为 存储区 &lt;&lt; 32 + 编号</summary>
        public SortedDictionary<long, S7ValueInfo> VIs { get; } = new SortedDictionary<long, S7ValueInfo>();

        /// <summary>登记用到的元件</summary>
        public void Register(S7Value value)
        {
            // The area goes in the high 32 bits and the number in the low, so VIs sorts by area,
            // then number. A negative number would borrow from the area.
            long key = ((long)value.BaseType << 32) + value.Offset;
            // The first registration wins; repeats keep the existing entry and its Comment.
            if (!VIs.ContainsKey(key))
                VIs.Add(key, new S7ValueInfo { Bas = value.BaseType, Ofs = value.Offset });
        }
    }
}
