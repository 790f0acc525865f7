using System;
using System.ComponentModel;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 值线故事：一个监视值随时间的记录
    /// </summary>
    public interface IValueStory : IDisposable, INotifyPropertyChanged
    {
        /// <summary>监视值</summary>
        IValueStore Store { get; }
        /// <summary>名称，如D100</summary>
        string Name { get; }
        /// <summary>记录的点数</summary>
        int Count { get; }
        /// <summary>第id个点，从最早的点算起</summary>
        IValueStoryPoint this[int id] { get; }
    }
}
