using System;
using System.ComponentModel;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// FBD符号表的一行：变量名、软元件、注释
    /// </summary>
    public interface IFBDLabelTableItem : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Changes to these settable fields are reported through PropertyChanged.
        /// </summary>
        string Label { get; set; }
        string Address { get; set; }
        string Comment { get; set; }
        /// <summary>监视值</summary>
        string ShowValue { get; set; }
        /// <summary>被引用的次数</summary>
        int RefCount { get; set; }
    }
}
