/*
 * Choices for the KVS conversion: task kinds, how control-word addresses are remapped, the kinds
 * of module, and the counter and timer kinds used in remapping.
 */
using SolmeLin.Core.Models;
using SolmeLin.Utility;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// None is the first member, so a field of this type left unset reads as None.
    /// </summary>
    public enum Enum_KVSConvertFunc_TaskType
    {
        None,
        LineScript,
        RectScript,
        Unit,
        GetBoolFromAddress,
        Get16FromAddress,
        Get32FromAddress
    }

    public enum Enum_KVSValueRemapMode
    {
        AlignFront,//控制字首个内存地址从平台内存位置起始
        StayOrigin,//平台内存地址为控制字的位置为参考进行移位
        StayRelate,//控制字首个内存地址从平台相对起始位置起始
        Setting// 自定义位置
    }

    public enum KVSConvertModuleType
    {
        InitModule,//初始化模块
        Module,//循环模块
        HoldModule,//保持运行模块
        PeriodModule,//周期运行模块
        Macro,//宏模块（按钮触发）
        HoldMacro,//宏模块（按住运行）
    }

    //计数器重映射
    public enum KVSUnitRemapUsedCounterType
    {
        cv16,
        cv32,
        high
    }
    //定时器重映射
    public enum KVSUnitRemapUsedTimerType
    {
        ms100,
        ms10,
        ms1,
    }
}
