using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 子程序插入器的提供者：插件库中实现此接口的类各提供若干可插入的子程序条目
    /// </summary>
    public interface ILadExSubCreator
    {
        /// <summary>
        /// 获取此提供者的全部子程序条目
        /// </summary>
        IEnumerable<ILadExSubCreate> GetCreates();
    }
}
