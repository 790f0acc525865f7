namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 两个项目中同一参数的一对不同取值。
    /// </summary>
    public interface ICompareParamsPair
    {
        string Name { get; }

        /// <summary>
        /// Value1 comes from the first project and Value2 from the second, both as display text.
        /// </summary>
        string Value1 { get; }

        string Value2 { get; }
    }
}
