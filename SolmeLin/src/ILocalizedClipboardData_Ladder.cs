using SolmeLin.Shell.Models;

namespace SolmeLin
{
    /// <summary>
    /// 梯形图的局部剪贴板数据：记录复制时的网格列数和选择状态
    /// </summary>
    public interface ILocalizedClipboardData_Ladder : ILocalizedClipboardData
    {
        /// <summary>复制时的梯形图网格列数</summary>
        int LadderXCapacity { get; }
        /// <summary>复制时的选择状态</summary>
        SelectStatus SelectionStatus { get; }
    }
}
