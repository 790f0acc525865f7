using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// PID指令EPID：一条指令控制多个回路（Items）
    /// </summary>
    public class EPIDModel : LadderUnitModel
    {
        public EPIDModel(LadderNetworkModel _parent) : base(_parent, Types.EPID)
        {
            // Items starts empty, and the list itself is never replaced.
            Items = new List<EPIDItem>();
        }

        public IList<EPIDItem> Items { get; private set; }

        /// <summary>带回路表，在打印附录中列出</summary>
        public override bool IsPLSTable { get { return true; } }
    }
}
