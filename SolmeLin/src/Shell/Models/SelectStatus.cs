namespace SolmeLin.Shell.Models
{
    /// <summary>
    /// 梯形图视图的选择状态，随复制的单元和网络一起保存在剪贴板中（按Int32保存，数值不可更改）
    /// </summary>
    public enum SelectStatus
    {
        /// <summary>没有选择</summary>
        Idle = 0,
        /// <summary>选中了一个单元</summary>
        SingleSelected = 1,
        /// <summary>正在拖动选择多个单元</summary>
        MultiSelecting = 2,
        /// <summary>选中了多个单元或网络</summary>
        MultiSelected = 3,
    }
}
