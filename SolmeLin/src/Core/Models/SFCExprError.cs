namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 转移条件表达式的错误：错误信息和出错字符的下标（下标等于文本长度表示在末尾）
    /// </summary>
    public class SFCExprError
    {
        private int index;
        private string message;

        public SFCExprError(int _index, string _message)
        {
            index = _index;
            message = _message;
        }

        /// <summary>出错字符在表达式文本中的下标</summary>
        public int Index { get { return index; } }
        /// <summary>错误信息</summary>
        public string Message { get { return message; } }

        public override string ToString()
        {
            // For example, index 5 gives "<message> (5)".
            return string.Format("{0} ({1})", message, index);
        }
    }
}
