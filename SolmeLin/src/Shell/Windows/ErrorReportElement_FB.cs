using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 函数块代码中的错误：所在函数块、行和列（从1起）
    /// </summary>
    public class ErrorReportElement_FB : ErrorReportElement
    {
        private FuncBlockModel funcblock;
        private int line;
        private int column;

        /// <summary>
        /// Line and column are stored as given, without checks.
        /// </summary>
        public ErrorReportElement_FB(int _status, string _message, FuncBlockModel _funcblock, int _line, int _column) : base(_status, _message)
        {
            funcblock = _funcblock;
            line = _line;
            column = _column;
        }

        public FuncBlockModel FuncBlock { get { return funcblock; } }
        public int Line { get { return line; } }
        public int Column { get { return column; } }

        public override string Location
        {
            get { return string.Format("{0} ({1}, {2})", funcblock?.Name, line, column); }
        }

        /// <summary>
        /// 错误所在处在代码中的字符位置
        /// </summary>
        public int Offset
        {
            get
            {
                string code = funcblock?.Code ?? string.Empty;
                int pos = 0;
                for (int i = 1; i < line && pos >= 0; i++)
                {
                    pos = code.IndexOf('\n', pos);
                    if (pos >= 0) pos++;
                }
                return pos < 0 ? code.Length : System.Math.Min(code.Length, pos + System.Math.Max(0, column - 1));
            }
        }
    }
}
