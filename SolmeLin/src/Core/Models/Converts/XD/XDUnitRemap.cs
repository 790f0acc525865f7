/*
 * Converts single XD instructions into ladder units. Each remap pairs a source instruction name
 * with a target unit type. Convert looks up the target type's operand format list, creates the
 * unit in the given network, fills one operand string per format slot through the project's Remap,
 * then places the unit at x, y and parses the strings. Subclasses change only how the operand
 * strings are chosen: they reorder, duplicate or fix operands, pick the unit type from the first
 * operand, move the unit to the last column, or hand the instruction back to the project's
 * ConvertA. The Modbus remap also adds a new Modbus table to the project that owns the target
 * network.
 */
using System;
using System.Linq;
using SolmeLin.Utility.Files.XD;

namespace SolmeLin.Core.Models.Converts.XD
{
    /// <summary>
    /// XD Unit 转换
    /// </summary>
    public class XDUnitRemap
    {
        protected string source;                    // 原指令名称
        protected LadderUnitModel.Types target;     // 目标指令类型
        /// <summary>
        /// This is false for every remap in this file except XDSTLRemap, whose constructor sets it
        /// to true.
        /// </summary>
        protected bool islineoccupied;              // 是否需要独占一行

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_source"></param>
        /// <param name="_target"></param>
        public XDUnitRemap(string _source, LadderUnitModel.Types _target)
        {
            source = _source;
            target = _target;
            islineoccupied = false;
        }

        // 原指令名称
        public string Source
        {
            get { return source; }
        }

        // 目标指令类型
        public LadderUnitModel.Types Target
        {
            get { return target; }
        }

        /// <summary>
        /// 独占一行
        /// </summary>
        public bool IsLineOccupied
        {
            get { return islineoccupied; }
        }

        /// <summary>
        /// 返回源指令占用网格数
        /// </summary>
        /// <param name="project"></param>
        /// <param name="origin"></param>
        /// <param name="aid"></param>
        /// <returns></returns>
        public virtual int GetCount(XDConvertProject project, XDUnit origin, int aid)
        {
            // Every source unit counts as one grid cell by default. None of the subclasses in this
            // file override this method, and it does not read project, origin or aid.
            return 1;
        }

        /// <summary>
        /// 转换指令
        /// </summary>
        /// <param name="project"></param>
        /// <param name="origin"></param>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public virtual LadderUnitModel Convert(XDConvertProject project, 
            XDUnit origin, 
            LadderNetworkModel parent,
            int x, int y)
        {
            // The target type's numeric value indexes LadderUnitModel.Formats, and the format
            // count sets how many operand strings the unit receives, whatever the source's
            // argument count.
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // Any exception during remapping ends the loop silently, for example an origin with
            // fewer arguments than the format has slots. Slots not yet filled are still null when
            // Parse runs.
            try
            {
                for (int n = 0; n < args.Length; ++n)
                {
                    args[n] = project.Remap(origin.Args[n], uf.Formats[n]);
                }
            }
            catch (Exception)
            {
            }
            unit.X = x;
            unit.Y = y;
            // Coordinates are set before Parse, and every Convert in this file calls Parse with
            // the same flags.
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD SET / RST 指令转换
    /// </summary>
    public class XDSetRstRemap : XDUnitRemap
    {
        public XDSetRstRemap(string _source, LadderUnitModel.Types _target)
            : base(_source, _target)
        { }

        public override LadderUnitModel Convert(XDConvertProject project, 
            XDUnit origin, 
            LadderNetworkModel parent, 
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // Only the first source argument is remapped. The second operand is always "K1", so
            // any further source arguments are ignored.
            args[0] = project.Remap(origin.Args[0], uf.Formats[0]);
            args[1] = "K1";
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD OUT 指令转换
    /// </summary>
    public class XDOutRemap : XDUnitRemap
    {
        public XDOutRemap(string _source, LadderUnitModel.Types _target)
            : base(_source, _target)
        { }

        public override LadderUnitModel Convert(XDConvertProject project,
            XDUnit origin,
            LadderNetworkModel parent,
            int x, int y)
        {
            // The first source argument decides the unit type: a high-speed counter gives CTCNT,
            // another counter gives ECNT, and anything else gives OUT. The high-speed test runs
            // first.
            LadderUnitModel.Types type = 
                project.IsHighCounter(origin.Args[0]) ? LadderUnitModel.Types.CTCNT :
                project.IsCounter(origin.Args[0]) ? LadderUnitModel.Types.ECNT :
                LadderUnitModel.Types.OUT;
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)type];
            LadderUnitModel unit = LadderUnitModel.Create(parent, type);
            // Unlike the base Convert, this method has no exception handling, so an origin with
            // fewer arguments than the chosen format has slots throws out of it.
            string[] args = new string[uf.Formats.Count()];
            for (int n = 0; n < args.Length; ++n)
            {
                args[n] = project.Remap(origin.Args[n], uf.Formats[n]);
            }
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD INCREMENT / DECREMENT 指令转换
    /// </summary>
    public class XDINCRemap : XDUnitRemap
    {
        public XDINCRemap(string _source, LadderUnitModel.Types _target)
            : base(_source, _target)
        { }

        public override LadderUnitModel Convert(XDConvertProject project,
            XDUnit origin,
            LadderNetworkModel parent,
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // Only as many slots as the origin has arguments are filled, and then the last slot
            // copies the one before it. For example, a three-slot format with source arguments a
            // and b gets a, b, b. When the origin fills every slot, its last argument is
            // overwritten by the one before it.
            for (int n = 0; n < origin.Args.Count(); ++n)
            {
                args[n] = project.Remap(origin.Args[n], uf.Formats[n]);
            }
            args[args.Length - 1] = args[args.Length - 2];
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD MSET 指令转换
    /// </summary>
    public class XDMSETRemap : XDUnitRemap
    {
        public XDMSETRemap(string _source, LadderUnitModel.Types _target)
            : base(_source, _target)
        { }

        public override LadderUnitModel Convert(XDConvertProject project, 
            XDUnit origin, 
            LadderNetworkModel parent, 
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            string remapr1, remapr2;
            string base1, base2;
            int start1, start2;
            // The start and end arguments are both remapped with the first slot's format. If
            // either cannot be remapped, the instruction goes to project.ConvertA instead of
            // becoming an MSET unit.
            if (!project.TryRemap(origin.Args[0], uf.Formats[0], out remapr1, out start1, out base1) ||
                !project.TryRemap(origin.Args[1], uf.Formats[0], out remapr2, out start2, out base2))
            {
                return project.ConvertA(origin, parent, x, y);
            }
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            // The target takes a start operand and a count that includes both ends. For example,
            // start1 10 and start2 19 give "K10".
            string[] args = new string[]
            {
                project.Remap(origin.Args[0], uf.Formats[0]),
                string.Format("K{0}", start2 - start1 + 1)
            };
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD STL 转换
    /// </summary>
    public class XDSTLRemap : XDUnitRemap
    {
        public XDSTLRemap(string _source, LadderUnitModel.Types _target)
            : base(_source, _target)
        {
            islineoccupied = true;
        }

        /// <summary>
        /// 转换指令
        /// </summary>
        /// <param name="project"></param>
        /// <param name="origin"></param>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public override LadderUnitModel Convert(XDConvertProject project,
            XDUnit origin,
            LadderNetworkModel parent,
            int x, int y)
        {
            // The x argument is discarded: the unit always goes in the last column,
            // LadderXCapacity - 1, at the caller's row. IsLineOccupied marks that it needs the row
            // to itself.
            x = SolmeLin.Global.GlobalSetting.LadderXCapacity - 1;
            return base.Convert(project, origin, parent, x, y);
        }
    }

    /// <summary>
    /// XD DPLSR 转换：频率、脉冲数、加减速时间与输出口依次对应目标（PLSA）的四个操作数，按基类逐个重映射
    /// </summary>
    public class XDDPLSRRemap : XDUnitRemap
    {
        public XDDPLSRRemap(string _source, LadderUnitModel.Types _target)
            : base(_source, _target)
        { }
    }

    /// <summary>
    /// XD PWM 转换
    /// </summary>
    public class XDPWMRemap : XDUnitRemap
    {
        public XDPWMRemap(string _source)
            : base(_source, LadderUnitModel.Types.PWM)
        { }

        public override LadderUnitModel Convert(XDConvertProject project,
            XDUnit origin,
            LadderNetworkModel parent,
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // The first two operands swap places: source argument 1 fills target slot 0, source
            // argument 0 fills slot 1, and argument 2 stays in slot 2.
            args[0] = project.Remap(origin.Args[1], uf.Formats[0]);
            args[1] = project.Remap(origin.Args[0], uf.Formats[1]);
            args[2] = project.Remap(origin.Args[2], uf.Formats[2]);
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD STOP 转换
    /// </summary>
    public class XDSTOPRemap : XDUnitRemap
    {
        public XDSTOPRemap(string _source)
            : base(_source, LadderUnitModel.Types.STOP)
        { }

        public override LadderUnitModel Convert(XDConvertProject project,
            XDUnit origin,
            LadderNetworkModel parent,
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // Only the first two source arguments are read; the third target operand is a constant
            // and does not come from the source.
            args[0] = project.Remap(origin.Args[0], uf.Formats[0]);
            args[1] = project.Remap(origin.Args[1], uf.Formats[1]);
            args[2] = "K1000";
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD MODBUS 转换
    /// </summary>
    public class XDModbusRemap : XDUnitRemap
    {
        public XDModbusRemap(string _source)
            : base(_source, LadderUnitModel.Types.MODBUS)
        { }

        /// <summary>
        /// The communication becomes the one item of a new Modbus table of the project, which an
        /// MBUS unit runs on the port GetPortID gives (K0 where it gives none).
        /// </summary>
        public override LadderUnitModel Convert(XDConvertProject project, XDUnit origin, LadderNetworkModel parent, int x, int y)
        {
            // Three Parent steps lead from the network to the object that holds the Modbus tables.
            // The table name joins the source instruction name and the current table count, so
            // "COLR_2" results when two tables exist already. The table is added to the collection
            // only after its single item is built.
            ModbusTableModel tables = parent.Parent.Parent.Modbus;
            ModbusModel table = new ModbusModel(tables, string.Format("{0}_{1}", origin.InstName, tables.Children.Count));
            table.Children.Add(ConvertModbus(project, origin, table));
            tables.Children.Add(table);
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            unit.X = x;
            unit.Y = y;
            // The port operand is the first Parse argument and the table name is the second, which
            // ties the unit to the table just added.
            unit.Parse(new[] { "K" + Math.Max(0, GetPortID(project, origin)), table.Name }, false, true);
            return unit;
        }

        /// <summary>
        /// Only COLW and REGW, with the port in argument 3, and COLR, with the port in argument 4,
        /// carry a port. The text after its first character is parsed, so "K2" gives 2. For these
        /// three, a failed parse yields 0, because int.TryParse sets its out value to 0; every
        /// other instruction returns -1.
        /// </summary>
        public int GetPortID(XDConvertProject project, XDUnit origin)
        {
            int port = -1;
            switch (origin.InstName)
            {
                case "COLW":
                case "REGW":
                    int.TryParse(origin.Args[3].Substring(1), out port);
                    break;
                case "COLR":
                    int.TryParse(origin.Args[4].Substring(1), out port);
                    break;
            }
            return port;
        }

        public virtual ModbusItem ConvertModbus(XDConvertProject project,
            XDUnit origin,
            ModbusModel parent)
        {
            // Each instruction name picks one entry of SelectedHandleCodes and the analyzer at the
            // same index, whose format is used to remap the master register: COLR 0, INPR 1, REGR
            // 2, INRR 3, COLW 4, REGW 5, MCLW 6, MGRW 7. Slave ID, register and count keep the
            // source text without its first character, so "K5" becomes "5".
            ModbusItem item = new ModbusItem(parent);
            switch (origin.InstName)
            {
                case "COLR":
                    item.HandleCode = item.SelectedHandleCodes()[0];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = origin.Args[2].Substring(1);
                    item.MasteRegister = project.Remap(origin.Args[3], item.GetAnalyzerList()[0].Format);
                    break;
                case "INPR":
                    item.HandleCode = item.SelectedHandleCodes()[1];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = origin.Args[2].Substring(1);
                    item.MasteRegister = project.Remap(origin.Args[3], item.GetAnalyzerList()[1].Format);
                    break;
                // COLW and REGW write a single value, so the count is always "1". Their master
                // register comes from argument 2 instead of 3, because argument 3 holds the port
                // that GetPortID reads.
                case "COLW":
                    item.HandleCode = item.SelectedHandleCodes()[4];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = "1";
                    item.MasteRegister = project.Remap(origin.Args[2], item.GetAnalyzerList()[4].Format);
                    break;
                case "MCLW":
                    item.HandleCode = item.SelectedHandleCodes()[6];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = origin.Args[2].Substring(1);
                    item.MasteRegister = project.Remap(origin.Args[3], item.GetAnalyzerList()[6].Format);
                    break;
                case "REGR":
                    item.HandleCode = item.SelectedHandleCodes()[2];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = origin.Args[2].Substring(1);
                    item.MasteRegister = project.Remap(origin.Args[3], item.GetAnalyzerList()[2].Format);
                    break;
                case "INRR":
                    item.HandleCode = item.SelectedHandleCodes()[3];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = origin.Args[2].Substring(1);
                    item.MasteRegister = project.Remap(origin.Args[3], item.GetAnalyzerList()[3].Format);
                    break;
                case "REGW":
                    item.HandleCode = item.SelectedHandleCodes()[5];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = "1";
                    item.MasteRegister = project.Remap(origin.Args[2], item.GetAnalyzerList()[5].Format);
                    break;
                case "MGRW":
                    item.HandleCode = item.SelectedHandleCodes()[7];
                    item.SlaveID = origin.Args[0].Substring(1);
                    item.SlaveRegister = origin.Args[1].Substring(1);
                    item.SlaveCount = origin.Args[2].Substring(1);
                    item.MasteRegister = project.Remap(origin.Args[3], item.GetAnalyzerList()[7].Format);
                    break;
            }
            // An instruction name not listed leaves the item with its constructor defaults, and
            // Convert still adds that item to the table.
            return item;
        }
    }

    /// <summary>
    /// XD SENDRD 转换
    /// </summary>
    public class XDSENDRemap : XDUnitRemap
    {
        public XDSENDRemap(string _source, LadderUnitModel.Types _type)
            : base(_source, _type)
        { }

        public override LadderUnitModel Convert(XDConvertProject project, 
            XDUnit origin, 
            LadderNetworkModel parent,
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // Source arguments are rotated: argument 2 fills target slot 0, argument 0 fills slot
            // 1, and argument 1 fills slot 2.
            args[0] = project.Remap(origin.Args[2], uf.Formats[0]);
            args[1] = project.Remap(origin.Args[0], uf.Formats[1]);
            args[2] = project.Remap(origin.Args[1], uf.Formats[2]);
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD TMR 转换
    /// </summary>
    public class XDTMRRemap : XDUnitRemap
    {
        public XDTMRRemap(string _source)
            : base(_source, LadderUnitModel.Types.TIMER)
        { }

        public override LadderUnitModel Convert(XDConvertProject project,
            XDUnit origin,
            LadderNetworkModel parent,
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // Only the first two source arguments are used; if the format lists more than two
            // slots, the rest stay null when Parse runs.
            args[0] = project.Remap(origin.Args[0], uf.Formats[0]);
            args[1] = project.Remap(origin.Args[1], uf.Formats[1]);
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }

    /// <summary>
    /// XD DRVI 转换
    /// </summary>
    public class XDDRVIRemap : XDUnitRemap
    {
        public XDDRVIRemap(string _source, LadderUnitModel.Types _type)
            : base(_source, _type)
        { }

        public override LadderUnitModel Convert(XDConvertProject project, 
            XDUnit origin, 
            LadderNetworkModel parent, 
            int x, int y)
        {
            LadderUnitFormat uf = LadderUnitModel.Formats[(int)target];
            LadderUnitModel unit = LadderUnitModel.Create(parent, target);
            string[] args = new string[uf.Formats.Count()];
            // Source argument 2 is remapped twice, once with slot 2's format and once with slot
            // 3's. The six target operands therefore come from five source arguments: 0, 1, 2, 2,
            // 3, 4.
            args[0] = project.Remap(origin.Args[0], uf.Formats[0]);
            args[1] = project.Remap(origin.Args[1], uf.Formats[1]);
            args[2] = project.Remap(origin.Args[2], uf.Formats[2]);
            args[3] = project.Remap(origin.Args[2], uf.Formats[3]);
            args[4] = project.Remap(origin.Args[3], uf.Formats[4]);
            args[5] = project.Remap(origin.Args[4], uf.Formats[5]);
            unit.X = x;
            unit.Y = y;
            unit.Parse(args, false, true);
            return unit;
        }
    }
}
