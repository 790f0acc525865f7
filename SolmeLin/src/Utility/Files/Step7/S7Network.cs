using System.Collections.Generic;

namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>S7 程序的一个网络：注释与各条语句（指令名与操作数）</summary>
    public class S7Network
    {
        /// <summary>一条语句</summary>
        public class Line
        {
            public string Inst { get; set; }
            /// <summary>
            /// Operands in statement order.
            /// </summary>
            public List<S7ValueBase> Args { get; } = new List<S7ValueBase>();
        }
        public string Comment { get; set; }
        public List<Line> Lines { get; } = new List<Line>();
    }
}
