using System.Collections.Generic;
using System.IO;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 梯形图网络的一行。一行可以超出一屏的宽度（GlobalSetting.LadderXCapacity），
    /// 超出的每一段是一条扩展线，行宽为 LadderXCapacity * (ExLines.Count + 1)。
    /// </summary>
    public class LadderRowModel
    {
        private LadderNetworkModel parent;
        private int y;
        /// <summary>扩展线，每一项为该段的序号（从1开始）</summary>
        private List<int> exlines;

        public LadderRowModel(LadderNetworkModel _parent, int _y)
        {
            parent = _parent;
            y = _y;
            exlines = new List<int>();
        }

        public LadderNetworkModel Parent { get { return parent; } }
        public int Y { get { return y; } set { y = value; } }
        /// <summary>
        /// Row width is LadderXCapacity × (ExLines.Count + 1). For example, a capacity of 12 with
        /// two entries gives 36 cells.
        /// </summary>
        public IList<int> ExLines { get { return exlines; } }

        /// <summary>
        /// Only the extension lines are stored. Y is not saved, and Load's caller takes it from the
        /// row's position.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(exlines.Count);
            foreach (int ex in exlines) writer.Write(ex);
        }

        public void Load(BinaryReader reader)
        {
            exlines.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) exlines.Add(reader.ReadInt32());
        }
    }
}
