// Stand-in: reads a plain text listing of a Delta project in place of the vendor's project file, which no served package reads. Compiled into SolmeLin.exe (it builds the program's own object model).
using System;
using System.IO;
using System.Linq;

namespace SolmeLin.Utility.Files.Delta
{
    /// <summary>
    /// 从纯文本清单读入 Delta 工程。每行一条，# 起始为注释：PROJECT 名称；ROUTINE 名称；NETWORK [注释]；
    /// ROW 格|格|...（格为空、"-" 横线、"LD|LDI|LDP|LDF 软元件"触点、"OUT|RST|SET 软元件"线圈、
    /// "CMP 符号 操作数..." 比较触点、"BOX 指令 输入... ; 输出..." 输出方框；格开头的"+"为该格右侧向下接到下一行的竖线）。
    /// </summary>
    public static class DeltaListingReader
    {
        private static readonly string[] inputs = { "LD", "LDI", "LDP", "LDF" };
        private static readonly int[] outputtypes = { 13, 15, 16 };
        private static readonly string[] outputs = { "OUT", "RST", "SET" };

        public static DeltaProject Read(string filename)
        {
            return Parse(File.ReadAllLines(filename));
        }

        public static DeltaProject Parse(string[] lines)
        {
            var project = new DeltaProject { Name = "Delta", Device = DeltaDevice.CreateDVP() };
            DeltaRoutine routine = null;
            DeltaNetwork network = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int sp = line.IndexOf(' ');
                string key = sp < 0 ? line : line.Substring(0, sp);
                string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
                switch (key)
                {
                    case "PROJECT": project.Name = rest; break;
                    case "ROUTINE":
                        routine = new DeltaRoutine { Name = rest };
                        project.Routines.Add(routine);
                        network = null;
                        break;
                    case "NETWORK":
                        if (routine == null) throw new FormatException("ROUTINE expected first");
                        network = new DeltaNetwork { Comment = rest };
                        routine.Networks.Add(network);
                        break;
                    case "ROW":
                        if (network == null) throw new FormatException("NETWORK expected first");
                        ReadRow(project, network, rest);
                        break;
                    default:
                        throw new FormatException(string.Format("unknown listing line: {0}", line));
                }
            }
            return project;
        }

        private static void ReadRow(DeltaProject project, DeltaNetwork network, string text)
        {
            int y = network.Height++;
            string[] cells = text.Split('|');
            network.Width = Math.Max(network.Width, cells.Length);
            for (int x = 0; x < cells.Length; x++)
            {
                string cell = cells[x].Trim();
                if (cell.StartsWith("+"))
                {
                    network.SetVLine(x, y);
                    cell = cell.Substring(1).Trim();
                }
                if (cell.Length == 0) continue;
                string[] w = cell.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                DeltaUnit unit;
                int i;
                if (cell == "-") unit = new DeltaHLine();
                else if ((i = Array.IndexOf(inputs, w[0])) >= 0) unit = new DeltaInputUnit { Type = i + 1, DevName = w[1] };
                else if ((i = Array.IndexOf(outputs, w[0])) >= 0) unit = new DeltaOutputUnit { Type = outputtypes[i], DevName = w[1] };
                else if (w[0] == "CMP")
                {
                    var r = new DeltaInputRectUnit { Symbol = w[1], Width = 1 };
                    r.Ins.AddRange(w.Skip(2));
                    unit = r;
                }
                else if (w[0] == "BOX")
                {
                    var r = new DeltaOutputRectUnit { Symbol = w[1] };
                    int semi = Array.IndexOf(w, ";");
                    r.Ins.AddRange(w.Skip(2).Take(semi < 0 ? w.Length : semi - 2));
                    if (semi >= 0) r.Outs.AddRange(w.Skip(semi + 1));
                    unit = r;
                }
                else throw new FormatException(string.Format("unknown cell {0}", cell));
                foreach (string v in w.Skip(1)) project.Register(v);
                network.SetUnit(x, y, unit);
            }
        }
    }
}
