using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolmeLin.Utility.Files.XD
{
    /// <summary>读入的 XD 工程：梯形图、函数块、用到的软元件（按全名）与按软元件区整理的使用情况</summary>
    public class XDProject
    {
        /// <summary>
        /// Only upper-case letters followed by digits match. Text with a dot, sign or lower-case
        /// letter is skipped.
        /// </summary>
        private static readonly Regex valueregex = new Regex(@"^([A-Z]+)([0-9]+)$");

        public List<XDLadder> Ladders { get; } = new List<XDLadder>();
        public List<XDFuncBlock> FuncBlocks { get; } = new List<XDFuncBlock>();
        public Dictionary<string, XDValue> Values { get; } = new Dictionary<string, XDValue>();
        private List<XDValueInteract> interacts = new List<XDValueInteract>();
        /// <summary>按 XDValueRange.Items 的顺序</summary>
        public IEnumerable<XDValueInteract> Interacts
        {
            // Sorted on each read.
            get { return interacts.OrderBy(i => XDValueRange.Items.IndexOf(i.Parent)); }
        }

        /// <summary>登记指令的操作数：属于某个软元件区的操作数加入 Values 与 Interacts，常数等不登记</summary>
        public void Register(XDUnit unit)
        {
            foreach (string arg in unit.Args)
            {
                Match m = valueregex.Match(arg);
                if (!m.Success) continue;
                // X、Y 按八进制编号
                int ofs = m.Groups[1].Value == "X" || m.Groups[1].Value == "Y" ? Convert.ToInt32(m.Groups[2].Value, 8) : int.Parse(m.Groups[2].Value);
                XDValueRange range = XDValueRange.Find(m.Groups[1].Value, ofs);
                // Names outside every known range are not registered.
                if (range == null) continue;
                XDValue value;
                // Values is keyed by the raw text, so D0 and D00 are two entries with the same
                // number; the interact item is created from whichever came first.
                if (!Values.TryGetValue(arg, out value))
                    Values.Add(arg, value = new XDValue { Name = arg, Bas = range.Name, Ofs = ofs });
                XDValueInteract vi = interacts.FirstOrDefault(i => i.Parent == range);
                if (vi == null) interacts.Add(vi = new XDValueInteract(range));
                XDValueInteractItem item;
                if (!vi.Items.TryGetValue(ofs, out item)) vi.Items.Add(ofs, item = new XDValueInteractItem(value));
                // A unit is listed once per item, even if it names the same element twice.
                if (!item.Units.Contains(unit)) item.Units.Add(unit);
            }
        }
    }
}
