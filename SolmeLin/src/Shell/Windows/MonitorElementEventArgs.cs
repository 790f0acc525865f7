using System;
using System.Collections.Generic;
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 监视表元素的操作及涉及的元素
    /// </summary>
    public class MonitorElementEventArgs : EventArgs
    {
        public MonitorElementEventArgs(MonitorElementEvents _event, IList<MonitorElement> _elements)
        {
            Event = _event;
            Elements = _elements;
        }

        public MonitorElementEvents Event { get; private set; }
        public IList<MonitorElement> Elements { get; private set; }
    }
}
