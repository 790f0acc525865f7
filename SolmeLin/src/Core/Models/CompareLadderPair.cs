using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// Name and the two range texts are the only members a result row exposes.
    /// </summary>
    public interface ICompareLadderPair
    {
        string Name { get; }
        string Range1 { get; }
        string Range2 { get; }
    }

    /// <summary>
    /// 比较工程中的一个程序，及其所在文件夹的密码（需输入才能查看）
    /// </summary>
    public class CompareDiagramModel
    {
        public CompareDiagramModel(LadderDiagramModel _diagram)
        {
            Diagram = _diagram;
            // Starts empty. The passwords needed to open this program's folders are added
            // afterwards.
            FolderPasswords = new List<string>();
        }

        public LadderDiagramModel Diagram { get; private set; }
        /// <summary>
        /// A null diagram gives an empty name instead of throwing.
        /// </summary>
        public string Name { get { return Diagram?.Name ?? string.Empty; } }
        public List<string> FolderPasswords { get; private set; }
    }

    /// <summary>
    /// 两个同名程序中一段连续不同的程序段：NetStart..NetEnd为当前程序中的序号，
    /// (X1,Y1)-(X2,Y2)为其中的单元格范围
    /// </summary>
    public class CompareLadderPair : ICompareLadderPair
    {
        public CompareLadderPair(LadderDiagramModel _diagram, CompareDiagramModel _comparediagram, int _netstart, int _netend, int _x1, int _y1, int _x2, int _y2, string _range1, string _range2)
        {
            Diagram = _diagram;
            CompareDiagram = _comparediagram;
            NetStart = _netstart;
            NetEnd = _netend;
            X1 = _x1; Y1 = _y1; X2 = _x2; Y2 = _y2;
            Range1 = _range1;
            Range2 = _range2;
        }

        public LadderDiagramModel Diagram { get; private set; }
        public CompareDiagramModel CompareDiagram { get; private set; }
        public int NetStart { get; private set; }
        public int NetEnd { get; private set; }
        public int X1 { get; private set; }
        public int Y1 { get; private set; }
        public int X2 { get; private set; }
        public int Y2 { get; private set; }
        /// <summary>
        /// Diagram must not be null.
        /// </summary>
        public string Name { get { return Diagram.Name; } }
        /// <summary>
        /// Both range texts are stored as given by the caller, not computed from the net or cell
        /// bounds.
        /// </summary>
        public string Range1 { get; private set; }
        public string Range2 { get; private set; }
    }
}
