// Stand-in: reads a plain text listing of a FP project in place of the vendor's project file, which no served package reads. Compiled into SolmeLin.exe (it builds the program's own object model).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SolmeLin.Utility.Files.FP
{
    /// <summary>
    /// 从纯文本清单读入 FP 工程。每行一条，# 起始为注释：LADDER 名称；NETWORK；
    /// ROW 格|格|...（格为空或"-"（连线），或"指令 操作数..."；ST、ST/、OT、SET、RST 的唯一操作数就在指令格中，
    /// 其余指令的操作数依次占后面的格；格开头的"+"为该格左侧向下的竖线）。
    /// 操作数：X、Y、R（十六进制编号）、DT、C、T、WX、WY、WR、SV、EV 加编号。
    /// </summary>
    public static class FPListingReader
    {
        private static readonly Regex argregex = new Regex(@"^(WX|WY|WR|DT|SV|EV|X|Y|R|C|T)([0-9A-F]+)$");
        private static readonly Dictionary<string, uint> areas = new Dictionary<string, uint>
        {
            { "X", 0x0000 }, { "Y", 0x0100 }, { "R", 0x0200 }, { "T", 0x0400 }, { "C", 0x0500 },
            { "WX", 0x1000 }, { "WY", 0x1100 }, { "WR", 0x1200 }, { "DT", 0x1500 }, { "SV", 0x1C00 }, { "EV", 0x1C00 },
        };
        private static readonly HashSet<string> selfoperand = new HashSet<string> { "ST", "ST/", "OT", "SET", "RST" };

        public static FPProject Read(string filename)
        {
            return Parse(File.ReadAllLines(filename));
        }

        public static FPProject Parse(string[] lines)
        {
            var project = new FPProject();
            FPLadder ladder = null;
            FPNetwork network = null;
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
                        ladder = new FPLadder { Name = rest };
                        project.Ladders.Add(ladder);
                        break;
                    case "NETWORK":
                        if (ladder == null) throw new FormatException("LADDER expected first");
                        Fill(network);
                        network = new FPNetwork();
                        ladder.Children.Add(network);
                        break;
                    case "ROW":
                        if (network == null) throw new FormatException("NETWORK expected first");
                        ReadRow(network, rest);
                        break;
                    default:
                        throw new FormatException(string.Format("unknown listing line: {0}", line));
                }
            }
            Fill(network);
            return project;
        }

        /// <summary>空格补为连线</summary>
        private static void Fill(FPNetwork network)
        {
            if (network == null) return;
            for (int y = 0; y < network.Height; y++)
                for (int x = 0; x < network.Width; x++)
                    if (network.Children[x, y] == null)
                        network.Children[x, y] = new FPUnit(network) { X = x, Y = y, MainCode = FPUnit.LineCode };
        }

        private static void ReadRow(FPNetwork network, string text)
        {
            int y = network.Height++;
            string[] cells = text.Split('|');
            int x = 0;
            foreach (string c in cells)
            {
                string cell = c.Trim();
                if (cell.StartsWith("+"))
                {
                    network.VLines[x, y] = new object();
                    cell = cell.Substring(1).Trim();
                }
                if (cell.Length == 0 || cell == "-") { x++; continue; }
                string[] w = cell.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                bool isself = selfoperand.Contains(w[0]) && w.Length == 2;
                var head = new FPUnit(network) { X = x, Y = y, Format = new FPFormat(w[0], isself), Width = isself ? 1 : w.Length };
                if (isself) SetOperand(head, w[1]);
                network.Children[x, y] = head;
                for (int i = 1; !isself && i < w.Length; i++)
                {
                    var arg = new FPUnit(network) { X = x + i, Y = y, Parent = head, Width = head.Width, XOfWidth = i + 1 };
                    SetOperand(arg, w[i]);
                    network.Children[x + i, y] = arg;
                }
                x += head.Width;
            }
            network.Width = Math.Max(network.Width, x);
        }

        private static void SetOperand(FPUnit unit, string text)
        {
            Match m = argregex.Match(text);
            if (!m.Success) return;
            string bas = m.Groups[1].Value;
            bool ishex = bas == "X" || bas == "Y" || bas == "R";
            unit.MainCode = areas[bas];
            unit.Offset = ishex ? Convert.ToUInt32(m.Groups[2].Value, 16) : uint.Parse(m.Groups[2].Value) + (bas == "EV" ? 1000u : 0u);
        }
    }
}
