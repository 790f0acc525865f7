using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using SolmeLin.Global;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 比较两个工程：同名的程序、函数块和Modbus表逐项比较，参数逐个比较
    /// </summary>
    public static class ProjectCompare
    {
        /// <summary>
        /// 范围文字，例如“3”或“3-5”，不存在时为“-”
        /// </summary>
        public static string RangeText(int start, int end)
        {
            // Examples: (3,3) gives "3", (3,5) gives "3-5", and (-1,-1) or (5,3) give "-".
            if (start < 0 || end < start) return "-";
            return start == end ? start.ToString() : string.Format("{0}-{1}", start, end);
        }

        /// <summary>
        /// 由不同项的序号得到连续的区间，例如{1,2,5}得到[1,2]和[5,5]
        /// </summary>
        private static IEnumerable<Tuple<int, int>> Runs(IEnumerable<int> ids)
        {
            // Ids must be ascending and non-negative, because -1 means no run has started. A
            // repeated id closes the run and starts a new one, so {2,2} gives [2,2] twice.
            int start = -1, last = -1;
            foreach (int id in ids)
            {
                if (start >= 0 && id == last + 1) { last = id; continue; }
                if (start >= 0) yield return Tuple.Create(start, last);
                start = last = id;
            }
            if (start >= 0) yield return Tuple.Create(start, last);
        }

        private static byte[] Bytes(LadderNetworkModel network)
        {
            // Networks are compared by their saved bytes, so anything Save writes counts as a
            // difference.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            network.Save(writer);
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// 当前工程每个程序与比较工程中同名程序的不同程序段；比较工程中没有的程序整体算作不同
        /// </summary>
        public static List<CompareLadderPair> Ladders(ProjectModel project, ProjectModel cmpproject)
        {
            var result = new List<CompareLadderPair>();
            foreach (var diagram in project.Diagrams)
            {
                // Programs are matched on both name and main flag, so a main program is never
                // paired with a subprogram of the same name.
                var cmp = cmpproject.Diagrams.FirstOrDefault(d => d.Name == diagram.Name && d.IsMainLadder == diagram.IsMainLadder);
                int count = Math.Max(diagram.NetworkCount, cmp?.NetworkCount ?? 0);
                // Indices past the end of either side count as different, and so does every index
                // when there is no match.
                var diffs = Enumerable.Range(0, count).Where(i =>
                    cmp == null || i >= diagram.NetworkCount || i >= cmp.NetworkCount
                    || !Bytes(diagram.Children[i]).SequenceEqual(Bytes(cmp.Children[i])));
                foreach (var run in Runs(diffs))
                {
                    // The end is clipped to this side's last network. Example: 3 networks here, 5
                    // there, and differences {3,4} give netend 2, so the range is "-" and the
                    // other side's range is "3-4".
                    int netstart = run.Item1, netend = Math.Min(run.Item2, diagram.NetworkCount - 1);
                    // Rows come from the last network of the run on this side, or 0 if the run
                    // lies entirely beyond it.
                    int rows = netend >= 0 && netend >= netstart ? diagram.Children[netend].RowCount : 0;
                    string range2 = cmp == null ? "-" : RangeText(run.Item1, Math.Min(run.Item2, cmp.NetworkCount - 1));
                    result.Add(new CompareLadderPair(diagram, new CompareDiagramModel(cmp), netstart, netend,
                        0, 0, GlobalSetting.LadderXCapacity - 1, Math.Max(0, rows - 1), RangeText(netstart, netend), range2));
                }
            }
            return result;
        }

        /// <summary>
        /// 当前工程每个函数块与比较工程中同名函数块的不同行
        /// </summary>
        public static List<CompareTextPair> Texts(ProjectModel project, ProjectModel cmpproject)
        {
            var result = new List<CompareTextPair>();
            foreach (var fb in project.FuncBlocks.Where(f => !f.IsLibrary))
            {
                var cmp = cmpproject.FuncBlocks.FirstOrDefault(f => !f.IsLibrary && f.Name == fb.Name);
                // Lines are split on '\n' and a trailing '\r' is dropped when comparing, so CRLF
                // and LF text compare equal.
                string[] lines1 = (fb.Code ?? string.Empty).Split('\n');
                string[] lines2 = cmp == null ? new string[0] : (cmp.Code ?? string.Empty).Split('\n');
                int count = Math.Max(lines1.Length, lines2.Length);
                var diffs = Enumerable.Range(0, count).Where(i => i >= lines1.Length || i >= lines2.Length || lines1[i].TrimEnd('\r') != lines2[i].TrimEnd('\r')).ToArray();
                if (diffs.Length == 0) continue;
                // One pair covers every line from the first to the last difference, including
                // equal lines between them.
                int first = diffs.First(), last = diffs.Last();
                // This is the character offset of the first differing line: each earlier line's
                // length plus one for its '\n'. Lines "ab","c" with first = 1 give 3.
                int start = lines1.Take(Math.Min(first, lines1.Length)).Sum(l => l.Length + 1);
                result.Add(new CompareTextPair(fb, new CompareFuncBlockModel(cmp), Math.Min(start, (fb.Code ?? string.Empty).Length), first, last,
                    RangeText(first + 1, Math.Min(last, lines1.Length - 1) + 1), cmp == null ? "-" : RangeText(first + 1, Math.Min(last, lines2.Length - 1) + 1)));
            }
            return result;
        }

        private static CompareModbusPair.DiffFlags Diff(ModbusItem a, ModbusItem b)
        {
            var flag = CompareModbusPair.DiffFlags.None;
            // A row present on only one side differs in every field.
            if (a == null || b == null)
                return CompareModbusPair.DiffFlags.SlaveID | CompareModbusPair.DiffFlags.HandleCode | CompareModbusPair.DiffFlags.SlaveRegister | CompareModbusPair.DiffFlags.SlaveCount | CompareModbusPair.DiffFlags.MasteRegister;
            if (a.SlaveID != b.SlaveID) flag |= CompareModbusPair.DiffFlags.SlaveID;
            if (a.HandleCode != b.HandleCode) flag |= CompareModbusPair.DiffFlags.HandleCode;
            if (a.SlaveRegister != b.SlaveRegister) flag |= CompareModbusPair.DiffFlags.SlaveRegister;
            if (a.SlaveCount != b.SlaveCount) flag |= CompareModbusPair.DiffFlags.SlaveCount;
            if (a.MasteRegister != b.MasteRegister) flag |= CompareModbusPair.DiffFlags.MasteRegister;
            return flag;
        }

        /// <summary>
        /// 当前工程每张Modbus表与比较工程中同名表的不同行
        /// </summary>
        public static List<CompareModbusPair> Modbus(ProjectModel project, ProjectModel cmpproject)
        {
            var result = new List<CompareModbusPair>();
            foreach (var model in project.Modbus.Children)
            {
                var cmp = cmpproject.Modbus.Children.FirstOrDefault(m => m.Name == model.Name);
                var cmpmodel = new CompareModbusModel(cmp);
                int count = Math.Max(model.Children.Count, cmp?.Children.Count ?? 0);
                Func<int, CompareModbusPair.DiffFlags> diffat = i => Diff(
                    i < model.Children.Count ? model.Children[i] : null,
                    cmp != null && i < cmp.Children.Count ? cmp.Children[i] : null);
                foreach (var run in Runs(Enumerable.Range(0, count).Where(i => diffat(i) != CompareModbusPair.DiffFlags.None)))
                {
                    // The flags of all rows in the run are OR-ed together.
                    var flag = Enumerable.Range(run.Item1, run.Item2 - run.Item1 + 1).Aggregate(CompareModbusPair.DiffFlags.None, (f, i) => f | diffat(i));
                    result.Add(new CompareModbusPair(model, cmpmodel, run.Item1, Math.Min(run.Item2, model.Children.Count - 1),
                        cmp == null ? -1 : run.Item1, cmp == null ? -1 : Math.Min(run.Item2, cmp.Children.Count - 1), flag));
                }
            }
            return result;
        }

        /// <summary>
        /// 工程参数逐个比较：两边参数XML中值不同的属性，名称为元素路径加属性名
        /// </summary>
        public static List<CompareParamsPair> Params(ProjectModel project, ProjectModel cmpproject)
        {
            var x1 = new XElement("ProjectParams");
            var x2 = new XElement("ProjectParams");
            project.PARAProj.Save(x1);
            cmpproject.PARAProj.Save(x2);
            var values2 = Flatten(x2);
            var result = new List<CompareParamsPair>();
            foreach (var kv in Flatten(x1))
            {
                string v2;
                values2.TryGetValue(kv.Key, out v2);
                // Only keys from the current project are visited, so a key present only in the
                // compared project is not listed. A missing value shows as "-".
                if (v2 != kv.Value) result.Add(new CompareParamsPair(kv.Key, kv.Value, v2 ?? "-"));
            }
            return result;
        }

        private static Dictionary<string, string> Flatten(XElement root)
        {
            var result = new Dictionary<string, string>();
            foreach (var xele in root.DescendantsAndSelf())
            {
                // The path leaves out the root name. For example, attribute Baud on child Com
                // gives "Com/Baud", and attributes on the root give just their own name.
                string path = string.Join("/", xele.AncestorsAndSelf().Reverse().Skip(1).Select(a => a.Name.LocalName));
                foreach (var attr in xele.Attributes())
                    result[string.Format("{0}/{1}", path, attr.Name.LocalName).TrimStart('/')] = attr.Value;
                // Only leaf elements with content contribute their text, keyed by the bare path.
                if (!xele.HasElements && !xele.IsEmpty)
                    result[path] = xele.Value;
            }
            return result;
        }
    }
}
