using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolmeLin.Utility.Files.XD
{
    /// <summary>XD 的一个软元件区：种类、名称（软元件前缀）和编号范围（含两端）</summary>
    public class XDValueRange
    {
        /// <summary>
        /// Find returns the first match, so order matters. M, S, C and D are each split by number,
        /// e.g. M 0–7487 is M0 and M 7488–7999 is M1, so both name and number are needed.
        /// </summary>
        public static readonly IList<XDValueRange> Items = new ReadOnlyCollection<XDValueRange>(new[]
        {
            new XDValueRange(Enum_XDValue.X, "X", 0, 4095),
            new XDValueRange(Enum_XDValue.Y, "Y", 0, 4095),
            new XDValueRange(Enum_XDValue.AI, "AI", 0, 4095),
            new XDValueRange(Enum_XDValue.AO, "AO", 0, 4095),
            new XDValueRange(Enum_XDValue.M0, "M", 0, 7487),
            new XDValueRange(Enum_XDValue.M1, "M", 7488, 7999),
            new XDValueRange(Enum_XDValue.SM, "SM", 0, 4999),
            new XDValueRange(Enum_XDValue.S0, "S", 0, 599),
            new XDValueRange(Enum_XDValue.S, "S", 600, 1023),
            new XDValueRange(Enum_XDValue.Timer1ms, "T", 0, 599),
            new XDValueRange(Enum_XDValue.HT, "HT", 0, 95),
            new XDValueRange(Enum_XDValue.C0, "C", 0, 599),
            new XDValueRange(Enum_XDValue.C1, "C", 600, 634),
            new XDValueRange(Enum_XDValue.HC, "HC", 0, 95),
            new XDValueRange(Enum_XDValue.HR0, "D", 0, 6999),
            new XDValueRange(Enum_XDValue.HR1, "D", 7000, 7999),
            new XDValueRange(Enum_XDValue.HR2, "HD", 0, 999),
            new XDValueRange(Enum_XDValue.SR, "SD", 0, 4999),
        });

        /// <summary>包含该软元件的区，没有时为 null</summary>
        public static XDValueRange Find(string bas, int ofs)
        {
            // Both ends are inclusive and the name must match exactly. A number outside every area
            // of that name, e.g. C 635, gives null.
            return Items.FirstOrDefault(r => r.Name == bas && ofs >= r.Start && ofs <= r.End);
        }

        public XDValueRange(Enum_XDValue _e, string _name, int _start, int _end)
        {
            E = _e;
            Name = _name;
            Start = _start;
            End = _end;
        }
        public Enum_XDValue E { get; private set; }
        public string Name { get; private set; }
        public int Start { get; private set; }
        public int End { get; private set; }
    }
}
