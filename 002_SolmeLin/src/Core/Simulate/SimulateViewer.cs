using System.ComponentModel;
using SolmeLin.Core.Models;

namespace SolmeLin.Core.Simulate
{
    /// <summary>
    /// 仿真的显示：仿真时显示数值的监视，字符串监视在工程打开时登记到这里
    /// </summary>
    public class SimulateViewer : INotifyPropertyChanged
    {
        private SimulateManager parent;
        private IStringMonitorCore strmoni;

        public SimulateViewer(SimulateManager _parent)
        {
            parent = _parent;
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public SimulateManager Parent { get { return parent; } }

        /// <summary>
        /// 工程的字符串监视，没有打开的工程时为空
        /// </summary>
        public IStringMonitorCore StrMoni
        {
            get { return strmoni; }
            set { strmoni = value; PropertyChanged(this, new PropertyChangedEventArgs("StrMoni")); }
        }
    }
}
