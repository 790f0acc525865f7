// Stand-in: reads a plain text listing of a KVS project in place of the vendor's project file, which no served package reads. Compiled into SolmeLin.exe (it builds the program's own object model).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolmeLin.Utility.Files.KVS
{
    /// <summary>
    /// 从纯文本清单读入 KVS 工程（原软件的工程文件无法读取，以清单代替）。每行一条，# 起始为注释：
    /// MODULE 名称 INIT|CYCLE|HOLD|PERIOD|MACRO|HOLDMACRO；COMMENT 文本（行注释）；SCRIPT 文本（区域脚本）；
    /// ROW 格|格|...（一行梯形图，格为空、"-"（横线）或"指令[.后缀] 操作数..."，格末尾的"+"表示该格右侧向下的竖线）；
    /// VALUE 软元件 注释。
    /// </summary>
    public static class KVSListingReader
    {
        private static readonly Regex argregex = new Regex(@"^([A-Z]+?)([0-9A-F]+)(\.([0-9]+))?(:Z([0-9]+))?$");
        private static readonly string[] suffixes = { ".U", ".S", ".D", ".L", ".F" };

        public static KVSProject Read(string filename, KVSPLCType plctype)
        {
            return Parse(File.ReadAllLines(filename), plctype);
        }

        public static KVSProject Parse(string[] lines, KVSPLCType plctype)
        {
            var project = new KVSProject(plctype);
            KVSModule module = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int sp = line.IndexOf(' ');
                string key = sp < 0 ? line : line.Substring(0, sp);
                string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
                switch (key)
                {
                    case "MODULE":
                        string[] w = rest.Split(' ');
                        module = new KVSModule(project, w[0], 10);
                        switch (w.Length > 1 ? w[1] : "CYCLE")
                        {
                            case "INIT": project.InitModules.Add(module); break;
                            case "HOLD": project.HoldModules.Add(module); break;
                            case "PERIOD": project.PeriodModules.Add(module); break;
                            case "MACRO": project.Macros.Add(module); break;
                            case "HOLDMACRO": project.HoldMacros.Add(module); break;
                            default: project.Modules.Add(module); break;
                        }
                        break;
                    case "COMMENT":
                        Need(module).Ladder.AddLine().Comment = rest;
                        break;
                    case "SCRIPT":
                        Need(module).Ladder.AddLine().ZoneScript = rest;
                        break;
                    case "ROW":
                        ReadRow(project, Need(module).Ladder, rest);
                        break;
                    case "VALUE":
                        string[] v = rest.Split(new[] { ' ' }, 2);
                        KVSArg a = ParseArg(null, v[0]);
                        project.GetValue(a.Code, a.OffsetBase).Comment = v.Length > 1 ? v[1] : string.Empty;
                        break;
                    default:
                        throw new FormatException(string.Format("unknown listing line: {0}", line));
                }
            }
            return project;
        }

        private static KVSModule Need(KVSModule module)
        {
            if (module == null) throw new FormatException("MODULE expected first");
            return module;
        }

        private static void ReadRow(KVSProject project, KVSLadder ladder, string text)
        {
            KVSLadderLine line = ladder.AddLine();
            string[] cells = text.Split('|');
            for (int x = 0; x < cells.Length && x < ladder.ColCount; x++)
            {
                string cell = cells[x].Trim();
                if (cell.EndsWith("+"))
                {
                    ladder.VLines[x, line.Y] = new KVSLadder.VLine { X = x, Y = line.Y };
                    cell = cell.Substring(0, cell.Length - 1).Trim();
                }
                if (cell.Length == 0) continue;
                if (cell == "-")
                {
                    ladder.HLines[x, line.Y] = new KVSLadder.HLine { X = x, Y = line.Y };
                    continue;
                }
                string[] words = cell.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string name = words[0];
                byte row = 1;
                int si = Array.FindIndex(suffixes, s => name.EndsWith(s));
                if (si >= 0)
                {
                    row = (byte)si;
                    name = name.Substring(0, name.Length - 2);
                }
                KVSUnitFormat format = KVSUnitFormat.Get(name);
                if (format == null) throw new FormatException(string.Format("unknown instruction {0}", name));
                var unit = new KVSUnit(ladder, format.Code) { Row = row };
                foreach (string word in words.Skip(1))
                {
                    KVSArg arg = ParseArg(unit, word);
                    unit.Args.Add(arg);
                    if (!arg.IsName) project.GetValue(arg.Code, arg.OffsetBase).Args.Add(arg);
                }
                ladder.Add(unit, x, line.Y);
            }
        }

        /// <summary>解析操作数：#十进制、$十六进制、区名加编号（R、MR、LR、CR 为 通道*100+位），可带 .位号 或 :Z变址</summary>
        public static KVSArg ParseArg(KVSUnit parent, string word)
        {
            var arg = new KVSArg(parent);
            if (word.StartsWith("#"))
            {
                long n = long.Parse(word.Substring(1));
                arg.Code = 10;
                arg.Offset = (uint)n;
                return arg;
            }
            if (word.StartsWith("$"))
            {
                uint h = Convert.ToUInt32(word.Substring(1), 16);
                arg.Code = (ushort)(h > 0xFFFF ? 14 : 12);
                arg.Offset = h;
                return arg;
            }
            Match m = argregex.Match(word);
            int code = m.Success ? KVSArg.GetCode(m.Groups[1].Value) : -1;
            // 宏调用（MCALL、MSTRT、MEND、MDSTRT、MDSTOP）的操作数是模块名
            if (code < 0 && parent != null && parent.Code >= 57604 && parent.Code <= 57608) return new KVSArg(parent, word);
            if (code < 0) throw new FormatException(string.Format("unknown operand {0}", word));
            string num = m.Groups[2].Value;
            uint ofs;
            if (code == 27 || code == 28) ofs = Convert.ToUInt32(num, 16);
            else if (code == 0 || code == 1 || code == 17 || code == 18) { uint n = uint.Parse(num); ofs = ((n / 100) << 4) + n % 100; }
            else ofs = uint.Parse(num);
            arg.Code = (ushort)code;
            arg.Offset = ofs;
            if (m.Groups[4].Success) { arg.Code |= 2048; arg.Offset |= (ulong)uint.Parse(m.Groups[4].Value) << 32; }
            else if (m.Groups[6].Success) { arg.Code |= 256; arg.Offset |= (ulong)uint.Parse(m.Groups[6].Value) << 32; }
            return arg;
        }
    }
}
