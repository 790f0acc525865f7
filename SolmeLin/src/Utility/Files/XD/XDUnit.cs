using System.Collections.Generic;

namespace SolmeLin.Utility.Files.XD
{
    /// <summary>XD 梯形图中的一个单元：指令名（连线为 HLINE、VLINE）与操作数文本</summary>
    public class XDUnit
    {
        public XDUnit(string _instname) { InstName = _instname; }
        public string InstName { get; private set; }
        /// <summary>
        /// Raw operand text, matched by XDProject.Register.
        /// </summary>
        public List<string> Args { get; } = new List<string>();
        public int X { get; set; }
        public int Y { get; set; }
    }
}
