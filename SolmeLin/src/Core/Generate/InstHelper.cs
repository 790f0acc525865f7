using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using SolmeLin.Core.Helpers;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using SolmeLin.Utility;
using Types = SolmeLin.Core.Models.LadderUnitModel.Types;
using Bases = SolmeLin.Core.Models.ValueModel.Bases;

namespace SolmeLin.Core.Generate
{
    /// <summary>
    /// 把工程生成为PLC的C程序：每个梯形图程序一个C文件、一个函数（主程序为PLC_Ladder），
    /// 网络按顺序执行，网络内能流从左母线逐列向右传递（竖线把相连的行并联），
    /// 指令在寄存器上执行，调用运行库（downg/downlib.h）的函数
    /// </summary>
    public static class InstHelper
    {
        #region 文件
        private static List<string> cfiles = new List<string>();

        /// <summary>上次生成的C文件，编译助手把它们和运行库一起编译</summary>
        public static IEnumerable<string> CFiles { get { return cfiles; } }

        /// <summary>生成的C文件所在目录：编译输出目录downg/build</summary>
        public static string OutputPath { get { return Path.Combine(FileHelper.AppRootPath, "downg", "build"); } }

        /// <summary>编译得到的PLC程序（CompilerHelper写出的downc.bin），下载时发送它</summary>
        public static string BinPath { get { return Path.Combine(FileHelper.AppRootPath, "downc.bin"); } }
        #endregion

        #region 生成与编译
        /// <summary>
        /// 生成并编译工程，成功（生成了downc.bin）时返回null，否则返回错误说明：
        /// 无法生成的指令、Flash/RAM溢出的字节数，或编译失败；无法生成时删除上次编译的downc.bin
        /// </summary>
        /// <param name="errors">刚由Generate得到的结果，为空时在这里生成</param>
        public static string Compile(ProjectModel project, IList<KeyValuePair<PLCOriginInst, string>> errors = null)
        {
            // The caller's result is reused so the project is not generated twice; generation runs
            // here only when errors is null.
            errors = errors ?? Generate(project);
            try
            {
                // Removing the previous downc.bin keeps an outdated program from being downloaded
                // after a failed generation.
                if (errors.Count > 0) File.Delete(BinPath);
                if (errors.Count > 0)
                    return string.Join("\n", errors.Select(e => string.Format("{0} / {1}: {2} — {3}",
                        e.Key.Network?.Parent?.Name, e.Key.Network?.ID, e.Key.Inst, e.Value)));
                CompilerHelper.Compile(project.Device.Type);
                return null;
            }
            catch (Exception ex)
            {
                // The overflow flags are checked before the exception text, so a size overflow
                // reports its byte count instead of the compiler message.
                if (CompilerHelper.IsFlashOverflowed)
                    return string.Format("Flash overflowed by {0} bytes", CompilerHelper.FlashOverflowByte);
                if (CompilerHelper.IsRamOverflowed)
                    return string.Format("RAM overflowed by {0} bytes", CompilerHelper.RamOverflowByte);
                return string.Format("Compile failed: {0}", ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// 为工程的各程序写出C文件（CFiles），返回无法生成的指令和原因，全部生成时为空
        /// </summary>
        public static IList<KeyValuePair<PLCOriginInst, string>> Generate(ProjectModel project)
        {
            var errors = new List<KeyValuePair<PLCOriginInst, string>>();
            var files = new List<string>();
            Directory.CreateDirectory(OutputPath);
            var diagrams = project.Diagrams.ToList();
            for (int i = 0; i < diagrams.Count; i++)
            {
                // The file index matches the Ladder_ index from FuncName, so file names and
                // function names stay in step.
                string file = Path.Combine(OutputPath, string.Format("ladder_{0}.c", i));
                File.WriteAllText(file, new DiagramWriter(diagrams, i, errors).Write());
                files.Add(file);
            }
            // CFiles is replaced only after every file is written; if a write throws, the previous
            // list remains.
            cfiles = files;
            return errors;
        }

        /// <summary>程序对应的C函数名：主程序为运行库调用的PLC_Ladder</summary>
        private static string FuncName(IList<LadderDiagramModel> diagrams, int index)
        {
            // The name depends on the diagram's position, so reordering diagrams renames the
            // subroutine functions.
            return diagrams[index].IsMainLadder ? "PLC_Ladder" : "Ladder_" + index;
        }
        #endregion

        /// <summary>
        /// 一个程序的C代码：网络内用_p（本列左侧）和_q（本列右侧）记录每行的能流
        /// </summary>
        private class DiagramWriter
        {
            private IList<LadderDiagramModel> diagrams;
            private LadderDiagramModel diagram;
            private int index;
            private IList<KeyValuePair<PLCOriginInst, string>> errors;
            private StringBuilder body = new StringBuilder();
            /// <summary>边沿指令保存上次输入的位置个数</summary>
            private int edges;
            /// <summary>
            /// Labels are numbered in order of first appearance and matched ignoring case; the C
            /// label L_n uses this number.
            /// </summary>
            private Dictionary<string, int> labels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            public DiagramWriter(IList<LadderDiagramModel> _diagrams, int _index, IList<KeyValuePair<PLCOriginInst, string>> _errors)
            {
                diagrams = _diagrams;
                index = _index;
                diagram = diagrams[index];
                errors = _errors;
            }

            public string Write()
            {
                var networks = diagram.Children.Where(n => !n.IsMasked).ToList();
                // Labels are collected from all unmasked networks before any code is written, so a
                // CJ may jump forward to a later network.
                foreach (var unit in networks.SelectMany(n => n.Children).Where(u => u.Type == Types.LBL))
                {
                    string name = unit.Children[0].Text;
                    // A repeated label keeps its first number and is reported as an error.
                    if (labels.ContainsKey(name)) Error(unit, "duplicate label");
                    else labels[name] = labels.Count;
                }
                // The body must be written before the header, because Edge() counts _e slots while
                // writing and the _e declaration needs the final count.
                foreach (var network in networks) WriteNetwork(network);
                var file = new StringBuilder();
                file.AppendFormat("/* {0} */\n#include <stdint.h>\n#include <string.h>\n#include \"../downlib.h\"\n\n", diagram.Name.Replace("*/", "* /"));
                // Every subroutine gets a prototype, so a CALL may name one that is defined in
                // another file or in the current one.
                for (int i = 0; i < diagrams.Count; i++)
                    if (!diagrams[i].IsMainLadder) file.AppendFormat("void {0}(void);\n", FuncName(diagrams, i));
                // _e always has at least one element because C rejects a zero-length array;
                // (void)_i avoids an unused-variable warning when no loop uses it.
                file.AppendFormat("static uint8_t _e[{0}];\n\nvoid {1}(void)\n{{\n    int _i;\n    (void)_i;\n", Math.Max(1, edges), FuncName(diagrams, index));
                file.Append(body);
                file.Append("}\n");
                return file.ToString();
            }

            private void Error(LadderUnitModel unit, string message)
            {
                errors.Add(new KeyValuePair<PLCOriginInst, string>(new PLCOriginInst(new PLCInstruction(unit.ToString()), unit), message));
            }

            private void WriteNetwork(LadderNetworkModel network)
            {
                var units = network.Children.ToList();
                var vlines = network.VLines.ToList();
                // An empty network writes nothing; units.Max below would throw on an empty list.
                if (units.Count == 0) return;
                foreach (var unit in units.Where(u => u.Type == Types.LBL))
                    if (labels.ContainsKey(unit.Children[0].Text)) body.AppendFormat("L_{0}:;\n", labels[unit.Children[0].Text]);
                int rows = network.RowCount;
                // The column count covers the rightmost unit or vertical line; a unit at X 3 and a
                // line at X 5 give 6 columns.
                int cols = Math.Max(units.Max(u => u.X), vlines.Count > 0 ? vlines.Max(v => v.X) : 0) + 1;
                // _p starts at 1 on every row because the left rail powers the first column.
                body.AppendFormat("    /* network {0} */\n    {{\n        uint8_t _p[{1}], _q[{1}];\n        memset(_p, 1, sizeof(_p));\n", network.ID, rows);
                for (int x = 0; x < cols; x++)
                {
                    for (int y = 0; y < rows; y++)
                    {
                        var unit = network.GetChild(x, y);
                        string code;
                        try
                        {
                            // An empty cell cuts the power flow of its row.
                            code = unit == null ? string.Format("_q[{0}] = 0;", y) : Unit(unit, string.Format("_p[{0}]", y), string.Format("_q[{0}]", y));
                        }
                        catch (FormatException ex)
                        {
                            // Only FormatException marks a unit as unusable: it is recorded and
                            // the cell outputs no power, so the rest of the diagram still
                            // generates. Other exceptions leave Generate.
                            Error(unit, ex.Message);
                            code = string.Format("_q[{0}] = 0;", y);
                        }
                        body.Append("        ").Append(code).Append('\n');
                    }
                    // 竖线把第y行与第y+1行的右侧连在一起：相连的行取或
                    for (int y = 0; y < rows; y++)
                    {
                        int end = y;
                        while (network.GetVLine(x, end) != null && end + 1 < rows) end++;
                        if (end == y) continue;
                        var group = Enumerable.Range(y, end - y + 1).Select(r => string.Format("_q[{0}]", r)).ToArray();
                        body.AppendFormat("        {0} = (uint8_t)({1});\n", string.Join(" = ", group), string.Join(" | ", group));
                        // The rows already joined into this group are skipped.
                        y = end;
                    }
                    // This column's outputs become the next column's inputs only after the
                    // vertical lines have merged them.
                    body.Append("        memcpy(_p, _q, sizeof(_p));\n");
                }
                body.Append("    }\n");
            }

            /// <summary>一个元件的代码：输入能流p，写出输出能流q</summary>
            private string Unit(LadderUnitModel unit, string p, string q)
            {
                // Device may be null, and then operand ranges are not checked.
                var o = new Operands(unit, diagram.Parent?.Device);
                string cmp;
                switch (unit.Type)
                {
                    case Types.HLine:
                    case Types.LBL:
                    case Types.NOP:
                        return string.Format("{0} = {1};", q, p);
                    case Types.LD:
                    case Types.LDD:
                        return string.Format("{0} = {1} && {2};", q, p, o.R(0));
                    case Types.LDI:
                    case Types.LDDI:
                        return string.Format("{0} = {1} && !{2};", q, p, o.R(0));
                    case Types.LDP:
                        // _rise comes before && so its edge slot updates on every scan, even when
                        // there is no input power.
                        return string.Format("{0} = _rise({1}, {2}) && {3};", q, Edge(), o.R(0), p);
                    case Types.LDF:
                        return string.Format("{0} = _fall({1}, {2}) && {3};", q, Edge(), o.R(0), p);
                    case Types.MEP:
                        // MEP and MEF detect edges of the incoming power flow itself, not of an
                        // operand.
                        return string.Format("{0} = _rise({1}, {2});", q, Edge(), p);
                    case Types.MEF:
                        return string.Format("{0} = _fall({1}, {2});", q, Edge(), p);
                    case Types.INV:
                        return string.Format("{0} = !{1};", q, p);
                    case Types.OUT:
                    case Types.ORB_LD:
                        return string.Format("{0} = {1}; {2}", q, p, o.W(0, p));
                    case Types.PLS:
                        // The operand is written on every scan: it is nonzero only on the scan
                        // where power rises.
                        return string.Format("{0} = {1}; {2}", q, p, o.W(0, string.Format("_rise({0}, {1})", Edge(), p)));
                    case Types.PLF:
                        return string.Format("{0} = {1}; {2}", q, p, o.W(0, string.Format("_fall({0}, {1})", Edge(), p)));
                    case Types.ALT:
                        // ALT toggles the operand once per rising edge of power, while the output
                        // still follows p.
                        return string.Format("{0} = {1}; if (_rise({2}, {1})) {3}", q, p, Edge(), o.W(0, "!" + o.R(0)));
                    case Types.TON:
                    case Types.TONR:
                    case Types.TOF:
                        // Timers and counters are called on every scan with the power flag, so the
                        // runtime also sees power turn off. Operand 0 is passed as a plain number.
                        return string.Format("{0} = {1}; {2}({1}, {3}, {4});", q, p, unit.Type == Types.TON ? "_ton" : unit.Type == Types.TONR ? "_tonr" : "_tof", o.Index(0), o.R(1));
                    case Types.ECNT:
                        return string.Format("{0} = {1}; _ctu({1}, {2}, {3});", q, p, o.Index(0), o.R(1));
                }
                if ((cmp = Compare(unit.Type)) != null)
                    return string.Format("{0} = {1} && ({2} {3} {4});", q, p, o.R(0), cmp, o.R(1));
                // Boxes pass power through unchanged; units with IsRisingEdge run their
                // instruction only on the scan where p rises.
                string en = unit.IsRisingEdge ? string.Format("_rise({0}, {1})", Edge(), p) : p;
                return string.Format("{0} = {1}; if ({2}) {{ {3} }}", q, p, en, Box(unit, o));
            }

            /// <summary>比较触点的运算符，不是比较触点时为null</summary>
            private static string Compare(Types type)
            {
                switch (type)
                {
                    case Types.WCMP_E: case Types.DCMP_E: case Types.FCMP_E: return "==";
                    case Types.WCMP_NE: case Types.DCMP_NE: case Types.FCMP_NE: return "!=";
                    case Types.WCMP_GE: case Types.DCMP_GE: case Types.FCMP_GE: return ">=";
                    case Types.WCMP_LE: case Types.DCMP_LE: case Types.FCMP_LE: return "<=";
                    case Types.WCMP_G: case Types.DCMP_G: case Types.FCMP_G: return ">";
                    case Types.WCMP_L: case Types.DCMP_L: case Types.FCMP_L: return "<";
                    default: return null;
                }
            }

            /// <summary>有能流时执行的指令</summary>
            private string Box(LadderUnitModel unit, Operands o)
            {
                switch (unit.Type)
                {
                    case Types.SET:
                    case Types.SETI:
                        // SET and RST repeat over the count in operand 1 when it is given; a count
                        // of 8 touches 8 consecutive elements.
                        return o.Loop(1, o.W(0, "1", "_i"));
                    case Types.RST:
                    case Types.RSTI:
                        return o.Loop(1, o.Reset(0));
                    case Types.MOV: case Types.MOVD: case Types.MOVF:
                    case Types.WTOD: case Types.WTOF: case Types.DTOF: case Types.FTOW: case Types.FTOD:
                        return o.W(1, o.R(0));
                    case Types.BMOV: case Types.DBMOV:
                        // BMOV advances both source and destination by _i, while FMOV writes the
                        // same source value to every destination.
                        return o.Loop(2, o.W(1, o.R(0, "_i"), "_i"));
                    case Types.FMOV: case Types.FMOVD:
                        return o.Loop(2, o.W(1, o.R(0), "_i"));
                    case Types.ADD: case Types.ADDD: case Types.ADDF: return o.W(2, o.R(0) + " + " + o.R(1));
                    case Types.SUB: case Types.SUBD: case Types.SUBF: return o.W(2, o.R(0) + " - " + o.R(1));
                    case Types.MUL: case Types.MULD: case Types.MULF: return o.W(2, o.R(0) + " * " + o.R(1));
                    case Types.DIVF: return o.W(2, o.R(0) + " / " + o.R(1));
                    // Integer divide and modulo go through runtime helpers; only DIVF uses the C
                    // operator.
                    case Types.DIV: case Types.DIVD: return o.W(2, string.Format("_div({0}, {1})", o.R(0), o.R(1)));
                    case Types.MOD: case Types.MODD: return o.W(2, string.Format("_mod({0}, {1})", o.R(0), o.R(1)));
                    case Types.WAND: case Types.DWAND: return o.W(2, o.R(0) + " & " + o.R(1));
                    case Types.WOR: case Types.DWOR: return o.W(2, o.R(0) + " | " + o.R(1));
                    case Types.WXOR: case Types.DWXOR: return o.W(2, o.R(0) + " ^ " + o.R(1));
                    // Casting to unsigned before shifting avoids shifting a negative signed value.
                    case Types.SHL: case Types.SHLD: return o.W(2, string.Format("(uint32_t){0} << {1}", o.R(0), o.R(1)));
                    // The unsigned cast makes the right shift logical instead of sign-extending:
                    // SHR works on 16 bits, SHRD on 32.
                    case Types.SHR: return o.W(2, string.Format("(uint16_t){0} >> {1}", o.R(0), o.R(1)));
                    case Types.SHRD: return o.W(2, string.Format("(uint32_t){0} >> {1}", o.R(0), o.R(1)));
                    case Types.WINV: case Types.DWINV: return o.W(1, "~" + o.R(0));
                    case Types.INC: case Types.INCD: return o.W(1, o.R(0) + " + 1");
                    case Types.DEC: case Types.DECD: return o.W(1, o.R(0) + " - 1");
                    case Types.NEG: case Types.NEGD: case Types.NEGF: return o.W(1, "-" + o.R(0));
                    case Types.ABS: case Types.ABSD: return o.W(1, string.Format("{0} < 0 ? -{0} : {0}", o.R(0)));
                    case Types.ABSF: return o.W(1, string.Format("_absf({0})", o.R(0)));
                    case Types.SQRT: return o.W(1, string.Format("_sqrtf({0})", o.R(0)));
                    case Types.SIN: return o.W(1, string.Format("_sinf({0})", o.R(0)));
                    case Types.COS: return o.W(1, string.Format("_cosf({0})", o.R(0)));
                    case Types.TAN: return o.W(1, string.Format("_tanf({0})", o.R(0)));
                    case Types.CALL:
                        // Subroutines are found by name ignoring case, and the main program is
                        // never a target.
                        int target = diagrams.ToList().FindIndex(d => !d.IsMainLadder && string.Equals(d.Name, unit.Children[0].Text, StringComparison.OrdinalIgnoreCase));
                        // A FormatException makes WriteNetwork record the CALL as an error and cut
                        // its power.
                        if (target < 0) throw new FormatException("no subroutine " + unit.Children[0].Text);
                        return FuncName(diagrams, target) + "();";
                    case Types.CJ:
                        int label;
                        if (!labels.TryGetValue(unit.Children[0].Text, out label)) throw new FormatException("no label " + unit.Children[0].Text);
                        // goto can reach any network because all labels share one function.
                        return string.Format("goto L_{0};", label);
                    case Types.END:
                        // END leaves the whole function and skips the networks that follow.
                        return "return;";
                    default:
                        // Any other instruction type is reported as an error rather than dropped.
                        throw new FormatException("not supported by the PLC runtime");
                }
            }

            private string Edge()
            {
                // Each call takes a new slot, so every edge unit keeps its own previous value; two
                // LDP contacts use _e[0] and _e[1].
                return string.Format("&_e[{0}]", edges++);
            }
        }

        /// <summary>
        /// 一个指令各操作数的读写代码。下标为地址加变址（V/Z）再加extra（循环中的第几个）
        /// </summary>
        private class Operands
        {
            private LadderUnitModel unit;
            private PLCDevice device;

            public Operands(LadderUnitModel _unit, PLCDevice _device)
            {
                unit = _unit;
                device = _device;
            }

            private ValueModel Get(int i)
            {
                ValueModel v = unit.Children[i];
                // These bases cannot be addressed in generated code and are rejected.
                if (v.Base == Bases.INVALID || v.Base == Bases.Error || v.Base == Bases.XStation || v.Base == Bases.YStation || v.Base == Bases.ModeChange)
                    throw new FormatException(string.Format("{0} is not a valid {1}", v.ShowText, v.Format?.FullName));
                if (v.Base != Bases.Constant && device != null)
                {
                    IntRange range = device.GetRange(v);
                    // Word bits are range-checked on their word: offset 37 checks word 2.
                    int first = v.IsWordBit ? v.Offset >> 4 : v.Offset;
                    // Both the first and the last element used must be in range; a double word at
                    // 100 checks 100 and 101.
                    if (!range.AssertValue((uint)first) || !range.AssertValue((uint)(first + Stride(v) - 1)))
                        throw new FormatException(string.Format("{0} is out of the range of {1}", v.Text, device.DeviceName));
                }
                return v;
            }

            /// <summary>计时器、计数器的编号</summary>
            public int Index(int i)
            {
                return Get(i).Offset;
            }

            private static string Name(ValueModel v)
            {
                return ValueModel.NameOfBases[(int)v.Base];
            }

            /// <summary>一组连续软元件中每个所占的单位：位组合为其位数，双字和浮点为两个字</summary>
            private static int Stride(ValueModel v)
            {
                if (v.Size > 1 && (v.IsBitWord || v.IsBitDoubleWord)) return v.Size;
                // CV keeps a 32-bit value in a single element, so it steps by 1; other 32-bit
                // values step by 2.
                return v.Base != Bases.CV && v.Size == 32 ? 2 : 1;
            }

            private static string Idx(ValueModel v, string extra)
            {
                var sb = new StringBuilder(v.Offset.ToString(CultureInfo.InvariantCulture));
                // Index registers are read at run time and added to the fixed offset.
                if (v.Intra != Bases.INVALID) sb.AppendFormat(" + {0}[{1}]", ValueModel.NameOfBases[(int)v.Intra], v.IntraOffset);
                // A double word at offset 10 inside a loop gives the index "10 + (_i) * 2".
                if (extra != null) sb.AppendFormat(" + ({0}) * {1}", extra, Stride(v));
                return sb.ToString();
            }

            private static string CType(ValueModel.Types t)
            {
                switch (t)
                {
                    case ValueModel.Types.Bit: return "uint8_t";
                    case ValueModel.Types.Float: return "float";
                    case ValueModel.Types.Word: return "int16_t";
                    default: return "int32_t";
                }
            }

            /// <summary>读第i个操作数（按格式的类型），括在括号中</summary>
            public string R(int i, string extra = null)
            {
                ValueModel v = Get(i);
                // An operand whose format has no type is read as a 32-bit integer.
                ValueModel.Types t = v.Format.Type == ValueModel.Types.Invalid ? ValueModel.Types.DWord : v.Format.Type;
                string ct = CType(t);
                if (v.Base == Bases.Constant)
                {
                    if (t == ValueModel.Types.Float)
                    {
                        // A float constant without a stored float value falls back to its integer
                        // offset.
                        float f = v.Store?.Value is float ? (float)v.Store.Value : v.Offset;
                        string s = f.ToString("R", CultureInfo.InvariantCulture);
                        // ".0" is added when the text has no '.' or 'E', because "3f" is not valid
                        // C; 3 becomes (3.0f).
                        return string.Format("({0}{1}f)", s, s.IndexOfAny(new[] { '.', 'E' }) < 0 ? ".0" : string.Empty);
                    }
                    // The LL suffix keeps the literal wide until the cast narrows it to the
                    // operand type.
                    return string.Format("(({0})({1}LL))", ct, v.Offset);
                }
                string idx = Idx(v, extra);
                if (v.IsWordBit) return string.Format("(({0})_getbit({1}, {2}))", ct, Name(v), idx);
                if (v.IsBitWord || v.IsBitDoubleWord) return string.Format("(({0})_rbw({1}, {2}, {3}))", ct, Name(v), idx, v.Size);
                if (ValueModel.BitBases.Contains(v.Base) || v.Base == Bases.CV || t == ValueModel.Types.Word || t == ValueModel.Types.Bit)
                    return string.Format("(({0}){1}[{2}])", ct, Name(v), idx);
                // 32-bit values span two elements, so runtime helpers read them.
                return string.Format(t == ValueModel.Types.Float ? "_rf({0}, {1})" : "_rd({0}, {1})", Name(v), idx);
            }

            /// <summary>写第i个操作数（按格式的类型）的语句</summary>
            public string W(int i, string expr, string extra = null)
            {
                ValueModel v = Get(i);
                ValueModel.Types t = v.Format.Type;
                if (v.Base == Bases.Constant) throw new FormatException(string.Format("{0} cannot be written", v.Text));
                string idx = Idx(v, extra);
                // Bit targets store 1 for any nonzero expression.
                if (v.IsWordBit) return string.Format("_setbit({0}, {1}, ({2}) != 0);", Name(v), idx, expr);
                if (v.IsBitWord || v.IsBitDoubleWord) return string.Format("_wbw({0}, {1}, {2}, (int32_t)({3}));", Name(v), idx, v.Size, expr);
                if (ValueModel.BitBases.Contains(v.Base) || t == ValueModel.Types.Bit) return string.Format("{0}[{1}] = ({2}) != 0;", Name(v), idx, expr);
                if (v.Base == Bases.CV) return string.Format("CV[{0}] = (int32_t)({1});", idx, expr);
                // The cast truncates word writes to 16 bits.
                if (t == ValueModel.Types.Word) return string.Format("{0}[{1}] = (int16_t)({2});", Name(v), idx, expr);
                return string.Format(t == ValueModel.Types.Float ? "_wf({0}, {1}, (float)({2}));" : "_wd({0}, {1}, (int32_t)({2}));", Name(v), idx, expr);
            }

            /// <summary>复位第i个操作数（循环中的第_i个）：计时器、计数器连同当前值，字清零，位置0</summary>
            public string Reset(int i)
            {
                ValueModel v = Get(i);
                // Timers and counters reset through the runtime so that their current values clear
                // as well.
                if (v.Base == Bases.T || v.Base == Bases.C)
                    return string.Format("_rst{0}({1});", v.Base == Bases.T ? "t" : "c", Idx(v, "_i"));
                if (ValueModel.WordBases.Contains(v.Base) && !v.IsWordBit)
                    return v.Base == Bases.CV ? string.Format("CV[{0}] = 0;", Idx(v, "_i")) : string.Format("{0}[{1}] = 0;", Name(v), Idx(v, "_i"));
                return W(i, "0", "_i");
            }

            /// <summary>把语句执行n次（第n个操作数，未填时为1），_i为第几次</summary>
            public string Loop(int n, string statement)
            {
                // The count comes from operand n when it is present and valid; otherwise the
                // statement runs once.
                string count = unit.Children.Count > n && unit.Children[n].Base != Bases.INVALID ? R(n) : "1";
                return string.Format("for (_i = 0; _i < {0}; _i++) {{ {1} }}", count, statement);
            }
        }
    }
}
