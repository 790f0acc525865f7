// Stand-in: reads a plain text listing of a S7 project in place of the vendor's project file, which no served package reads. Compiled into SolmeLin.exe (it builds the program's own object model).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolmeLin.Utility.Files.Step7
{
    /// <summary>
    /// 从纯文本清单读入 S7 工程。每行一条，# 起始为注释：PROGRAM 名称；NETWORK [注释]；
    /// 其余行为语句"指令 操作数..."（操作数：I、Q、M、V、SM、L 的 字节.位，T、C、HC、AIW、AQW 加编号，或十进制常数）。
    /// </summary>
    public static class S7ListingReader
    {
        private static readonly Regex bitregex = new Regex(@"^(SM|I|Q|M|V|L)([0-9]+)\.([0-7])$");
        private static readonly Regex wordregex = new Regex(@"^(AIW|AQW|HC|VW|T|C)([0-9]+)$");
        private static readonly Dictionary<string, Enum_S7BaseType> bases = new Dictionary<string, Enum_S7BaseType>
        {
            { "I", Enum_S7BaseType.BIT_INPUT }, { "Q", Enum_S7BaseType.BIT_OUTPUT }, { "M", Enum_S7BaseType.BIT_MEM },
            { "V", Enum_S7BaseType.BIT_MEM_DB }, { "VW", Enum_S7BaseType.BIT_MEM_DB }, { "SM", Enum_S7BaseType.BIT_MEM_SYSM },
            { "L", Enum_S7BaseType.BIT_LOCALSTACK }, { "T", Enum_S7BaseType.BIT_TIMER }, { "C", Enum_S7BaseType.BIT_COUNTER },
            { "HC", Enum_S7BaseType.BIT_COUNTER_HSCODE }, { "AIW", Enum_S7BaseType.BIT_ANALOG_INPUT }, { "AQW", Enum_S7BaseType.BIT_ANALOG_OUTPUT },
        };

        public static S7Project Read(string filename)
        {
            return Parse(File.ReadAllLines(filename));
        }

        public static S7Project Parse(string[] lines)
        {
            var project = new S7Project();
            S7Program prog = null;
            S7Network net = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                switch (w[0])
                {
                    case "PROGRAM":
                        prog = new S7Program { Name = w.Length > 1 ? w[1] : "MAIN" };
                        project.Progs.Add(prog);
                        net = null;
                        break;
                    case "NETWORK":
                        if (prog == null) throw new FormatException("PROGRAM expected first");
                        net = new S7Network { Comment = string.Join(" ", w.Skip(1)) };
                        prog.Nets.Add(net);
                        break;
                    default:
                        if (net == null) throw new FormatException("NETWORK expected first");
                        var st = new S7Network.Line { Inst = w[0] };
                        foreach (string a in w.Skip(1))
                            st.Args.Add(ParseArg(project, a));
                        net.Lines.Add(st);
                        break;
                }
            }
            return project;
        }

        private static S7ValueBase ParseArg(S7Project project, string text)
        {
            long n;
            if (long.TryParse(text, out n)) return new S7Const { ConstData = n };
            Match m = bitregex.Match(text);
            S7Value v;
            if (m.Success)
                v = new S7Value { BaseType = bases[m.Groups[1].Value], Offset = int.Parse(m.Groups[2].Value) * 8 + int.Parse(m.Groups[3].Value), Text = text };
            else if ((m = wordregex.Match(text)).Success)
                v = new S7Value { BaseType = bases[m.Groups[1].Value], Offset = int.Parse(m.Groups[2].Value), Text = text };
            else
                throw new FormatException(string.Format("unknown operand {0}", text));
            project.Register(v);
            return v;
        }
    }
}
