using System;
using System.IO;

namespace SolmeLin
{
    /// <summary>
    /// 局部剪贴板数据：以类型开头，按二进制写入和读出
    /// </summary>
    public interface ILocalizedClipboardData : IDisposable
    {
        /// <summary>剪贴板复制类型</summary>
        LocalizedClipboardData.Types Type { get; }
        /// <summary>是否已经释放</summary>
        bool IsDisposed { get; }
        /// <summary>
        /// Load must read the fields in the same order that Save wrote them.
        /// </summary>
        void Save(BinaryWriter writer);
        void Load(BinaryReader reader);
    }
}
