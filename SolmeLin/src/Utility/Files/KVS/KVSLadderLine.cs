namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>梯形图的一行：普通行、行注释、区域脚本或方框脚本；由脚本生成的行不转换</summary>
    public class KVSLadderLine
    {
        public KVSLadderLine(KVSLadder _parent, int _y)
        {
            parent = _parent;
            // Y is fixed at creation.
            y = _y;
        }
        private KVSLadder parent;
        private int y;
        public KVSLadder Parent { get { return parent; } }
        public int Y { get { return y; } }
        public string Comment { get; set; }
        /// <summary>
        /// Any non-null text, even an empty one, marks the line as this kind.
        /// </summary>
        public bool IsLineComment { get { return Comment != null; } }
        public string ZoneScript { get; set; }
        public bool IsZoneScript { get { return ZoneScript != null; } }
        public string RectScript { get; set; }
        public bool IsRectScript { get { return RectScript != null; } }
        public bool IsScriptGenerated { get; set; }
    }
}
