using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    public interface ICompareTextPair
    {
        string Name { get; }
        string Range1 { get; }
        string Range2 { get; }
    }

    /// <summary>
    /// 比较工程中的一个函数块，及其所在文件夹的密码
    /// </summary>
    public class CompareFuncBlockModel
    {
        public CompareFuncBlockModel(FuncBlockModel _funcblock)
        {
            FuncBlock = _funcblock;
            // Starts empty; the folder passwords are added afterwards.
            FolderPasswords = new List<string>();
        }

        public FuncBlockModel FuncBlock { get; private set; }
        /// <summary>
        /// A null function block gives an empty name and empty code instead of throwing.
        /// </summary>
        public string Name { get { return FuncBlock?.Name ?? string.Empty; } }
        public string Code { get { return FuncBlock?.Code ?? string.Empty; } }
        public List<string> FolderPasswords { get; private set; }
    }

    /// <summary>
    /// 两个同名函数块中不同的行：Start为当前代码中第一处不同行的字符位置
    /// </summary>
    public class CompareTextPair : ICompareTextPair
    {
        /// <summary>
        /// Start is a character offset into the current code, while Line1 and Line2 are line
        /// numbers.
        /// </summary>
        public CompareTextPair(FuncBlockModel _core, CompareFuncBlockModel _cmpcore, int _start, int _line1, int _line2, string _range1, string _range2)
        {
            Core = _core;
            CmpCore = _cmpcore;
            Start = _start;
            Line1 = _line1;
            Line2 = _line2;
            Range1 = _range1;
            Range2 = _range2;
        }

        public FuncBlockModel Core { get; private set; }
        public CompareFuncBlockModel CmpCore { get; private set; }
        public int Start { get; private set; }
        /// <summary>第一处和最后一处不同的行（从0起）</summary>
        public int Line1 { get; private set; }
        public int Line2 { get; private set; }
        /// <summary>
        /// Core must not be null.
        /// </summary>
        public string Name { get { return Core.Name; } }
        /// <summary>
        /// Both range texts are stored as given by the caller.
        /// </summary>
        public string Range1 { get; private set; }
        public string Range2 { get; private set; }
    }
}
