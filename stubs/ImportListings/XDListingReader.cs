// Stand-in: reads a plain text listing of a XD project in place of the vendor's project file, which no served package reads. Compiled into SolmeLin.exe (it builds the program's own object model).
using System;
using System.IO;
using System.Linq;

namespace SolmeLin.Utility.Files.XD
{
    /// <summary>
    /// 从纯文本清单读入 XD 工程。每行一条，# 起始为注释：LADDER 名称 [SBR n|INT n]；COMMENT 文本；
    /// ROW 格|格|...（格为空、"-" 横线或"指令 操作数..."，格末尾"+"为该格右侧向下的竖线）；FUNC 名称 C代码（\n 表示换行）。
    /// </summary>
    public static class XDListingReader
    {
        public static XDProject Read(string filename)
        {
            return Parse(File.ReadAllLines(filename));
        }

        public static XDProject Parse(string[] lines)
        {
            var project = new XDProject();
            XDLadder ladder = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int sp = line.IndexOf(' ');
                string key = sp < 0 ? line : line.Substring(0, sp);
                string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
                switch (key)
                {
                    case "LADDER":
                        string[] w = rest.Split(' ');
                        ladder = new XDLadder(w[0], 10);
                        if (w.Length > 2 && w[1] == "SBR") ladder.SBRID = int.Parse(w[2]);
                        if (w.Length > 2 && w[1] == "INT") ladder.INTID = int.Parse(w[2]);
                        project.Ladders.Add(ladder);
                        break;
                    case "COMMENT":
                        if (ladder == null) throw new FormatException("LADDER expected first");
                        ladder.Lines.Add(new XDLineComment(ladder) { Y = ladder.Height++, Comment = rest });
                        break;
                    case "ROW":
                        if (ladder == null) throw new FormatException("LADDER expected first");
                        int y = ladder.Height++;
                        string[] cells = rest.Split('|');
                        for (int x = 0; x < cells.Length && x < ladder.Width; x++)
                        {
                            string cell = cells[x].Trim();
                            if (cell.EndsWith("+"))
                            {
                                ladder.VLines[x, y] = new XDUnit("VLINE") { X = x, Y = y };
                                cell = cell.Substring(0, cell.Length - 1).Trim();
                            }
                            if (cell.Length == 0) continue;
                            string[] words = cell == "-" ? new[] { "HLINE" } : cell.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            var unit = new XDUnit(words[0]) { X = x, Y = y };
                            unit.Args.AddRange(words.Skip(1));
                            ladder.Children[x, y] = unit;
                            project.Register(unit);
                        }
                        break;
                    case "FUNC":
                        string[] f = rest.Split(new[] { ' ' }, 2);
                        project.FuncBlocks.Add(new XDFuncBlock { Name = f[0], Code = f.Length > 1 ? f[1].Replace("\\n", "\n") : string.Empty });
                        break;
                    default:
                        throw new FormatException(string.Format("unknown listing line: {0}", line));
                }
            }
            return project;
        }
    }
}
