using System;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 字符串监视元素：从起始地址开始的一串字寄存器，按字节显示为字符串
    /// </summary>
    public interface IStringMonitorElement : IDisposable
    {
        /// <summary>所属的字符串监视</summary>
        IStringMonitorCore Parent { get; }
        /// <summary>起始地址</summary>
        string StartAddress { get; }
        /// <summary>字符串内容</summary>
        string Text { get; }
    }
}
