namespace SolmeLin.Core.Files
{
    /// <summary>
    /// 新分配的头结点及其在文件中的位置。
    /// </summary>
    public class LocatedFileHeader
    {
        public LocatedFileHeader(int lp, FileHeader header)
        {
            // lp is the value other headers store in their lp fields to refer to this one.
            LPHeader = lp;
            Header = header;
        }

        /// <summary>
        /// 头结点在头结点区中的位置。
        /// </summary>
        public int LPHeader { get; private set; }

        public FileHeader Header { get; private set; }
    }
}
