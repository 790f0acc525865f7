/*
 * Labels key points on a cam curve, grouped into follow-mode phases (wait, accelerate,
 * synchronous, decelerate, direction transitions, return) and flying-shear phases, each carrying a
 * Description for display.
 */
using System.ComponentModel;

namespace Draverio.DALVATO.Curves
{
    public enum Enum_KeyPoint
    {
        /// <summary>
        /// Start is fixed at 0 and the rest take consecutive values, so Follow_InitialWait is 2 and
        /// Free is 14.
        /// </summary>
        [Description("")]
        Start = 0,
        [Description("")]
        End,
        [Description("跟随模式初始等待")]
        Follow_InitialWait,
        [Description("跟随模式加速")]
        Follow_Accelerate,
        [Description("跟随运动")]
        Follow_Synchorous,
        [Description("跟随减速")]
        Follow_Decelerate,
        [Description("跟随正反向过渡")]
        Follow_PositiveToNegative,
        [Description("跟随返回原点")]
        Follow_Return,
        [Description("跟随反正向过渡")]
        Follow_NegativeToPositive,
        [Description("飞剪初始等待")]
        Fly_AccelerateWaiting,
        [Description("飞剪加速")]
        Fly_Accelerate,
        [Description("飞剪匀速")]
        Fly_Synchorous,
        [Description("飞剪减速")]
        Fly_Decelerate,
        [Description("飞剪等待")]
        Fly_DecelerateWaiting,
        [Description("自由")]
        Free, // 自由关键点

    }
}
