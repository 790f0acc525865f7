using System.Collections.Generic;

namespace SolmeLin.Utility.Files.XD
{
    /// <summary>一个软元件与使用它的指令</summary>
    public class XDValueInteractItem
    {
        public XDValueInteractItem(XDValue _value) { Value = _value; }
        public XDValue Value { get; private set; }
        /// <summary>
        /// Starts empty; each instruction that uses Value is added here.
        /// </summary>
        public List<XDUnit> Units { get; } = new List<XDUnit>();
    }
}
