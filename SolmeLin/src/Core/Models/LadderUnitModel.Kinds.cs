namespace SolmeLin.Core.Models
{
    public partial class LadderUnitModel
    {
        /// <summary>
        /// 带附加数据（脉冲表、凸轮表、回路表、调用参数）的指令由各自的类建立，其它指令为null
        /// </summary>
        private static LadderUnitModel CreateKind(LadderNetworkModel parent, Types type)
        {
            // Types with attached tables or call data get their own subclass. Null tells Create to
            // fall back to the plain LadderUnitModel.
            switch (type)
            {
                case Types.TBL: return new TBLModel(parent);
                case Types.ZRNR: return new ZRNRModel(parent);
                case Types.POLYLINE: return new POLYLINEModel(parent);
                case Types.ECAM: return new ECAMModel(parent);
                case Types.HSCS: return new HSCSModel(parent);
                case Types.CAM: return new CAMModel(parent);
                case Types.EPID: return new EPIDModel(parent);
                case Types.CALL: return new CALLModel(parent);
                default: return null;
            }
        }
    }
}
