using System.Collections.Generic;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>FP 转换用到的 C 函数（名称以 FUNC_ 起始），以及放在函数块开头的公共定义</summary>
    public class FPFuncBlock
    {
        /// <summary>
        /// Placed first so the function texts can use WORD and DWORD.
        /// </summary>
        public const string CommonDefines = "typedef unsigned short WORD;\ntypedef unsigned int DWORD;";
        /// <summary>
        /// A shared static table that starts empty.
        /// </summary>
        public static readonly Dictionary<string, FPFuncBlock> ItemOfNames = new Dictionary<string, FPFuncBlock>();
        public string Name { get; set; }
        public string Text { get; set; }
    }
}
