using System.Collections.Generic;

namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 插补指令POLYLINE：按顺序走完各段（直线段Polyline，圆弧IntArch/FloatArch），可参考一个地址的位置
    /// </summary>
    public class POLYLINEModel : LadderUnitModel
    {
        /// <summary>参考方式</summary>
        public enum ReflictModes { Enabled, OnlyControl, Used }

        public POLYLINEModel(LadderNetworkModel _parent) : base(_parent, Types.POLYLINE)
        {
            // A new instruction references by the Enabled mode and has no segments.
            RefMode = ReflictModes.Enabled;
            // The reference address is always a DWord, whatever the segment coordinate type.
            RefAddr = new ValueModel(this, new ValueFormat("REF", ValueModel.Types.DWord));
            // The order here is the execution order, and Polyline.ToString reports the position in
            // this list.
            Polylines = new List<Polyline>();
        }

        public ReflictModes RefMode { get; set; }
        /// <summary>参考地址</summary>
        public ValueModel RefAddr { get; private set; }
        /// <summary>各段，按执行顺序</summary>
        public IList<Polyline> Polylines { get; private set; }
    }
}
