using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Windows
{
    /// <summary>
    /// 脉冲变化图模型
    /// </summary>
    public interface IMonitorDiagramModel : IModel
    {
        int PulseCount { get; set; }
        bool IsPulseOnly { get; set; }
        bool IsPulseAuto { get; set; }
        void Reset();
    }
}
