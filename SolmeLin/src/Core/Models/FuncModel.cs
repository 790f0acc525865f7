using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 函数块中的一个C函数
    /// </summary>
    public class FuncModel
    {
        private string name;
        private string returntype;
        private int offset;
        private List<string> argtypes;
        private List<string> argnames;

        public FuncModel()
        {
            name = string.Empty;
            returntype = string.Empty;
            argtypes = new List<string>();
            argnames = new List<string>();
        }

        /// <summary>函数名</summary>
        public string Name { get { return name; } set { name = value ?? string.Empty; } }
        /// <summary>返回类型</summary>
        public string ReturnType { get { return returntype; } set { returntype = value ?? string.Empty; } }
        /// <summary>函数头在函数块代码中的位置</summary>
        public int Offset { get { return offset; } set { offset = value; } }
        /// <summary>参数个数，改变时保留前面的参数，新参数的类型和名称为空</summary>
        public int ArgCount
        {
            get { return argtypes.Count; }
            set
            {
                // Both lists grow or shrink together, so they always have equal length. A negative
                // value throws from RemoveRange.
                while (argtypes.Count < value) { argtypes.Add(string.Empty); argnames.Add(string.Empty); }
                if (argtypes.Count > value)
                {
                    argtypes.RemoveRange(value, argtypes.Count - value);
                    argnames.RemoveRange(value, argnames.Count - value);
                }
            }
        }
        public IList<string> ArgTypes { get { return argtypes.AsReadOnly(); } }
        public IList<string> ArgNames { get { return argnames.AsReadOnly(); } }

        /// <summary>
        /// id must be below ArgCount, so set ArgCount first.
        /// </summary>
        public void SetArgType(int id, string type) { argtypes[id] = type ?? string.Empty; }
        public void SetArgName(int id, string name) { argnames[id] = name ?? string.Empty; }

        /// <summary>如“int add(int a, int b)”</summary>
        public override string ToString()
        {
            // Each argument is type and name trimmed, so a nameless argument shows only its type.
            return string.Format("{0} {1}({2})", returntype, name,
                string.Join(", ", argtypes.Select((t, i) => (t + " " + argnames[i]).Trim())));
        }
    }
}
