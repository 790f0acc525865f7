namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 操作数格式的只读视图
    /// </summary>
    public interface IValueFormat
    {
        /// <summary>简称，如S1、D</summary>
        string Name { get; }
        /// <summary>全称，未给出时同简称</summary>
        string FullName { get; }
        /// <summary>数据类型</summary>
        ValueModel.Types Type { get; }
    }
}
