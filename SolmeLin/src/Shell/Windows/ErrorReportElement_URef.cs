/*
 * A function-block error entry that adds a called name and an integer offset to the base's status,
 * message, block, line and column. Both values are stored as given and only read back.
 */
using SolmeLin.Core.Generate;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Models;

namespace SolmeLin.Shell.Windows
{
    public class ErrorReportElement_URef : ErrorReportElement_FB
    {
        private string callname = null;
        private int offset = 0;

        public string CallName
        {
            get { return callname; }
        }

        public int Offset
        {
            get { return offset; }
        }

        public ErrorReportElement_URef(int _status, string _message, FuncBlockModel _funcblock, int _line, int _column, string _callname, int _offset) : base(_status, _message, _funcblock, _line, _column)
        {
            callname = _callname;
            offset = _offset;
        }
    }
}
