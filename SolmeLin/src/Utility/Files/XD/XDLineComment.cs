namespace SolmeLin.Utility.Files.XD
{
    /// <summary>梯形图中占一行的注释</summary>
    public class XDLineComment
    {
        public XDLineComment(XDLadder _parent) { Parent = _parent; }
        public XDLadder Parent { get; private set; }
        /// <summary>
        /// The row the comment occupies.
        /// </summary>
        public int Y { get; set; }
        public string Comment { get; set; }
    }
}
