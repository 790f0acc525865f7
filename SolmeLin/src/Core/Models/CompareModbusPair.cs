using System;

namespace SolmeLin.Core.Models
{
    public interface ICompareModbusPair
    {
        string Name { get; }
        string Range1 { get; }
        string Range2 { get; }
    }

    /// <summary>
    /// 两张同名Modbus表中一段连续不同的行：Start..End为当前表的行，CmpStart..CmpEnd为比较表的行
    /// </summary>
    public class CompareModbusPair : ICompareModbusPair
    {
        /// <summary>
        /// 有差别的列
        /// </summary>
        [Flags]
        public enum DiffFlags
        {
            /// <summary>
            /// None means no column differs.
            /// </summary>
            None = 0,
            /// <summary>
            /// Each column has its own bit so several can be combined, e.g. SlaveID | SlaveCount =
            /// 0x09.
            /// </summary>
            SlaveID = 0x01,
            HandleCode = 0x02,
            SlaveRegister = 0x04,
            SlaveCount = 0x08,
            MasteRegister = 0x10,
        }

        public CompareModbusPair(ModbusModel _core, CompareModbusModel _cmpcore, int _start, int _end, int _cmpstart, int _cmpend, DiffFlags _diffflag)
        {
            Core = _core;
            CmpCore = _cmpcore;
            Start = _start;
            End = _end;
            CmpStart = _cmpstart;
            CmpEnd = _cmpend;
            DiffFlag = _diffflag;
        }

        public ModbusModel Core { get; private set; }
        public CompareModbusModel CmpCore { get; private set; }
        public int Start { get; private set; }
        public int End { get; private set; }
        public int CmpStart { get; private set; }
        public int CmpEnd { get; private set; }
        public DiffFlags DiffFlag { get; private set; }
        /// <summary>
        /// Core must not be null.
        /// </summary>
        public string Name { get { return Core.Name; } }
        /// <summary>
        /// Both range texts are recomputed from the row bounds on every read.
        /// </summary>
        public string Range1 { get { return ProjectCompare.RangeText(Start, End); } }
        public string Range2 { get { return ProjectCompare.RangeText(CmpStart, CmpEnd); } }
    }
}
