using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Helpers
{
    /// <summary>
    /// 数值趋势的CSV文件。每条曲线以一行“VALUE,区域,偏移,变址区域,变址偏移,标志,类型,F|I”开始，
    /// 其后每行为“时间,值”。
    /// </summary>
    public static class CSVFileHelper
    {
        private const string LineTag = "VALUE";

        public static void ExportValueLine(string filename, IEnumerable<ICSVValueLine> lines)
        {
            var text = new StringBuilder();
            foreach (var line in lines)
            {
                var info = line.ValueInfo;
                // Float lines are tagged F and integer lines I, and the importer chooses the value
                // type from this tag.
                bool isfloat = line is ICSVValueLineF;
                text.AppendLine(string.Join(",", LineTag, info.BaseAddress, info.Offset, info.IntraAddress, info.IntraOffset, info.Flag, info.DataType, isfloat ? "F" : "I"));
                // Values is indexed by position in Times, so it must hold at least as many
                // entries.
                for (int i = 0; i < line.Times.Count; i++)
                {
                    string value = isfloat
                        ? ((ICSVValueLineF)line).Values[i].ToString("R", CultureInfo.InvariantCulture)
                        : ((ICSVValueLineI)line).Values[i].ToString(CultureInfo.InvariantCulture);
                    // Invariant culture keeps '.' as the decimal point, since ',' separates the
                    // cells.
                    text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0},{1}", line.Times[i], value));
                }
            }
            File.WriteAllText(filename, text.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// 读取ExportValueLine写出的文件，格式不符时抛出FormatException
        /// </summary>
        public static IList<ICSVValueLine> ImportValueLine(string filename)
        {
            var result = new List<ICSVValueLine>();
            List<uint> times = null;
            List<float> fvalues = null;
            List<int> ivalues = null;
            int row = 0;
            foreach (var raw in File.ReadAllLines(filename))
            {
                row++;
                // Blank lines are skipped but still counted, so the row numbers in error messages
                // match the file.
                if (raw.Trim().Length == 0) continue;
                var cells = raw.Split(',').Select(c => c.Trim()).ToArray();
                if (cells[0] == LineTag)
                {
                    if (cells.Length != 8 || (cells[7] != "F" && cells[7] != "I"))
                        throw new FormatException(string.Format("Line {0}: bad value header.", row));
                    // Every cell is a byte except the offset, which is a ushort; a cell out of
                    // range makes Parse throw OverflowException, not FormatException.
                    var info = new CSVValueInfo(byte.Parse(cells[1]), ushort.Parse(cells[2]), byte.Parse(cells[3]), byte.Parse(cells[4]), byte.Parse(cells[5]), byte.Parse(cells[6]));
                    times = new List<uint>();
                    if (cells[7] == "F")
                    {
                        fvalues = new List<float>(); ivalues = null;
                        // The line is added before its points, and its lists are then filled in
                        // place as later rows are read.
                        result.Add(new CSVValueLineF(info, times, fvalues));
                    }
                    else
                    {
                        ivalues = new List<int>(); fvalues = null;
                        result.Add(new CSVValueLineI(info, times, ivalues));
                    }
                    continue;
                }
                // Points before the first header, or rows with other than two cells, are rejected.
                if (times == null || cells.Length != 2)
                    throw new FormatException(string.Format("Line {0}: point outside a value line.", row));
                times.Add(uint.Parse(cells[0], CultureInfo.InvariantCulture));
                if (fvalues != null) fvalues.Add(float.Parse(cells[1], CultureInfo.InvariantCulture));
                else ivalues.Add(int.Parse(cells[1], CultureInfo.InvariantCulture));
            }
            return result;
        }
    }
}
