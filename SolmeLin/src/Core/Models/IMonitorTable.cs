using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 监视表格：一组监视元素
    /// </summary>
    public interface IMonitorTable : IModel
    {
        /// <summary>表格名称</summary>
        string Name { get; }
        /// <summary>监视元素</summary>
        IEnumerable<IMonitorElement> Children { get; }
    }
}
