using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SolmeLin.Core.Update
{
    /// <summary>
    /// 更新通知的管理：持有各条通知，通知的忽略状态改变时发出属性更改
    /// </summary>
    public class UpdateManager : INotifyPropertyChanged, IDisposable
    {
        private List<Information> children = new List<Information>();

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>全部通知</summary>
        public IList<Information> Children { get { return children; } }

        /// <summary>未被忽略的通知数</summary>
        public int Count { get { return children.Count(i => !i.Ignore); } }

        /// <summary>
        /// 通知列表或其中一条的状态已改变
        /// </summary>
        public void ChildrensChanged()
        {
            // Count is derived from Children and has no change event of its own, so both names are
            // raised.
            PropertyChanged(this, new PropertyChangedEventArgs("Children"));
            PropertyChanged(this, new PropertyChangedEventArgs("Count"));
        }

        public void Dispose()
        {
            // Disposes each notification and then empties the list, without raising
            // PropertyChanged.
            foreach (var info in children)
                info.Dispose();
            children.Clear();
        }
    }
}
