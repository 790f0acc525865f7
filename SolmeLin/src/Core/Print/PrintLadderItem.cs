using System;
using System.ComponentModel;
using SolmeLin.Core.Models;

namespace SolmeLin.Core.Print
{
    /// <summary>
    /// 打印的一个程序块，可只打印网络N0到N1（含）。冻结时修改被忽略（界面切换选择时绑定不写回）。
    /// </summary>
    public class PrintLadderItem : INotifyPropertyChanged
    {
        private LadderDiagramModel core;
        private bool isnetrange;
        private int n0;
        private int n1;
        private bool isfrozen;

        public PrintLadderItem(LadderDiagramModel _core)
        {
            core = _core;
            isnetrange = false;
            n0 = 0;
            // A diagram with no networks starts with N1 at 0, not -1.
            n1 = Math.Max(0, core.NetworkCount - 1);
        }

        public LadderDiagramModel Core { get { return core; } }

        /// <summary>是否只打印一段网络</summary>
        public bool IsNetRange
        {
            get { return isnetrange; }
            set { if (isfrozen) return; isnetrange = value; IvProp("IsNetRange"); }
        }
        /// <summary>起始网络，限制在网络范围内</summary>
        public int N0
        {
            // The value is clamped on read, not on write, so a stored end survives while networks
            // are removed and applies again when they return. With no networks this yields -1.
            get { return Math.Min(n0, core.NetworkCount - 1); }
            // Only the lower bound is kept on write, because the upper bound depends on the
            // current network count.
            set { if (isfrozen) return; n0 = Math.Max(0, value); IvProp("N0"); }
        }
        /// <summary>结束网络（含），限制在网络范围内</summary>
        public int N1
        {
            get { return Math.Min(n1, core.NetworkCount - 1); }
            set { if (isfrozen) return; n1 = Math.Max(0, value); IvProp("N1"); }
        }
        /// <summary>第一个打印的网络</summary>
        public int First { get { return isnetrange ? N0 : 0; } }
        /// <summary>最后一个打印的网络，没有网络时小于First</summary>
        public int Last { get { return isnetrange ? N1 : core.NetworkCount - 1; } }

        public void Freeze() { isfrozen = true; }
        public void Unfreeze() { isfrozen = false; }

        public override string ToString() { return core.Name; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void IvProp(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
