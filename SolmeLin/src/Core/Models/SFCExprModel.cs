using System;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 转移条件表达式：位软元件用“&amp;”（与）、“|”（或）、“!”（非）和括号组合，如“X0&amp;!(M1|M2)”
    /// </summary>
    public class SFCExprModel
    {
        private string text;
        private SFCExprError error;
        /// <summary>
        /// Shared cursor for the parse methods. Check resets it to 0 before each pass.
        /// </summary>
        private int pos;

        public SFCExprModel(string _text)
        {
            text = _text ?? string.Empty;
            // Checked once here. Text cannot change afterwards, so Error stays valid.
            error = Check();
        }

        /// <summary>表达式文本</summary>
        public string Text { get { return text; } }
        /// <summary>语法或操作数错误，合法时为空</summary>
        public SFCExprError Error { get { return error; } }

        #region 解析
        /// <summary>
        /// 按 expr := term ('|' term)*，term := factor ('&amp;' factor)*，factor := '!' factor | '(' expr ')' | 位软元件 检查
        /// </summary>
        private SFCExprError Check()
        {
            pos = 0;
            // Whitespace-only text counts as empty. The error points at index 0.
            if (text.Trim().Length == 0) return new SFCExprError(0, "转移条件为空");
            SFCExprError e = ParseOr();
            // A complete expression with text left over is an error. For example, "X0 X1" fails at
            // index 3 with a missing operator.
            if (e == null && Skip() < text.Length)
                e = new SFCExprError(pos, text[pos] == ')' ? "多余的右括号" : "缺少运算符");
            return e;
        }

        private int Skip()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
            return pos;
        }

        private SFCExprError ParseOr()
        {
            SFCExprError e = ParseAnd();
            while (e == null && Skip() < text.Length && text[pos] == '|')
            {
                pos++;
                e = ParseAnd();
            }
            return e;
        }

        private SFCExprError ParseAnd()
        {
            SFCExprError e = ParseFactor();
            while (e == null && Skip() < text.Length && text[pos] == '&')
            {
                pos++;
                e = ParseFactor();
            }
            return e;
        }

        private SFCExprError ParseFactor()
        {
            if (Skip() >= text.Length) return new SFCExprError(pos, "缺少操作数");
            char c = text[pos];
            if (c == '!')
            {
                pos++;
                // Recursive, so "!!X0" is accepted.
                return ParseFactor();
            }
            if (c == '(')
            {
                int open = pos++;
                SFCExprError e = ParseOr();
                if (e != null) return e;
                // The error is placed at the opening bracket, not where the closing one was
                // expected.
                if (Skip() >= text.Length || text[pos] != ')') return new SFCExprError(open, "括号不匹配");
                pos++;
                return null;
            }
            int start = pos;
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '.')) pos++;
            if (pos == start) return new SFCExprError(start, "缺少操作数");
            string operand = text.Substring(start, pos - start);
            // 操作数按LD指令的位操作数校验
            var vmodel = new ValueModel(null, LadderUnitModel.Formats[(int)LadderUnitModel.Types.LD].Formats[0]);
            string msg = vmodel.Assert(operand);
            return msg == null ? null : new SFCExprError(start, msg);
        }
        #endregion

        public override string ToString()
        {
            return text;
        }
    }
}
