namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 操作数（软元件地址或常数）的只读视图
    /// </summary>
    public interface IValueModel
    {
        /// <summary>规范化的文本，如X10、D100V1、K16M0、H1F</summary>
        string Text { get; }
        /// <summary>显示用文本，未填写时为???</summary>
        string ShowText { get; }
        /// <summary>软元件类型</summary>
        ValueModel.Bases Base { get; }
        /// <summary>地址（X/Y按八进制书写，这里是其数值）</summary>
        int Offset { get; }
        /// <summary>数据类型</summary>
        ValueModel.Types Type { get; }
    }
}
