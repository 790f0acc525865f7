using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Generate
{
    /// <summary>
    /// 指令表中的一条指令：指令名和操作数，如“MOV D0 D1”
    /// </summary>
    public class PLCInstruction
    {
        private string type;
        private string[] args;

        /// <summary>
        /// 按指令表的一行构造（空白分隔，第一个词是指令名）
        /// </summary>
        public PLCInstruction(string text)
        {
            // Runs of spaces or tabs collapse; null or blank text gives an empty name and no
            // operands.
            var words = (text ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Names are upper-cased, so "mov" and "MOV" give the same Type.
            type = words.Length > 0 ? words[0].ToUpperInvariant() : string.Empty;
            args = words.Skip(1).ToArray();
        }

        /// <summary>指令名</summary>
        public string Type { get { return type; } }
        /// <summary>操作数</summary>
        public IList<string> Args { get { return args; } }
        /// <summary>指令表中的文本</summary>
        public string Text { get { return ToString(); } }

        public override string ToString()
        {
            // Operands are rejoined with single spaces, so the text can differ from the original
            // line's whitespace.
            return args.Length == 0 ? type : type + " " + string.Join(" ", args);
        }
    }
}
