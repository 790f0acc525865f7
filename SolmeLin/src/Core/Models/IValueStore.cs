namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 一个软元件在一种数据类型下的监视值
    /// </summary>
    public interface IValueStore
    {
        /// <summary>名称，如D100、D100V2</summary>
        string Name { get; }
        /// <summary>当前值，未读到时为空</summary>
        object Value { get; }
    }
}
