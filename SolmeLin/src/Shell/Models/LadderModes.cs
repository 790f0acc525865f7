namespace SolmeLin.Shell.Models
{
    /// <summary>
    /// 梯形图的工作模式。数值在程序实例之间传送（AppInteractionInfo），不可更改。
    /// </summary>
    public enum LadderModes
    {
        /// <summary>编辑模式，未连接PLC</summary>
        Normal = 0,
        /// <summary>离线，与编辑模式相同</summary>
        Offline = Normal,
        /// <summary>仿真模式，本程序作为一台PLC运行</summary>
        PLC = 1,
        /// <summary>在线监视模式，串口被监视占用</summary>
        MONITOR = 2,
        /// <summary>顺控图编辑模式</summary>
        SFC = 3,
        /// <summary>没有打开的工程，串口空闲</summary>
        SERIAL = 4,
    }
}
