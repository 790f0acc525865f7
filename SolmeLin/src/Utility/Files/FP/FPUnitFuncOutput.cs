using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>函数转换的一行输出：Width 列 Height 行，每格为横线、竖线或一条目标指令</summary>
    public class FPUnitFuncOutput
    {
        /// <summary>输出中的一格</summary>
        public class Item
        {
            public bool IsV { get; set; }
            public bool IsH { get; set; }
            public FPUnitBaseConvert Unit { get; set; }
        }
        private Dictionary<long, Item> items = new Dictionary<long, Item>();
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>取得一格，未设置的格为空格</summary>
        public Item Get(int x, int y)
        {
            Item item;
            // An unset cell returns a new empty Item, never null; the Item is not stored, so
            // changing it leaves the grid unchanged.
            return items.TryGetValue(((long)y << 32) + x, out item) ? item : new Item();
        }
        public void Set(int x, int y, Item item)
        {
            items[((long)y << 32) + x] = item;
        }
    }
}
