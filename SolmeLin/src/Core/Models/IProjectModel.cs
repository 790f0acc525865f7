using SolmeLin.Device;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 工程模型的接口，供插件和打印等模块访问
    /// </summary>
    public interface IProjectModel : IModel
    {
        /// <summary>工程名称</summary>
        string ProjName { get; }
        /// <summary>工程所用的PLC设备</summary>
        PLCDevice Device { get; }
    }
}
