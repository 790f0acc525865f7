using System.Collections.Generic;

namespace SolmeLin.Utility.Files.XD
{
    /// <summary>一个软元件区中被使用的软元件，按编号排序</summary>
    public class XDValueInteract
    {
        public XDValueInteract(XDValueRange _parent) { Parent = _parent; }
        public XDValueRange Parent { get; private set; }
        /// <summary>
        /// Keyed by number, so items come out in ascending order.
        /// </summary>
        public SortedDictionary<int, XDValueInteractItem> Items { get; } = new SortedDictionary<int, XDValueInteractItem>();
    }
}
